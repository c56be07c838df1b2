// Stand-in for the OUYA SDK's OuyaExampleCommon controller helpers: a plain stand-in. No OUYA controller is attached
// to this machine, so no button is ever down or up and every axis rests at 0.
public static class OuyaExampleCommon
{
    public static bool GetButtonDown(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player = OuyaSDK.OuyaPlayer.player01)
    {
        return false;
    }

    public static bool GetButtonUp(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player = OuyaSDK.OuyaPlayer.player01)
    {
        return false;
    }

    public static float GetAxis(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player = OuyaSDK.OuyaPlayer.player01)
    {
        return 0f;
    }
}
