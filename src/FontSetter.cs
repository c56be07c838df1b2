/*
 * Swaps the font of every tk2dTextMesh found in the loaded scenes to a small, default or hd
 * variant chosen by screen width, then rescales the mesh so the text keeps its on-screen size.
 * Variant names come from the font asset name with data removed and _sm or _hd added or removed,
 * and the assets load from Resources under Fonts/ plus the base name. The scale factor is the old
 * font's size divided by the new one's, both parsed from the size= attribute of the matching
 * definition text assets. Meshes that carry SetTextWithSceneItem have their text fetched again
 * afterwards.
 */
using UnityEngine;

public class FontSetter : MonoBehaviour
{
	public static string hd = "_hd";
	public static string sm = "_sm";
	public static string jp = "_jp";
	
	/// <summary>
	/// Widths up to 600 pixels pick _sm, widths of 1600 or more pick _hd, and widths in between
	/// keep whatever variant the font already has.
	/// </summary>
	static int minimumScreenThreshold = 600;
	static int maximumScreenThreshold = 1600;

	void Start()
	{
		SetFonts();
	}

	public static void SetFonts()
	{
	Debug.Log ("SETTING THE FONTS");
		tk2dTextMesh[] textMeshes = FindObjectsOfType(typeof(tk2dTextMesh)) as tk2dTextMesh[];
		
		foreach(tk2dTextMesh textMesh in textMeshes)
		{
			if(textMesh.font == null || textMesh.tag == "IgnoreFontChange")
				continue;
			
			string fontName = textMesh.font.name.Replace("data", string.Empty);
			
			//If this is small...
			if(Screen.width <= minimumScreenThreshold)
			{
				// At width 480, Title becomes Title_sm, but Title_hd becomes plain Title. An hd
				// font steps down to the default variant, not to sm.
				if(IdentifyFontSize(fontName) == string.Empty)
					fontName +=sm;
				if(IdentifyFontSize(fontName) == hd)
					fontName = fontName.Replace(hd, string.Empty);
			}
			else if(maximumScreenThreshold <= Screen.width)
			{
				// Mirror of the small case: Title becomes Title_hd and Title_sm becomes plain
				// Title.
				if(IdentifyFontSize(fontName) == string.Empty)
					fontName +=hd;
				if(IdentifyFontSize(fontName) == sm)
					fontName = fontName.Replace(sm, string.Empty);
					
			}
			
			fontName = fontName + "data";
			
			if(textMesh.font.name != fontName)
			{
				tk2dFontData font = Resources.Load("Fonts/" + FontFolderName(fontName) + "/" + fontName , typeof(tk2dFontData)) as tk2dFontData;
			
				if(font!=null)
				{
					
					TextAsset oldFontDef = Resources.Load("Fonts/" + FontFolderName(textMesh.font.name) + "/" + textMesh.font.name.Replace("data", string.Empty), typeof(TextAsset)) as TextAsset;
					
					TextAsset newFontDef = Resources.Load("Fonts/" + FontFolderName(fontName) + "/" + fontName.Replace("data", string.Empty), typeof(TextAsset)) as TextAsset;
					

					// An old size of 32 and a new size of 64 give 0.5, which halves the scale so
					// the larger bitmap renders at the same size.
					float scaleRatio = GetFontSizeFromDefString(oldFontDef.text)/GetFontSizeFromDefString(newFontDef.text);
					
					textMesh.font = font;
					
					
					textMesh.scale = scaleRatio * textMesh.scale;
					
					textMesh.useGradient = true;
					textMesh.Commit(); 
					
					
				}
			}	
			
			SetTextWithSceneItem setText = textMesh.GetComponent<SetTextWithSceneItem>();
			if(setText!=null)
			{
				setText.GetTheString();
			}
		}
	}
	
	/// <summary>
	/// Takes the text from " size=" up to the next space, drops size= and turns quotes into spaces,
	/// so size="32" parses as 32. It throws when the attribute is absent, and float.Parse follows
	/// the current culture.
	/// </summary>
	public static float GetFontSizeFromDefString(string defString)
	{
		defString = defString.Substring(defString.IndexOf(" size="));
		defString = defString.Substring(0, defString.IndexOf(" ", 1));
		
		defString = defString.Replace("size=", string.Empty).Replace('"',' ');
		
		return float.Parse(defString);
	}
	
	
	/// <summary>
	/// Removes both size suffixes and data, so Title_hddata and Titledata share the folder Title.
	/// </summary>
	public static string FontFolderName(string currentName)
	{
		return currentName.Replace(sm, string.Empty).Replace(hd, string.Empty).Replace("data", string.Empty);
	}
	/// <summary>
	/// _sm is checked first, so a name containing both suffixes reports _sm.
	/// </summary>
	public static string IdentifyFontSize(string currentFont)
	{
		if(currentFont.ToLower().Contains(sm))
		{
			return sm;
		}
		else if(currentFont.ToLower().Contains(hd))
		{
			return hd;
		}
		
		return string.Empty;
	}
	
}
