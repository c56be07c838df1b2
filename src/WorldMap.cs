/*
 * Keeps the map camera inside the renderer's bounds and within a zoom range, and picks random
 * points on the map. On the first Update or GetRandomCoord, it samples the alpha mask every 8
 * pixels and keeps positions whose red channel is above zero. It also sets the zoom range from the
 * camera's starting size down to half of it. Chosen points can be removed so they are not picked
 * again, and are converted from mask pixels to world positions across the renderer. MoveToPosition
 * tweens the camera properties through their clamping setters.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour {
	private List<Vector2> Coords = new List<Vector2>();
	private List<Vector2> UsedCoords = new List<Vector2>();

	
	public Vector3 CameraPos
	{
		get { return MapCamera.transform.position; }
		set { MapCamera.transform.position = ConstrainToMoveArea(value); }
	}
	
	public float CameraSize
	{
		get { return MapCamera.orthographicSize; }
		set { MapCamera.orthographicSize = ConstrainToZoomArea(value); }
	}
	
	public Texture2D AlphaMask;
	public Camera MapCamera;
	
	private float MinOrtho;
	private float MaxOrtho;
	
	private bool Init = false;
	
	void Initialize() {
		for(int x = 0;x < AlphaMask.width;x+=8) {
            for (int y = 0; y < AlphaMask.height; y += 8)
            {
                if (AlphaMask.GetPixel(x, y).r > 0.0f)
                {
                    Coords.Add(new Vector2(x, y));
                }
            }
		}
		Init = true;
		MaxOrtho = MapCamera.orthographicSize;
		MinOrtho = MaxOrtho * 0.5f;
	}
	
	void Update () {
		if (!Init)
		{
			Initialize();
		}
		MapCamera.transform.position = ConstrainToMoveArea(MapCamera.transform.position);
		MapCamera.orthographicSize = ConstrainToZoomArea(MapCamera.orthographicSize);
	}
	
	public Vector3 GetRandomCoord(bool SetUsed) {
        if (!Init)
        {
            Initialize();
        }

		// Coords must be non-empty, or this indexing fails.
		Vector2 coord = Coords[Random.Range(0, Coords.Count)];
		if( SetUsed ) {
			Coords.Remove( coord );
			UsedCoords.Add( coord );
		}
		Vector3 position = new Vector3(coord.x, coord.y, -1);
		// For example, pixel 256 on a 512-wide mask with 10-unit bounds gives 0.5, then 5, then 0
		// relative to the centre.
		position.x /= AlphaMask.width;
		position.y /= AlphaMask.height;
		position.x *= renderer.bounds.size.x;
		position.x -= renderer.bounds.size.x / 2f;
		position.y *= renderer.bounds.size.y;
		position.y -= renderer.bounds.size.y / 2f;
		position += renderer.bounds.center;
		return position;
	}

	public void MoveToPosition(Vector3 Coord) {
		float ZoomLvl = CameraSize;
		// The target is clamped at minimum zoom, where the view is smallest and can move furthest,
		// because the tween ends at that size.
		CameraSize = MinOrtho;
		Coord = ConstrainToMoveArea(Coord);
		CameraSize = ZoomLvl;
		Coord.z = CameraPos.z;
		
		Go.killAllTweensWithTarget(this);
		Go.to(this, 0.75f, new GoTweenConfig().floatProp("CameraSize", MinOrtho).vector3Prop("CameraPos", Coord).setEaseType(GoEaseType.CubicOut));				
	}
	
	public void LoadADungeon(int Dungeon_ID) {
		QuestLoader.CurrentQuestID = Dungeon_ID;
		
		GlobalSceneController.ChangeScene("QuestLoader", string.Empty);
	}
	
	public float ConstrainToZoomArea(float f) {
		return Mathf.Clamp(f, MinOrtho, MaxOrtho);
	}
	
	public Vector3 ConstrainToMoveArea(Vector3 p) {
		if(renderer != null) {
			Vector3 Min = renderer.bounds.min;
			Vector3 Max = renderer.bounds.max;

			float halfHeight = MapCamera.orthographicSize;
			float halfWidth = MapCamera.aspect * halfHeight;
			// Clamping by half the view size keeps the view inside the bounds, with 0.1 units of
			// slack past each edge.
			p.x = Mathf.Clamp(p.x, Min.x + halfWidth - 0.1f, Max.x - halfWidth + 0.1f);
			p.y = Mathf.Clamp(p.y, Min.y + halfHeight - 0.1f, Max.y - halfHeight + 0.1f);
		}
		
		return p;
	}
}
