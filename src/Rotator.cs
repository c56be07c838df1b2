/*
 * Turns a GameObject's local Euler angles in NumSteps equal steps from origRotation, captured in
 * Start, toward Final. Step k sits at origRotation + k/NumSteps*(Final - origRotation). Rotate
 * advances one step, RotateTo jumps directly, and RotateToTime and RandomRotate set up a timed
 * target. While bRotating is set, Update interpolates from startRot to endRot. On finishing it
 * snaps to endRot and runs ActionsAfter when m_bRunActions is set; Rotate also runs ActionsBefore.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public float duration;
	public string objGUID = System.Guid.NewGuid().ToString();
	
	public ActionOnHelper ActionsBefore;
	public ActionOnHelper ActionsAfter;

	public int NumSteps;
	
	public Vector3 Final;
	
	public bool Loop;

	public Vector3 origRotation;


	private float startTime;
    private float endTime;
	public int currentStep;
	private Vector3 startRot;
	private Vector3 endRot;
	public bool bRotating;
    private bool m_bRunActions = true;

	public float RandomDuration = 3f;
	private System.Random Rand = new System.Random();
	
	// Use this for initialization
	void Start ()
	{
		origRotation = gameObject.transform.localEulerAngles;


		// Applies a step set before Start. For example, currentStep 2 of 4, origRotation 0 and
		// Final (0,0,180) give z = 90.
		if (currentStep != 0)
		{
			float step = ((float)currentStep / (float)NumSteps);
			
			gameObject.transform.localEulerAngles = origRotation + (step * (Final - origRotation));

		}
	}

    
    public void RandomRotate()
    {
        startTime = Time.time;
        endTime = Time.time + RandomDuration;

        startRot = gameObject.transform.localEulerAngles;

        // The z turn of a single step from origRotation is multiplied by a random count of 15 to
        // 19, since the upper bound of Next is exclusive.
        float step = (1f / (float)NumSteps);
        endRot = origRotation + (step * (Final - origRotation));   

        float endZ = endRot.z;
        
        //Should be enough to keep it spinning
        int randJump = Rand.Next(15, 20);
        
        // For example, randJump 17 with NumSteps 4 gives currentStep 1.
        currentStep = (randJump % NumSteps);
        
        // Only z is multiplied; x and y keep the single step. With origRotation.z 0, Final.z 360,
        // NumSteps 4 and randJump 17, one step is 90 and endZ becomes 1530.
        endZ = origRotation.z + (endZ - origRotation.z) * randJump;
        
        endRot.z = endZ;

        // RandomRotate does not check bRotating and leaves m_bRunActions at its last value.
        bRotating = true;
    }

    public void RotateTo(int step )
    {
        currentStep = step;
        float stepFraction = ((float)currentStep / (float)NumSteps);
        // This applies instantly and runs no actions. A timed rotation that is still running
        // overwrites it on its next Update.
        gameObject.transform.localEulerAngles = origRotation + (stepFraction * (Final - origRotation));
    }

    public void RotateToTime(int step, float duration, bool bRunActions = true)
    {
        if (bRotating)
            return;

        m_bRunActions = bRunActions;

        // The start is computed from the old currentStep, not read from the transform.
        float startstep = ((float)currentStep / (float)NumSteps);
        startRot = origRotation + (startstep * (Final - origRotation)); 

        //Need a step to know what to rotate to
        currentStep = step;
        
        float endStep = ((float)currentStep / (float)NumSteps);
        
        endRot = origRotation + (endStep * (Final - origRotation));   
        
        startTime = Time.time;
        // A duration of 0 finishes on the next Update, since Time.time is already at endTime.
        // ActionsBefore is never run from here.
        endTime = Time.time + duration;

        bRotating = true;
    } 

    public void Rotate()
    {
        Rotate(true);
    }

	public void Rotate(bool bRunActions)
	{
		// With Loop on, a finished rotator wraps to step 0 and this call moves it to step 1. With
		// Loop off, calls past the last step return.
		if (currentStep >= NumSteps && Loop)
		{
			currentStep = 0;	
		}

		if (bRotating || currentStep >= NumSteps)
			return;

        m_bRunActions = bRunActions;

        startTime = Time.time;
        endTime = Time.time + duration;

		currentStep++;

		startRot = gameObject.transform.localEulerAngles;

        float step = ((float)currentStep / (float)NumSteps);
        float prevStep = ((float)(currentStep - 1) / (float)NumSteps);
        startRot = origRotation + (prevStep * (Final - origRotation));
        endRot = origRotation + (step * (Final - origRotation));

        if (m_bRunActions && ActionsBefore != null)
        {
            ActionsBefore.RunAction(this.gameObject, null);
        }
        
        // A duration of 0 or less applies endRot at once and runs both action sets in this call,
        // without setting bRotating.
        if (duration <= 0)
        {
            gameObject.transform.localEulerAngles = endRot;
            if (m_bRunActions && ActionsAfter != null)
            {
                ActionsAfter.RunAction(this.gameObject, null);
            }
        }
        else
        {
            bRotating = true;
        }

	}

    public bool IsRotating()
    {
        return bRotating;
    }

    public void FinishRotation()
    {
        // FinishRotation does nothing unless a timed rotation is running.
        if (bRotating)
        {
            gameObject.transform.localEulerAngles = endRot;
            bRotating = false;
            if ( m_bRunActions && ActionsAfter != null)
            {
                ActionsAfter.RunAction(this.gameObject, null);
            }
        }
    }

	// Update is called once per frame
	void Update () 
	{
		if (bRotating)
		{
            if (Time.time >= endTime)
			{
				gameObject.transform.localEulerAngles = endRot;
				bRotating = false;
                if (m_bRunActions && ActionsAfter != null)
                {
                    ActionsAfter.RunAction(this.gameObject, null);
                }
            }
			else 
			{   
                // lerp goes from 0 to 1. For example, with duration 2, half a second in gives
                // 0.25. Each Euler component is interpolated linearly, so z going from 350 to 10
                // passes through 180.
                float lerp = (Time.time - startTime) / (endTime - startTime);
                Vector3 trueDest = startRot;

                trueDest.x += lerp * (endRot.x - startRot.x);
                trueDest.y += lerp * (endRot.y - startRot.y);
                trueDest.z += lerp * (endRot.z - startRot.z);
			
				gameObject.transform.localRotation = Quaternion.Euler(trueDest);
			}
		}	
	}
}
