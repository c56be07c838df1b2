using UnityEngine;

/// <summary>
/// Runs the timed and hard game modes for one loaded level; the countdown is whole seconds from
/// Time.time, less any time spent paused.
/// </summary>
public class GameModes : MonoBehaviour {
    // Timed Mode Settings
    public int LevelDuration;
    public ShowHide TimeModeFail;
    public ShowHide MainMenu;
    public ShowHide Photos;
    public ShowHide Hint;
    public tk2dTextMesh Timer;
    public int LoadedLevel;
    private int LevelStartTime;
    private bool isTimedOn;

    // Hard Mode Settings
    private bool isHardOn;

    // General Variables
    public bool hintsUsed;
    public bool tutorialUsed;

    public string checkForRewards;

    public int addToTime;
    public int subFromTime;
    public ShowHide changeTimeButtons;
    public int flashCount;

    // VARIABLES FOR KEEPING TIMER TIME
    bool bPaused;
    int pauseTime;
    int pauseStartTime;
    // END

	void Start() {
        // The literal "empty" means no reward check; any other value is sent as a message name to
        // this object's components.
        if (checkForRewards != "empty")
        {
            gameObject.SendMessage(checkForRewards);
        }

        // *** TIMED MODE SETTINGS ***
        if (GameSave.GamePlayMode == GameMode.Timed) {

            // SET UP TIMER TEXT
            if (Timer != null) {
                // Draws the countdown at once so the first frame never shows the label's
                // placeholder text.
                Timer.text = PrintTimer();
                Timer.Commit();
                Timer.gameObject.GetComponent<ShowHide>().Show(true, true);
            }

            // CHECK IF CHEATS ARE ON
            if (DBGlobal.CheatMode && changeTimeButtons != null) {
                changeTimeButtons.Show(true, true);
            }

            // SET UP TIMED MODE
            isTimedOn = true;
        }

        // *** HARD MODE SETTINGS ***
        if (GameSave.GamePlayMode == GameMode.Hard) {
            isHardOn = true;

            // Turn on/off here
            if (Photos != null) {
                Photos.Hide(true, true);
            }

			if (this.Hint != null) {
				this.Hint.Hide(true, true);
			}
        }

        // CREATE A REFERENCE TO THE LOADED LEVEL
        LoadedLevel = Application.loadedLevel;

        // GRAB THE TIME WHEN THIS LEVEL STARTS
        LevelStartTime = (int)Time.time;

    }

    string PrintTimer() {
        string returnTime = Minutes().ToString();
        returnTime += ":";
        //print secs in two digits format
        int secs = Seconds();
        // Pads seconds to two digits: 65 seconds left shows "1:05", not "1:5".
        if (secs < 10) returnTime += "0";
        returnTime += secs.ToString();
        return returnTime;
    }
	
	void Update () {
        if (isTimedOn && !Paused) {

            // SET TIME
            if (Timer != null) {
                Timer.text = PrintTimer();
                Timer.Commit();
            }

            // CHECK IF THERE IS NO TIME LEFT
            if (Timer != null && TimeRemaining() <= 0)
            {
				Debug.Log("times up!");
                Timer.text = string.Empty;
                Timer.Commit();
                TimeModeFail.Show(true, true);
            }

        }
	}

    public void addFlashCount() {
        flashCount++;
    }

    public void reloadLevel() {
        Application.LoadLevel(LoadedLevel);
    }

    public int Minutes() {
        // seconds to minutes conversion
        return (TimeRemaining()) / 60;
    }

    public int Seconds() {
        // seconds remaining
        return (TimeRemaining()) % 60;
    }

    /// <summary>
    /// Worked example: started at 10s, paused for 5s, now 40s, LevelDuration 120 gives 120 - (40 -
    /// 15) = 95.
    /// </summary>
    public int TimeRemaining() {
        // Subtracting time passed from total time
        int timePassed = (int)Time.time - (LevelStartTime + pauseTime);
        int timeRemaining = LevelDuration - timePassed;

        // addToTime and subFromTime stay applied on every call.
        if (addToTime != 0) {
            return (timeRemaining + addToTime);
        } else if (subFromTime != 0) {
            return (timeRemaining - subFromTime);
        } else {
            return timeRemaining;
        }
    }

    public void addTimeSmall() {
        subFromTime = 0;
        addToTime += 10;
    }

    public void removeTimeSmall() {
        addToTime = 0;
        subFromTime += 10;
    }

    public void addTime() {
        subFromTime = 0;
        addToTime += 60;
    }

    public void removeTime() {
        addToTime = 0;
        subFromTime += 60;
    }

    // METHOD TO HELP PAUSE LEVEL TIMER
    public bool Paused {
        get { return bPaused; }
        set {
            if (value && !bPaused) {
                pauseStartTime = (int)Time.time;
                bPaused = true;
            } else if (!value && bPaused) {
                pauseTime += (int)Time.time - pauseStartTime;
                bPaused = false;
            }
        }
    }

    public void PauseTimer() {
        // Requires an object named "InventoryController" in the scene; Find returns null otherwise
        // and the next line throws.
        GameObject controllerObject = GameObject.Find("InventoryController");
        InventoryController inventoryController = controllerObject.GetComponent<InventoryController>();
        inventoryController.ShowHideInventory();

        Paused = true;
    }

    public void RatingPauseTimer() {
        Paused = true;
    }

    public void UnpauseTimer()
    {
        Paused = false;
    }

    public void globalAchievements() {
    }
}
