using UnityEngine;

/// <summary>
/// Swaps each 2D Toolkit text mesh to the _sm, base or _hd font variant to suit screen width, and
/// rescales it so the on-screen size stays the same.
/// </summary>
public class FontSetter : MonoBehaviour
{
	public static string hd = "_hd";
	public static string sm = "_sm";
	public static string jp = "_jp";
	
	static int minimumScreenThreshold = 600;
	static int maximumScreenThreshold = 1600;

	void Start()
	{
		SetFonts();
	}

	public static void SetFonts()
	{
	Debug.Log ("SETTING THE FONTS");
		tk2dTextMesh[] textMesh = FindObjectsOfType(typeof(tk2dTextMesh)) as tk2dTextMesh[];
		
		foreach(tk2dTextMesh text in textMesh)
		{
			if(text.font == null || text.tag == "IgnoreFontChange")
				continue;
			
			// The "data" suffix is removed while the size tag is worked out, then added back.
			string fontName = text.font.name.Replace("data", string.Empty);
			
			//If this is small...
			if(Screen.width <= minimumScreenThreshold)
			{
				if(IdentifyFontSize(fontName) == string.Empty)
					fontName +=sm;
				if(IdentifyFontSize(fontName) == hd)
					fontName = fontName.Replace(hd, string.Empty);
			}
			else if(maximumScreenThreshold <= Screen.width)
			{
				if(IdentifyFontSize(fontName) == string.Empty)
					fontName +=hd;
				if(IdentifyFontSize(fontName) == sm)
					fontName = fontName.Replace(sm, string.Empty);
					
			}
			
			fontName = fontName + "data";
			
			if(text.font.name != fontName)
			{
				tk2dFontData font = Resources.Load("Fonts/" + FontFolderName(fontName) + "/" + fontName , typeof(tk2dFontData)) as tk2dFontData;
			
				if(font!=null)
				{
					
					TextAsset defOldString = Resources.Load("Fonts/" + FontFolderName(text.font.name) + "/" + text.font.name.Replace("data", string.Empty), typeof(TextAsset)) as TextAsset;
					
					TextAsset defNewString = Resources.Load("Fonts/" + FontFolderName(fontName) + "/" + fontName.Replace("data", string.Empty), typeof(TextAsset)) as TextAsset;
					

					// This is the ratio of the two point sizes. For example, going from size 32 to
					// size 16 gives 2, which doubles the scale.
					float fontSize = GetFontSizeFromDefString(defOldString.text)/GetFontSizeFromDefString(defNewString.text);
					
					text.font = font;
					
					
					text.scale = fontSize * text.scale;
					
					text.useGradient = true;
					text.Commit(); 
					
					
				}
			}	
			
			SetTextWithSceneItem setText = text.GetComponent<SetTextWithSceneItem>();
			if(setText!=null)
			{
				setText.GetTheString();
			}
		}
	}
	
	public static float GetFontSizeFromDefString(string defString)
	{
		// Takes the first ` size=NN` token from the font definition text and parses NN. Quotes are
		// turned into spaces before parsing.
		defString = defString.Substring(defString.IndexOf(" size="));
		defString = defString.Substring(0, defString.IndexOf(" ", 1));
		
		defString = defString.Replace("size=", string.Empty).Replace('"',' ');
		
		return float.Parse(defString);
	}
	
	
	public static string FontFolderName(string currentName)
	{
		// All size variants share a single folder named after the base font.
		return currentName.Replace(sm, string.Empty).Replace(hd, string.Empty).Replace("data", string.Empty);
	}
	public static string IdentifyFontSize(string currentFont)
	{
		// Only the lowercased name is searched, so the tags must be lowercase.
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
