using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Static helpers shared by the touch and drag scripts; every member is static and keeps no state
/// apart from the public static fields below.
/// </summary>
public class Utils  {
	public static Shader DefaultShader = Shader.Find("Sprite/Vertex Colored"); // default skin shader with some setting overrides

	public static Color ShaderColor = new Color(0.5f,0.5f,0.5f,1); // the default color for all skinned meches, kind of acts as an override (great for fading)
	/// <summary>
	/// Sentinel for "no position": every component is positive infinity, so compare against this
	/// field rather than testing for zero.
	/// </summary>
	public static Vector3 NullVector = Vector3.one * float.PositiveInfinity;
	/// <summary>
	/// Sentinel for "no color"; Color.white times infinity gives infinite components, which no real
	/// color reaches.
	/// </summary>
	public static Color NullColor = Color.white * float.PositiveInfinity; // a reference color with RGB=Infinity
	
	public static int ProcessIDShowHide = 1005; // the ProcessID for all HotSpots

	/// <summary>
	/// True only when the gesture's raycast hit landed on a collider; a touch on empty space gives
	/// false.
	/// </summary>
	public static bool GoodTouch(FGEvent message) { 
		return (message.Hit.collider != null); 
	} // did we hit a collidery thinger?

	public static bool InternetReachable() {
		return (Application.internetReachability != NetworkReachability.NotReachable);
	} // is the internet reachable?

	public static bool IsTouching() {
		return (Input.touchCount != 0 ||  Input.GetMouseButton(0)); 
	} // we're touching the screen!

	/// <summary>
	/// Both bounds are exclusive, so InBetween(2, 2, 5) is false and InBetween(3, 2, 5) is true.
	/// </summary>
	public static bool InBetween(float f, float min, float max) { 
		return (f> min && f<max); 
	} // a slightly more explicit way to state (min<f<max)

	public static float AngleRadians2D(Vector3 A, Vector3 B) { // Find the angle between 2 3d vectors in the X,Y plane
		// http://answers.unity3d.com/questions/23066/how-do-you-calculate-a-vector-3s-angle.html
		float dot = A.x * B.x + A.y * B.y;
		return Mathf.Acos(Mathf.Clamp(dot / (new Vector2(A.x, A.y).magnitude * new Vector2(B.x, B.y).magnitude), -1f, 1f));
	}

	public static bool IsGerman() {
		return (Application.systemLanguage == SystemLanguage.German);
	} // is german the system language? 

	public static bool IsFrench() {
		return (Application.systemLanguage == SystemLanguage.French); 
	} // is current system language french?

	public static bool IsSpanish() {
		return (Application.systemLanguage == SystemLanguage.Spanish);
	} // is current system language spanish?

	public static bool IsItalian() {
		return (Application.systemLanguage == SystemLanguage.Italian);
	} // is current system language italian?

	public static bool IsJapanese() {
		return (Application.systemLanguage == SystemLanguage.Japanese); 
	} // is current system language japanese?

	/// <summary>
	/// Checked in the order French, German, Japanese, Spanish; Italian is detected by IsItalian but
	/// has no extension here, so it falls back to defaultExtension.
	/// </summary>
	public static string LanguageExtension(string defaultExtension = "") {

		if(IsFrench()) { return "fr"; } 
		if(IsGerman()) { return "de"; } 
		if(IsJapanese()) { return "jp"; } 
		if(IsSpanish()) { return "es"; } 

		return defaultExtension; 
	} // return a "language extension" such as "fr" for french, used for tk2dSprites

	/// <summary>
	/// With target null every tween carrying this id is destroyed; otherwise only those whose
	/// target is that same object reference.
	/// </summary>
	public static void KillAllTweensWithID (int id, object target = null) { // as a way to quickly kill off tweens with a provided ID
		List<AbstractGoTween> tweens = Go.tweensWithId(id);
		
		if (tweens != null) {
			for (int i = 0; i < tweens.Count;i++) {
				//if no target is provided, or it's provided and does equal the tween's target, remove that tween.
                if (target == null || ((GoTween)tweens[i]).target == target)
                {
					tweens[i].destroy();
				}
			}
		}
	}

