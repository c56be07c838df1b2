/*
 * Drives a tk2d menu from gamepad or keyboard input. Each frame, Update returns early unless this
 * object belongs to the current vignette, is visible and the FG system is enabled; otherwise it
 * polls buttons and then the stick. ButtonsToPress is the ordered list of selectable hot spots,
 * and CurrentButton indexes it. UpdateButtons rebuilds parallel sprite, button and slider arrays
 * from that list and tweens the selected entry to its target scale. Releasing A fires the selected
 * hot spot's RunAction, while face and shoulder buttons fire their own fixed hot spots. Stick
 * input steps the selection or nudges a slider with a repeat delay, and a static flag rate-limits
 * click sounds.
 */
using UnityEngine;

public class DBControllerHandler : MonoBehaviour
{
    /// <summary>
    /// Tween id that tags the selection scale tweens, so each refresh can kill the previous tween
    /// on a button transform before starting a new one.
    /// </summary>
    const int ButtonScaleID = 300;
    /// <summary>
    /// Selectable entries in navigation order; after UpdateButtons, the indices here match Sprites,
    /// Buttons and Sliders.
    /// </summary>
    public HotSpot[] ButtonsToPress;
    public HotSpot OnRB;
    public HotSpot OnLB;
    public HotSpot OnRightJoystick;
    public HotSpot OnLeftJoystick;
    /// <summary>
    /// Hot spot run when the O button is released.
    /// </summary>
    public HotSpot OnBack;
    public HotSpot OnYButton;
    /// <summary>
    /// Run when MENU, SYS or U is released.
    /// </summary>
    public HotSpot OnMenuButton;
    public DBController_Tutorial TutorialHandle;

    /// <summary>
    /// Index into ButtonsToPress of the highlighted entry; navigation wraps it into the range 0 to
    /// Length-1.
    /// </summary>
    [HideInInspector]
    public int CurrentButton;
    protected bool Initialized = false;

    /// <summary>
    /// Component caches rebuilt by UpdateButtons; an entry is null when that hot spot lacks the
    /// component.
    /// </summary>
    tk2dBaseSprite[] Sprites;
    tk2dButton[] Buttons;
    tk2dUIScrollbar[] Sliders;
    Vector2 PrevAxis;

    /// <summary>
    /// Seconds left before the stick may step again; TimerAmount is the repeat delay set after each
    /// step.
    /// </summary>
    float EnableTimer = 0.0f;
    float TimerAmount = 0.35f;
    public bool ScrollableList = true;
    /// <summary>
    /// Dead zone for both axes, also used as the scale tween duration in seconds.
    /// </summary>
    const float JoystickSensitivity = 0.2f;

    void Start()
    {
        // Global data is loaded on first use, before any menu initializes.
        if (!DBGlobal.Exists)
            DBGlobal.LoadDBGlobal();

        Initialize();
    }

    void Update()
    {
        // While a vignette is active, input is ignored unless Utils.IsAncestor links the vignette
        // to this menu and the vignette has finished its transition.
        if (ShowHide.CurrentVignette != null)
            if (!Utils.IsAncestor(ShowHide.CurrentVignette.gameObject, this.gameObject) || ShowHide.CurrentVignette.InProgress)
                return;

        if (!Utils.IsObjectVisible(this.gameObject))
            return;

        if (!FGSystem.enable)
            return;

        HandleButtonPress();
        HandleJoysticks();
    }

    public virtual void Initialize()
    {
        Initialized = true;
        UpdateButtons();
        // Sound stays off for 0.1 s after initializing, so navigation in that first tenth of a
        // second is silent.
        Invoke("EnableSound", 0.1f);
    }

    void EnableSound()
    {
        // Re-arms the static SoundEnabled flag shared by all handlers.
        SoundEnabled = true;
    }

