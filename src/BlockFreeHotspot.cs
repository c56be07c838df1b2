/*
 * Lets a hotspot take taps through its own polling and raycasting while FGSystem.enable is false,
 * and gates both that path and the inherited OnInput path behind BlockFreeEnableInput. The flag is
 * saved per chapter under the object's name GUID: Start reads it, and EnableBlockFreeInput and
 * DisableBlockFreeInput write it, so its state survives reloads.
 */
using UnityEngine;

public class BlockFreeHotspot : HotSpot {
	public bool BlockFreeEnableInput = true;

    void Start() {
        // The inspector value is the default until something has been saved.
        BlockFreeEnableInput = GameSave.GetChapterBool(Utils.GetNameGUID(gameObject), BlockFreeEnableInput);
    }

    void Update() {
        if (!TutorialManager.TutorialInputOn)
            return;

        if (!BlockFreeEnableInput)
            return;

        Vector3 inputPos = Vector3.zero;
        // In the editor a left-button press counts as the tap; on device only the first touch in
        // its Ended phase does, so the tap fires on release.
        if (Application.isEditor && !Input.GetMouseButtonDown(0))
            return;

        if (!Application.isEditor) {
            if (Input.touches.Length == 0 || Input.GetTouch(0).phase != TouchPhase.Ended)
                return;
        }

        if (Application.isEditor)
            inputPos = Input.mousePosition;
        else
            inputPos = Input.GetTouch(0).position;

        if (!FGSystem.enable && collider.enabled) {
            for (int i = 0; i < FGSystem.cameras.Length; i++) {
                RaycastHit hit;
                Ray ray = FGSystem.cameras[i].ScreenPointToRay(inputPos);
                // Each camera whose ray reaches this collider within 10000 units runs the click
                // actions, and ShowString is called whether or not the conditions passed.
                if (Physics.Raycast(ray, out hit, 10000f) && hit.collider == collider) {
                    Precondition prec = null;
                    if (EnabledWhen == null || EnabledWhen.CheckConditions(ref prec)) {
                        if (ActionsOnClick != null) {
                            ActionsOnClick.RunAction(gameObject, null);
                        }
                    }
                    if (EnabledWhen != null) {
                        EnabledWhen.ShowString(prec, AssociatedString);
                    }
                }
            }
        }
    }

    public override void OnInput(FGEvent message) {
        if (BlockFreeEnableInput) {
            base.OnInput(message);
        }
    }

    public void EnableBlockFreeInput() {
        BlockFreeEnableInput = true;
        GameSave.SetChapterBool(Utils.GetNameGUID(gameObject), BlockFreeEnableInput);
    }

    public void DisableBlockFreeInput() {
        BlockFreeEnableInput = false;
        GameSave.SetChapterBool(Utils.GetNameGUID(gameObject), BlockFreeEnableInput);
    }
}
