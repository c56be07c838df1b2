/*
 * Plays a timed sequence of slides, each driven by its own ShowHide. Begin runs onStart and calls
 * AdvanceSlide shortly after. Each call hides the previous slide, shows the current one and
 * schedules the next after slideDuration, so calling it early skips ahead. After the last slide,
 * Finish runs onFinish once, after the hide duration.
 */
using UnityEngine;

public class SlideShowWidget : Widget
{
    public ShowHideProperties showProperties = new ShowHideProperties(1, ShowHideRevealType.Fade);
    public ShowHideProperties hideProperties = new ShowHideProperties(1, ShowHideRevealType.Fade);

    public GameObject[] slides;
    public Vector3 ShowPos;
    public Vector3 HidePos;
    
    public bool hideIsSameAsShow = true;

    public float slideDuration = 5f;

    public ActionOnHelper onStart;
    public ActionOnHelper onFinish;

    private int currentSlide;
    private ShowHide[] slidesAsShowHides;

    private bool disableInput;
    private bool disableSkip;
    
    private bool finished;

    void Awake()
    {
        slidesAsShowHides = new ShowHide[slides.Length];
        
        for (int i = 0; i < slides.Length; i++)
        {
            slides[i].renderer.material.color = Utils.ShaderColor;
            slidesAsShowHides[i] = slides[i].GetComponent<ShowHide>();
            // A slide without a ShowHide gets one configured from the widget's own positions and
            // timings; every slide then starts hidden.
            if (slidesAsShowHides[i] == null)
            {
                slidesAsShowHides[i] = slides[i].AddComponent<ShowHide>();
                slidesAsShowHides[i].ShowPos = ShowPos;
                slidesAsShowHides[i].HidePos = HidePos;
                slidesAsShowHides[i].showProperties = showProperties;
                slidesAsShowHides[i].hideProperties = hideIsSameAsShow?showProperties:hideProperties;
                slidesAsShowHides[i].ClearThreadList();
            }
            
            slidesAsShowHides[i].Hide(false, false);
        }
    }
    
    public override void Begin()
    {
        base.Begin();
        onStart.RunAction(gameObject);
        Invoke("AdvanceSlide", 0.1f);
    }
    
    public void AdvanceSlide()
    {
        // Skipping is blocked until the current slide has finished revealing, and for good once
        // the end is reached.
        if (disableSkip || disableInput)
        {
            return;
        }
        CancelInvoke("EnableInput");
        CancelInvoke("AdvanceSlide");
        bool showSlide = false;
        
        // With three slides, the first three calls show slides 0, 1 and 2, each hiding the one
        // before; the fourth only hides slide 2 and schedules Finish.
        int previousSlide = currentSlide - 1;
        if (0 <= previousSlide && previousSlide < slides.Length) 
        {
            slidesAsShowHides[previousSlide].Hide(true, true);
        }
        
        if (0 <= currentSlide && currentSlide < slides.Length) 
        {
            showSlide = true;
            slidesAsShowHides[currentSlide].Show(true, true); 
        }

        if (showSlide)
        {
            Invoke("AdvanceSlide", slideDuration);
            Invoke("EnableInput", slidesAsShowHides[currentSlide].showProperties.revealDuration);
            currentSlide++;
            disableInput = true;
        }
        else
        {
            Invoke("Finish", hideProperties.revealDuration);
            disableSkip = true;
        }
    }
    
    private void EnableInput()
    {
        disableInput = false;
    }
    
    private void Finish()
    {
        // The flag keeps onFinish from running twice.
        if (!finished)
        {
            onFinish.RunAction(gameObject);
            finished = true;
        }
        
    }
}