    public virtual void HandleButtonPress()
    {
        // Pressing A only refreshes visuals, because UpdateButtons reads the A-down state to show
        // the pressed sprite; the action fires on release.
        if (ButtonDown(OuyaSDK.KeyEnum.BUTTON_A))
        {
            UpdateButtons();
        }
        else if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_A))
        {
            // Bounds and active checks skip the action when nothing valid is selected, but visuals
            // still refresh to drop the pressed sprite.
            if (ButtonsToPress.Length > 0 && CurrentButton >= 0 && CurrentButton < ButtonsToPress.Length && ButtonsToPress[CurrentButton].gameObject.activeInHierarchy)
            {
                // RunAction is invoked by name through MonoBehaviour.Invoke with zero delay rather
                // than called directly.
                ButtonsToPress[CurrentButton].Invoke("RunAction", 0);
                HandleSound(ButtonsToPress[CurrentButton]);
            }
            UpdateButtons();
        }

        // Each fixed button fires on release, and only if its hot spot is assigned; several can
        // fire in the same frame.
        if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_O) && OnBack != null)
        {
            OnBack.Invoke("RunAction", 0);
            HandleSound(OnBack);
        }

        if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_L1) && OnLB != null)
        {
            OnLB.Invoke("RunAction", 0);
            HandleSound(OnLB);
        }

        if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_R1) && OnRB != null)
        {
            OnRB.Invoke("RunAction", 0);
            HandleSound(OnRB);
        }

        if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_Y) && OnYButton != null)
        {
            OnYButton.Invoke("RunAction", 0);
            HandleSound(OnYButton);
        }

        if (ButtonUp(OuyaSDK.KeyEnum.BUTTON_MENU) || ButtonUp(OuyaSDK.KeyEnum.BUTTON_SYS) || ButtonUp(OuyaSDK.KeyEnum.BUTTON_U))
        {
            if (OnMenuButton != null)
            {
                OnMenuButton.Invoke("RunAction", 0);
                HandleSound(OnMenuButton);
            }
        }
    }

    public virtual void HandleJoysticks()
    {
        // Counts down to the next allowed stick step.
        if (EnableTimer > 0)
            EnableTimer -= Time.deltaTime;

        Vector2 Direction = GetAxis();

        // Each branch resets the timer, which blocks the branches after it, so at most one
        // direction steps per frame. Example: holding up-right with the timer at 0 calls OnUp and
        // sets 0.35, so OnRight is skipped; held input then repeats every 0.35 s.
        if (Direction.y > 0 && EnableTimer <= 0)
        {
            OnUp(true);
            EnableTimer = TimerAmount;
        }

        if (Direction.y < 0 && EnableTimer <= 0)
        {
            OnDown(true);
            EnableTimer = TimerAmount;
        }

        if (Direction.x < 0 && EnableTimer <= 0)
        {
            OnLeft(true);
            EnableTimer = TimerAmount;
        }

        if (Direction.x > 0 && EnableTimer <= 0)
        {
            OnRight(true);
            EnableTimer = TimerAmount;
        }

        // Letting go of the stick clears the delay, so the next tap steps at once.
        if (Direction == Vector2.zero)
        {
            EnableTimer = 0;
        }
    }

    public virtual void OnLeft(bool OnPress)
    {
        // A slider takes priority: if the selected entry has one, left lowers its value by 0.15,
        // clamped to 0..1 (0.1 becomes 0), instead of moving the selection.
        if (Sliders.Length > 0 && CurrentButton < Sliders.Length && Sliders[CurrentButton] != null)
        {
            Sliders[CurrentButton].Value -= 0.15f;
            Sliders[CurrentButton].Value = Mathf.Clamp(Sliders[CurrentButton].Value, 0, 1);
            HandleSound(Buttons[CurrentButton]);
        }
        else if (OnPress && Buttons != null && Buttons.Length > 0 && ScrollableList)
        {
            // Steps backward with wrap-around, skipping hot spots whose objects are inactive; the
            // loop is bounded by the list length, so it ends even if every entry is inactive.
            // Example: with 4 entries, CurrentButton 0 and entry 3 inactive, -1 wraps to 3, which
            // is skipped, and then 2 is selected.
            for (int i = 0; i < Buttons.Length; i++)
            {
                CurrentButton--;
                CurrentButton = (int)Mathf.Repeat(CurrentButton, Buttons.Length);
                if (ButtonsToPress[CurrentButton].gameObject.activeSelf)
                    break;
            }            
            
            UpdateButtons();
            HandleSound(Buttons[CurrentButton]);
        }
    }

    public virtual void OnRight(bool OnPress)
    {
        // Raises the selected slider by 0.15, clamped to 1, in place of moving the selection.
        if (Sliders.Length > 0 && CurrentButton < Sliders.Length && Sliders[CurrentButton] != null)
        {
            Sliders[CurrentButton].Value += 0.15f;
            Sliders[CurrentButton].Value = Mathf.Clamp(Sliders[CurrentButton].Value, 0, 1);
            HandleSound(Buttons[CurrentButton]);
        }
        else if (OnPress && Buttons != null && Buttons.Length > 0 && ScrollableList)
        {
            // Same wrap-and-skip walk as OnLeft but forward; with 4 entries, index 3 steps to 0.
            for (int i = 0; i < Buttons.Length; i++)
            {
                CurrentButton++;
                CurrentButton = (int)Mathf.Repeat(CurrentButton, Buttons.Length);
                if (ButtonsToPress[CurrentButton].gameObject.activeSelf)
                    break;
            }            
            
            UpdateButtons();
            HandleSound(Buttons[CurrentButton]);
        }
    }

    public virtual void OnUp(bool OnPress)
    {
        // Up walks the index forward like OnRight, skipping inactive entries.
        if (OnPress && Buttons != null && Buttons.Length > 0 && ScrollableList)
        {
            for (int i = 0; i < Buttons.Length; i++)
            {
                CurrentButton++;
                CurrentButton = (int)Mathf.Repeat(CurrentButton, Buttons.Length);
                if (ButtonsToPress[CurrentButton].gameObject.activeSelf)
                    break;
            }            
            UpdateButtons();
            HandleSound(Buttons[CurrentButton]);
        }
    }

    public virtual void OnDown(bool OnPress)
    {
        // Down walks the index backward like OnLeft.
        if (OnPress && Buttons != null && Buttons.Length > 0 && ScrollableList)
        {
            for (int i = 0; i < Buttons.Length; i++)
            {
                CurrentButton--;
                CurrentButton = (int)Mathf.Repeat(CurrentButton, Buttons.Length);
                if (ButtonsToPress[CurrentButton].gameObject.activeSelf)
                    break;
            }            
            
            UpdateButtons();
            HandleSound(Buttons[CurrentButton]);
        }
    }

    #region Joystick Behaviors
    /// <summary>
    /// Hook for subclasses; the base version does nothing.
    /// </summary>
    public virtual void ChangeVisibility(bool Visibility) { }
    #endregion

    /// <summary>
    /// Rebuilds the component arrays from ButtonsToPress on every call, so changes to the list are
    /// picked up. It then scales the selected button to its targetScale and the rest to 1 over
    /// JoystickSensitivity seconds, independent of time scale.
    /// </summary>
    public virtual void UpdateButtons()
    {
        Sprites = new tk2dBaseSprite[ButtonsToPress.Length];
        Buttons = new tk2dButton[ButtonsToPress.Length];
        Sliders = new tk2dUIScrollbar[ButtonsToPress.Length];

        for (int i = 0; i < Sprites.Length; i++)
        {
            Sprites[i] = ButtonsToPress[i].GetComponent<tk2dBaseSprite>();
            Buttons[i] = ButtonsToPress[i].GetComponent<tk2dButton>();
            // Sliders are searched in children, so a hot spot can contain a scrollbar.
            Sliders[i] = ButtonsToPress[i].GetComponentInChildren<tk2dUIScrollbar>();
        }

        if (Sprites != null)
        {
            for (int i = 0; i < Sprites.Length; i++)
            {
                if (Buttons[i] != null)
                {
                    Utils.KillAllTweensWithID(ButtonScaleID, Buttons[i].transform);
                    Go.to(Buttons[i].transform, JoystickSensitivity, new GoTweenConfig().setId(ButtonScaleID).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).scale((i == CurrentButton ? Buttons[i].targetScale : 1) * Vector3.one));

                    if (Sprites[i] != null)
                    {
                        // These two calls return any down or pressed sprite to the up sprite
                        // before the selected entry's state is applied.
                        Utils.SwitchSpriteExt(Sprites[i], Buttons[i].buttonDownSprite, Buttons[i].buttonUpSprite);
                        Utils.SwitchSpriteExt(Sprites[i], Buttons[i].buttonPressedSprite, Buttons[i].buttonUpSprite);

                        // The selected entry shows its pressed sprite while A is held, and its
                        // down sprite otherwise.
                        if (i == CurrentButton)
                        {
                            if (OuyaExampleCommon.GetButtonDown(OuyaSDK.KeyEnum.BUTTON_A, OuyaSDK.OuyaPlayer.player01))
                            {
                                Utils.SwitchSpriteExt(Sprites[i], Buttons[i].buttonUpSprite, Buttons[i].buttonPressedSprite);
                            }
                            else
                            {
                                Utils.SwitchSpriteExt(Sprites[i], Buttons[i].buttonUpSprite, Buttons[i].buttonDownSprite);
                            }
                        }
                    }
                }

            }
        }

    }

    /// <summary>
    /// Static, so one sound gate is shared by every handler instance; a played sound closes it for
    /// 0.1 s.
    /// </summary>
    static bool SoundEnabled = false;

    public void HandleSound(HotSpot Button)
    {
        // Looks up the tk2dButton on the hot spot; a hot spot without one plays nothing.
        HandleSound(Button.GetComponent<tk2dButton>());
    }

    public void HandleSound(tk2dButton Button)
    {
        if (Button == null)
            return;

        if (!SoundEnabled)
            return;

        // Plays a single clip, preferring the down sound, then up, then pressed.
        if (Button.buttonDownSound != null)
            GlobalAudioListener.PlayOnce(Button.buttonDownSound, AudioChannels.SFX);
        else if (Button.buttonUpSound != null)
            GlobalAudioListener.PlayOnce(Button.buttonUpSound, AudioChannels.SFX);
        else if (Button.buttonPressedSound != null)
            GlobalAudioListener.PlayOnce(Button.buttonPressedSound, AudioChannels.SFX);

        // Closing the gate and reopening it after 0.1 s stops repeated calls or several handlers
        // in one burst from stacking sounds.
        SoundEnabled = false;
        Invoke("EnableSound", 0.1f);
    }

    /// <summary>
    /// Builds a direction from several sources, with each later nonzero source overriding the
    /// earlier ones: the Ouya stick, the Ouya d-pad, the Unity Vertical/Horizontal axes, then the
    /// DPad axes. D-pad up gives -1 and d-pad down gives 1. Magnitudes under 0.2 become 0.
    /// </summary>
    protected Vector2 GetAxis()
    {
        float Vertical = OuyaExampleCommon.GetAxis(OuyaSDK.KeyEnum.AXIS_LS_Y);

        if (OuyaExampleCommon.GetButtonDown(OuyaSDK.KeyEnum.BUTTON_DPAD_UP))
            Vertical = -1;
        if (OuyaExampleCommon.GetButtonDown(OuyaSDK.KeyEnum.BUTTON_DPAD_DOWN))
            Vertical = 1;

        if (Input.GetAxis("DPadVertical") != 0 || Input.GetAxis("DPadHorizontal") != 0)
            Debug.Log(Input.GetAxis("DPadVertical") + " .. " + Input.GetAxis("DPadHorizontal"));

        if (Input.GetAxis("Vertical") != 0)
            Vertical = Input.GetAxis("Vertical");

        if (Input.GetAxis("DPadVertical") != 0)
            Vertical = Input.GetAxis("DPadVertical");

        // In the editor the arrow keys replace every other source: Down gives 1, Up gives -1,
        // neither gives 0.
        if (Application.isEditor)
            Vertical = Input.GetKey(KeyCode.DownArrow) ? 1 : Input.GetKey(KeyCode.UpArrow) ? -1 : 0;

        if (Mathf.Abs(Vertical) < JoystickSensitivity)
            Vertical = 0;
        
        float Lateral = OuyaExampleCommon.GetAxis(OuyaSDK.KeyEnum.AXIS_LS_X);

        if (OuyaExampleCommon.GetButtonDown(OuyaSDK.KeyEnum.BUTTON_DPAD_LEFT))
            Lateral = -1;
        if (OuyaExampleCommon.GetButtonDown(OuyaSDK.KeyEnum.BUTTON_DPAD_RIGHT))
            Lateral = 1;

        if (Input.GetAxis("Horizontal") != 0)
            Lateral = Input.GetAxis("Horizontal");

        if (Input.GetAxis("DPadHorizontal") != 0)
            Lateral = Input.GetAxis("DPadHorizontal");

        if (Application.isEditor)
            Lateral = Input.GetKey(KeyCode.RightArrow) ? 1 : Input.GetKey(KeyCode.LeftArrow) ? -1 : 0;

        if (Mathf.Abs(Lateral) < JoystickSensitivity)
            Lateral = 0;

        return new Vector2(Lateral, Vertical);
    }

    /// <summary>
    /// True on the frame an Ouya button goes down; in the editor, Return, Backspace, PageDown and
    /// Delete stand in for A, O, R1 and L1.
    /// </summary>
    protected bool ButtonDown(OuyaSDK.KeyEnum Button)
    {
        if (OuyaExampleCommon.GetButtonDown(Button))
            return true;

        if (Application.isEditor)
        {
            if (Button == OuyaSDK.KeyEnum.BUTTON_A && Input.GetKeyDown(KeyCode.Return))
                return true;

            if (Button == OuyaSDK.KeyEnum.BUTTON_O && Input.GetKeyDown(KeyCode.Backspace))
                return true;

            if (Button == OuyaSDK.KeyEnum.BUTTON_R1 && Input.GetKeyDown(KeyCode.PageDown))
                return true;

            if (Button == OuyaSDK.KeyEnum.BUTTON_L1 && Input.GetKeyDown(KeyCode.Delete))
                return true;
        }
        
        return false;
    }

    /// <summary>
    /// Release counterpart of ButtonDown; in the editor it also maps the Y key to Y and Home to
    /// SYS.
    /// </summary>
    protected bool ButtonUp(OuyaSDK.KeyEnum Button)
    {
        if (OuyaExampleCommon.GetButtonUp(Button))
            return true;

        if (Application.isEditor)
        {
            if (Button == OuyaSDK.KeyEnum.BUTTON_A && Input.GetKeyUp(KeyCode.Return))
                return true;

            if (Button == OuyaSDK.KeyEnum.BUTTON_O && Input.GetKeyUp(KeyCode.Backspace))
                return true;

            if (Button == OuyaSDK.KeyEnum.BUTTON_R1 && Input.GetKeyUp(KeyCode.PageDown))
                return true;

            if (Button == OuyaSDK.KeyEnum.BUTTON_Y && Input.GetKeyUp(KeyCode.Y))
                return true;

            if (Button == OuyaSDK.KeyEnum.BUTTON_L1 && Input.GetKeyUp(KeyCode.Delete))
                return true;

            if (Button == OuyaSDK.KeyEnum.BUTTON_SYS && Input.GetKeyUp(KeyCode.Home))
                return true;
        }

        return false;
    }
}
