/*
 * A clickable item in the pairing game: Start hides it if the save marks it used, clicks pass its
 * index and array name to theGame, and ItemUsed records and hides it.
 */
using UnityEngine;
using System;

public class MatchTwoObject : HotSpot {

    public string objGUID = Guid.NewGuid().ToString();

    public MatchTwoGame theGame;
    /// <summary>
    /// Stays -1 until MatchTwoGame.Start assigns the object's position in its array.
    /// </summary>
    public int MatchIndex = -1;
    public GameObject HintObj;

    public string ArrayName;

    void Start()
    {
        HintObj = GameObject.Find(this.name + "_H");

        if(GameSave.GetChapterInt((objGUID + "_m2disabled"), 0) == 1)
        {
            this.gameObject.SetActive(false);
            this.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public override bool InitialClickAction(FGEvent message) {
        theGame.Click(this, MatchIndex, ArrayName);
        return true;
    }

    public void ItemUsed()
    {
        // A saved 1 makes Start hide this object in later loads.
        GameSave.SetChapterInt((objGUID + "_m2disabled"), 1);

        this.gameObject.SetActive(false);
        this.GetComponent<BoxCollider>().enabled = false;
    }
}
