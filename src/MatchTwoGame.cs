/*
 * Runs a pairing puzzle in which each object in one array is matched with the object at the same
 * index in the other array. Start restores or seeds the count of pairs left from the chapter save.
 * It also gives every object its index, array name and a back-reference, so object clicks come
 * back through Click. A first click highlights an object and records its partner; clicking that
 * partner calls ObjectFound, and clicking anything else moves the selection. ObjectFound removes
 * both objects, saves the new count and checks for a win, and the tween callback FadeIsDone then
 * finishes the pair and restores input.
 */
using UnityEngine;
using System;
using System.Linq;

public class MatchTwoGame : MonoBehaviour {

    /// <summary>
    /// Prefix for this game's save keys; the pairs-left entry is this value followed by
    /// "Match2Score".
    /// </summary>
    public string objGUID = Guid.NewGuid().ToString();

    public MatchTwoObject[] ObjectSetA;
    public MatchTwoObject[] ObjectSetB;
    /// <summary>
    /// True from a first click that picks an object until ObjectFound; a wrong second click leaves
    /// it true and only swaps the selection.
    /// </summary>
    public bool MatchActive;
    public MatchTwoObject ActiveSelection;
    /// <summary>
    /// Partner of ActiveSelection, at the same MatchIndex in the other array; both stay set after a
    /// match so FadeIsDone can finish them.
    /// </summary>
    public MatchTwoObject LookingFor;

    public LocalizedStringCollection MatchDesc = 
        new LocalizedStringCollection("Related pairs to find", //English
        "pares de objetos relacionados por encontrar",         //Spanish
        "Objektpaare \uFFFDbrig!",                             //German
        "paires \uFFFD trouver",                               //French
        string.Empty);


    public AudioClip Matchsfx;

    public ActionOnHelper ActionsOnWin;

    //Match remaining
    public int Remaining = -1;


    /// <summary>
    /// Hint particles, one over the set-A object and one over the set-B object of a pair; Update
    /// destroys both once lParticle stops.
    /// </summary>
    private ParticleSystem lParticle;
    private ParticleSystem rParticle;

    // Use this for initialization
    void Start() {
        //See if this is a new Start
        if (GameSave.GetChapterInt((objGUID + "Match2Score"), -1) == -1) {
            //Set everything up
            Remaining = ObjectSetA.Length;
            // A default of -1 tells "no save" apart from a saved 0 (all found); with 5 pairs the
            // first run saves 5, and after two matches the next Start resumes at 3.
            GameSave.SetChapterInt((objGUID + "Match2Score"), Remaining);
        } else {
            //Get the previous save state
            Remaining = GameSave.GetChapterInt((objGUID + "Match2Score"), 0);
        }


        //Basic sanity checking 
        if (ObjectSetA.Length != ObjectSetB.Length) {
            Debug.LogError("The match sets are the same length. Make sure that every object is paired with another object");
        }

        //For each in the object set. 
        for (int i = 0; i < ObjectSetA.Length; i++) {
            // ObjectSetB is read with the same index, so it needs at least as many entries as
            // ObjectSetA.
            ObjectSetA[i].MatchIndex = i;
            ObjectSetA[i].ArrayName = "ObjectSetA";
            ObjectSetA[i].theGame = this;

            ObjectSetB[i].MatchIndex = i;
            ObjectSetB[i].ArrayName = "ObjectSetB";
            ObjectSetB[i].theGame = this;
        }
    }
    
    // Update is called once per frame
    void Update() {
        //Clean up the hint once its particles have finished
        if(lParticle != null && lParticle.IsAlive() == false)
        {
            Debug.Log("pClone is going down");
            // Once destroyed, lParticle compares equal to null in Unity, so this runs once per
            // hint; rParticle goes with it because both were spawned and played together.
            DestroyImmediate(lParticle.gameObject);
            DestroyImmediate(rParticle.gameObject);
        }
    }


