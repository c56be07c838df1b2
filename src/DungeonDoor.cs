/*
 * Handles a door or staircase that reads its opened state from the save on Load and is destroyed
 * there if already open. Open runs once: it spends a key for key doors and hands staircases to
 * QuestLoader. Any other door has its open flag saved, then either plays its Animation or tk2d
 * animation and disables its collider after ColliderDelay seconds, or is destroyed outright.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonDoor : DungeonObject
{
    public DoorType Type;
    /// <summary>
    /// Whole seconds that RemoveDoorCollider waits before turning the collider off.
    /// </summary>
    public int ColliderDelay;

    public DungeonSound SFXOnUnlock;
    public DungeonSound SFXOnOpen;

    public enum DoorType { OpensImmediately, RequiresKey, RequiresSwitch, RequiresCleanRoom, GoesUpstairs, GoesDownstairs };

    [HideInInspector] public bool Opened;

    public Transform DoorOpening;

    public string OpenAnimation = string.Empty;
    [HideInInspector] public tk2dSpriteAnimator Animate;

    public override void Load(DungeonRoom Room)
    {
        base.Load(Room);
        Animate = GetComponent<tk2dSpriteAnimator>();
        if (GameSave.GetGlobalBool(ObjectID + "DoorOpen", false))
        {
            Opened = true;
            if (this != null && gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
        }

        BaseSprite = GetComponent<tk2dSprite>();
    }

    public void Open()
    {
        if(this == null)
        {
            return;
        }
        if (gameObject == null)
        {
            return;
        }
        // Opened turns repeat calls into no-ops, so a key is spent only once per door.
        if (Opened)
        {
            return;
        }

        Opened = true;
        if (Type == DoorType.RequiresKey)
        {
            MainCharacter.Keys--;
        }

        // Staircases never write the open flag, so Load never destroys them for it.
        if (Type == DoorType.GoesUpstairs)
        {
            QuestLoader.instance.GoUpstairs();
        }
        else if (Type == DoorType.GoesDownstairs)
        {
            QuestLoader.instance.GoDownstairs();
        }
        else if (animation != null)
        {
            GameSave.SetGlobalBool(ObjectID + "DoorOpen", true);
            if (OpenAnimation != string.Empty)
            {
                animation.Play(OpenAnimation);
            }
            else
            {
                animation.Play();
            }
            StartCoroutine("RemoveDoorCollider");
        }
        else if (Animate != null)
        {
            GameSave.SetGlobalBool(ObjectID + "DoorOpen", true);
            
            if (OpenAnimation != string.Empty)
            {
                Animate.Play(OpenAnimation);
            }
            else
            {
                Animate.Play();
            }

            StartCoroutine("RemoveDoorCollider");
        }
        else
        {
            GameSave.SetGlobalBool(ObjectID + "DoorOpen", true);
            if (this != null && gameObject != null)
            {
                GameObject.Destroy(gameObject);
            }
        }
    }

    IEnumerator RemoveDoorCollider()
    {
        SFXOnUnlock.Play();
        SFXOnOpen.Play();
        yield return new WaitForSeconds(ColliderDelay);
        // The collider is disabled only after the delay, so the door keeps blocking until then.
        collider.enabled = false;
    }
}