	/// <summary>
	/// A null parent counts as the ancestor of everything, and an object counts as its own
	/// ancestor.
	/// </summary>
	public static bool IsAncestor(GameObject parent, GameObject child) {

		if (parent == child || parent == null) { return true; }
		
		GameObject ancestor = (child.transform.parent == null) ? null : child.transform.parent.gameObject;

		// Walk up the hierarchy until reaching parent or running out of parents; ancestor ends equal to
		// parent only when it was found.
		while (ancestor != null && ancestor != parent) {
			if (ancestor.transform.parent != null) {
				ancestor = ancestor.transform.parent.gameObject;
			} else {
				ancestor = null;
			}
		}

		return(ancestor == parent);
	}

	// Asumes that this component's transform is not moving or rotating. Only a straight up
	// conversion of screen coordinates to world coordinates
	public static bool BoxCollide(GameObject go, ref Vector3 pos) {
		BoxCollider b = go.GetComponent<BoxCollider>();
		if (b == null) { return false; }
		
		float xmin = -b.size.x/2;
		float xmax = b.size.x/2;
		float ymin = -b.size.y/2;
		float ymax = b.size.y/2;

		//convert to world points
		Vector3 bl = go.transform.TransformPoint(xmin, ymin, 1);
		Vector3 tr = go.transform.TransformPoint(xmax, ymax, 1);

		xmin = bl.x;
		ymin = bl.y;

		xmax = tr.x;
		ymax = tr.y;

		//is this point inside the box?
		return (pos.x >= xmin && pos.y >= ymin && pos.x < xmax && pos.y < ymax); 
	}

	// checks if the box collider of two game objects overlap
	public static bool BoxCollideBoxes(GameObject go1, GameObject go2) {
		// An object is never reported as overlapping itself.
		if(go1 == go2) { return false; }
		Rect box1 = GetCollideBox(go1);
		Rect box2 = GetCollideBox(go2);
		// Separating-axis test on two axis-aligned rectangles; touching edges still count as
		// overlapping.
		return !(box2.xMin > box1.xMax || 
				 box2.xMax < box1.xMin || 
				 box2.yMin > box1.yMax ||
				 box2.yMax < box1.yMin);
	}

	//get the measurement of the game objects renderer's bounds... this includes all transforms
	public static Rect GetGameObjectBox(GameObject go) {
		return Rect.MinMaxRect(go.renderer.bounds.min.x,
						   go.renderer.bounds.min.y,
						   go.renderer.bounds.max.x,
						   go.renderer.bounds.max.y);            
	}

	/// <summary>
	/// Gets the collide box of a game object which includes the collider's center and it's transformation (descendants' transforms too surprisingly)
	/// ==
	/// Takes a gameobject and determines the box area equal to it's collider, also woah, awesome transformation!
	/// --
	/// Does not count for rotation though currently
	/// </summary>
	/// <returns>The collide box relative to the game object's collider</returns>
	/// <param name="go">Go.</param>
	public static Rect GetCollideBox(GameObject go) {
		BoxCollider c = go.GetComponent<BoxCollider>();
		
		float xmin = c.center.x - c.size.x/2;
		float xmax = c.center.x + c.size.x/2;
		float ymin = c.center.y - c.size.y/2;
		float ymax = c.center.y + c.size.y/2;

		//convert to world points
		Vector3 bl = go.transform.TransformPoint(xmin, ymin, 1);
		Vector3 tr = go.transform.TransformPoint(xmax, ymax, 1);

		//return a rectangle with max min... so we can test if rects overlap with static functions
		if(bl.x <= tr.x) {
			xmin = bl.x;
			xmax = tr.x;
		} else {
			xmin = tr.x;
			xmax = bl.x;
		}

		if(bl.y < tr.y) {
			ymin = bl.y;
			ymax = tr.y;
		} else {
			ymin = tr.y;
			ymax = bl.y;
		}

		//use the unity rect static function to be a little more explicit about the min max
		return Rect.MinMaxRect(xmin,ymin,xmax,ymax);
	}



