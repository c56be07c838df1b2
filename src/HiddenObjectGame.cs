/*
 * Runs a hidden-object round: it gathers HiddenObjects components, restores their found state and
 * list order from the save, fills the shared text slots, and wins once none of its objects is
 * active. StartGame registers the round as DBGameGlobal.currentHOG and OnDisable releases it; the
 * text slots and settings in DBGameGlobal.HiddenObjectSettings are shared, so OwnsSharedList
 * guards clearing them. A click goes through Click and HiddenObjectFound, which saves the find,
 * redraws the text and later checks for a win. Missed taps feed SpamCheck, which may run a penalty
 * and return a found object.
 */
using UnityEngine;
using System.Collections.Generic;

public class HiddenObjectGame : MonoBehaviour
{
    /// <summary>
    /// Tween ID passed to Utils.KillAllTweensWithID on the transform of an object returned by
    /// HiddenObjectRevoke.
    /// </summary>
    public const int AnimationID = 1060;

    public string GameTitle = string.Empty;
    public HOG_t HiddenObjectsType;
    public GameObject HiddenObjectsRoot;
    /// <summary>
    /// Filled by FillArrays from the children when left empty; entries whose Game is another round
    /// are skipped by the counting and lookup methods.
    /// </summary>
    public List<HiddenObjects> HiddenObjects = new List<HiddenObjects>();
    /// <summary>
    /// Zero means every object, and FillArrays then sets it to the list size. SetupHiddenObjects
    /// and HideObjectsPostGameLoad start groups only at list positions below it, and UpdateTitle
    /// shows it as the total.
    /// </summary>
    public int ObjectCount = 0;
    public ActionOnHelper ActionOnStart = new ActionOnHelper();
    public ActionOnHelper ActionOnWin = new ActionOnHelper();
    /// <summary>
    /// Used for finds when non-empty; otherwise a random clip comes from the global settings.
    /// </summary>
    public AudioClip[] PickupSounds;
    public AudioClip WinSound;
    public HotSpot SpamController;
    public bool AutoStart = true;
    /// <summary>
    /// The shuffled order is saved per object, so later loads of the round keep the same order.
    /// </summary>
    public bool Randomize = false;
    public bool HideObjectsAfterWin = true;
    public bool RunWinActionsOnLoad = false;
    /// <summary>
    /// Number of missed taps in one streak that triggers the spam action; -1 turns spam checking
    /// off, since OnEnable then never subscribes SpamCheck.
    /// </summary>
    public int MaxTapCountsBeforeSpam = 8;
    public bool RevokeItemOnSpam = false;
    /// <summary>
    /// Prefix of the save keys this round writes (won flag, order flag, each object's active
    /// state), so each round needs its own value.
    /// </summary>
    public string objGUID = System.Guid.NewGuid().ToString();
    public ParticleSystem ParticleOverride;

    // Values determined at run-time; do not change!
    [HideInInspector]
    public bool GameWon = false;

    [HideInInspector]
    public float TimeSinceLastFind = 0;

    [HideInInspector]
    public int UsedGameHints = 0;

    /// <summary>
    /// Seconds: a tap SpamTime or more after the previous one starts a new streak, and HasSpammed
    /// clears SpamHideTime after the last counted tap.
    /// </summary>
    float SpamTime = 2;
    float SpamHideTime = 1;
    float LastTapTime = 0;
    /// <summary>
    /// -1 means no streak is running; the first counted tap sets it to 1.
    /// </summary>
    int MissedTapCount = -1;

    bool HasSpammed = false;
    int FoundInARow = 0;

    /// <summary>
    /// Returns whichever round last called StartGame and has not been disabled, which need not be
    /// this one.
    /// </summary>
    public static HiddenObjectGame instance
    {
        get
        {
            return DBGameGlobal.currentHOG;
        }
    }

