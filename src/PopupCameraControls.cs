/*
 * Fades a popup layer over the game view by sending rendering into two render textures shown on
 * planes in front of the UI camera. During a fade, this object's camera draws into
 * renderTexturePopup and Camera.main draws into renderTextureBlur. The Go.to calls drive each
 * plane's material alpha between 0 and 1, and FGSystem.enable stays false throughout. Start must
 * run first because it creates the textures and assigns the materials. Awake registers the
 * component in DBGameGlobal, which the static FadeIn and FadeOut reach through instance.
 */
using UnityEngine;
using System.Collections;

public class PopupCameraControls : MonoBehaviour
{
	public RenderTexture renderTexturePopup;
	public Material renderMaterialPopup;
	public GameObject renderPlanePopup;

	public RenderTexture renderTextureBlur;
	public Material renderMaterialBlur;
	public GameObject renderPlaneBlur;

	public float orthoSize = 0f;

    public static PopupCameraControls instance
    {
        get {
            return DBGameGlobal.popupCameraControls;
        }
    }

	public Vector2 screenSize
	{
		// The UI camera's view in world units: height is twice orthographicSize and width is
		// aspect times that. Size 384 at aspect 4:3 gives 1024x768, used both as texture pixels
		// and as plane scale.
		get { return new Vector2(CameraControls.uiCamera.aspect * CameraControls.uiCamera.orthographicSize*2f, CameraControls.uiCamera.orthographicSize*2f); }
	}

	void Awake()
	{
		DBGameGlobal.popupCameraControls = this;
	}

	void Start()
	{
		orthoSize = CameraControls.uiCamera.orthographicSize;

		if (renderTexturePopup == null)
		{
			// Built only when none is assigned in the Inspector, with 24-bit depth, no mipmaps and
			// clamped edges.
			renderTexturePopup = new RenderTexture((int)screenSize.x, (int)screenSize.y, 24, RenderTextureFormat.ARGB32);
			renderTexturePopup.useMipMap = false;
			renderTexturePopup.wrapMode = TextureWrapMode.Clamp;
			renderTexturePopup.Create();
		}
		if (renderTextureBlur == null)
		{
			renderTextureBlur = new RenderTexture((int)screenSize.x, (int)screenSize.y, 24, RenderTextureFormat.ARGB32);
			renderTextureBlur.useMipMap = false;
			renderTextureBlur.wrapMode = TextureWrapMode.Clamp;
			renderTextureBlur.Create();
		}

		camera.enabled = false;
		camera.targetTexture = null;

		renderPlanePopup.renderer.material = renderMaterialPopup;
		// The popup plane sits 2 units short of the far clip plane and the blur plane 1 unit
		// short, so the popup plane is the nearer of the two to the UI camera.
		renderPlanePopup.transform.position = CameraControls.uiCamera.transform.position + Vector3.forward * (CameraControls.uiCamera.farClipPlane-2f);
		renderPlanePopup.SetActive(false);

		renderPlaneBlur.renderer.material = renderMaterialBlur;
		renderPlaneBlur.transform.position = CameraControls.uiCamera.transform.position + Vector3.forward * (CameraControls.uiCamera.farClipPlane-1f);
		renderPlaneBlur.SetActive(false);

		renderMaterialPopup.mainTexture = renderTexturePopup;
		// Both materials start fully transparent, so the planes show nothing until a fade raises
		// alpha.
		renderMaterialPopup.color = new Color(0.5f,0.5f,0.5f,0f);
		renderMaterialBlur.mainTexture = renderTextureBlur;
		renderMaterialBlur.color = new Color(0.5f,0.5f,0.5f,0f);
	}

	void OnDisable()
	{
		renderTexturePopup.Release();
		renderTextureBlur.Release();

		// Clears the registration only if it still points here.
		if (DBGameGlobal.popupCameraControls == this)
			DBGameGlobal.popupCameraControls = null;
	}

	void OnSceneLoad()
	{

	}

	static public void FadeIn(float duration = 1f)
	{
		instance.FadeInCamera(duration);
	}

	public void FadeInCamera(float duration = 1f)
	{
		StartCoroutine(FadeInCameraRoutine(duration));
	}

