/*
 * Base class for weapons, spells, armor and potions. It holds the fields every item shares, picks
 * a material from the player's level when constructed and writes or reads the shared record in
 * GameSave under the item's ID. FromID reads the stored type to rebuild the right subclass, which
 * then loads its own extra keys. Bonus properties return the bonus modifier only when the bonus
 * type matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Inventory
{
    public int ID;
    public string BaseName = string.Empty;
    public string Name = string.Empty;
    public InventoryType Type;
    public int Cost;
    public int MaterialID;
    public string ItemMaterial = string.Empty;
    public ItemBonus BonusType;
    public float BonusModifier = 0.5f;
    public string BonusDescriptor = string.Empty;
    public int MaterialBaseCost;

    public enum InventoryType
    {
        Weapon = 0,
        Spell = 1,
        Armor = 2,
        Potion = 3
    }

    /// <summary>
    /// The material table is assumed to be sorted by ascending level; the loop keeps the last row
    /// the player qualifies for and stops at the first row that is too high. With levels 1, 5 and
    /// 10 at player level 7, MaterialID becomes 1. If no row qualifies, index 0 is used.
    /// </summary>
    public Inventory(InventoryType Type)
    {
        this.Type = Type;
        CSVToDictionary materials = DBGameGlobal.GetGlobal("Materials").GetComponent<CSVToDictionary>();
        List<string> keys = materials.Keys;
        for (int i = 0; i < keys.Count; i++)
        {
            int weaponLevel = materials.GetDataAsInt(keys[i], "Weapon Level Range");
            if (MainCharacter.CurrentLevel >= weaponLevel)
            {
                this.MaterialID = i;
            }
            else
            {
                break;
            }
        }
        this.ItemMaterial = keys[this.MaterialID];
        this.MaterialBaseCost = materials.GetDataAsInt(this.ItemMaterial, "BaseCost");
    }
    public string BonusName
    {
        get
        {
            // Underscores and the word "Bonus" are stripped, so Bonus_Health shows as "Health" and
            // Life_Steal as "LifeSteal".
            return this.BonusType.ToString().Replace("_", string.Empty).Replace("Bonus", string.Empty);
        }
    }

    public int NewID(InventoryType Type)
    {
        int result = 0;
        // Up to ten random candidates are tried until one has no saved name; if all ten are taken,
        // the last candidate is returned anyway.
        for (int i = 0; i < 10; i++)
        {
            result = (int)Type + UnityEngine.Random.Range(0, int.MaxValue);
            if (GameSave.GetGlobalString(result + "ItemName", string.Empty) == string.Empty)
            {
                break;
            }
        }
        return result;
    }

    public static Inventory FromID(int ID)
    {
        // A missing type key reads as 0 (Weapon), and a WeaponItem built for an ID with no saved
        // name generates a new random weapon under that ID.
        Inventory.InventoryType inventoryType = (Inventory.InventoryType)GameSave.GetGlobalInt(ID + "ItemType", 0);
        if (inventoryType == InventoryType.Weapon)
        {
            return new WeaponItem(ID);
        }
        if (inventoryType == InventoryType.Spell)
        {
            return new SpellItem(ID);
        }
        if (inventoryType == InventoryType.Armor)
        {
            return new ArmorItem(ID);
        }
        if (inventoryType == InventoryType.Potion)
        {
            return new PotionItem(ID);
        }

        // Only reached when the stored integer matches none of the four types.
        return null;
    }

    public virtual void Save()
    {
        // Some keys put the ID first and some last; Load uses the same forms, so both sides must
        // change together.
        GameSave.SetGlobalString(ID + "ItemBaseName", BaseName);
        GameSave.SetGlobalString(ID + "ItemName", Name);
        GameSave.SetGlobalInt(ID + "ItemType", (int)Type);
        GameSave.SetGlobalInt(ID + "ItemCost", Cost);
        GameSave.SetGlobalString("BonusDescriptor" + ID, this.BonusDescriptor);
        GameSave.SetGlobalInt("BonusType" + ID, (int)BonusType);
        GameSave.SetGlobalFloat("BonusModifier" + ID, BonusModifier);
        GameSave.SetGlobalInt("MaterialID" + ID, this.MaterialID);
        GameSave.SetGlobalString("ItemMaterial" + ID, this.ItemMaterial);
    }

    public virtual void Load()
    {
        // Current field values serve as defaults, so keys that are absent leave whatever the
        // constructor set.
        BaseName = GameSave.GetGlobalString(ID + "ItemBaseName", BaseName);
        Name = GameSave.GetGlobalString(ID + "ItemName", Name);
        Type = (Inventory.InventoryType)GameSave.GetGlobalInt(ID + "ItemType", 0);
        Cost = GameSave.GetGlobalInt(ID + "ItemCost", Cost);
        BonusDescriptor = GameSave.GetGlobalString("BonusDescriptor" + ID, this.BonusDescriptor);
        BonusType = (ItemBonus)GameSave.GetGlobalInt("BonusType" + ID, (int)BonusType);
        BonusModifier = GameSave.GetGlobalFloat("BonusModifier" + ID, BonusModifier);
        MaterialID = GameSave.GetGlobalInt("MaterialID" + ID, this.MaterialID);
        ItemMaterial = GameSave.GetGlobalString("ItemMaterial" + ID, this.ItemMaterial);
    }

    public virtual string GetDescription()
    {
        return string.Empty;
    }

    public float BonusHealth
    {
        get
        {
            return this.BonusType == ItemBonus.Bonus_Health ? this.BonusModifier : 0f;
        }
    }

    public float BonusStamina
    {
        get
        {
            return this.BonusType == ItemBonus.Bonus_Stamina ? this.BonusModifier : 0f;
        }
    }

    public float BonusPower
    {
        get
        {
            return this.BonusType == ItemBonus.Bonus_Power ? this.BonusModifier : 0f;
        }
    }

    public float BonusWisdom
    {
        get
        {
            return this.BonusType == ItemBonus.Bonus_Wisdom ? this.BonusModifier : 0f;
        }
    }

    public float BonusDexterity
    {
        get
        {
            return this.BonusType == ItemBonus.Bonus_Dexterity ? this.BonusModifier : 0f;
        }
    }

    public float LifeSteal
    {
        get
        {
            return this.BonusType == ItemBonus.Life_Steal ? this.BonusModifier : 0f;
        }
    }

    public float CriticalChance
    {
        get
        {
            return this.BonusType == ItemBonus.Critical_Chance ? this.BonusModifier : 0f;
        }
    }

    public float StunChance
    {
        get
        {
            return this.BonusType == ItemBonus.Stun_Chance ? this.BonusModifier : 0f;
        }
    }
}