    /// <summary>
    /// The slots live in the global settings, so all rounds share them; FillArrays fills them from
    /// the text container when none are set.
    /// </summary>
    public tk2dTextMesh[] TextObjects
    {
        get
        {
            return DBGameGlobal.HiddenObjectSettings.TextObjects;
        }

        set
        {
            DBGameGlobal.HiddenObjectSettings.TextObjects = value;
        }
    }

    void Awake()
    {
        // Written by Win during play, so a round finished before is restored as won, and Start
        // then skips StartGame.
        if (GameSave.GetChapterBool(objGUID + "GameWon", false))
        {
            GameWon = true;

            PostGameLoad();

            Debug.Log("Won the game " + name);
        }
    }

    void Start()
    {
        if (AutoStart && !GameWon)
        {
            StartGame();
        }
    }

    /// <summary>
    /// Order matters: objects must be gathered before ClearText can remove their strikethroughs,
    /// and SetupHiddenObjects must restore each Active flag before CheckWin(true) tests them, so a
    /// round whose objects are all saved as found wins straight away in launch mode. Nothing
    /// happens when DBGameGlobal does not exist.
    /// </summary>
    public void StartGame()
    {
        if (DBGameGlobal.Exists)
        {
            DBGameGlobal.currentHOG = this;

            FillArrays();
            ClearText();
            SetupHiddenObjects();
            ShowHiddenObjectText();
            ActionOnStart.RunAction( gameObject, null );
            CheckWin(true);
        }
    }

    /// <summary>
    /// Replays the win actions only when RunWinActionsOnLoad is set, with OnLaunch true so nothing
    /// is saved or counted again, then hides the objects.
    /// </summary>
    void PostGameLoad()
    {
        FillArrays();
        ClearText();

        if (RunWinActionsOnLoad)
        {
            Win(true);
        }

        if (HideObjectsAfterWin)
        {
            HideObjectsPostGameLoad();
        }
    }
    
    void Update()
    {
        if ( HasSpammed && Time.time >= LastTapTime + SpamHideTime )
        {
            HasSpammed = false;
        }

        if ( TimeSinceLastFind > 0 )
        {
            TimeSinceLastFind -= Time.deltaTime;

            if ( TimeSinceLastFind <= 0 )
            {
                TimeSinceLastFind = 0;
                FoundInARow = 0;
            }
        }

        // Cheat key: Skip finds every listed object at once.
        if (Input.GetKeyDown(KeyCode.B) && DBGlobal.CheatMode)
        {
            Skip();
        }
    }

    /// <summary>
    /// Click only accepts active objects that hold a text slot, so objects whose name has no slot
    /// yet are left alone.
    /// </summary>
    public void Skip()
    {
        for (int i = 0; i < HiddenObjects.Count; ++i)
        {
            Click(HiddenObjects[i]);
        }
    }
    
    /// <summary>
    /// The handler added here is removed in OnDisable, so a disabled round receives no taps.
    /// </summary>
    void OnEnable()
    {
        if ( DBGlobal.ShutdownInitiated )
        {
            return;
        }
        
        if ( MaxTapCountsBeforeSpam != -1 )
        {
            FGSystem.OnTapEvent += SpamCheck;
        }
    }
    
    void OnDisable()
    {
        if ( DBGlobal.ShutdownInitiated )
        {
            return;
        }
        
        // Cleared while this round is still currentHOG, so OwnsSharedList lets it reset the shared
        // slots.
        ClearText();

        if (DBGameGlobal.currentHOG == this)
        {
            DBGameGlobal.currentHOG = null;
        }

        // The inventory bar comes back only when no other round has taken over.
        if (InventoryController.instance != null && DBGameGlobal.currentHOG == null)
        {
            InventoryController.Show();
        }

        HideHiddenObjectText();

        if ( MaxTapCountsBeforeSpam != -1 )
        {
            FGSystem.OnTapEvent -= SpamCheck;
        }
    }

    public void CheckWin()
    {
        CheckWin(false);
    }