    /// <summary>
    /// MatchIndex and ArrayRef are the values Start gave the clicked object; the array name decides
    /// where the selection and its partner come from, e.g. ObjectSetA[2] selects and looks for
    /// ObjectSetB[2].
    /// </summary>
    public void Click(MatchTwoObject obj, int MatchIndex, string ArrayRef) {
        if (MatchActive == false) {
            if (ArrayRef == "ObjectSetA") {
                ActiveSelection = ObjectSetA[MatchIndex];
                iTween.ColorTo(ActiveSelection.gameObject, Color.yellow, 1.0f);
                iTween.PunchScale(ActiveSelection.gameObject, new Vector3(25, 25, 25), 0.75f);

                LookingFor = ObjectSetB[MatchIndex];
            }
            if (ArrayRef == "ObjectSetB") {
                ActiveSelection = ObjectSetB[MatchIndex];
                iTween.ColorTo(ActiveSelection.gameObject, Color.yellow, 1.0f);
                iTween.PunchScale(ActiveSelection.gameObject, new Vector3(25, 25, 25), 0.75f);

                LookingFor = ObjectSetA[MatchIndex];
            }

            MatchActive = true;
        } else {
            // Reference comparison with the partner; clicking the selected object again takes the
            // else branch and simply reselects it.
            if (obj == LookingFor) {
                ObjectFound();
            } else {
                //revert to the grey color
                ActiveSelection.GetComponent<Renderer>().material.color = Color.grey;
                ActiveSelection = null;
                
                
                if (ArrayRef == "ObjectSetA") {
                    ActiveSelection = ObjectSetA[MatchIndex];
                    iTween.ColorTo(ActiveSelection.gameObject, Color.yellow, 1.0f);
                    iTween.PunchScale(ActiveSelection.gameObject, new Vector3(25, 25, 25), 0.75f);

                    LookingFor = ObjectSetB[MatchIndex];
                }
                if (ArrayRef == "ObjectSetB") {
                    ActiveSelection = ObjectSetB[MatchIndex];
                    iTween.ColorTo(ActiveSelection.gameObject, Color.yellow, 1.0f);
                    iTween.PunchScale(ActiveSelection.gameObject, new Vector3(25, 25, 25), 0.75f);

                    LookingFor = ObjectSetA[MatchIndex];
                }

            }
        }
	}

    public void Match2Hint()
    {
        // Matched objects have their colliders disabled, so this picks the first unfound pair; if
        // none is enabled no particles spawn.
        if (ActiveSelection == null)  //We haven't picked an object from either set, so just pick one from set A if they're active
        {
            for (int i = 0; i < ObjectSetA.Length; i++)
            {
                if (ObjectSetA[i].collider.enabled)
                {

                    lParticle = Instantiate(DBGameGlobal.HintSettings.HintParticle) as ParticleSystem;
                    rParticle = Instantiate(DBGameGlobal.HintSettings.HintParticle) as ParticleSystem;

                    // Setting localPosition on an unparented instance is the same as setting the
                    // world position.
                    lParticle.transform.localPosition = ObjectSetA[i].transform.position;
                    rParticle.transform.localPosition = ObjectSetB[i].transform.position;

                    lParticle.Play();
                    rParticle.Play();

                    return;
                }
            }
        }
        else    //Get the LookingFor and find the match
        {

            lParticle = Instantiate(DBGameGlobal.HintSettings.HintParticle) as ParticleSystem;
            rParticle = Instantiate(DBGameGlobal.HintSettings.HintParticle) as ParticleSystem;
            
            // MatchIndex is shared by both members of a pair, so this marks the selection and its
            // partner, whichever array the selection came from.
            int iMatchIndex = ActiveSelection.MatchIndex;

            lParticle.transform.localPosition = ObjectSetA[iMatchIndex].transform.position;
            rParticle.transform.localPosition = ObjectSetB[iMatchIndex].transform.position;

            lParticle.Play();
            rParticle.Play();

            return;
            

        }
    }

    public void ObjectFound() {

        // Input stays off until FadeIsDone turns it back on when the removal tween ends.
        FGSystem.enable = false;

        //Set this to false
        MatchActive = false;

        //Grow and fade out both objects
        DeactiveObject(ActiveSelection.gameObject);
        DeactiveObject(LookingFor.gameObject);

        //Audio effect of some sort
        GlobalAudioListener.sfxObject.PlayOneShot(Matchsfx);

        // For example, a count of 1 drops to 0 here, is saved, and CheckWin then runs the win
        // actions.
        Remaining--;

        //save the Remaining state;
        GameSave.SetChapterInt((objGUID + "Match2Score"), Remaining);

        //See if the game is over
        CheckWin();
            
    }


    public void DeactiveObject(GameObject obj)
    {
        // With its collider disabled the object can't be clicked and is skipped by Match2Hint.
        obj.GetComponent<BoxCollider>().enabled = false;
        

        Vector3 vScale = obj.transform.localScale;
        // Grows x and y by half (a scale of 2 becomes 3) and leaves z unchanged.
        vScale.x = vScale.x + (vScale.x * .5f);
        vScale.y = vScale.y +(vScale.y *.5f);
        
        // onCompleteTarget points the callback at this game's object, so FadeIsDone runs on this
        // component.
        iTween.ScaleTo(obj, (iTween.Hash("scale", vScale, "onComplete", "FadeIsDone", "onCompleteTarget", gameObject)) );

        iTween.FadeTo(obj, 0.0f, 0.3f);
        
    }

    void FadeIsDone()
    {
        // ItemUsed saves each object as used and deactivates it before the selection is cleared.
        ActiveSelection.ItemUsed();
        LookingFor.ItemUsed();
        ActiveSelection = null;
        LookingFor = null;
        FGSystem.enable = true;
    }

    public void CheckWin() {
        // Only exactly zero triggers the win actions, which happens on the match that takes the
        // last pair.
        if (Remaining == 0) {
            Debug.Log("found all pairs");
            
            ActionsOnWin.RunAction(gameObject);
            
        }
    }
}
