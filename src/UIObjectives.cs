/*
 * Keeps a text mesh listing the current objectives, one per line, each looked up through
 * StringDictionary for Action and wrapped in BeforeEachObjectiveText and AfterEachObjectiveText.
 * The text is rebuilt on Start and on each OnObjectiveChange event while the component is enabled.
 */
using UnityEngine;

public class UIObjectives : MonoBehaviour 
{
	public tk2dTextMesh ObjectiveTextObject;
	
	public string BeforeEachObjectiveText;
	public string AfterEachObjectiveText;
	
	public Actions_t Action = Actions_t.Look;
	
	void Start () 
	{	
		if(ObjectiveTextObject == null)
		{
			ObjectiveTextObject = GetComponent<tk2dTextMesh>();	
		}
		
		RefreshObjectives();
	}
	
	void OnEnable()
	{
		CurrentGameData.OnObjectiveChange += ChangeObjectives;
	}
	
	void OnDisable()
	{
		CurrentGameData.OnObjectiveChange -= ChangeObjectives;
	}
	
	private void ChangeObjectives( Strings_t Objective, bool Added )
	{
		RefreshObjectives();
	}

	private void RefreshObjectives()
	{
		string objectiveString = string.Empty;

		for( int i = 0; i < CurrentGameData.instance.Objectives.Count; i++ )
		{
			string str = StringDictionary.GetString( CurrentGameData.instance.Objectives[i], Action );
			str = BeforeEachObjectiveText + str + AfterEachObjectiveText;

			// The newline goes only between entries: two objectives give "A\nB" with no trailing
			// break, and no objectives give empty text.
			if(objectiveString.Length > 0)
			{
				objectiveString += "\n";
			}

			objectiveString += str;
		}

		ObjectiveTextObject.text = objectiveString;
		ObjectiveTextObject.Commit();
	}
}