    /// <summary>
    /// Wins only when no object belonging to this round is still active, so an empty list wins at
    /// once; OnLaunch is passed on to Win.
    /// </summary>
    public void CheckWin(bool OnLaunch)
    {
        if (GameWon)
        {
            return;
        }

        for (int i = 0; i < HiddenObjects.Count; ++i)
        {
            if (HiddenObjects[i].Game == this && HiddenObjects[i].Active)
            {
                return;
            }
        }

        Win(OnLaunch);
    }
    
    public int GetCount()
    {
		int count = 0;
		for(int i = 0; i < HiddenObjects.Count; ++i)
		{
			if(HiddenObjects[i].Game == this && HiddenObjects[i].Active)
			{
				++count;
			}
        }
        return count;
    }

    /// <summary>
    /// A win during play (OnLaunch false) saves the won flag, adds this round's hint count to the
    /// player's saved total and plays the win sound; a win at launch skips these, so loading a
    /// finished round adds nothing to the saved total. Win actions and hiding the text run in both
    /// cases.
    /// </summary>
    public virtual void Win(bool OnLaunch)
    {
        GameWon = true;

        if ( !OnLaunch )
        {
            GameSave.SetChapterBool(objGUID + "GameWon", true);
            HideHiddenObjectText();
            ClearText();

            // Example: a saved total of 5 and UsedGameHints of 2 stores 7.
            int total_hints_used = GameSave.GetInt(GameSave.CurrentPlayerGUID + "_total_hints_used", 0) + UsedGameHints;
            GameSave.SetInt(GameSave.CurrentPlayerGUID + "_total_hints_used", total_hints_used);

            GlobalAudioListener.sfxObject.PlayOneShot(DBGameGlobal.HiddenObjectSettings.WinSound);
        }

        ActionOnWin.RunAction(gameObject, null);
        HideHiddenObjectText();

        // Undoes the hide done in SetupHiddenObjects under the same setting.
        if (DBGameGlobal.HiddenObjectSettings.HideInventoryBarOnStart)
        {
            InventoryController.Show();
        }
    }

    void FillArrays()
    {
        // Only an empty list is filled; a list set in the inspector is kept.
        if (HiddenObjects.Count == 0)
        {
            if ( HiddenObjectsRoot != null )
            {
                HiddenObjects = new List<HiddenObjects>(HiddenObjectsRoot.GetComponentsInChildren<HiddenObjects>());
            }
            else
            {
                HiddenObjects = new List<HiddenObjects>(GetComponentsInChildren<HiddenObjects>());
            }
        }

        // Move all the same hidden objects together in the list so
        // they each get a different text spot
        for ( int i = 0; i < HiddenObjects.Count; ++i )
        {
            // Each later object with h1's name is swapped into slot i+1. Example: names A B A A
            // become A A B A on the first pass and A A A B on the second.
            HiddenObjects h1 = HiddenObjects[i];

            for ( int j = i + 2; j < HiddenObjects.Count; ++j )
            {
                HiddenObjects h2 = HiddenObjects[j];

                if ( h1.Name == h2.Name )
                {
                    HiddenObjects tmp = HiddenObjects[i + 1];
                
                    HiddenObjects[i + 1] = h2;
                    HiddenObjects[j] = tmp;
                }
            }
        }

        // Max count
        if (ObjectCount == 0)
        {
            ObjectCount = HiddenObjects.Count;
        }
        
        // Passing false takes only active children.
        if (TextObjects.Length == 0 && DBGameGlobal.HiddenObjectSettings.TextContainer != null)
        {
            TextObjects = DBGameGlobal.HiddenObjectSettings.TextContainer.GetComponentsInChildren<tk2dTextMesh>(false);
        }
    }

    // The shared list slots are left alone while another round is the current one.
    bool OwnsSharedList
    {
        get { return DBGameGlobal.currentHOG == null || DBGameGlobal.currentHOG == this; }
    }