	public IEnumerator FadeInCameraRoutine(float duration = 1f)
	{
		// Gesture input stays off for the whole fade and is restored only at the end.
		FGSystem.enable = false;
		camera.orthographicSize = orthoSize;
		camera.targetTexture = renderTexturePopup;
		camera.clearFlags = CameraClearFlags.Color;
		camera.enabled = true;
		Camera.main.targetTexture = renderTextureBlur;

		renderMaterialPopup.color = new Color(0.5f,0.5f,0.5f,0f);
		renderMaterialBlur.color = new Color(0.5f,0.5f,0.5f,0f);
		renderPlanePopup.transform.localScale = new Vector3(screenSize.x, screenSize.y, 1f);
		renderPlanePopup.SetActive(true);
		renderPlaneBlur.transform.localScale = new Vector3(screenSize.x, screenSize.y, 1f);
		renderPlaneBlur.SetActive(true);
		renderPlaneBlur.renderer.material.color = new Color(0.5f,0.5f,0.5f,0f);

		Go.to(renderPlanePopup.transform, duration, new GoTweenConfig().materialColor(new Color(0.5f,0.5f,0.5f,1f), GoMaterialColorType.MainColor));
		// The coroutine waits only on the blur plane's Go.to; both calls get the same duration and
		// a target alpha of 1.
		yield return StartCoroutine(Go.to(renderPlaneBlur.transform, duration, new GoTweenConfig().materialColor(new Color(0.5f,0.5f,0.5f,1f), GoMaterialColorType.MainColor)).waitForCompletion());

		// After the fade this camera draws straight to the screen, clearing only depth. The blur
		// plane is moved in front of the main camera and sized to its view, and keeps the last
		// frame written to renderTextureBlur.
		camera.targetTexture = null;
		renderPlanePopup.SetActive(false);
		camera.clearFlags = CameraClearFlags.Depth;
		Camera.main.targetTexture = null;
		renderPlaneBlur.transform.position = Camera.main.transform.position + Vector3.forward;
		renderPlaneBlur.transform.localScale = new Vector3(Camera.main.aspect * Camera.main.orthographicSize * 2f, Camera.main.orthographicSize * 2f, 1f);

		FGSystem.enable = true;
	}

	static public void FadeOut(float duration = 1f)
	{
		instance.FadeOutCamera(duration);
	}

	public void FadeOutCamera(float duration = 1f)
	{
		StartCoroutine(FadeOutCameraRoutine(duration));
	}

	public IEnumerator FadeOutCameraRoutine(float duration = 1f)
	{
		FGSystem.enable = false;
		camera.orthographicSize = orthoSize;
		camera.targetTexture = renderTexturePopup;
		camera.clearFlags = CameraClearFlags.Color;

		renderMaterialPopup.color = new Color(0.5f,0.5f,0.5f,1f);
		renderPlanePopup.transform.localScale = new Vector3(screenSize.x, screenSize.y, 1f);
		renderPlanePopup.SetActive(true);
		// Moves the blur plane back near the UI camera's far clip, undoing where
		// FadeInCameraRoutine left it.
		renderPlaneBlur.transform.position = CameraControls.uiCamera.transform.position + Vector3.forward * (CameraControls.uiCamera.farClipPlane-1f);
		renderPlaneBlur.transform.localScale = new Vector3(screenSize.x, screenSize.y, 1f);

		Camera.main.targetTexture = renderTextureBlur;

		Go.to(renderPlanePopup.transform, duration, new GoTweenConfig().materialColor(new Color(0.5f,0.5f,0.5f,0f), GoMaterialColorType.MainColor));
		yield return StartCoroutine(Go.to(renderPlaneBlur.transform, duration, new GoTweenConfig().materialColor(new Color(0.5f,0.5f,0.5f,0f), GoMaterialColorType.MainColor)).waitForCompletion());

		// Once alpha reaches 0, everything FadeInCameraRoutine switched on is turned off, and both
		// cameras render to the screen again.
		renderPlaneBlur.renderer.material.color = Color.clear;
		camera.targetTexture = null;
		renderPlanePopup.SetActive(false);
		camera.enabled = false;
		camera.clearFlags = CameraClearFlags.Depth;
		renderPlaneBlur.SetActive(false);
		Camera.main.targetTexture = null;

		FGSystem.enable = true;
	}
}
