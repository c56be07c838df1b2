/*
 * Clickable nodes that trade positions by tween. With AutoSwap and a partner list, a click
 * raycasts toward each enabled partner at an allowed angle and swaps with the first one hit.
 * Otherwise the click toggles the node: the first active node becomes the controller's
 * CurrentEvaluation, and the next is passed to Evaluate. DisableInput holds for each tween, and
 * ValidEvaluationAngle measures degrees clockwise from up in the XY plane.
 */
using System.Collections;
using UnityEngine;

public class SwapSpotsNode : FGInherit{
    public SwapSpotsController Controller;
    public SwapSpotsNode[] OnlySwapWithThese;
    [HideInInspector] public bool Activated;
    [HideInInspector] public bool DisableInput;
    public bool AutoSwap;
    public float EaseDuration = 1f;
    public GoEaseType EaseType = GoEaseType.CircInOut;
    
    void OnInput(FGEvent message){
        if(DisableInput)//we're already disabled, or something
            return;
        
        if(message.type == FGEvent.Type.OnClick){
            if(AutoSwap && OnlySwapWithThese.Length > 0){
                for(var x = 0; x < OnlySwapWithThese.Length; ++x){
                    if(OnlySwapWithThese[x].DisableInput)
                        continue;
                    
                    //raytrace a ray from this spot to every other spot, including their collider size
                    Vector3 boundingSize;
                    RaycastHit hit;
                    var direction = OnlySwapWithThese[x].transform.position - transform.position;
                    
                    var angle = ValidEvaluationAngle.GetAngle(direction);
                    var validAngle = true;
                    // With no controller or no angle list, any direction is accepted.
                    if(Controller != null && Controller.ValidEvaluationAngles != null){
                        validAngle = false;
                        for(var y = 0; y < Controller.ValidEvaluationAngles.Length; ++y){
                            if(Mathf.Abs(angle.Angle - Controller.ValidEvaluationAngles[y].Angle) < Controller.AngleTolerance){
                                validAngle = true;
                                break;
                            }
                        }
                    }
                    
                    if(!validAngle)
                        continue;
                    
                    // The ray reaches only as far as this node's collider extent in that
                    // direction, so only a partner within that distance is hit.
                    boundingSize = angle.Vector.normalized * angle.Distance(collider);
                    
                    if(Physics.Raycast(new Ray(transform.position,angle.Vector),out hit,boundingSize.magnitude) && hit.collider.GetComponent<SwapSpotsNode>() == OnlySwapWithThese[x]){
                        // The partner starts first: its routine sets its DisableInput and plays
                        // the sound, then this node's routine finds the partner disabled and stays
                        // silent, so one sound plays per swap.
                        OnlySwapWithThese[x].SwapSpots(this);
                        SwapSpots(OnlySwapWithThese[x]);
                        break;
                    }
                }
            }else if(Controller != null){
                // A second click on an active node deactivates it and clears CurrentEvaluation.
                if(Activated){
                    Activated = false;
                    Controller.CurrentEvaluation = null;
                }else{
                    Activated = true;
                    if(Controller.CurrentEvaluation == null)
                        Controller.CurrentEvaluation = this;
                    else
                        Controller.Evaluate(this);
                }
            }else{
                Debug.LogWarning("There is no Controller or OnlySwapWithThese values present");
            }
        }
    }
    
    public void SwapSpots(SwapSpotsNode SwapWith){
        StartCoroutine(SwapSpotsRoutine(SwapWith));
    }
    
    public IEnumerator SwapSpotsRoutine(SwapSpotsNode SwapWith){
        DisableInput = true;

        if(!SwapWith.DisableInput && Controller != null)
            GlobalAudioListener.PlayOnce(Controller.SwapSound,AudioChannels.SFX);
        
        // Each node tweens to the other's position as it stood when its routine started, so the
        // two trade places.
        yield return StartCoroutine(Go.to(transform, EaseDuration, new GoTweenConfig().setEaseType(EaseType).position(SwapWith.transform.position)).waitForCompletion());

        DisableInput = false;
        yield break;
    }
}

[System.Serializable]
public class ValidEvaluationAngle{
    public float Angle;
    
    public ValidEvaluationAngle(float Angle){
        this.Angle = Angle;
    }
    
    public Vector3 Vector{
        get{
            // Rotates up about -z by Angle: 90 gives right (1,0,0) and 270 gives left.
            return Quaternion.AngleAxis(Angle,-1 * Vector3.forward) * Vector3.up;
        }
    }
    
    public float Distance(Collider collider){
        // Sine of the angle within a half turn, 0 for vertical and 1 for horizontal. Angle 90
        // gives 1, stretched to 1, so it returns the diagonal; Angle 30 gives 0.5, doubled to 1,
        // so it returns xsize.
        var portion = Mathf.Sin(Mathf.PI * (Angle % 180) / 180);
        var xsize = collider.bounds.size.x * collider.transform.localScale.x;
        var ysize = collider.bounds.size.y * collider.transform.localScale.y;
        var diag = Mathf.Sqrt(xsize * xsize + ysize * ysize);//to be used when the portion is exactly 0.5
        
        //stretch portion bewtween 0 and 1
        
        if(portion > 0.5f){
            portion = (portion - 0.5f) * 2;
            return Mathf.Lerp(ysize,diag,portion);
        }
        portion *= 2;
        return Mathf.Lerp(diag,xsize,portion);
    }
    
    public static ValidEvaluationAngle GetAngle(Vector3 Vector){
        Vector.Normalize();
        Vector.z = 0;
        var angle = Vector3.Angle(Vector3.up,Vector);
        // This z is -(v.x + 0.1), positive only when v.x < -0.1, and those leftward vectors map to
        // 360 minus the angle. Example: (-1,0) gives 90, then 270; (1,0) stays 90.
        var cross = Vector3.Cross(Vector3.up,Vector + Vector3.right*0.1f).z;
        
        //reassign angle if necessary
        if(angle < 180 && cross > 0)
            angle = 360 - angle;
        
        return new ValidEvaluationAngle(angle);
    }
}
