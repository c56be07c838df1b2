// Stand-in for the OUYA SDK's OuyaExampleCommon controller helpers: the controller's buttons are the engine's
// joystick buttons, in KeyEnum order (BUTTON_O is JoystickButton0 ... BUTTON_DPAD_RIGHT JoystickButton11); the stick
// rests at 0.
using UnityEngine;

public static class OuyaExampleCommon
{
    public static bool GetButtonDown(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player = OuyaSDK.OuyaPlayer.player01)
    {
        return key < OuyaSDK.KeyEnum.AXIS_LS_X && Input.GetKeyDown(KeyCode.JoystickButton0 + (int)key);
    }

    public static bool GetButtonUp(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player = OuyaSDK.OuyaPlayer.player01)
    {
        return key < OuyaSDK.KeyEnum.AXIS_LS_X && Input.GetKeyUp(KeyCode.JoystickButton0 + (int)key);
    }

    public static float GetAxis(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player = OuyaSDK.OuyaPlayer.player01)
    {
        return 0f;
    }
}
