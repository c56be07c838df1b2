/*
 * Cycles a SpriteController through AvailableSprites in shuffled order, switching after a random
 * interval between MinTimeUntilSwitch and MaxTimeUntilSwitch, and reshuffles the list each time it
 * has been fully walked.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomSpriteSwitcher : MonoBehaviour {

    public List<ManagedSpriteEntry> AvailableSprites = new List<ManagedSpriteEntry>();
    private SpriteController Controller;
    public float MinTimeUntilSwitch = 1.0f;
    public float MaxTimeUntilSwitch = 5.0f;
    private float TimeUntilSwitch;
    private int CurrentElement;

	// Use this for initialization
	void Start () {
        Controller = gameObject.GetComponent<SpriteController>();

        if (Controller == null)
        {
            Controller = gameObject.AddComponent<SpriteController>();
        }

        // Adds the sprite shown at start as an entry, so the original look stays in the rotation.
        AvailableSprites.Insert(0,new ManagedSpriteEntry());
        AvailableSprites[0].SpriteID = Controller.GetSprite().spriteId;
        AvailableSprites[0].Collection = Controller.GetSprite().Collection;

        for (int i = 0; i < AvailableSprites.Count; i ++)
        {
            AvailableSprites[i].Controller = Controller;
        }

        AvailableSprites = Utils.ShuffleList<ManagedSpriteEntry>(AvailableSprites);
	}
	
	// Update is called once per frame
	void Update () {
        TimeUntilSwitch -= Time.deltaTime;

        if (TimeUntilSwitch < 0)
        {
            // Adding rather than resetting keeps the overshoot, so a long frame shortens the next
            // interval.
            TimeUntilSwitch += Random.Range(MinTimeUntilSwitch, MaxTimeUntilSwitch);

            // The index is incremented before use, so the first switch skips index 0 of the first
            // shuffle; with 3 entries the order is 1, 2, then a reshuffle and 0.
            CurrentElement++;

            if (CurrentElement >= AvailableSprites.Count)
            {
                AvailableSprites = Utils.ShuffleList<ManagedSpriteEntry>(AvailableSprites);
                CurrentElement = 0;
            }

            AvailableSprites[CurrentElement].Controller.SwitchSprite(AvailableSprites[CurrentElement].Collection, AvailableSprites[CurrentElement].SpriteID);

        }
        
	}
}