    void ClearText()
    {
        // Without the global object there are no shared slots to clear.
        if ( !DBGameGlobal.Exists )
        {
            return;
        }

        foreach (tk2dTextMesh TextObject in TextObjects)
        {
            // Slots are reset only when this round owns them, but the strikethroughs below belong
            // to this round's objects and are destroyed either way.
            if (TextObject != null && OwnsSharedList)
            {
                TextObject.gameObject.SetActive(false);
                TextObject.color = DBGameGlobal.HiddenObjectSettings.TextObjectInactiveColor;
                TextObject.text = string.Empty;
                TextObject.Commit();
            }
        }

        if ( HiddenObjects.Count > 0 )
        {
            foreach ( HiddenObjects hid in HiddenObjects )
            {
                if ( hid != null )
                {
                    if ( hid.Strikethrough != null )
                    {
                        // SetupHiddenObject makes a new strikethrough on each setup, so old ones
                        // are removed here.
                        Destroy( hid.Strikethrough );
                    }
                }
            }
        }
    }

    List<HiddenObjects> GrabOrderedList()
    {
        // The ordered flag is saved per round, but each object's position is a global key under
        // its own GUID.
        bool prev_ordered = GameSave.GetChapterBool(objGUID + "Ordered", false);
        List<HiddenObjects> ordered_list = new List<HiddenObjects>(HiddenObjects);
        
        if (prev_ordered)
        {
            // Use order in save file
            for (int i = 0; i < HiddenObjects.Count; i++)
            {
                int order = GameSave.GetGlobalInt(HiddenObjects[i].GUID + "Order", 0);
                
                // Positions outside the list are ignored, leaving the copied entry in that slot.
                if (0 <= order && order < ordered_list.Count)
                {
                    ordered_list[order] = HiddenObjects[i];
                }
            }
        }
        else if(Randomize)
        {
            // Shuffle
            ordered_list = Utils.ShuffleList(ordered_list);
            
            // Find all items in SortToTheTop
            for (int i = 0; i < ordered_list.Count; i++)
            {
                // Removing at i and inserting at 0 shifts the earlier items up by one, so the next
                // item is still at i+1 and none is skipped. Marked items end up in reverse: A B* C
                // D* becomes D B A C.
                HiddenObjects Hidden = ordered_list[i];

                if (Hidden.SortToTheTop)
                {
                    ordered_list.RemoveAt(i);
                    ordered_list.Insert(0, Hidden);
                }
            }

            // Store order in save file
            for (int i = 0; i < HiddenObjects.Count; i++)
            {
                // Each object's index in the new order is saved under its GUID; the flag set below
                // makes the next call read these back instead of shuffling again.
                int index = ordered_list.IndexOf(HiddenObjects[i]);
                GameSave.SetGlobalInt(HiddenObjects[i].GUID + "Order", index);
            }

            // We've previously ordered this level
            GameSave.SetChapterBool(objGUID + "Ordered", true);
        }
        else
        {
            // Find all items in SortToTheTop
            for (int i = 0; i < ordered_list.Count; i++)
            {
                // Same move to the top as the shuffle branch, but nothing is saved, so the order
                // is rebuilt the same way on every call.
                HiddenObjects Hidden = ordered_list[i];

                if (Hidden.SortToTheTop)
                {
                    ordered_list.Remove(Hidden);
                    ordered_list.Insert(0, Hidden);
                }
            }
        }

        return ordered_list;
    }

