/*
 * Shows and hides a GameObject by driving per-property "threads" that each lerp one thing, such as
 * position, clip height, scale or colour, by a shared value t from 0 to 1. Show and Hide flip
 * `visible`, which picks the show lists or the hide lists. They then either call Finish at once or
 * start ShowHideRoutine, which waits the delay and tweens ThreadT to 1 with GoKit. Finish sets t
 * to 1, clears the in-progress flag, broadcasts visibility and runs the action helpers. State can
 * persist per chapter under keys built from objGUID. A "vignette" instance registers itself as a
 * global current vignette.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShowHide : FGInherit
{
    public bool       visible;
    public bool       persist;
    /// <summary>
    /// A new GUID is made for each instance unless a serialized value replaces it. Every saved key
    /// is this string plus a suffix, so two objects sharing it share saved state.
    /// </summary>
    public string     objGUID = System.Guid.NewGuid().ToString();
    [SetVector]
    public Vector3    ShowPos       = Vector3.zero;
    [SetVector]
    public Vector3    HidePos       = Vector3.zero;
	
    public ShowHideProperties showProperties            = new ShowHideProperties(0, ShowHideRevealType.Instant);
    public ShowHideProperties hideProperties            = new ShowHideProperties(0, ShowHideRevealType.Instant);

    /// <summary>
    /// Target colour of the colour threads when hidden. BaseAwake replaces it with transparent
    /// white for animated sprites.
    /// </summary>
    public Color              HideColor                 = Color.clear;
    /// <summary>
    /// Scale the scale thread shrinks to when hidden; the scale seen when the thread is built
    /// counts as full size.
    /// </summary>
    public Vector3            ShrinkSize                = Vector3.zero;

    /// <summary>
    /// When set, Awake overwrites hideProperties with a field copy of showProperties, so hiding
    /// reuses the show timing and reveal type.
    /// </summary>
    public bool               hideIsSameAsShow          = true;
    public bool               usesLocalCoords           = true;

    /// <summary>
    /// Decides whether colour threads cover every Renderer in the children or only this object's
    /// renderer. When true, Show and Hide also refresh the lists on each call.
    /// </summary>
    public bool               affectsChildren           = true;

    /// <summary>
    /// When false, BaseStart applies the starting state with no interpolation and no actions.
    /// </summary>
    public bool               TransitionAtStart         = false;

    public ActionOnHelper     ActionsOnHide;

    public ActionOnHelper     ActionsOnShow;
    public ActionOnHelper     ActionsOnFirstShow;

    public bool               Vignette;
    public GoUpdateType       UpdateType;

    /// <summary>
    /// True from the start of Show or Hide until Finish. While set, Show, Hide and Toggle do
    /// nothing.
    /// </summary>
    private bool              _InProgress               = false;
    /// <summary>
    /// Last t handed to the threads. It stays 1 after a finished transition, which is what
    /// ShowHideRoutine uses to pick its start point.
    /// </summary>
    private float             _ThreadT                  = 0;

    /// <summary>
    /// Four lists: position and colour, each for show and for hide. RunThreads drives only the pair
    /// that matches `visible`.
    /// </summary>
    private  List<ShowHidePropertyThread> showPosThreads   = new List<ShowHidePropertyThread>();
    private  List<ShowHidePropertyThread> hidePosThreads   = new List<ShowHidePropertyThread>();
    private  List<ShowHidePropertyThread> showColorThreads = new List<ShowHidePropertyThread>();
    private  List<ShowHidePropertyThread> hideColorThreads = new List<ShowHidePropertyThread>();

    public bool InProgress { get { return _InProgress;} }
    /// <summary>
    /// The GoKit tween animates this property by name ("ThreadT"), so each tween step goes through
    /// the setter into RunThreads.
    /// </summary>
    public float ThreadT { 
        get { return _ThreadT; } 
        set { RunThreads(value); }
    }

    /// <summary>
    /// Backed by the global "CurrentVignette". Reading returns the ShowHide on that MonoBehaviour,
    /// or null. Writing also raises OnVignetteUpdate with the new value, null included.
    /// </summary>
    public static ShowHide CurrentVignette
    {
        get
        {
            var vignette = (MonoBehaviour)DBGameGlobal.GetGlobal("CurrentVignette");
            return vignette == null ? null : vignette.GetComponent<ShowHide>();
        }
        set
        {
            DBGameGlobal.SetGlobal("CurrentVignette", value);
            if (OnVignetteUpdate != null) OnVignetteUpdate(value);
        }
    }
    public static System.Action<ShowHide> OnVignetteUpdate;

    private void Awake()
    {
        BaseAwake();

        // Must run before RefreshThreadList below, because the position and scale threads read
        // hideProperties when they are chosen.
        if (hideIsSameAsShow)
            hideProperties.Copy(showProperties);

        // The persist flag itself is saved, so a later SetPersistOn or SetPersistOff overrides the
        // inspector value on reload. The saved visibility is used only when persist is on.
        persist = GameSave.GetChapterBool(objGUID+"Persist", persist);
        if (persist)
        {
            visible = GameSave.GetChapterBool(objGUID+"ShowHideState", visible);
        }
        RefreshThreadList();
    }

    private void Start()
    {
        BaseStart();
    }

    public virtual void BaseAwake()
    {
        // Transparent white fades only alpha on animated sprites, instead of lerping toward
        // Color.clear's black.
        if (GetComponent<tk2dAnimatedSprite>() != null)
            HideColor = new Color(1,1,1,0);
    }

    /// <summary>
    /// Applies the starting `visible` state by flipping the flag and calling Show or Hide, whose
    /// guards refuse a call that would not change it.
    /// </summary>
    public virtual void BaseStart()
    {
        if (visible)
        {
            // Finish drives the current lists to t=1 and leaves ThreadT at 1. ShowHideRoutine then
            // starts the new direction at 1 - 1 = 0, which is the far end of the lerp.
            if (TransitionAtStart)
            {
                Finish(false, false);
            }
            visible = false;
            _InProgress = false;
            Show(TransitionAtStart, TransitionAtStart);
        }
        else
        {
            if (TransitionAtStart)
            {
                Finish(true, false);
            }
            visible = true; // HACK
            _InProgress = false;
            Hide(TransitionAtStart, TransitionAtStart);
        }
    }

    public virtual void Show() { Show(true, true); }
	/// <summary>
	/// Returns at once while a transition runs, when already visible, or when Unity reports the
	/// component destroyed. Callers get no sign that the request was dropped.
	/// </summary>
	public virtual void Show(bool interpolate, bool runActions = true)
	{
        if (InProgress || visible || this == null) return;
        _InProgress = true;

        // Stops any running show/hide tween on the transform before the direction flips.
        Utils.KillAllTweensWithID(Utils.ProcessIDShowHide, transform);
        visible = true;
        if (affectsChildren) RefreshThreadList();

        // The coroutine runs when there is a duration or a delay. With reveal set to Instant and a
        // nonzero duration, it only waits out the delay and then finishes.
        if (interpolate && (showProperties.revealDuration > 0 || showProperties.delay > 0))
        {
            StartCoroutine(ShowHideRoutine(interpolate, true, runActions));
        }
        else
        {
            // Show Directly
            Finish(true, runActions);
        }
        // The new state is saved right away, before any animation has finished.
        if (persist)
        {
            GameSave.SetChapterBool(objGUID+"ShowHideState", visible);
        }
        // Taking the vignette role resets the camera, but only when the global store exists and a
        // CameraControls instance is present.
        if (Vignette)
        {
            ShowHide.CurrentVignette = this;
            if (DBGameGlobal.Exists && CameraControls.instance != null)
                CameraControls.instance.Reset();
        }
    }

    public virtual void Hide() { Hide(true, true); }
    public virtual void Hide(bool interpolate, bool runActions = true)
    {
        // Same guards as Show, for the hidden direction.
        if (InProgress || !visible || this == null) return;
        _InProgress = true;

        Utils.KillAllTweensWithID(Utils.ProcessIDShowHide, transform);
        visible = false;
        // Rebuilding here picks up child renderers added or removed since the last call.
        if (affectsChildren) RefreshThreadList();

        if (interpolate && (hideProperties.revealDuration > 0 || hideProperties.delay > 0))
        {
            StartCoroutine(ShowHideRoutine(interpolate, false, runActions));
        }
        else
        {
            // Hide Directly
            Finish(false, runActions);
        }
        if (persist)
        {
            GameSave.SetChapterBool(objGUID+"ShowHideState", visible);
        }
        // The vignette slot is cleared only if this instance still holds it, so hiding an older
        // vignette does not clear a newer one.
        if (Vignette && ShowHide.CurrentVignette == this)
            ShowHide.CurrentVignette = null;

        // Hiding broadcasts ChangeVisibility false at the start of the transition. Showing
        // broadcasts true only from Finish, at its end.
        BroadcastMessage("ChangeVisibility", false, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Writes the current visibility along with the flag, so a reload restores this moment's state
    /// even if no Show or Hide follows.
    /// </summary>
    public void SetPersistOn()
    {
        persist = true;
        GameSave.SetChapterBool(objGUID+"ShowHideState", visible);
        GameSave.SetChapterBool(objGUID + "Persist", persist);
    }
    public void SetPersistOff()
    {
        persist = false;
        GameSave.SetChapterBool(objGUID+"ShowHideState", visible);
        GameSave.SetChapterBool(objGUID + "Persist", persist);
    }

    /// <summary>
    /// Runs the delay, then the optional tween, then Finish. Show and Hide start it after `visible`
    /// already holds the target state.
    /// </summary>
    public virtual IEnumerator ShowHideRoutine(bool interpolate = true, bool showing = true, bool runAction = true)
    {
        var properties = showing ? showProperties : hideProperties;

        if (properties.delay > 0)
        {
            yield return new WaitForSeconds(properties.delay);
        }

        Utils.KillAllTweensWithID(Utils.ProcessIDShowHide, this);

        // Run any interpolation
        if (interpolate && properties.revealDuration > 0 && properties.reveal != ShowHideRevealType.Instant)
        {
            // Starts the new lists at the mirror of the old t so the object continues from where
            // it is. A show stopped at t=0.3 makes the hide start at 0.7, which is the same
            // position on the reversed lerp.
            RunThreads(1 - ThreadT);
            // Tweens ThreadT from its current value to 1 over revealDuration, using the configured
            // ease and update type, and waits for it to complete.
            yield return StartCoroutine(Go.to(this, properties.revealDuration, new GoTweenConfig().floatProp("ThreadT", 1f).setEaseType(properties.easeType).setUpdateType(UpdateType).setId(Utils.ProcessIDShowHide)).waitForCompletion());
        }
        // Finish runs only if `visible` still matches this routine's direction, so a routine
        // overtaken by a direction change does not finish the wrong way.
        if (visible == showing)
            Finish(showing, runAction);
    }

    /// <summary>
    /// `showing` controls only the broadcast and which actions run. RunThreads(1) acts on the lists
    /// picked by the current `visible` field.
    /// </summary>
    public virtual void Finish(bool showing, bool runActions)
    {
        Utils.KillAllTweensWithID(Utils.ProcessIDShowHide, this);
        _InProgress = false;
        RunThreads(1);
        if (showing)
            BroadcastMessage("ChangeVisibility", true, SendMessageOptions.DontRequireReceiver);

        if (runActions)
        {
            if (showing && ActionsOnShow != null) 
            {
                ActionsOnShow.RunAction(gameObject);
                // The first-show action runs once per chapter save, and only together with
                // ActionsOnShow, because it sits inside that null check.
                if (ActionsOnFirstShow != null && !GameSave.GetChapterBool(objGUID+"ActionOnFirstShow", false))
                {
                    ActionsOnFirstShow.RunAction(gameObject);
                    GameSave.SetChapterBool(objGUID+"ActionOnFirstShow", true);
                }
            }
            else if (!showing && ActionsOnHide != null) 
            {
                ActionsOnHide.RunAction(gameObject);
            }
        }
    }

    /// <summary>
    /// Ignored while a transition is in progress. Otherwise it calls the interpolating Show or Hide
    /// with actions on.
    /// </summary>
    public virtual void Toggle()
    {
        if (_InProgress) return;

        if (visible)
            Hide();
        else
            Show();
    }

    /// <summary>
    /// Stores t and hands it to the position and colour lists of the current direction. The threads
    /// clamp it into 0..1 themselves.
    /// </summary>
    public virtual void RunThreads(float t)
    {
        _ThreadT = t;
        if (visible)
        {
            RunThreadList(ref showPosThreads, t);
            RunThreadList(ref showColorThreads, t);
        }
        else
        {
            RunThreadList(ref hidePosThreads, t);
            RunThreadList(ref hideColorThreads, t);
        }
    }

    /// <summary>
    /// Threads whose target has been destroyed are removed while the list is walked.
    /// </summary>
    private void RunThreadList(ref List<ShowHidePropertyThread> list, float t)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].valid)
            {
                list[i].t = t;
            }
            else
            {
                // Stepping back after RemoveAt keeps the next element from being skipped.
                list.RemoveAt(i);
                i--;
            }
        }
    }

    private void OnDisable()
    {
        BaseOnDisable();
    }

    /// <summary>
    /// Disabling the object gives up the vignette slot, but only if this instance holds it.
    /// </summary>
    public virtual void BaseOnDisable()
    {
        if (Vignette && ShowHide.CurrentVignette == this)
            ShowHide.CurrentVignette = null;
    }

    /// <summary>
    /// Changes the show settings only. hideProperties is a separate object filled by Copy in Awake,
    /// so later edits here do not reach hiding.
    /// </summary>
    public void SetToFade(float duration)
    {
        showProperties.revealDuration = duration;
        showProperties.reveal = ShowHideRevealType.Fade;
    }

    public bool IsShowing()
    {
        return visible;
    }

    public bool IsHiding()
    {
        return !visible;
    }

    /// <summary>
    /// RefreshThreadList rebuilds the position lists only when they are empty. Clearing forces new
    /// threads, which recapture the current scale, clip and colour values as the "shown" state.
    /// </summary>
    public void ClearThreadList()
    {
        showPosThreads.Clear();
        hidePosThreads.Clear();
        showColorThreads.Clear();
        hideColorThreads.Clear();
        RefreshThreadList();
    }

    private void RefreshThreadList()
    {
        // Position lists are built once and kept while non-empty, so their cached start values
        // survive later refreshes.
        if (transform != null && showPosThreads.Count == 0)
        {
            RefreshPositionalThreadList(ref showPosThreads, true);
        }
        if (transform != null && hidePosThreads.Count == 0)
        {
            RefreshPositionalThreadList(ref hidePosThreads, false);
        }

        // Without affectsChildren, the list holds only this object's renderer, which may be null.
        // Null entries are skipped when threads are added.
        var validList = new List<Renderer>();
        if (affectsChildren)
            validList.AddRange(GetComponentsInChildren<Renderer>());
        else
            validList.Add(renderer);
        RefreshColorThreadList(ref showColorThreads, validList, true);
        RefreshColorThreadList(ref hideColorThreads, validList, false);
    }

    /// <summary>
    /// Every valid object gets a position thread, since its Valid only checks for a transform. At
    /// most one of clip and scale is added, and the clipped sprite wins when both apply.
    /// </summary>
    private void RefreshPositionalThreadList(ref List<ShowHidePropertyThread> CurrentList, bool show)
    {
        var properties = show ? showProperties : hideProperties;
        if (ShowHidePositionThread.Valid(gameObject, properties))
        {
            CurrentList.Add(new ShowHidePositionThread(gameObject, this, show));
        }
        if (ShowHideClippedThread.Valid(gameObject, properties))
        {
            CurrentList.Add(new ShowHideClippedThread(gameObject, this, show));
        }
        else if (ShowHideScaleThread.Valid(gameObject, properties))
        {
            CurrentList.Add(new ShowHideScaleThread(gameObject, this, show));
        }
    }

    /// <summary>
    /// Keeps existing threads whose target renderer is still in the list, and adds threads only for
    /// renderers not yet covered. Repeated refreshes therefore do not duplicate threads or
    /// recapture the colours.
    /// </summary>
    private void RefreshColorThreadList(ref List<ShowHidePropertyThread> CurrentList, List<Renderer> ValidList, bool show)
    {
        var renderersToAdd = new List<Renderer>(ValidList);
        for (int i = 0; i < CurrentList.Count; ++i)
        {
            // A thread is dropped when its target is gone or its renderer no longer belongs to the
            // set, for example a child removed from the hierarchy.
            if (!CurrentList[i].valid || !ValidList.Contains(CurrentList[i].target.renderer))
            {
                CurrentList.RemoveAt(i);
                i--;
                continue;
            }
            renderersToAdd.Remove(CurrentList[i].target.renderer);
        }
        for (int i = 0; i < renderersToAdd.Count; ++i)
        {
            // At most one colour thread is made per renderer. The order is text mesh, animated
            // sprite, then any other tk2d sprite whose shader is not Utils.DefaultShader, then the
            // generic colour thread.
            var properties = show ? showProperties : hideProperties;
            if (renderersToAdd[i] != null)
            {   
                if (ShowHideTextColorThread.Valid(renderersToAdd[i].gameObject, properties))
                {
                    CurrentList.Add(new ShowHideTextColorThread(renderersToAdd[i].gameObject, this, show));
                }
                else if (ShowHideSpriteAnimColorThread.Valid(renderersToAdd[i].gameObject, properties))
                {
                    CurrentList.Add(new ShowHideSpriteAnimColorThread(renderersToAdd[i].gameObject, this, show));
                }
                else if (ShowHideSpriteColorThread.Valid(renderersToAdd[i].gameObject, properties))
                {
                    CurrentList.Add(new ShowHideSpriteColorThread(renderersToAdd[i].gameObject, this, show));
                }
                else if (ShowHideColorThread.Valid(renderersToAdd[i].gameObject, properties))
                {
                    CurrentList.Add(new ShowHideColorThread(renderersToAdd[i].gameObject, this, show));
                }
            }
        }
    }
}

[Serializable]
public class ShowHideProperties
{
    public float              revealDuration;
    public ShowHideRevealType reveal;
    public GoEaseType         easeType;
    public float              delay;

    public ShowHideProperties(float rd, ShowHideRevealType r)
    {
        revealDuration = rd;
        reveal         = r; 
    }

    /// <summary>
    /// Copies all four settings by value, so the two property objects stay independent afterwards.
    /// </summary>
    public void Copy(ShowHideProperties copyFrom)
    {
        revealDuration = copyFrom.revealDuration;
        reveal = copyFrom.reveal;
        easeType = copyFrom.easeType;
        delay = copyFrom.delay;
    }
}

/// <summary>
/// Lerps position between HidePos and ShowPos. The show thread goes hide to show and the hide
/// thread goes show to hide, so the same t means opposite ends.
/// </summary>
public class ShowHidePositionThread : ShowHidePropertyThread
{
    private Transform transform;
    private bool local;
    private bool instant;

    private ShowHide showHide;
    private bool show;

    public float t_value;

    public ShowHidePositionThread(GameObject gameObject, ShowHide showHide, bool show)
    {
        transform = gameObject.transform;

        this.showHide = showHide;
        this.show = show;
        local = showHide.usesLocalCoords;
        // For a Fade reveal, position is not interpolated; it jumps instead, as the t setter below
        // shows.
        instant = show ? showHide.showProperties.reveal == ShowHideRevealType.Fade : showHide.hideProperties.reveal == ShowHideRevealType.Fade;
    }

    public Vector3 oldPosition { get { return show ? showHide.HidePos : showHide.ShowPos; } }
    public Vector3 newPosition { get { return show ? showHide.ShowPos : showHide.HidePos; } }

    public static bool Valid(GameObject gameObject, ShowHideProperties properties)
    {
        return gameObject != null && gameObject.transform != null;
    }

    public float t
    {
        get
        {
            return t_value;
        }
        set
        {
            // With instant set, showing uses Ceil so any t above 0 jumps to ShowPos. Hiding uses
            // Floor so the object stays at ShowPos until t reaches 1. For t=0.4, show gives 1 and
            // hide gives 0.
            if (show)
                t_value = Mathf.Clamp(instant ? Mathf.Ceil(value) : value, 0f, 1f);
            else
                t_value = Mathf.Clamp(instant ? Mathf.Floor(value) : value, 0f, 1f);
            if (local)
                transform.localPosition = Vector3.Lerp(oldPosition, newPosition, t_value);
            else
                transform.position = Vector3.Lerp(oldPosition, newPosition, t_value);
        }
    }

    public bool valid { get { return transform != null; } }

    public GameObject target { get { return transform.gameObject; } }
}

/// <summary>
/// Reveals a tk2d clipped sprite by lerping the clip rectangle's height between 0 and the cached
/// height, with x, y and width fixed at 0, 0 and 1.
/// </summary>
public class ShowHideClippedThread : ShowHidePropertyThread
{
    private tk2dClippedSprite sprite;

    private bool show;

    public Rect cacheRect;
    public float t_value;

    public ShowHideClippedThread(GameObject gameObject, ShowHide showHide, bool show)
    {
        this.sprite = gameObject.GetComponent<tk2dClippedSprite>();

        this.show = show;

        // The clip rectangle at build time counts as the fully shown height.
        cacheRect = new Rect(sprite.ClipRect);
    }

    public float oldScale { get { return show ? 0 : cacheRect.height; } }
    public float newScale { get { return show ? cacheRect.height : 0; } }

    public static bool Valid(GameObject gameObject, ShowHideProperties properties)
    {
        return (properties.reveal == ShowHideRevealType.FadeShrink || properties.reveal == ShowHideRevealType.Shrink) &&
            gameObject != null && gameObject.GetComponent<tk2dClippedSprite>() != null;
    }

    public float t
    {
        get
        {
            return t_value;
        }
        set
        {
            t_value = Mathf.Clamp(value, 0f, 1f);
            sprite.ClipRect = new Rect(0, 0, 1, Mathf.Lerp(oldScale, newScale, t_value));
        }
    }

    public bool valid { get { return sprite != null; } }

    public GameObject target { get { return sprite.gameObject; } }
}

public class ShowHideScaleThread : ShowHidePropertyThread
{
    private Transform transform;

    private bool show;
    private Vector3 hideSize;

    public Vector3 cacheVector;
    public float t_value;

    public ShowHideScaleThread(GameObject gameObject, ShowHide showHide, bool show)
    {
        transform = gameObject.transform;

        this.show = show;

        // Scale at build time counts as full size, so a rebuild while shrunk takes the shrunk
        // scale as the new full size.
        cacheVector = this.transform.localScale;
        hideSize = showHide.ShrinkSize;
    }

    /// <summary>
    /// Show grows from ShrinkSize to the cached scale, and hide does the reverse.
    /// </summary>
    public Vector3 oldScale { get { return show ? hideSize : cacheVector; } }
    public Vector3 newScale { get { return show ? cacheVector : hideSize; } }

    public static bool Valid(GameObject gameObject, ShowHideProperties properties)
    {
        return (properties.reveal == ShowHideRevealType.FadeShrink || properties.reveal == ShowHideRevealType.Shrink) &&
            gameObject != null && gameObject.transform != null;
    }

    public float t
    {
        get
        {
            return t_value;
        }
        set
        {
            t_value = Mathf.Clamp(value, 0f, 1f);
            transform.localScale = Vector3.Lerp(oldScale, newScale, t_value);
        }
    }

    public bool valid { get { return transform != null; } }

    public GameObject target { get { return transform.gameObject; } }
}

/// <summary>
/// Fades a tk2d text mesh between its cached colour and HideColor. The colour is written through
/// colorCommit.
/// </summary>
public class ShowHideTextColorThread : ShowHidePropertyThread
{
    private tk2dTextMesh text;

    private ShowHide showHide;
    private bool show;

    public Color cacheColor;
    public float t_value;

    public ShowHideTextColorThread(GameObject gameObject, ShowHide showHide, bool show)
    {
        text = gameObject.GetComponent<tk2dTextMesh>();

        this.showHide = showHide;
        this.show = show;

        // The text colour at build time counts as the shown colour.
        cacheColor = text.color;
    }

    public Color originalColor { get { return show ? showHide.HideColor : cacheColor; } }
    public Color newColor { get { return show ? cacheColor : showHide.HideColor; } }

    public static bool Valid(GameObject gameObject, ShowHideProperties properties)
    {
        // Allowed for Instant, Fade, FadeShrink and FadeSlide reveals, and only on objects with a
        // tk2dTextMesh.
        return (properties.reveal == ShowHideRevealType.Instant 
            || properties.reveal == ShowHideRevealType.Fade 
            || properties.reveal == ShowHideRevealType.FadeShrink
            || properties.reveal == ShowHideRevealType.FadeSlide) && gameObject != null && gameObject.GetComponent<tk2dTextMesh>() != null;
    }

    public float t
    {
        get
        {
            return t_value;
        }
        set
        {
            t_value = Mathf.Clamp(value, 0f, 1f);
            text.colorCommit = Color.Lerp(originalColor, newColor, t_value);
        }
    }

    public bool valid { get { return text != null; } }

    public GameObject target { get { return text.gameObject; } }
}

/// <summary>
/// Fades a tk2d animated sprite's colour between its cached colour and HideColor.
/// </summary>
public class ShowHideSpriteAnimColorThread : ShowHidePropertyThread
{
    private tk2dAnimatedSprite sprite;

    private ShowHide showHide;
    private bool show;

    public Color cacheColor;
    public float t_value;

    public ShowHideSpriteAnimColorThread(GameObject gameObject, ShowHide showHide, bool show)
    {
        sprite = gameObject.GetComponent<tk2dAnimatedSprite>();

        this.showHide = showHide;
        this.show = show;

        cacheColor = sprite.color;
    }

    public Color originalColor { get { return show ? showHide.HideColor : cacheColor; } }
    public Color newColor { get { return show ? cacheColor : showHide.HideColor; } }

    public static bool Valid(GameObject gameObject, ShowHideProperties properties)
    {
        // Also needs a renderer with a material. Because RefreshColorThreadList checks this before
        // the plain sprite check, animated sprites get this thread.
        return (properties.reveal == ShowHideRevealType.Instant
            || properties.reveal == ShowHideRevealType.Fade 
            || properties.reveal == ShowHideRevealType.FadeShrink
            || properties.reveal == ShowHideRevealType.FadeSlide) 
            && gameObject != null && gameObject.GetComponent<tk2dAnimatedSprite>() != null && gameObject.renderer != null && gameObject.renderer.material != null;
    }

    public float t
    {
        get
        {
            return t_value;
        }
        set
        {
            t_value = Mathf.Clamp(value, 0f, 1f);
            sprite.color = Color.Lerp(originalColor, newColor, t_value);
        }
    }

    public bool valid { get { return sprite != null; } }

    public GameObject target { get { return sprite.gameObject; } }
}

/// <summary>
/// Fades any other tk2d sprite's colour between its cached colour and HideColor.
/// </summary>
public class ShowHideSpriteColorThread : ShowHidePropertyThread
{
    private tk2dBaseSprite sprite;

    private ShowHide showHide;
    private bool show;

    public Color cacheColor;
    public float t_value;

    public ShowHideSpriteColorThread(GameObject gameObject, ShowHide showHide, bool show)
    {
        sprite = gameObject.GetComponent<tk2dBaseSprite>();

        this.showHide = showHide;
        this.show = show;

        cacheColor = sprite.color;
    }

    public Color originalColor { get { return show ? showHide.HideColor : cacheColor; } }
    public Color newColor { get { return show ? cacheColor : showHide.HideColor; } }

    public static bool Valid(GameObject gameObject, ShowHideProperties properties)
    {
        // Sprites whose material uses Utils.DefaultShader are refused here and fall through to the
        // generic colour thread check.
        return (properties.reveal == ShowHideRevealType.Instant
            || properties.reveal == ShowHideRevealType.Fade 
            || properties.reveal == ShowHideRevealType.FadeShrink
            || properties.reveal == ShowHideRevealType.FadeSlide)
            && gameObject != null && gameObject.GetComponent<tk2dBaseSprite>() != null && gameObject.renderer != null && gameObject.renderer.material != null &&
            gameObject.renderer.material.shader != Utils.DefaultShader;
    }

    public float t
    {
        get
        {
            return t_value;
        }
        set
        {
            t_value = Mathf.Clamp(value, 0f, 1f);
            sprite.color = Color.Lerp(originalColor, newColor, t_value);
        }
    }

    public bool valid { get { return sprite != null; } }

    public GameObject target { get { return sprite.gameObject; } }
}
