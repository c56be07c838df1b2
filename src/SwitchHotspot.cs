/*
 * A switch flipped by horizontal drag: drag begin records the hit point and drag end compares x,
 * so moving right by more than xInputDelta turns it on and moving left turns it off, each running
 * its action.
 */
using System;
using UnityEngine;

public class SwitchHotspot : HotSpot
{
    public bool switchState;
    public ActionOnHelper onSwitch;
    public ActionOnHelper offSwitch;
    public SwitchType switchType;
    public float xInputDelta = 20f;
    Vector3 origPos = Vector3.zero;

    public override void OnInput(FGEvent message)
    {
        if(message.type == FGEvent.Type.OnDragBegin)
        {
            OnDragBegin(message);
        }

        if(message.type == FGEvent.Type.OnDragEnd)
        {
            OnDragEnd(message);
        }
    }

    public void OnDragBegin(FGEvent message)
    {
        origPos = message.Hit.point;
    }

    public void OnDragEnd(FGEvent message)
    {
        SwitchProcedure(message);
    }

    public void SwitchProcedure(FGEvent message)
    {
        if(message.type == FGEvent.Type.OnDragEnd)
        {
            // Zero means no recorded start, since each switch resets it; a drag that began exactly
            // at the origin is ignored too.
            if(origPos != Vector3.zero)
            {
                // Begin at x 100 and end at x 130 with delta 20 gives -30, below -20, so the
                // switch turns on.
                if( (origPos-message.Hit.point).x < -xInputDelta)
                {
                    OnSwitch();
                }

                if( (origPos-message.Hit.point ).x > xInputDelta)
                {
                    OffSwitch();
                }
            }
        }
    }

    private void OnSwitch()
    {
        switchState = true;
        origPos = Vector3.zero;
        onSwitch.RunAction(gameObject, null);
    }

    private void OffSwitch()
    {
        switchState = false;
        origPos = Vector3.zero;
        offSwitch.RunAction(gameObject, null);
    }
}