    /// <summary>
    /// Rebuilds the list from scratch: names with active objects get slots first in saved order,
    /// then fully found names, each name once, until TextObjects runs out. Every object sharing a
    /// listed name gets InText true, which Click requires. Strikethroughs are hidden first, so one
    /// shown by HiddenObjectFound stays visible only until the delayed call to this method.
    /// </summary>
    void FillText()
    {
        // Hide Strikethroughs
        for ( int i = 0; i < HiddenObjects.Count; ++i )
        {
            if ( HiddenObjects[i].Strikethrough != null )
            {
                HiddenObjects[i].Strikethrough.SetActive(false);
                HiddenObjects[i].InText = false;
            }
        }

        // Store the order
        List<HiddenObjects> ordered_list = GrabOrderedList();

        // Move all inactive items to their own list
        List<HiddenObjects> inactive_ordered_list = new List<HiddenObjects>();
        for (int i = 0; i < ordered_list.Count; i++)
        {
            // RemoveAt followed by --i keeps the index on the item that moved into slot i.
            if (!ordered_list[i].Active)
            {
                inactive_ordered_list.Add(ordered_list[i]);
                ordered_list.RemoveAt(i);
                --i;
            }
        }

        // Setup the ordered actives first
        List<string> TextObjectNames = new List<string>();
        int index = 0;

        for (int i = 0; i < ordered_list.Count; ++i)
        {
            // A name is set up once, through its first object in the order; later objects of that
            // name share the slot.
            if ( !TextObjectNames.Contains(ordered_list[i].Name) && (index < TextObjects.Length) )
            {
                for ( int j = 0; j < HiddenObjects.Count; j++ )
                {
                    if (HiddenObjects[j].Name == ordered_list[i].Name)
                    {
                        HiddenObjects[j].InText = true;
                    }
                }

                SetupTextObject(ordered_list[i], index);

                TextObjectNames.Add(ordered_list[i].Name);
                ++index;
            }
        }

        // Setup the ordered inactives last
        for (int i = 0; i < inactive_ordered_list.Count; ++i)
        {
            if (!TextObjectNames.Contains(inactive_ordered_list[i].Name) && (index < TextObjects.Length))
            {
				for ( int j = 0; j < HiddenObjects.Count; j++ )
                {
                  if ( HiddenObjects[j].Name == inactive_ordered_list[i].Name)
                  {
                     HiddenObjects[j].InText = true;
				  }
                }

				SetupTextObject(inactive_ordered_list[i], index);
                
                TextObjectNames.Add(inactive_ordered_list[i].Name);
                ++index;
            }
        }
    }

    void SetupTextObject(HiddenObjects HiddenObject, int seq)
    {
        // Out-of-range slots are ignored.
        if (0 <= seq && seq < TextObjects.Length)
        {
            if (TextObjects[seq] != null)
            {
                // Counts active objects of this name in this round. Example: three Key objects
                // with one found shows Key (2); with one left the count is dropped.
                int left_to_find = GetObjectCount(HiddenObject);

                TextObjects[seq].gameObject.SetActive(true);
                // A name with nothing left to find takes the inactive color.
                TextObjects[seq].color = (HiddenObject.Active || left_to_find > 0) ? Color.white : DBGameGlobal.HiddenObjectSettings.TextObjectInactiveColor;
                TextObjects[seq].text = HiddenObject.LocalizedName + ((left_to_find > 1) ? (" (" + left_to_find + ")") : string.Empty);
                TextObjects[seq].Commit();

                if ( HiddenObject.Strikethrough != null )
                {
                    HiddenObject.Strikethrough.transform.parent = TextObjects[seq].transform.parent;
                    // Placed at the slot's position, one unit along -z from it.
                    HiddenObject.Strikethrough.transform.position = TextObjects[seq].transform.position - Vector3.forward;
                    HiddenObject.Strikethrough.transform.localScale = DBGameGlobal.HiddenObjectSettings.TextObjectStrikethrough.transform.localScale;
                }
                
                // Cheat mode tints the object's sprite red.
                if ( DBGlobal.CheatMode && ((tk2dSprite)HiddenObject.GetComponent(typeof(tk2dSprite)) != null) )
                {
                    ((tk2dSprite)HiddenObject.GetComponent(typeof(tk2dSprite))).color = Color.red;
                }
            }
        }
    }

