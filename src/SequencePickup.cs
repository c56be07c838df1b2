/*
 * Controls a pickup sequence whose progress lives in the chapter save. The "seqgame" entry holds 0
 * before start, 1 once started and 2 once won, and "_seqLength" holds the items left. Awake reads
 * that state to resume the sequence or hide everything, and Start links each item, restores the
 * count and sets up the colliders. In ordered mode only one item can be clicked at a time, walking
 * down from the highest index. In unordered mode every item is clickable, and each Click hides
 * items, saves the count and runs the win actions at the end.
 */
using UnityEngine;
using System;

public class SequencePickup : MonoBehaviour {

    public string objGUID = Guid.NewGuid().ToString();

    public GameObject[] OrderedItems;
    public bool Ordered = true;
    /// <summary>
    /// In ordered mode, the index of the only item with an enabled collider.
    /// </summary>
    private int lastIndex = -1;

    public int SequenceRemaining = -1;

    public LocalizedStringCollection SequenceText;
    public ActionOnHelper ActionsOnWin;
    public bool ActiveOnStart = false;

    public bool GameWon;



    void Awake() {
        //If the sequence was already started, resume it
        if (GameSave.GetChapterInt((objGUID + "seqgame"), 0) == 1)
            ActiveOnStart = true;


        //If the sequence was already won, keep its objects hidden
        if (GameSave.GetChapterInt((objGUID + "seqgame"), 0) == 2) {
            // Uses the immediate hide path and never activates the sequence.
            HideSeqObjImmediate();
            ActiveOnStart = false;
        }


            
    }

    void Start() {
        for (int i = 0; i < OrderedItems.Length; i++) {
            OrderedItems[i].GetComponent<SequencePickupObject>().theController = this;
        }

        // A default of -1 means no count has been saved yet.
        if (GameSave.GetChapterInt(objGUID + "_seqLength", -1) != -1) {
            Debug.Log("The game should have a value of " + GameSave.GetChapterInt(objGUID + "_seqLength", -1));
            SequenceRemaining = GameSave.GetChapterInt(objGUID + "_seqLength", -1);
        } else {
            SequenceRemaining = OrderedItems.Length;
        }


        // Within this class InitSceneItems is reached only from here.
        if (ActiveOnStart == true) {
            Debug.Log("Initializing " + SequenceText.localized);
            InitSceneItems();
        } else {
            for (int i = 0; i < OrderedItems.Length; i++) {
                OrderedItems[i].GetComponent<BoxCollider>().enabled = false;
            }

        }
    }

    void InitSceneItems() {
        SetObjText();

        //Only set this when the game is just starting
        if (GameSave.GetChapterInt((objGUID + "seqgame"), 0) == 0)
            GameSave.SetChapterInt((objGUID + "seqgame"), 1);


        //Set items to active in order
        if (Ordered == true) {
            // For example, 4 items with 2 saved as left gives lastIndex 1; items 3 and 2 were
            // already taken.
            lastIndex = SequenceRemaining - 1;

            //This is the hack
            for (int i = 0; i < OrderedItems.Length; i++) {
                // Both branches disable the collider, and the item at SequenceRemaining-1 is
                // re-enabled on every pass, so only that one ends enabled.
                if (i != lastIndex) {
                    OrderedItems[i].GetComponent<BoxCollider>().enabled = false;
                } else {
                    OrderedItems[i].GetComponent<BoxCollider>().enabled = false;
                }

                OrderedItems[(SequenceRemaining - 1)].GetComponent<BoxCollider>().enabled = true;
            }
        } else {
            //Set items to active randomly
            for (int i = 0; i < OrderedItems.Length; i++) {
                OrderedItems[i].GetComponent<BoxCollider>().enabled = true;
            }
        }
    }


    public void Click(SequencePickupObject obj) {

        // In ordered mode obj is not checked; the item at lastIndex is the only clickable one.
        if (Ordered == true) {
            //Are we doing this in order?// See if the index is 1 and allow them to respond
            if (lastIndex - 1 == -1) {
                HideSeqObj(OrderedItems[lastIndex]);
                ActionsOnWin.RunAction(gameObject);

                //Ugly code here
                Debug.Log("We won this round");
                Debug.Log("setting up the initial game state as won and saving " + objGUID + "seqgame" + " to 2");
                GameSave.SetChapterInt((objGUID + "seqgame"), 2);
                GameWon = true;
            } else {
                HideSeqObj(OrderedItems[lastIndex]);
                OrderedItems[lastIndex].GetComponent<BoxCollider>().enabled = false;
                OrderedItems[lastIndex - 1].GetComponent<BoxCollider>().enabled = true;
                lastIndex = lastIndex - 1;

                SequenceRemaining--;
                SetObjText();


            }
        } else {
            //Loop through all the items. Find and disable the clicked on item. 
            for (int i = 0; i < OrderedItems.Length; i++) {

                // Matching is by name, so items sharing a name are all hidden and each lowers the
                // count.
                if (obj.name == OrderedItems[i].name) {

                    HideSeqObj(OrderedItems[i]);
                    OrderedItems[i].GetComponent<BoxCollider>().enabled = false;

                    //Decriptment counter
                    SequenceRemaining--;
                    CheckSequenceWin();

                    SetObjText();


                }
            }
        }

        // Saved after every click so that Start can resume the count.
        GameSave.SetChapterInt((objGUID + "_seqLength"), SequenceRemaining);


    }

    void CheckSequenceWin() {
        if (SequenceRemaining == 0) {
            //Tell the global game the state as won
            GameSave.SetChapterInt((objGUID + "seqgame"), 2);
            GameWon = true;
            ActionsOnWin.RunAction(gameObject);
        }
    }

    void HideSeqObj(GameObject obj) {

        Vector3 vScale = obj.transform.localScale;
        // Grows x and y by a quarter over half a second while ShowHide hides the item;
        // HideSeqObjImmediate passes false instead.
        vScale.x = vScale.x + (vScale.x * 0.25f);
        vScale.y = vScale.y + (vScale.y * 0.25f);
        iTween.ScaleTo(obj, vScale, 0.5f);

        obj.GetComponent<ShowHide>().Hide(true);

    }

    void HideSeqObjImmediate() {
        for (int i = 0; i < OrderedItems.Length; i++) {
            OrderedItems[i].GetComponent<ShowHide>().Hide(false);
        }
    }

    void SetObjText() {
        
    }

}