	///
	///
	/// GENERIC C# FUNCTIONS
	/// 
	/// 

	// Utils.ShuffleList(Mylist)
	public static List<T> ShuffleList<T>(List<T> list) {
		// Knuth shuffle algorithm
		for (int i = 1; i < list.Count; i++)
		{
			int j = Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
		return list;
	}

	/// <summary>
	/// Returns 0..range-1; a range of zero or below gives an empty list.
	/// </summary>
	public static List<int> GetRange(int range) { 
		List<int> ints = new List<int>();
		for(int i = 0; i < range; i++) {
			ints.Add(i);	
		}
		return ints;
	}

	//ReadCSV 
	/// <summary>
	/// Reads the CS.
	/// </summary>
	/// <returns>The CS.</returns>
	/// <param name="PlatformCSV">Platform CS.</param>
	public static Dictionary<string, string[]> ReadCSV(TextAsset PlatformCSV) {
		Dictionary<string, string[]> Dict = new Dictionary<string, string[]>();
		
		if(PlatformCSV != null) {
			StringReader Reader = new StringReader(PlatformCSV.text);
			
			string Line = string.Empty;
			while((Line = Reader.ReadLine()) != null) {
				ArrayList Items = CSVParser.ParseLine(Line);
	
				if(Items.Count >= 2) {
					string Key = (string)Items[0];
					string[] Parameters = new string[Items.Count - 1];
	
					for(int i = 0; i < Parameters.Length; ++i) {
						Parameters[i] = (string)Items[i + 1];
					}
									
					// Dictionary.Add throws on a repeated key, so every first column must be
					// unique. A null asset gives an empty dictionary.
					Dict.Add(Key, Parameters);
				}
			}
		}
		
		return Dict;
	}

	// return current language. set in DBGlobal
	public static Languages_t GetLanguage() {
		if(DBGlobal.Exists == false)
			DBGlobal.LoadDBGlobal();

		if (DBGlobal.Settings.Localization) {
			if(IsFrench()) { return Languages_t.French; } 
			if(IsGerman()) { return Languages_t.German; } 
			if(IsJapanese()) { return Languages_t.Japanese; } 
			if(IsSpanish()) { return Languages_t.Spanish; } 
			return Languages_t.English;
		} else {
			return Languages_t.English;
		}
	}

	/// <summary>
	/// Renderer visibility is used when there is one; otherwise the object is visible if any
	/// FingerGestures camera sees its collider bounds or, without a collider, its pivot on screen.
	/// A positive result must still pass the ShowHide ancestor check.
	/// </summary>
	public static bool IsObjectVisible(GameObject Obj) {
		bool visible = false;
		if(Obj.renderer != null) {
			visible = Obj.renderer.isVisible;
		} else {
			for(int i = 0; i < FGSystem.cameras.Length; i++) {
				Camera Cam = FGSystem.cameras[i];
				if(Cam == null) { continue; }
				// The screen-point test covers only the pivot; the point is computed even when a
				// collider makes it unused.
				Vector3 screenPoint = Cam.WorldToScreenPoint(Obj.transform.position);
				
				Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Cam);
				if(Obj.collider != null) {
					if(GeometryUtility.TestPlanesAABB(planes, Obj.collider.bounds)) {
						visible = true;
					}
				} else {
					if (screenPoint.x >= 0 && screenPoint.x <= Screen.width && screenPoint.y >= 0 && screenPoint.y <= Screen.height) {
						visible = true;
					}
				}
			}
		}
		
		if(visible == true) {
			visible = IsAncestorShowHidesVisible(Obj);
		}
		return visible;
	}