    /// <summary>
    /// Sets up objects in groups of the same name, following the saved order. Only list positions
    /// below ObjectCount start a group; later positions are set up only when they share a name with
    /// an earlier group. Handled entries are set to null so none is set up twice, and
    /// HiddenObjectIndex grows only for groups that still have an active object.
    /// </summary>
    void SetupHiddenObjects()
    {
        List<HiddenObjects> ordered_list = GrabOrderedList();
        
        // Even out the objects
        int HiddenObjectIndex = 0;
        
        // Select a HiddenObject and move all the same HiddenObjects immediately after it
        // It's easier for users to find HiddenObjects of the same name
        for (int i = 0; i >= 0 && i < ObjectCount && ordered_list.Count > 0; ++i)
        {
            if (ordered_list[i] == null)
            {
                continue;
            }
            
            HiddenObjects HiddenObject = ordered_list[i];
            SetupHiddenObject(HiddenObject, HiddenObjectIndex);
            
            ordered_list[i] = null;
            
            int activeCount = HiddenObject.Active ? 1 : 0;
            
            for (int j = i + 1; j < ordered_list.Count; ++j)
            {
                HiddenObjects h = ordered_list[j];
                
                if (h != null && h.Name == HiddenObject.Name)
                {
                    SetupHiddenObject(h, HiddenObjectIndex);
                    
                    ordered_list[j] = null;
                    
                    if (h.Active)
                    {
                        ++activeCount;
                    }
                }
            }
            
            if (activeCount > 0)
            {
                ++HiddenObjectIndex;
            }
        }
        
        FillText();
        UpdateTitle();

        // Hides the inventory bar during the round; Win and OnDisable show it again.
        if (DBGameGlobal.HiddenObjectSettings.HideInventoryBarOnStart && !GameWon)
        {
            InventoryController.Hide();
        }
    }

    /// <summary>
    /// Runs for a saved win: deactivates objects in the same groups SetupHiddenObjects would set
    /// up, so the scene matches the finished round.
    /// </summary>
    void HideObjectsPostGameLoad()
    {
        List<HiddenObjects> ordered_list = GrabOrderedList();

        // Hide each HiddenObject together with all HiddenObjects of the same name after it
        for (int i = 0; i >= 0 && i < ObjectCount && ordered_list.Count > 0; ++i)
        {
            if (ordered_list[i] == null)
            {
                continue;
            }

            HiddenObjects HiddenObject = ordered_list[i];

            for (int j = i + 1; j < ordered_list.Count; ++j)
            {
                HiddenObjects h = ordered_list[j];

                if (h.Name == HiddenObject.Name)
                {
                    h.gameObject.SetActive(false);
                }
            }

            HiddenObject.gameObject.SetActive(false);
        }
    }

    void SetupHiddenObject(HiddenObjects HiddenObject, int seq)
    {
        // Found state is saved per round and object; an object never saved counts as active.
        // Inactive objects are hidden with their collider off.
        HiddenObject.Active = GameSave.GetChapterBool(objGUID + HiddenObject.GUID + "ObjectActive", true);
        HiddenObject.collider.enabled = HiddenObject.Active;
        HiddenObject.gameObject.SetActive(HiddenObject.Active);
        
        HiddenObject.Game = this;
        HiddenObject.InText = false;

        // Each setup makes a fresh strikethrough under the object, hidden until its name is fully
        // found.
        if ( DBGameGlobal.HiddenObjectSettings.TextObjectStrikethrough != null )
        {
            HiddenObject.Strikethrough = Instantiate(DBGameGlobal.HiddenObjectSettings.TextObjectStrikethrough) as GameObject;
            HiddenObject.Strikethrough.transform.parent = HiddenObject.transform;
            HiddenObject.Strikethrough.SetActive(false);
        }
    }

