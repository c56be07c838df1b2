/*
 * Settings menu that loads saved audio, joystick and label settings in Start and routes later
 * slider and checkbox events into GlobalAudioListener. Start attaches each handler before
 * assigning the loaded value, so the handlers run on the loaded values and push them to the audio
 * system. Each audio handler sets a Max volume cap, calls ChangeVolume on that setting's channels,
 * and saves the value. With SFXAndEnviroCombined, the SFX handlers also drive the environment
 * channels. The remaining public methods are parameterless button actions for subtitles, cheats,
 * pausing, links and sharing.
 */
using UnityEngine;

/// <summary>
/// A pair of labels. Start, ToggleSubtitles and ToggleCheats pick one by a global flag.
/// </summary>
[System.Serializable]
public class ToggleText
{
    public string onText;
    public string offText;
}

public class OptionsMenu : MonoBehaviour
{
    /// <summary>
    /// These key names are shared by the PlayerPrefs writes and the GameSave reads below.
    /// </summary>
    public const string MusicVolumeName = "MusicVolume";
    public const string FXVolumeName = "FXVolume";
    public const string EnviroVolumeName = "EnviroVolume";

    /// <summary>
    /// Value used by Start for any slider whose key has no saved value.
    /// </summary>
    public float DefaultVolume = 0.6f;
    /// <summary>
    /// When true, the SFX slider and checkbox also set the environment channels, so the environment
    /// controls can be left unassigned.
    /// </summary>
    public bool SFXAndEnviroCombined = false;

    public tk2dUIScrollbar MusicVolumeReader;
    public tk2dUIScrollbar SoundVolumeReader;
    public tk2dUIScrollbar EnvironmentReader;

    public tk2dUIToggleButton MusicVolumeCheckbox;
    public tk2dUIToggleButton SoundVolumeCheckbox;
    public tk2dUIToggleButton EnvironmentCheckbox;
    public tk2dUIToggleButton JoystickCheckbox;

    public ShowHide HandidnessCheck;

    public tk2dTextMesh subtitlesTextObj;
    public ToggleText subtitlesText;
    public tk2dTextMesh cheatTextObj;
    public ToggleText cheatText;
    public ActionOnHelper ActionIfUnlocked;

    public string SupportURL = string.Empty;
    public string PrivacyPolicyURL = string.Empty;
    public string TermsOfServiceURL = string.Empty;

    void Start()
    {
        if (MusicVolumeReader != null)
        {
            MusicVolumeReader.OnScroll += AdjustMusicVolume;
            // Setting Value may fire OnScroll, so the handler is attached first and applies the
            // loaded volume right away.
            MusicVolumeReader.Value = GameSave.GetFloat(MusicVolumeName, DefaultVolume);
        }
        if (this.MusicVolumeCheckbox != null)
        {
            this.MusicVolumeCheckbox.OnToggle += this.AdjustMusicCheckbox;
            // A missing key reads as 1, so each audio checkbox starts checked until the player
            // turns it off.
            this.MusicVolumeCheckbox.IsOn = (GameSave.GetInt("MusicVolumeCheckbox", 1) == 1);
        }

        if (SoundVolumeReader != null)
        {
            SoundVolumeReader.OnScroll += AdjustSFXVolume;
            SoundVolumeReader.Value = GameSave.GetFloat(FXVolumeName, DefaultVolume);
        }
        if (this.SoundVolumeCheckbox != null)
        {
            this.SoundVolumeCheckbox.OnToggle += this.AdjustSFXCheckbox;
            this.SoundVolumeCheckbox.IsOn = (GameSave.GetInt("FXVolumeCheckbox", 1) == 1);
        }

        if (EnvironmentReader != null)
        {
            EnvironmentReader.OnScroll += AdjustEnviroVolume;
            EnvironmentReader.Value = GameSave.GetFloat(EnviroVolumeName, DefaultVolume);
        }
        if (this.EnvironmentCheckbox != null)
        {
            this.EnvironmentCheckbox.OnToggle += this.AdjustEnviroCheckbox;
            this.EnvironmentCheckbox.IsOn = (GameSave.GetInt("EnviroVolumeCheckbox", 1) == 1);
        }

        // Left unbound when hidden or on Ouya, so the saved joystick setting is not applied there.
        if (this.JoystickCheckbox != null && this.JoystickCheckbox.gameObject.activeInHierarchy && DBGlobal.DevicePlatform != DevicePlatform.Ouya)
        {
            JoystickCheckbox.OnToggle += ToggleJoystick;
            JoystickCheckbox.IsOn = (GameSave.GetInt("JoystickFixedOn", 1) == 1);
        }

        if (subtitlesTextObj != null && subtitlesTextObj.gameObject.activeInHierarchy)
        {
            // subtitlesText must be assigned whenever this label is active, since its fields are
            // read here with no null check.
            subtitlesTextObj.text = DBGlobal.Subtitles ? subtitlesText.onText : subtitlesText.offText;
            subtitlesTextObj.Commit();
        }

        if (cheatTextObj != null && cheatTextObj.gameObject.activeInHierarchy)
        {
            cheatTextObj.text = DBGlobal.CheatMode? cheatText.onText : cheatText.offText;
            cheatTextObj.Commit();
        }

        // Checked once at Start, so a later change to IsUnlocked only takes effect the next time
        // this menu starts.
        if (DBGlobal.IsUnlocked)
            ActionIfUnlocked.RunAction(gameObject);
    }

