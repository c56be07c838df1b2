/*
 * On start, scales the attached camera's orthographic size, or otherwise the transform's local
 * scale, by ScaleBy when the platform matches ScaleIf. It deactivates the object when Disable is
 * set and the platform matches DisableIf.
 */
using UnityEngine;

public class OuyaManagement : MonoBehaviour
{
    public enum OuyaManagementSettings { IsOuya, IsNotOuya }
    public OuyaManagementSettings ScaleIf = OuyaManagementSettings.IsOuya;
    public float ScaleBy = 1.0f;
    public bool Disable = false;
    public OuyaManagementSettings DisableIf = OuyaManagementSettings.IsOuya;

    void Start()
    {
        if ((ScaleIf == OuyaManagementSettings.IsOuya && DBGlobal.DevicePlatform == DevicePlatform.Ouya) ||
            (ScaleIf == OuyaManagementSettings.IsNotOuya && DBGlobal.DevicePlatform != DevicePlatform.Ouya))
        {
            // A camera on the same object gets its view size scaled instead of the transform; a
            // size of 5 with ScaleBy 1.2 becomes 6.
            if (camera != null)
            {
                camera.orthographicSize *= ScaleBy;
            }
            else
            {
                this.transform.localScale *= ScaleBy;
            }
        }

        if ((DisableIf == OuyaManagementSettings.IsOuya && DBGlobal.DevicePlatform == DevicePlatform.Ouya) ||
            (DisableIf == OuyaManagementSettings.IsNotOuya && DBGlobal.DevicePlatform != DevicePlatform.Ouya))
        {
            if (Disable)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