    /// <summary>
    /// Counts taps inside the level that miss a findable object. Example with
    /// MaxTapCountsBeforeSpam 8: eight such taps, each under 2 seconds after the last, run the spam
    /// action on the eighth and restart the count; a gap of 2 seconds or more restarts it at 1.
    /// </summary>
    public virtual void SpamCheck(TapGesture gesture)
    {
        if ( GameWon )
        {
            return;
        }

        if (DBGameGlobal.currentHOG != this)
        {
            return;
        }
        
        // Taps on nothing or outside the level object are not counted.
        if ( gesture.Selection == null || !Utils.IsAncestor(Level.instance.gameObject, gesture.Selection) )
        {
            return;
        }

        // Exclude text objects from the tap count
        HiddenObjects h = gesture.Selection.GetComponent<HiddenObjects>();

        // Taps on a findable object are not misses; taps on found or unlisted objects are.
        if ( h != null && h.Active && h.InText )
        {
            return;
        }

        // Too much time has passed since the last gesture
        if ( Time.time >= LastTapTime + SpamTime && MaxTapCountsBeforeSpam != -1 )
        {
            MissedTapCount = -1;
        }

        if ( MissedTapCount == -1 )
        {
            // Sets the global save value tap_free to 1 at the start of every streak.
            GameSave.SetGlobalInt("tap_free", 1);
            MissedTapCount = 1;
        }
        else
        {
            ++MissedTapCount;
        }
        
        // The time test still sees the previous tap's time, because LastTapTime is updated only at
        // the end.
        if ( MissedTapCount >= MaxTapCountsBeforeSpam && Time.time <= LastTapTime + SpamTime )
        {
            HasSpammed = true;
            DBGameGlobal.HiddenObjectSettings.SpamAction.RunAction(gameObject, null);

            if ( RevokeItemOnSpam )
            {
                HiddenObjectRevoke();
            }

            // A new streak must reach the threshold again before the next spam.
            MissedTapCount = -1;
        }

        LastTapTime = Time.time;
    }

