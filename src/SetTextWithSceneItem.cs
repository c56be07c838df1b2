/*
 * Fills this object's tk2dTextMesh at Start with the StringDictionary entry for String and Action.
 */
using UnityEngine;

public class SetTextWithSceneItem : MonoBehaviour
{
	public Strings_t String;
	public Actions_t Action = Actions_t.Look;
	
	// Use this for initialization
	void Start ()
	{
		GetTheString();
	}
	
	public void GetTheString()
	{
		string dialogLine = StringDictionary.GetString( String, Action);
		// Turns literal backslash-n pairs into real line breaks.
		dialogLine = dialogLine.Replace(@"\n", "\n");
		GetComponent<tk2dTextMesh>().text = dialogLine;
		GetComponent<tk2dTextMesh>().Commit();
	}
}