	/// <summary>
	/// Walks from the object up to the root. Any hidden ShowHide makes the object invisible. With a
	/// current vignette set, the result becomes true only at the level where that vignette is
	/// reached, and the walk stops there.
	/// </summary>
	public static bool IsAncestorShowHidesVisible(GameObject Obj) {
		bool visible = true;
		Transform Ancestor = Obj.transform;

		ShowHide CurrentVignette = DBGameGlobal.GetGlobal("CurrentVignette") as ShowHide;

		while(Ancestor != null) {
			ShowHide ShowHideComp = Ancestor.GetComponent<ShowHide>();
			if(ShowHideComp != null && ShowHideComp.visible == false) { 
				return false; 
			} else {
				visible = (ShowHideComp != null) ? ShowHideComp.visible : visible;
				// With a vignette set, every level without that vignette resets visible to false,
				// so an object outside the vignette ends up invisible.
				visible = (CurrentVignette != null) ? ShowHideComp == CurrentVignette : visible;
			}

			Ancestor = Ancestor.parent;
			if(CurrentVignette != null && CurrentVignette == ShowHideComp) { break; }
		}
		return visible;
	}



	/// <summary>
	/// Maps an object onto another camera so it stays on the same screen pixel, keeping its own z.
	/// </summary>
	public static Vector3 GetObjectToCameraPosition(Transform Obj, Camera CurrentCamera, Camera NewCamera) {		
		Vector3 ScreenPoint = CurrentCamera.WorldToScreenPoint(Obj.position);
		Vector3 NewPosition = NewCamera.ScreenToWorldPoint(ScreenPoint);
		
		NewPosition.z = Obj.position.z;
		
		return NewPosition;
	}

