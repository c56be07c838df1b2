/*
 * Handles an item lying in the level that the player walks over. When the player's collider enters
 * its trigger and the pickup is allowed, Accept applies the reward by type: gold, health, magika,
 * keys, a freshly generated weapon, or a potion stacked into the saved inventory list. It then
 * plays a sound, spawns an optional effect on the player and destroys the pickup. Each frame it
 * also sets the sprite's sorting order from its height on screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGamePickup : MonoBehaviour
{
    public InGamePickup.PickupType Type = InGamePickup.PickupType.Gold;
    /// <summary>
    /// For Potion pickups this holds the potion name that is matched against inventory base names.
    /// </summary>
    public string Arguments = string.Empty;
    public int Amount = 1;
    public bool RequireTap = false;
    public DungeonSound SFXOnPickup;

    public GameObject InstantiatedOnPickup;
    public bool SortToTop;
    public bool SortToBottom;

    [HideInInspector]
    public tk2dBaseSprite BaseSprite;

    public enum PickupType
    {
        Gold = 0,
        Health = 1,
        Key = 2,
        Magika = 3,
        Potion = 4,
        Weapon = 5,
    }

    #region Initialization

    void Start()
    {
        // Update reads this sprite every frame, so the component is expected on the same object.
        BaseSprite = GetComponent<tk2dBaseSprite>();
    }

    public void Accept()
    {
        if (this.Type == InGamePickup.PickupType.Gold)
        {
            MainCharacter.instance.AddGold(this.Amount);
        }
        else if (this.Type == InGamePickup.PickupType.Health)
        {
            MainCharacter.instance.AddHealth(this.Amount);
        }
        else if (this.Type == InGamePickup.PickupType.Magika)
        {
            MainCharacter.instance.AddMagika(this.Amount);
        }
        else if (this.Type == InGamePickup.PickupType.Key)
        {
            // Keys are counted on the static MainCharacter field, and the open-chest callback runs
            // only when one is registered.
            MainCharacter.Keys += this.Amount;
            if (MainCharacter.instance.OnOpenChest != null)
            {
                MainCharacter.instance.OnOpenChest();
            }
        }
        else if (this.Type == InGamePickup.PickupType.Weapon)
        {
            // The parameterless constructor generates and saves a random weapon, so only its ID
            // needs adding to the saved list.
            WeaponItem weapon = new WeaponItem();
            List<int> inventory = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList"));
            inventory.Add(weapon.ID);
            GameSave.SetGlobalIntArray("PlayerInventoryList", inventory.ToArray());
        }
        else if (this.Type == InGamePickup.PickupType.Potion)
        {
            PotionItem potion = null;
            // The first saved item whose base name equals Arguments is taken; if that item is not
            // a PotionItem, the cast yields null and a new potion entry is added.
            var playerItems = new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList", new int[] { }));
            for (int i = 0; i < playerItems.Count; i++)
            {
                var item = Inventory.FromID(playerItems[i]);
                if (item != null && item.BaseName == this.Arguments)
                {
                    potion = item as PotionItem;
                    break;
                }
            }
            if (potion != null)
            {
                // Stacking only bumps Count on the existing record, so the inventory list is left
                // unchanged.
                potion.Count++;
                potion.Save();
            }
            else
            {
                PotionItem newPotion = new PotionItem(this.Arguments);
                playerItems.Add(newPotion.ID);
                GameSave.SetGlobalIntArray("PlayerInventoryList", playerItems.ToArray());
            }
        }
    }
    #endregion

    #region Updates
    void OnTriggerEnter(Collider collider)
    {
        // Only the main character's collider triggers the pickup; anything else passes through.
        if (collider == MainCharacter.instance.collider && this.CanBePickedUp())
        {
            this.Accept();
            this.SFXOnPickup.Play();
            if (this.InstantiatedOnPickup != null)
            {
                // The effect is parented to the player so it follows them, placed 2 units toward
                // the camera from the midpoint, and removed after 5 seconds.
                GameObject pickupEffect = UnityEngine.Object.Instantiate(this.InstantiatedOnPickup) as GameObject;
                pickupEffect.transform.parent = MainCharacter.instance.transform;
                pickupEffect.transform.position = MainCharacter.instance.MidPoint - Vector3.forward * 2f;
                UnityEngine.Object.Destroy(pickupEffect, 5f);
            }
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    bool CanBePickedUp()
    {
        // Health and magika pickups are refused while the stat is already at or above its formula
        // maximum, so the pickup stays in the level.
        if (this.Type == InGamePickup.PickupType.Health && MainCharacter.instance.HP >= FormulaController.Health)
        {
            return false;
        }
        if (this.Type == InGamePickup.PickupType.Magika && MainCharacter.instance.Magika >= FormulaController.Magika)
        {
            return false;
        }
        return true;
    }

    void Update()
    {
        // Lower objects draw on top: a y of 3.27 gives -33, and -1.5 gives 15.
        int sortingOrder = -Mathf.RoundToInt(base.transform.position.y * 10f);
        if (this.SortToTop)
        {
            sortingOrder = 1200;
        }
        if (this.SortToBottom)
        {
            // This check runs after SortToTop, so when both flags are set the pickup goes to the
            // bottom.
            sortingOrder = -1200;
        }
        if (this.BaseSprite.SortingOrder != sortingOrder)
        {
            this.BaseSprite.SortingOrder = sortingOrder;
        }
    }
    #endregion
}
