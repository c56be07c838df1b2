/*
 * Runs a four-step in-dungeon tutorial. Each step's ShowHide panel stays up until the player moves
 * a set distance, opens a chest, opens a door or casts a spell, and a closing panel then shows for
 * a fixed time. Load waits for level loading to finish, decides whether the tutorial runs, sets
 * platform-specific texts, clears the saved flag and subscribes to the character's events. Update
 * advances TutorialStep by polling the flags those event handlers set, and does nothing while a
 * vignette is in progress.
 */
using UnityEngine;
using System.Collections;

public class DungeonTutorial : MonoBehaviour
{
    /// <summary>
    /// A saved flag; Load clears it after reading, so the tutorial runs at most once per setting
    /// unless ForceOn is set.
    /// </summary>
    public static bool InGameOn { get { return GameSave.GetGlobalBool("InGameTutorial", false); } set { GameSave.SetGlobalBool("InGameTutorial", value); } }

    /// <summary>
    /// Needs at least five entries: indices 0 to 3 for the steps and index 4 for the closing panel.
    /// </summary>
    public ShowHide[] Elements;

    public bool ForceOn = false;
    public bool InProgress = false;

    public float RequiredMovement = 5.0f;
    public float LastStepTime = 3.5f;

    bool Loaded;

    bool TutorialOn = false;
    int TutorialStep = 0;
    Vector3 PrevPos;
    float DistanceMoved;
    bool HasOpenChest;
    bool HasOpenDoor;
    float TimeBeforeNext;
    bool HasCastSpell;

    void Start()
    {
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        // The short waits around the loading loop give the scene and MainCharacter time to exist
        // before they are read.
        yield return new WaitForSeconds(.25f);
        while (Application.isLoadingLevel)
        {
            yield return new WaitForSeconds(0);
        }
        yield return new WaitForSeconds(.25f);

        TutorialOn = ForceOn ? true : InGameOn;
        if (TutorialOn)
        {
            Elements[TutorialStep].Show();
            PrevPos = MainCharacter.instance.MidPoint;
        }
        for (int i = 0; i < Elements.Length; i++)
        {
            FilterTexts(Elements[i]);
        }

        // Cleared whether or not the tutorial ran.
        GameSave.SetGlobalBool("InGameTutorial", false);
        if (MainCharacter.instance != null)
        {
            MainCharacter.instance.OnOpenChest += OnOpenChest;
            MainCharacter.instance.OnOpenDoor += OnOpenDoor;
            MainCharacter.instance.OnSpellCast += OnSpellCast;
        }

        Loaded = true;
    }

    void Disable()
    {
        if (Loaded)
        {
            MainCharacter.instance.OnOpenChest -= OnOpenChest;
            MainCharacter.instance.OnOpenDoor -= OnOpenDoor;
            MainCharacter.instance.OnSpellCast -= OnSpellCast;
        }
    }

    void OnOpenChest()
    {
        HasOpenChest = true;
    }

    void OnOpenDoor()
    {
        HasOpenDoor = true;
    }

    void OnSpellCast()
    {
        // Spells cast before step 3 are ignored. Chest and door flags are set at any step, so an
        // earlier chest or door completes its step as soon as that step is reached.
        if (TutorialStep == 3)
        {
            HasCastSpell = true;
        }
    }

    /// <summary>
    /// Keeps InProgress true for half a second after each step change.
    /// </summary>
    IEnumerator LockDown()
    {
        InProgress = true;
        yield return new WaitForSeconds(.5f);
        InProgress = false;
    }

    /// <summary>
    /// Children whose names contain "Ouya" show only on that platform, and those containing "Touch"
    /// show only elsewhere; for a name with both, the "Touch" rule is applied last and wins.
    /// </summary>
    void FilterTexts(ShowHide SH)
    {
        var TextMeshes = SH.GetComponentsInChildren<tk2dTextMesh>();
        for (int i = 0; i < TextMeshes.Length; i++)
        {
            if (TextMeshes[i].name.Contains("Ouya"))
            {
                TextMeshes[i].gameObject.SetActive(DBGlobal.DevicePlatform == DevicePlatform.Ouya);
            }
            if (TextMeshes[i].name.Contains("Touch"))
            {
                TextMeshes[i].gameObject.SetActive(DBGlobal.DevicePlatform != DevicePlatform.Ouya);
            }
        }
    }

    void Update()
    {
        if (ShowHide.CurrentVignette != null && ShowHide.CurrentVignette.InProgress)
        {
            return;
        }

        if (TutorialOn)
        {
            switch (TutorialStep)
            {
                case (0):
                {
                    // Sums the path length frame by frame rather than the straight-line distance,
                    // so walking in circles still counts.
                    DistanceMoved += (MainCharacter.instance.MidPoint - PrevPos).magnitude;
                    PrevPos = MainCharacter.instance.MidPoint;
                    if (DistanceMoved > RequiredMovement)
                    {
                        Elements[0].Hide();
                        TutorialStep++;
                        Elements[TutorialStep].Show();
                        StartCoroutine(LockDown());
                    }
                }
                break;
                case (1):
                {
                    if (HasOpenChest)
                    {
                        // Each later step hides every earlier panel again as well as its own.
                        Elements[0].Hide();
                        Elements[1].Hide();
                        TutorialStep++;
                        Elements[TutorialStep].Show();
                        StartCoroutine(LockDown());
                    }
                }
                break;
                case (2):
                {
                    if (HasOpenDoor)
                    {
                        Elements[0].Hide();
                        Elements[1].Hide();
                        Elements[2].Hide();
                        TutorialStep++;
                        Elements[TutorialStep].Show();
                        StartCoroutine(LockDown());
                    }
                }
                break;
                case (3):
                {
                    if (HasCastSpell)
                    {
                        Elements[0].Hide();
                        Elements[1].Hide();
                        Elements[2].Hide();
                        Elements[3].Hide();
                        TutorialStep++;
                        Elements[TutorialStep].Show();
                        StartCoroutine(LockDown());
                        // Starts the closing panel's countdown, 3.5 seconds by default.
                        TimeBeforeNext = LastStepTime;
                    }
                }
                break;
                case (4):
                {
                    // Only panels that are still showing are hidden.
                    if (Elements[0].IsShowing()) Elements[0].Hide();
                    if (Elements[1].IsShowing()) Elements[1].Hide();
                    if (Elements[2].IsShowing()) Elements[2].Hide();
                    if (Elements[3].IsShowing()) Elements[3].Hide();

                    TimeBeforeNext -= Time.deltaTime;
                    if (TimeBeforeNext < 0)
                    {
                        Elements[TutorialStep].Hide();
                        StartCoroutine(LockDown());
                        // With the flag off, Update does no more tutorial work.
                        TutorialOn = false;
                    }
                }
                break;
            }
        }
    }
}