	// Gets the Dragger-game object at Hit test.
	/// <returns>The Dragger-game object at the hit position.</returns>
	/// <param name="position">Position.</param>
	public static GameObject GetSelectionFromOffset(Vector3 position, Camera cam, Collider collider = null) {
		Vector3 newPos = DBGameGlobal.DraggerOffset + position;
		
		Ray ray = cam.ScreenPointToRay(newPos);
		RaycastHit hitInfo;

		if(collider != null) {
			if(collider.Raycast(ray, out hitInfo, 1000)) {
				return hitInfo.collider.gameObject;
			}
		} else {
			if(Physics.Raycast(ray, out hitInfo, 1000)) {
				return hitInfo.collider.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Builds a slash-separated path from the root, for example "Level/Room/Door". Sibling objects
	/// with the same names give the same path.
	/// </summary>
	public static string GetNameGUID(GameObject gameObject) {
		string guid = gameObject.name;
		while(gameObject.transform.parent != null) {
			gameObject = gameObject.transform.parent.gameObject;
			guid = gameObject.name + "/" + guid;
		}
		return guid;
	}

	public static void SetAllChildColliders(GameObject Obj, bool Value) {
		Collider[] Colliders = Obj.GetComponentsInChildren<Collider>();
		for(int i = 0; i < Colliders.Length; i++) {
			Colliders[i].enabled = Value;
		}
	}

	// switch the language extension on a tk2dSprite
	public static void SwitchSpriteExt(tk2dBaseSprite Sprite, string oldExt, string newExt) {
		string spriteName = Sprite.GetCurrentSpriteDef().name;
		if(oldExt == string.Empty) {
			spriteName = spriteName + newExt;
		} else {
			spriteName = spriteName.Replace(oldExt, newExt);
		}
		Sprite.spriteId = Sprite.GetSpriteIdByName(spriteName);
	}

	public static List<States_t> IntToStates(int[] unformattedList) {
		List<States_t> formattedList = new List<States_t>();
		
		if(unformattedList != null) {
			for (int i = 0; i < unformattedList.Length; i++) {
				formattedList.Add((States_t)unformattedList[i]);
			}
		}
		return formattedList;
	}
	
	public static int[] StatesToInt(List<States_t> states) {
        // An empty list gives null rather than an empty array, mirroring IntToStates, which treats
        // null as empty.
        int[] values = states.Count == 0 ? null : new int[states.Count];
		for (int i = 0; i < states.Count; i++) {
			values[i] = (int)states[i];	
		}
		return values;
	}

	public static List<Strings_t> IntToStrings(int[] unformattedList) {
		List<Strings_t> formattedList = new List<Strings_t>();
		
		if(unformattedList != null) {
			for (int i = 0; i < unformattedList.Length; i++) {
				formattedList.Add((Strings_t)unformattedList[i]);
			}
		}
		return formattedList;
	}
	
	public static int[] StringsToInt(List<Strings_t> strings) {
        int[] values = strings.Count == 0 ? null : new int[strings.Count];
		for (int i = 0; i < strings.Count; i++) {
			values[i] = (int)strings[i];	
		}
		return values;
	}

	// Fade a gameObject to either a color or clear it (fade it out). If it's already a tk2dSprite, you can just use another tk2dSprite
	public static void FadeColor(GameObject obj, Color color, float time) {
		tk2dBaseSprite sprite = obj.GetComponent<tk2dBaseSprite>();
		if(sprite != null) {
			Go.to(obj.GetComponent<tk2dBaseSprite>(), time, new GoTweenConfig().colorProp("color", color));
		} else {
			if(obj.renderer != null && obj.renderer.material.HasProperty("_Color")) {
				Go.to(obj.transform, time, new GoTweenConfig().materialColor((color == Color.white) ? ShaderColor : color));
			} else {
				obj.SetActive (color != Color.clear);
			}
		}
	}

	/// <summary>
	/// Vowels are A, E, I, O and U only; an empty string gives false.
	/// </summary>
	public static bool StartsWithVowel(string ToTest) {
		ToTest = ToTest.ToUpper();
		return(ToTest.StartsWith("A") || ToTest.StartsWith("E") || ToTest.StartsWith("I") || ToTest.StartsWith("O") || ToTest.StartsWith("U"));
	}

	public static float GetFrameDuration(tk2dSpriteAnimationClip Clip) {
		// This is the length of the whole clip, not of one frame: 12 frames at 24 fps gives 0.5
		// seconds.
		return Clip.frames.Length / Clip.fps;
	}

	// Get an angle in the range 0 - 360 from a 2D vector, because you need it like that for some reason
	public static float GetAngleFromVector(Vector3 vector) {
		if (vector == Vector3.zero) { return 0; }

		float angle = Vector3.Angle(vector.normalized, Vector3.up); // outputs values between 0-180;
		float angleBetweenX = Vector3.Angle(vector.normalized, Vector3.right); // which angle between x?
		
		if(angleBetweenX > 90) { // modify the angle to be 360, in the range > 90 deg (half circle)
			angle = 360 - angle;
		}
		
		// Keeps the result below 360.
		if(angle >= 360) {
			angle = angle - 360;
		}
		return angle;
	}
}


[System.Serializable]
// Multi lingual string that will work with our database system... we can test if an object is a LocalizableString and then use it's key[SystemLanguage]
// DOES NOT WORK WITH the way we are handling things in teh data base because languages are handled in l18n files
public class LocalizedStringCollection {
    public string en;
    public string es;
    public string de;
    public string fr;
    public string jp;
	public LocalizedStringCollection(string en = "", string es = "", string de = "", string fr = "", string jp = "") {
        this.en = en;
        this.es = es;
        this.de = de;
        this.fr = fr;
        this.jp = jp;
	}
	public string localized {
		get {
			if(Utils.IsFrench()) { return this.fr; } 
			if(Utils.IsGerman()) { return this.de;  } 
			if(Utils.IsJapanese()) { return this.jp;  } 
			if(Utils.IsSpanish()) { return this.es;  } 

			return this.en;
		}
	}
}
