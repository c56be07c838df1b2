/*
 * Base clickable object: OnInput filters events by activateType, then passes a chain of
 * overridable gates (InitialClickAction, EnabledWhen, SecondaryClickAction) before it runs the
 * input delegates and ActionsOnClick. Glint and a permanent collider disable are saved per chapter
 * under the object's name GUID and restored in Awake. The enable and disable methods switch
 * enableInput and the collider together.
 */
using UnityEngine;
using System.Collections.Generic;

public class HotSpot : FGInherit{
    public FGEvent.Type activateType = FGEvent.Type.OnClick;
    public Strings_t AssociatedString;
    public ConditionHelper EnabledWhen;
    public ActionOnHelper ActionsOnClick = new ActionOnHelper();
    protected List<OnFGEventDelegate> inputDelegates;

	public bool enableInput = true;
    public bool glint = false;
    public string GUID {
        get { return Utils.GetNameGUID(gameObject); }
    }

    void Awake() {
        // The click text falls back to the hotspot's own string when the action has none set.
        if (ActionsOnClick.TextOptions.String == Strings_t.NONE) {
            ActionsOnClick.TextOptions.String = AssociatedString;
        }
        glint = GameSave.GetChapterBool(Utils.GetNameGUID(gameObject), glint);

        // A permanent disable is kept under the GUID plus a fixed suffix, so the collider stays
        // off on every later load of the chapter.
        if (GameSave.GetChapterBool(GUID + "ColliderDisabledPermenantly", false)) {
            DisableCollider();
        }
    }
    
    public virtual void OnInput(FGEvent message) {
		if (!enableInput)
			return;

        // A hotspot set to activate on drag also accepts a plain click.
        if(message.type == activateType || (activateType == FGEvent.Type.OnDrag && message.type == FGEvent.Type.OnClick)){
            // A subclass returns false here to take over the click; nothing below runs then, not
            // even the precondition message.
            if(InitialClickAction(message)){
                Precondition prec = null;
                if(EnabledWhen == null || EnabledWhen.CheckConditions(ref prec)){
                    if(SecondaryClickAction(message)){
                        if(ActionsOnClick != null){
                            RunDelegates(message);
                            ActionsOnClick.RunAction(gameObject);
                        }
                    }
                }
                // ShowString is called whether the conditions passed or failed, with prec holding
                // the failing precondition if there is one.
                if(EnabledWhen != null){
                    EnabledWhen.ShowString(prec, AssociatedString);
                }
            }
        }
    }

    public void RunDelegates(FGEvent message) {
        if (inputDelegates != null) {
            for (int i = 0; i < inputDelegates.Count; i++) {
                inputDelegates[i](message);
            }
        }
    }

    public bool CheckIfValid() {
        Precondition prec = null;

        // Comparing this to null uses Unity's overloaded equality, so a destroyed component
        // reports invalid.
        if (this == null || gameObject == null) {
            return false;
        }

        if (EnabledWhen != null && !EnabledWhen.CheckConditions(ref prec)) {
            return false;
        }

        if (!Utils.IsObjectVisible(gameObject)) {
            return false;
        }

        return true;
    }

    public virtual void EnableCollider() {
		enableInput = true;
        collider.enabled = true;
    }
    
    public virtual void DisableCollider() {
		enableInput = false;
        collider.enabled = false;
    }

    public virtual void DisableColliderPermenantly() {
        DisableCollider();
        GameSave.SetChapterBool(GUID + "ColliderDisabledPermenantly", true);
    }

    public void DisableGlint() {
        glint = false;
        GameSave.SetChapterBool(Utils.GetNameGUID(gameObject), glint);
    }

    public void EnableGlint() {
        glint = true;
        GameSave.SetChapterBool(Utils.GetNameGUID(gameObject), glint);
    }

    public virtual bool InitialClickAction(FGEvent message){
        return true;
    }
    
    public virtual bool SecondaryClickAction(FGEvent message){
        return true;
    }

    /// <summary>
    /// Unlike OnInput, this ignores the results of both click hooks and skips the input delegates.
    /// </summary>
    public virtual void RunAction(){
        InitialClickAction(new FGEvent());

        Precondition prec = null;
        if(EnabledWhen == null || EnabledWhen.CheckConditions(ref prec)){
            SecondaryClickAction(new FGEvent());
            if(ActionsOnClick != null){
                ActionsOnClick.RunAction(gameObject);
            }
        }
    }

    public virtual void AddInputDelegate(OnFGEventDelegate del) {
        if (inputDelegates == null) {
            inputDelegates = new List<OnFGEventDelegate>();
        }
        inputDelegates.Add(del);
    }

    public virtual void RemoveInputDelegate(OnFGEventDelegate del) {
        if (inputDelegates != null) {
            inputDelegates.Remove(del);
        }
        // An emptied list goes back to null, matching the lazy creation in AddInputDelegate.
        if (inputDelegates != null && inputDelegates.Count == 0) {
            inputDelegates = null;
        }
    }

	public virtual bool controlIsEnabled{
		get{
			return enableInput;
		}
		set{
			EnableDisable(value);
		}
	}
	
	/// <summary>
	/// Setting controlIsEnabled goes through this override point, so subclasses can change what
	/// enabling does.
	/// </summary>
	protected virtual void EnableDisable(bool bEnable){
		enableInput = bEnable;
		collider.enabled = bEnable;
	}
}