    /// <summary>
    /// Returns the first active object of this round with that name, or null.
    /// </summary>
    public HiddenObjects GetItemByName( string Name)
    {
        for ( int i = 0; i < HiddenObjects.Count; ++i )
        {
            if ( HiddenObjects[i].Game == this && HiddenObjects[i].Active && HiddenObjects[i].Name == Name)
            {
                 return HiddenObjects[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Counts only active objects of this round, so after the last find of a name it returns 0.
    /// </summary>
    public int GetObjectCount(HiddenObjects Hidden)
    {
        int c = 0;

        for (int i = 0; i < HiddenObjects.Count; ++i)
        {
            if (HiddenObjects[i].Game == this &&
                 HiddenObjects[i].Active &&
                 HiddenObjects[i].Name == Hidden.Name)
            {
                ++c;
            }
        }

        return c;
    }

    /// <summary>
    /// Shuffles a copy so the pick is random. With status false it finds a found object whose name
    /// still has a slot, as HiddenObjectRevoke needs; returns null when none matches.
    /// </summary>
    public HiddenObjects GetRandomHiddenItem(bool status = true)
    {
        List<HiddenObjects> ordered_list = Utils.ShuffleList(new List<HiddenObjects>(HiddenObjects));

        for ( int i = 0; i < ordered_list.Count; ++i )
        {
            if ( ordered_list[i] != null && ordered_list[i].Game == this && ordered_list[i].Active == status && ordered_list[i].InText)
            {
                return ordered_list[i];
            }
        }

        return null;
    }

    public void ShowHiddenObjectText()
    {
        // Shows the text only for an unfinished round, and only when the container is hidden.
        if (!GameWon && DBGameGlobal.Exists && DBGameGlobal.HiddenObjectSettings.TextContainer != null && !DBGameGlobal.HiddenObjectSettings.TextContainer.visible)
        {
            DBGameGlobal.HiddenObjectSettings.TextContainer.Show(true, true);
        }
    }

    public void HideHiddenObjectText()
    {
        // Only the owning round may hide the shared container.
        if (DBGameGlobal.Exists && OwnsSharedList && DBGameGlobal.HiddenObjectSettings.TextContainer != null && DBGameGlobal.HiddenObjectSettings.TextContainer.visible)
        {
            DBGameGlobal.HiddenObjectSettings.TextContainer.Hide(true, true);
        }
    }

    public void Click(HiddenObjects HiddenObject)
    {
        if (HiddenObject.Active && HiddenObject.InText)
        {
            HiddenObjectFound(HiddenObject);
        }
    }
    
 /// <summary>
 /// Marks the object found and saves it, then shows the strikethrough if it was the last of its
 /// name. FillText waits ShowStrikethroughTime so the strikethrough can be seen before the redraw,
 /// and CheckWin waits AnimationDuration so the pickup animation plays before a win.
 /// </summary>
 private void HiddenObjectFound(HiddenObjects HiddenObject)
    {
		HiddenObject.Active = false;
        HiddenObject.InText = false;
        GameSave.SetChapterBool(objGUID + HiddenObject.GUID + "ObjectActive", HiddenObject.Active);

        int Count = GetObjectCount(HiddenObject);

        if (Count == 0 && HiddenObject.Strikethrough != null)
        {
        	HiddenObject.Strikethrough.SetActive(true);
        }
       
        Invoke("FillText",  DBGameGlobal.HiddenObjectSettings.ShowStrikethroughTime);
        
        UpdateTitle();

        AudioClip Sound = null;

        if ( PickupSounds.Length > 0 )
        {
            // Random.Range with ints excludes the upper bound, so every index is valid.
            Sound = PickupSounds[Random.Range(0, PickupSounds.Length)];
        }
        else
        {
            Sound = DBGameGlobal.HiddenObjectSettings.PickupSounds[Random.Range(0, DBGameGlobal.HiddenObjectSettings.PickupSounds.Length)];
        }

        GlobalAudioListener.sfxObject.PlayOneShot(Sound);

        HiddenObject.Animate();
        Invoke("CheckWin", HiddenObject.AnimationDuration);
    }
    
    /// <summary>
    /// Collects active objects without a slot, keeping only those sharing the first one's name;
    /// returns an empty array when every active object is listed.
    /// </summary>
    HiddenObjects[] FindNonDisplayedHiddenObject()
	{
		// Look for an item that has not already been displayed
		List<HiddenObjects> list = new List<HiddenObjects>();

        for (int i = 0; i < HiddenObjects.Count; ++i)
        {
            if ( HiddenObjects[i].Active && !HiddenObjects[i].InText )
            {
                if (list.Count == 0 || list[0].Name == HiddenObjects[i].Name)
                {
                    list.Add(HiddenObjects[i]);
                }
            }
        }

        return list.ToArray();
	}
    
    public virtual void UpdateTitle()
    {
        if ( GameTitle != string.Empty && DBGameGlobal.HiddenObjectSettings.GameTitleTextObject != null )
        {
            // Example: title Room, 10 objects with 3 still active and ObjectCount 10 shows Room,
            // then 7 / 10.
            DBGameGlobal.HiddenObjectSettings.GameTitleTextObject.text = GameTitle + "\n" + (HiddenObjects.Count - GetCount()) + " / " + ObjectCount;
            DBGameGlobal.HiddenObjectSettings.GameTitleTextObject.Commit();
        }
    }
    
    /// <summary>
    /// Gives back one random found object whose name is listed: it is saved as active again, its
    /// tweens with AnimationID are stopped, the list is redrawn and its transform reset to the
    /// values stored in HiddenObjects.Start.
    /// </summary>
    void HiddenObjectRevoke()
	{
        HiddenObjects Revoked = GetRandomHiddenItem(false);
        if (Revoked == null)
        {
            return;
        }
		Revoked.Active = true;
        GameSave.SetChapterBool(objGUID + Revoked.GUID + "ObjectActive", Revoked.Active);
        Utils.KillAllTweensWithID( AnimationID, Revoked.transform);
		FillText();
		Revoked.Restore();
	}
    
    void AddToTapCount()
    {
        // 'FoundInARow' only gets reset when this timer goes off without
        // another find resetting it first
        TimeSinceLastFind = 1;
        // FoundInARow counts finds made within one second of each other.
        ++FoundInARow;
    }

    /// <summary>
    /// Does nothing unless this is the current, unfinished round; hiding the text also brings back
    /// the inventory bar.
    /// </summary>
    void ChangeVisibility(bool Showing)
    {
        if (DBGameGlobal.currentHOG == this && !GameWon)
        {
            if (Showing)
            {
                ShowHiddenObjectText();
            }
            else
            {
                HideHiddenObjectText();
                InventoryController.Show();
            }
        }
    }
}
