/*
 * Switches between child level objects behind a fading overlay. NextLevel, PreviousLevel or
 * GoToLevel stores the target and shows the overlay. LevelFader_FadeInCompletion then hides the
 * old level, shows the target and hides the overlay, and LevelFader_FadeOutCompletion reopens
 * requests. Until then, m_bFadeComplete makes every request a no-op.
 */
using UnityEngine;

public class LevelFader : MonoBehaviour 
{
	public GameObject[] levels;
	public int currentLevel;
    
	public static GameObject GetCurrentLevel()
	{ return instance.levels[instance.currentLevel]; }
    
	public static int LevelIndex {get {return instance.currentLevel;} }
    
	private int txToIndex;
	
	public static LevelFader instance
    { get { return DBGameGlobal.fader; } }

	bool m_bFadeComplete = true;
	
	void OnEnable()
	{
		DBGameGlobal.fader = this;
	}
	
	void OnDisable()
	{
		DBGameGlobal.fader = null;
	}
	
	void Start ()
    {
        // Seeds Unity's random generator from the start time in milliseconds.
        Random.seed = (int)(Time.time * 1000);
        // Both branches run the completion step directly, so the starting level appears without a
        // request; a non-zero start also hides level 0 first.
        if (currentLevel == 0)
        {
            txToIndex = currentLevel;
            m_bFadeComplete = false;
            GetComponent<ShowHide>().Show(false, true);
            LevelFader_FadeInCompletion();
        }
        else
        {
            GetComponent<ShowHide>().Show(false, true);
            levels[0].GetComponent<ShowHide>().Hide(false, true);
            txToIndex = currentLevel;
            m_bFadeComplete = false;
            GetComponent<ShowHide>().Show(false, true);
            LevelFader_FadeInCompletion();  
        }
	}
	
	public void PreviousLevel()
	{
		if (!m_bFadeComplete) return;
        
        if (currentLevel != 0) 
        {
            m_bFadeComplete = false;
            txToIndex = currentLevel - 1;
            GetComponent<ShowHide>().Show(true, true);
        }
	}
    
    public void GoToLevel(int levelNum)
    {
        if (!m_bFadeComplete) return;
        
        // Targets equal to the current level, or at or past levels.Length, are ignored.
        if (levelNum != currentLevel && levelNum < levels.Length)
        {
            m_bFadeComplete = false;
            txToIndex = levelNum;
            GetComponent<ShowHide>().Show(true, true);
        }
    }
	
	public void NextLevel()
	{
		if (!m_bFadeComplete) return;

        if (currentLevel + 1 < levels.Length)
        {
            m_bFadeComplete = false;
            txToIndex = currentLevel + 1;
            GetComponent<ShowHide>().Show(true, true);
        } 
	}
	
	public void LevelFader_FadeInCompletion()
	{
        // On the first call from Start the target equals the current level, so nothing is hidden
        // before it is shown.
        if (txToIndex != currentLevel)
        {
            levels[currentLevel].GetComponent<ShowHide>().Hide(false, true);
        }
		
		currentLevel = txToIndex;
		levels[currentLevel].GetComponent<ShowHide>().Show(false, true);
        GetComponent<ShowHide>().Hide(true, true);
	}
	
	public void LevelFader_FadeOutCompletion()
	{
		m_bFadeComplete = true;
	}
    
	void OnDestroy()
	{
		DBGameGlobal.fader = null;
	}
}