    /// <summary>
    /// The joystick toggle bound in Start is not unbound here.
    /// </summary>
    void OnDestroy()
    {
        // Uses the same null checks as Start, so only handlers that were attached are removed.
        if (MusicVolumeReader != null)
            MusicVolumeReader.OnScroll -= AdjustMusicVolume;
        if (SoundVolumeReader != null)
            SoundVolumeReader.OnScroll -= AdjustSFXVolume;
        if (EnvironmentReader != null)
            EnvironmentReader.OnScroll -= AdjustEnviroVolume;
        if (this.MusicVolumeCheckbox != null)
            this.MusicVolumeCheckbox.OnToggle -= this.AdjustMusicCheckbox;
        if (this.SoundVolumeCheckbox != null)
            this.SoundVolumeCheckbox.OnToggle -= this.AdjustSFXCheckbox;
        if (this.EnvironmentCheckbox != null)
            this.EnvironmentCheckbox.OnToggle -= this.AdjustEnviroCheckbox;
    }

    public void SetHandidness()
    {
        // Flips the stored hand preference and shows or hides its check mark to match.
        if (GameSave.Handidness)
        {
            // Hide and Show take the same two flags, so both directions animate the check mark the
            // same way.
            GameSave.Handidness = false;
            HandidnessCheck.Hide(true, true);
        }
        else if (!GameSave.Handidness)
        {
            GameSave.Handidness = true;
            HandidnessCheck.Show(true, true);
        }
    }

    // Called from Slider
    public void AdjustMusicVolume(tk2dUIScrollbar scrollbar)
    {
        // MaxMusicVolume is kept equal to the slider, so other code fading music knows the
        // player's limit.
        GlobalAudioListener.MaxMusicVolume = MusicVolumeReader.Value;
        // Passes 1, not the slider value, so the slider value reaches the channel only through
        // MaxMusicVolume.
        GlobalAudioListener.ChangeVolume(1, AudioChannels.Music);
        PlayerPrefs.SetFloat(MusicVolumeName, MusicVolumeReader.Value);
    }

    public void AdjustMusicCheckbox(tk2dUIToggleButton toggle)
    {
        // Unchecked means volume 0. The slider value is kept, so re-checking restores it.
        GlobalAudioListener.MaxMusicVolume = toggle.IsOn ? MusicVolumeReader.Value : 0;
        // Unchecked sets both the cap and the level to 0. Checked restores the cap from the slider
        // and the level to 1.
        GlobalAudioListener.ChangeVolume(toggle.IsOn ? 1 : 0, AudioChannels.Music);
        PlayerPrefs.SetInt("MusicVolumeCheckbox", MusicVolumeCheckbox.IsOn ? 1 : 0);
    }

    public void AdjustSFXVolume(tk2dUIScrollbar scrollbar)
    {
        // The SFX slider also drives the transition and movie channels.
        GlobalAudioListener.MaxSFXVolume = SoundVolumeReader.Value;
        // The same two steps as the music handler, applied to the SFX, Transition and Movie
        // channels together.
        GlobalAudioListener.ChangeVolume(1, AudioChannels.SFX, AudioChannels.Transition, AudioChannels.Movie);
        // When combined, the SFX slider also sets environment volume. AdjustEnviroVolume then
        // reads SoundVolumeReader, not the scrollbar passed in.
        if (SFXAndEnviroCombined)
            AdjustEnviroVolume(scrollbar);
        PlayerPrefs.SetFloat(FXVolumeName, SoundVolumeReader.Value);
    }

    public void AdjustSFXCheckbox(tk2dUIToggleButton toggle)
    {
        GlobalAudioListener.MaxSFXVolume = toggle.IsOn ? SoundVolumeReader.Value : 0;
        GlobalAudioListener.ChangeVolume(toggle.IsOn ? 1 : 0, AudioChannels.SFX, AudioChannels.Transition, AudioChannels.Movie);
        // Passes the same toggle, so the environment channels and the EnviroVolumeCheckbox key
        // take the SFX checkbox state.
        if (SFXAndEnviroCombined)
            AdjustEnviroCheckbox(toggle);
        PlayerPrefs.SetInt("FXVolumeCheckbox", toggle.IsOn ? 1 : 0);
    }
    
