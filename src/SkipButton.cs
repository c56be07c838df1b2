/*
 * Shows a refill meter while a minigame runs and lets the player skip the minigame once the meter
 * is full. Minigame add and remove events, subscribed while the object is enabled, start and stop
 * the meter. Update grows the meter through the clipped sprite's ClipRect width, and SkipReady
 * also fires on a timer after RefillTime. Whichever comes first shows SkipIsReady.
 */
using UnityEngine;

public class SkipButton : MonoBehaviour{
    public float RefillTime = 10.0f;
    public tk2dClippedSprite RefillBar;
    public GameObject SkipIsReady;
    bool IsAnimating = false;
    Renderer[] Renderers;
    
    /// <summary>
    /// The width runs from 0 to 1 and serves as the meter's progress.
    /// </summary>
    public virtual float ThreadT{
        get{
            return RefillBar.ClipRect.width;
        }
        set{
            var r = new Rect(RefillBar.ClipRect);
            r.width = value;
            RefillBar.ClipRect = r;
        }
    }
    
    void Awake(){
        BaseAwake();
    }

    void Start(){
        if(CurrentGameData.CurrentMinigame == null){
            StopMeter();
        }else{
            StartMeter();
        }
    }

    public virtual void BaseAwake(){
        Renderers = GetComponentsInChildren<Renderer>();
    }
    
    void OnEnable(){
        CurrentGameData.OnMinigameChange += OnMinigameChange;
    }
    
    void OnDisable(){
        CurrentGameData.OnMinigameChange -= OnMinigameChange;
    }
    
    void OnMinigameChange(MiniGame minigameThatChanged,bool added){
        if(added){
            StartMeter();
        }else{
            StopMeter();
        }
    }

    void Update(){
        if(IsAnimating){
            // Fills over RefillTime seconds: with RefillTime 10 and a 0.02 s frame, the meter
            // grows by 0.002 per frame, clamped at 1.
            ThreadT = Mathf.Clamp(ThreadT + Time.deltaTime / RefillTime,0,1);
            if(ThreadT >= 1.0f){
                IsAnimating = false;
                SkipReady();
            }
        }
    }
    
    public void StartMeter(){
        ThreadT = 0;
        IsAnimating = true;
        DisableSkipReady();
        foreach(var r in Renderers){
            r.enabled = true;
        }
        Invoke("SkipReady",RefillTime);
    }
    
    public void StopMeter(){
        ThreadT = 0;
        IsAnimating = false;
        DisableSkipReady();
        foreach(var r in Renderers){
            r.enabled = false;
        }
        // Cancelling the pending SkipReady keeps a removed minigame from showing the ready state
        // later.
        CancelInvoke("SkipReady");
    }
    
    public void DisableSkipReady(){
        if(SkipIsReady != null){
            SkipIsReady.SetActive(false);
        }
    }

    public void SkipReady(){
        ThreadT = 1;
        IsAnimating = false;
        if(SkipIsReady != null){
            SkipIsReady.SetActive(true);
            // Each direct child of SkipIsReady also gets its collider and renderer switched on.
            for(var x = 0; x < SkipIsReady.transform.childCount; ++x){
                var t = SkipIsReady.transform.GetChild(x);
                if(t.collider != null){
                    t.collider.enabled = true;
                }
                if(t.renderer != null){
                    t.renderer.enabled = true;
                }
            }
        }
    }
    
    public void Skip(){
        // Skip works only on a full meter; afterwards the ready object is hidden but the meter
        // stays at 1.
        if(IsAnimating || ThreadT < 1)
            return;
        
        if(CurrentGameData.CurrentMinigame != null){
            CurrentGameData.CurrentMinigame.Skip();
        }

        DisableSkipReady();
    }
}
