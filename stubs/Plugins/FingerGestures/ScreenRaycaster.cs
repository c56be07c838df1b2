// Stand-in for FingerGestures' ScreenRaycaster: finds the object under a screen point through its cameras, in order.
using UnityEngine;

public class ScreenRaycaster : MonoBehaviour
{
    public Camera[] Cameras = new Camera[0];
    public LayerMask IgnoreLayerMask;

    public bool Raycast(Vector2 screenPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        if (!enabled)
        {
            return false;
        }
        Camera[] cams = (Cameras == null || Cameras.Length == 0) ? new Camera[] { Camera.main } : Cameras;
        int mask = ~(int)IgnoreLayerMask;
        foreach (Camera cam in cams)
        {
            if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy)
            {
                continue;
            }
            Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask))
            {
                return true;
            }
        }
        return false;
    }
}
