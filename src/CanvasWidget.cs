using UnityEngine;

/// <summary>
/// Canvas widget. A plane divided into a fine mesh, with a camera texture on top, where the camera is zoomed in to a relatively small portion of the larger space. 
/// </summary>
public class CanvasWidget : HotSpot {

	/// <summary>
	/// The brush only paints when brushType is Square; other types leave pixelCoords set and
	/// draw nothing.
	/// </summary>
	public CanvasBrushType brushType;	// 0 = Square, plain and simple
	public bool invert;	// true = '1' value, punches holes in texture. false = '0' value, the default one.

	public int brushRadius = 3; // determines how many pixels from center of touch to draw
	public int updateFrameRate = 5;

	public Vector2 texSize = Vector2.one * 128f;
	
	Texture2D tex;	// use this texture to define the values of the pixels. (alpha = black/white division)
	bool dirty; 
	int frameCount;

	Color color = Color.clear;

	Vector2 pixelCoords = Vector3.zero;

	void Awake() {
		// This field sets the color painted by strokes; the texture starts at the opposite value,
		// white unless invert is set.
		if(invert) { color = Color.white; }
		
		tex = new Texture2D((int)texSize.x, (int)texSize.y, TextureFormat.ARGB32, false);
		renderer.material.SetTexture("_AlphaTex", tex);
		for(int i = 0; i < tex.height; i++) {
			for(int j = 0; j < tex.width; j++) {
				Color startColor = (!invert) ? Color.white : Color.clear;
				tex.SetPixel(j,i, startColor); 
			}
		}
		tex.Apply();
	}

	public override bool SecondaryClickAction (FGEvent message)
	{
		Vector3 location = message.Hit.point;

		Vector3 textureSpace = transform.InverseTransformPoint(location);
		// Assumes a unit quad centred on its pivot, so local -0.5..0.5 maps to 0..1.
		Vector2 normalizedTextureSpace = new Vector2(textureSpace.x + 0.5f, textureSpace.y + 0.5f);
		if(0 < normalizedTextureSpace.x && normalizedTextureSpace.x < 1 && 0 < normalizedTextureSpace.y && normalizedTextureSpace.y < 1) {
			if(texSize == Vector2.zero) {
				texSize = new Vector2(tex.width, tex.height);
			}
			// The stroke is only stored here and then painted in Update, so at most one point per
			// frame is painted.
			pixelCoords = new Vector2(normalizedTextureSpace.x * texSize.x, normalizedTextureSpace.y * texSize.y);	
		}
		return true;
	}

	void Update() {
		// Zero means nothing pending, so a touch landing exactly on pixel (0,0) is ignored.
		if(pixelCoords != Vector2.zero) {
			if(brushType == CanvasBrushType.Square) {
				for(int i = (int)(pixelCoords.x - brushRadius); i < pixelCoords.x + brushRadius; i++) {
					for(int j = (int)(pixelCoords.y - brushRadius); j < pixelCoords.y + brushRadius; j++) {
						// The lower bound is exclusive, so row 0 and column 0 are never painted.
						if(0 < i && i < texSize.x && 0 < j && j < texSize.y) {
							tex.SetPixel(i, j, color);
							// Apply uploads the whole texture for every pixel painted; with radius
							// 3 that means up to 36 uploads per stroke.
							tex.Apply(false);
							if(dirty == false) {
								dirty = true;
								frameCount = 5;
							}
						}
					}
				}

				pixelCoords = Vector3.zero;
			}
		}

		// every couple of frames, make sure we're updating the texture.
		if(dirty) {
			if(frameCount <= 0) {
				dirty = false;
			} else {
				frameCount--;
			}
		}
	}
}
