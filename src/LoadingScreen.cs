/*
 * A loading overlay with its own camera. Show builds that camera on first use, drawn above the
 * others and clearing only depth. Hide disables the camera once the hide reveal has run.
 * OnComplete, set in Start as the ActionsOnHide target, destroys the camera and reconfigures
 * cameras.
 */
using UnityEngine;

public class LoadingScreen : ShowHide 
{
	public GameObject Background = null;
    private Camera _AttachedCamera;
    
    /// <summary>
    /// GlobalSceneController waits this long before moving past its Loading stage.
    /// </summary>
    public float Duration {get { return showProperties.revealDuration; } }
    
    void Start()
    {
        transform.position = HidePos;
        ActionsOnHide.reflectTo = this;
        ActionsOnHide.methodName = "OnComplete";
    }
    
    public override void Show()
    {
        if (_AttachedCamera == null)
        {
            GameObject cameraObject = new GameObject("LoadingCamera");
            cameraObject.transform.parent = transform.parent;
            cameraObject.transform.position = ShowPos - Vector3.forward;
            cameraObject.AddComponent<Camera>();
            _AttachedCamera = cameraObject.camera;
            _AttachedCamera.depth = 100;
            _AttachedCamera.clearFlags = CameraClearFlags.Depth;
            _AttachedCamera.orthographic = true;
            if (Background != null)
            {
                // Orthographic size is half the visible height, so a 10-unit-tall background gives
                // 5 and fills the view vertically.
                _AttachedCamera.orthographicSize = Background.renderer.bounds.size.y * 0.5f;
            }
            else if (Camera.main != null)
            {
                _AttachedCamera.orthographicSize = Camera.main.orthographicSize;
            }
        }
        else
        {
            _AttachedCamera.enabled = true;
            // Cancels a DisableCamera still pending from an earlier Hide, so a quick re-show keeps
            // the camera on.
            CancelInvoke();
        }
        
        Show(true, true);
    }
    
    public override void Hide()
    {
        CancelInvoke();
        Invoke("DisableCamera", hideProperties.revealDuration);
        Hide(true, true);
    }
    
    private void DisableCamera()
    {
        if (_AttachedCamera != null)
        {
            _AttachedCamera.enabled = false;
        }
    }
    
    public void OnComplete()
    {
        if (_AttachedCamera != null)
        {
            DestroyImmediate(_AttachedCamera.gameObject);
            _AttachedCamera = null;
            FGSystem.SetupCameras();
        }
    }
}