    public void AdjustEnviroVolume(tk2dUIScrollbar scrollbar)
    {
        // With SFXAndEnviroCombined the environment channels follow the SFX slider, and
        // EnvironmentReader may be left unassigned.
        var volumeSource = SFXAndEnviroCombined ? SoundVolumeReader : EnvironmentReader;
        // For example, combined with the SFX slider at 0.4, MaxEnviroVolume becomes 0.4 and 0.4 is
        // saved under EnviroVolumeName, whatever EnvironmentReader shows.
        GlobalAudioListener.MaxEnviroVolume = volumeSource.Value;
        GlobalAudioListener.ChangeVolume(1, AudioChannels.Enviromental, AudioChannels.EnviromentalSecond);
        PlayerPrefs.SetFloat(EnviroVolumeName, volumeSource.Value);
    }

    public void AdjustEnviroCheckbox(tk2dUIToggleButton toggle)
    {
        // Checked takes the cap from whichever slider AdjustEnviroVolume would read. Unchecked
        // sets it to 0.
        GlobalAudioListener.MaxEnviroVolume = toggle.IsOn ? (SFXAndEnviroCombined ? SoundVolumeReader.Value : EnvironmentReader.Value) : 0;
        GlobalAudioListener.ChangeVolume(toggle.IsOn ? 1 : 0, AudioChannels.Enviromental, AudioChannels.EnviromentalSecond);
        PlayerPrefs.SetInt("EnviroVolumeCheckbox", toggle.IsOn ? 1 : 0);
    }

    public void ToggleSubtitles()
    {
        // Flips the global first, then picks the label text as Start does, so the label always
        // shows the new state.
        DBGlobal.Subtitles = !DBGlobal.Subtitles;
        if (subtitlesTextObj != null)
        {
            subtitlesTextObj.text = DBGlobal.Subtitles ? subtitlesText.onText : subtitlesText.offText;
            subtitlesTextObj.Commit();
        }
    }

    public void ToggleCheats()
    {
        // Same pattern as ToggleSubtitles, using DBGlobal.CheatMode and cheatText.
        DBGlobal.CheatMode = !DBGlobal.CheatMode;
        if (cheatTextObj != null)
        {
            cheatTextObj.text = DBGlobal.CheatMode ? cheatText.onText : cheatText.offText;
            cheatTextObj.Commit();
        }
    }

    /// <summary>
    /// Parameterless overload for button bindings. Changing IsOn fires OnToggle, which saves the
    /// new value.
    /// </summary>
    public void ToggleJoystick()
    {
        // Uses JoystickCheckbox directly, so it needs the field assigned even when Start left it
        // unbound.
        JoystickCheckbox.IsOn = !JoystickCheckbox.IsOn;
    }

    public void ToggleJoystick(tk2dUIToggleButton toggle)
    {
        // Written through GameSave under the key Start reads, and the missing-key default of 1
        // means fixed-joystick starts on.
        GameSave.SetInt("JoystickFixedOn", toggle.IsOn ? 1 : 0);
    }

    #region Action Type

    public void PauseGame()
    {
        // Pause and Unpause are plain pass-throughs to DBGameGlobal, so the menu keeps no paused
        // state of its own.
        DBGameGlobal.Pause();
    }

    public void UnpauseGame()
    {
        DBGameGlobal.Unpause();
    }

    public void Support()
    {
        // Opens whatever string is set in the inspector. Each URL field defaults to empty.
        Application.OpenURL(SupportURL);
    }

    public void PrivacyPolicy()
    {
        Application.OpenURL(PrivacyPolicyURL);
    }

    public void TermsOfService()
    {
        Application.OpenURL(TermsOfServiceURL);
    }

    public void EmailAFriend()
    {
        // Only the platform checked below fills appLink. On every other platform the anchor is
        // built with an empty href and empty text.
        string appLink = string.Empty;
        if (DBGlobal.DevicePlatform == DevicePlatform.Amazon)
        {
            appLink = "http://www.amazon.com/gp/mas/dl/android?p=" + DBGlobal.ProductInfo.KindleBuildSettings.BundleID;
        }
        string body = "Hey! I've been playing Into the Shadows, by Syvero Studios, and thought you should check it out!";
        body += "It's a super fun action, rpg with unlimited gameplay!";
        body += "<br/>";
        body += "<br/>";
        body += "Tap the link below to install the app.";
        body += "<br/>";

        // The body is HTML: the link is wrapped in an anchor whose href and text are both appLink.
        // It is sent with the subject to DBMobileInterface.EmailAFriend.
        body += "<a href=\"" + appLink + "\">" + appLink + "</a>";
        var subject = "Check out Into the Shadows!";
        DBMobileInterface.EmailAFriend(subject, body);
    }

    #endregion
}
