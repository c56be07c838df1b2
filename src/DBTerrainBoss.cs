/*
 * Load reads the current quest's BossSeq, deactivates the bosses it rules out, hooks the rest to
 * OnBossDie, moves the hero, and only then runs the base build and OnLoad. A boss death starts a
 * coroutine that waits WinDelay before finding and loading the win screen.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A boss floor: keeps only the boss of the quest's BossSeq (bosses are named by it), places the hero,
/// and opens the quest-complete screen once the boss dies.
/// </summary>
public class DBTerrainBoss : DBTerrain
{
    [HideInInspector] public string BossSeq = string.Empty;
    public Transform[] WorkingPositions = new Transform[0];
    public Transform[] SpawnPositions = new Transform[0];
    public Transform PlayerStart;
    public float WinDelay = 2f;

    public override void Load()
    {
        BossSeq = QuestLoader.CurrentQuest.BossSeq;

        DungeonBoss[] Bosses = GetComponentsInChildren<DungeonBoss>();
        // Named is true only when some boss is named exactly BossSeq; when none is, no boss is
        // disabled.
        bool Named = false;
        for (int i = 0; i < Bosses.Length; i++)
        {
            Named |= Bosses[i].name == BossSeq;
        }
        for (int i = 0; i < Bosses.Length; i++)
        {
            if (Named && Bosses[i].name != BossSeq)
            {
                Bosses[i].gameObject.SetActive(false);
            }
            else
            {
                // With no named match, every boss is hooked, so each boss death starts its own
                // WinRoutine.
                Bosses[i].OnDie += OnBossDie;
            }
        }

        if (MainCharacter.instance != null && PlayerStart != null)
        {
            MainCharacter.instance.transform.position = PlayerStart.position;
        }
        // The base build and OnLoad listeners run only after the boss filtering and hero
        // placement.
        base.Load();
    }

    void OnBossDie()
    {
        StartCoroutine(WinRoutine());
    }

    IEnumerator WinRoutine()
    {
        // WaitForSeconds uses scaled time, so it stalls while DBGameGlobal.Pause has timeScale at
        // 0.
        yield return new WaitForSeconds(WinDelay);
        DBController_WinConfirm Win = FindObjectOfType(typeof(DBController_WinConfirm)) as DBController_WinConfirm;
        if (Win != null)
        {
            Win.Load();
        }
    }
}
