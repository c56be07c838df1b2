/*
 * Each frame, forces a landscape screen orientation that follows the physical device: portrait
 * maps to landscape left, and upside-down portrait maps to landscape right.
 */
using UnityEngine;


public class ScreenRotation : MonoBehaviour
{
    void Update()
    {
        // Face-up, face-down and unknown orientations match no branch, so the last screen
        // orientation is kept.
        if (Input.deviceOrientation == DeviceOrientation.Portrait)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else if (Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
        // For the five listed device model strings, the landscape mapping is swapped: a
        // LandscapeLeft device gives a LandscapeRight screen and the reverse. Other devices keep
        // the same side.
        if ((SystemInfo.deviceModel == "Amazon KFAPWA" || SystemInfo.deviceModel == "Amazon KFAPWI" || SystemInfo.deviceModel == "Amazon KFTHWA" || SystemInfo.deviceModel == "Amazon KFTHWI" || SystemInfo.deviceModel == "Amazon KFSOWI"))
        {
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }
            else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
        }
        else
        {
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }
        }
    }
}
