/*
 * Generates, describes and persists weapons. A new weapon rolls a type from "WeaponList", a
 * quality tier, an optional level-gated bonus from "WeaponBonuses" and an optional suffix for high
 * quality. It then derives name, damage and cost from those rolls and the level-based material.
 * Existing IDs are loaded instead, and InitialWeapon resets ID 1 to the fixed starter sword.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponItem : Inventory
{
    #region Static Variables
    public int Quality = LowQuality;
    public StatusEffectType Effect = StatusEffectType.None;
    public float EffectChance = 0f;
    public int Damage;

    public const int LowQuality = 0;
    public const int MediumQuality = 1;
    public const int HighQuality = 2;

    /// <summary>
    /// Damage multipliers per quality tier, applied after the material's DamageMod.
    /// </summary>
    public float LowQualityModifier = 0.7f;
    public float MediumQualityModifier = 1.0f;
    public float HighQualityModifier = 1.4f;


    /// <summary>
    /// Cost factors per quality tier; a bonus and a suffix add their own amounts below.
    /// </summary>
    public float Cost_LowQualityModifier = 0.15f;
    public float Cost_MedQualityModifier = 0.3f;
    public float Cost_HighQualityModifier = 0.6f;

    public float Cost_Elemental1Modifier = 0.125f;
    public float Cost_Elemental2Modifier = 0.3f;
    public float Cost_Elemental3Modifier = 0.6f;

    public float Cost_BonusCostModifier = 0.5f;
    public float Cost_SuffixModifier = 0.75f;

    public string WeaponType = string.Empty;
    public string SpriteSet = string.Empty;
    public float MinDamagePercent = 0.8f;
    public float MaxDamagePercent = 1.2f;
    public float SwingSpeed = 1f;
    #endregion

    #region Definition
    /// <summary>
    /// Create an Item
    /// </summary>
    /// <param name="ItemID">If -1, a random item will be created based off of the Player's level</param> 
    /// <param name="Level">Character's level for random generations</param>
    public WeaponItem(int ItemID = -1, int Level = -1) : base(Inventory.InventoryType.Weapon)
    {
        ID = ItemID == -1 ? NewID(Inventory.InventoryType.Weapon) : ItemID;

        if (GameSave.GetGlobalString(ID + "ItemName", string.Empty) == string.Empty)
        {
            var weaponTable = DBGameGlobal.GetGlobal("WeaponList").GetComponent<CSVToCollection>();
            var bonuses = DBGameGlobal.GetGlobal("WeaponBonuses").GetComponent<CSVToDictionary>();
            var materials = DBGameGlobal.GetGlobal("Materials").GetComponent<CSVToDictionary>();

            // A negative level falls back to the player's current level.
            if (Level < 0)
            {
                Level = MainCharacter.CurrentLevel;
            }

            //Generate random weapon
            WeaponType = weaponTable.GetRand("Weapon");
            // Every per-weapon column is read at this row index, so the table's columns must stay
            // aligned row by row.
            int master_index = weaponTable.GetList("Weapon").IndexOf(WeaponType);
            SpriteSet = weaponTable.GetList("SpriteSet")[master_index];

            MinDamagePercent = float.Parse(weaponTable.GetList("MinDamagePercent")[master_index]);
            MaxDamagePercent = float.Parse(weaponTable.GetList("MaxDamagePercent")[master_index]);
            SwingSpeed = float.Parse(weaponTable.GetList("AttackSpeed")[master_index]);

            float med_quality_chance = FormulaController.GetDistributionData("W_MediumQuality");
            float high_quality_chance = FormulaController.GetDistributionData("W_HighQuality");
            float description_chance = FormulaController.GetDistributionData("W_Description");
            float suffix_chance = FormulaController.GetDistributionData("W_Suffix");

            float rand = UnityEngine.Random.Range(0f, 1f);
            // Both chances are cumulative thresholds on the same roll: with high 0.1 and medium
            // 0.35, the split is 10% High, 25% Medium and 65% Low.
            if (rand <= high_quality_chance)
            {
                Quality = HighQuality;
            }
            else if (rand <= med_quality_chance)
            {
                Quality = MediumQuality;
            }
            else
            {
                Quality = LowQuality;
            }

            rand = UnityEngine.Random.Range(0f, 1f);
            if (rand <= description_chance)
            {
                List<string> possibleBonuses = new List<string>();

                for (int i = 0; i < bonuses.Keys.Count; i++)
                {
                    // Eligibility is checked against MainCharacter.CurrentLevel.
                    if (bonuses.GetDataAsInt(bonuses.Keys[i], "Level Requirement") <= MainCharacter.CurrentLevel)
                    {
                        possibleBonuses.Add(bonuses.Keys[i]);
                    }
                }

                if (possibleBonuses.Count > 0)
                {
                    possibleBonuses = Utils.ShuffleList(possibleBonuses);
                    var chosenBonus = possibleBonuses[UnityEngine.Random.Range(0, possibleBonuses.Count)];

                    // These columns are checked in a fixed order, and each positive value
                    // overwrites the previous one, so when several are positive the last one
                    // checked wins, with Critical Chance last.
                    float health = bonuses.GetDataAsFloat(chosenBonus, "Bonus Health");
                    if (health > 0)
                    {
                        BonusModifier = health;
                        BonusType = ItemBonus.Bonus_Health;
                    }
                    float stamina = bonuses.GetDataAsFloat(chosenBonus, "Bonus Stamina");
                    if (stamina > 0)
                    {
                        BonusModifier = stamina;
                        BonusType = ItemBonus.Bonus_Stamina;
                    }
                    float power = bonuses.GetDataAsFloat(chosenBonus, "Bonus Power");
                    if (power > 0)
                    {
                        BonusModifier = power;
                        BonusType = ItemBonus.Bonus_Power;
                    }
                    float wisdom = bonuses.GetDataAsFloat(chosenBonus, "Bonus Wisdom");
                    if (wisdom > 0)
                    {
                        BonusModifier = wisdom;
                        BonusType = ItemBonus.Bonus_Wisdom;
                    }
                    float dexterity = bonuses.GetDataAsFloat(chosenBonus, "Bonus Dexterity");
                    if (dexterity > 0)
                    {
                        BonusModifier = dexterity;
                        BonusType = ItemBonus.Bonus_Dexterity;
                    }
                    float crit = bonuses.GetDataAsFloat(chosenBonus, "Critical Chance");
                    if (crit > 0)
                    {
                        BonusModifier = crit;
                        BonusType = ItemBonus.Critical_Chance;
                    }

                    // The status effect and its chance come from the chosen row regardless of
                    // which stat bonus was picked.
                    this.Effect = StatusEffects.GetFromString(bonuses.GetData(chosenBonus, "Status Effect"));
                    this.EffectChance = bonuses.GetDataAsFloat(chosenBonus, "Status Chance");

                    // The bonus row key becomes the descriptor used in both BaseName and the
                    // display name.
                    BonusDescriptor = chosenBonus;
                }
            }
            BaseName = BonusDescriptor == string.Empty ? WeaponType : BonusDescriptor + " " + WeaponType;

            rand = UnityEngine.Random.Range(0f, 1f);
            // A suffix is possible only on High quality, and it replaces the quality word in the
            // name.
            bool isSuffix = rand <= suffix_chance && Quality == HighQuality;

            List<string> nameParts = new List<string>();

            nameParts.Add(ItemMaterial);
            nameParts.Add(isSuffix ? string.Empty : weaponTable.GetRand("Quality" + (Quality + 1)));
            nameParts.Add(BonusDescriptor);
            nameParts.Add(WeaponType);
            nameParts.Add(isSuffix ? weaponTable.GetRand("Suffix") : string.Empty);

            // Base damage is an integer, for example 10 × DamageMod 2 = 20; Low quality then gives
            // floor(20 × 0.7) = 14 and High gives 28.
            Damage = int.Parse(weaponTable.GetList("BaseDamage")[master_index]);
            Damage *= materials.GetDataAsInt(ItemMaterial, "DamageMod");

            if (Quality == LowQuality)
            {
                Damage = Mathf.FloorToInt(Damage * LowQualityModifier);
            }
            else if (Quality == MediumQuality)
            {
                Damage = Mathf.FloorToInt(Damage * MediumQualityModifier);
            }
            else
            {
                Damage = Mathf.FloorToInt(Damage * HighQualityModifier);
            }

            float rawCost = 0;
            if (Quality == LowQuality) { rawCost += Cost_LowQualityModifier; }
            else if (Quality == MediumQuality) { rawCost += Cost_MedQualityModifier; }
            else if (Quality == HighQuality) { rawCost += Cost_HighQualityModifier; }

            if (BonusType != ItemBonus.None) { rawCost += this.Cost_BonusCostModifier; }
            if (isSuffix) { rawCost += this.Cost_SuffixModifier; }

            // Example: High (0.6) + bonus (0.5) + suffix (0.75) + BaseCost 0.2 + 1 = 3.05, which
            // times a base of 10 gives 30 after flooring.
            rawCost += float.Parse(weaponTable.GetList("BaseCost")[master_index]);
            rawCost += 1;
            rawCost *= MaterialBaseCost;

            Cost = Mathf.FloorToInt(rawCost);

            // Empty parts are skipped and the rest are joined with single spaces onto the
            // initially empty Name.
            for (int i = 0; i < nameParts.Count; i++)
            {
                if (nameParts[i] != string.Empty)
                {
                    Name += (i == 0 ? string.Empty : " ") + nameParts[i];
                }
            }

            Save();
        }
        else
        {
            Load();
        }
    }

    public static WeaponItem InitialWeapon()
    {
        // Fixed ID 1 is generated or loaded first, then every field is overwritten with the
        // starter sword and saved.
        WeaponItem w = new WeaponItem(1, 1);
        w.Quality = LowQuality;
        w.Effect = StatusEffectType.None;
        w.WeaponType = "Shortsword";
        w.BaseName = w.WeaponType;
        w.Damage = 1;
        w.SpriteSet = "Sword";
        w.Name = "Stone Basic Shortsword";
        w.Cost = 0;
        w.ItemMaterial = "Stone";
        w.BonusModifier = 0;
        w.BonusType = ItemBonus.None;
        w.MinDamagePercent = 0.8f;
        w.MaxDamagePercent = 1f;
        w.SwingSpeed = 1f;
        w.EffectChance = 0f;
        w.BonusDescriptor = string.Empty;
        w.Save();

        return w;
    }

    public override string GetDescription()
    {
        // Both ends are rounded up: damage 14 with 0.8 and 1.2 gives "12 to 17", while the starter
        // sword's 1 with 0.8 and 1.0 collapses to a single "1".
        int min = Mathf.CeilToInt(Damage * MinDamagePercent);
        int max = Mathf.CeilToInt(Damage * MaxDamagePercent);

        string effectText = Effect == StatusEffectType.None ? string.Empty : " " + Effect.ToString();

        return
            (Utils.StartsWithVowel(ItemMaterial) ? "An " : "A ") + ItemMaterial + " " + BaseName + " "
            + (BonusType == ItemBonus.None ? string.Empty : "with a bonus to " + BonusName + " ") +
            (min == max ? "that does " + max + effectText + " Damage." : "that does " + min + " to " + max + effectText + " Damage.");
    }

    public override void Save()
    {
        // Weapon keys are written before the shared record; the order does not matter because no
        // keys overlap.
        GameSave.SetGlobalInt("WeaponQuality" + ID, Quality);
        GameSave.SetGlobalInt("WeaponEffect" + ID, (int)Effect);
        GameSave.SetGlobalFloat("WeaponEffectChance" + ID, EffectChance);
        GameSave.SetGlobalString("WeaponType" + ID, WeaponType);
        GameSave.SetGlobalString("WeaponSpriteSet" + ID, SpriteSet);
        GameSave.SetGlobalInt("WeaponDamage" + ID, Damage);
        GameSave.SetGlobalFloat("WeaponSpeed" + ID, SwingSpeed);
        GameSave.SetGlobalFloat("MinDamagePercent" + ID, MinDamagePercent);
        GameSave.SetGlobalFloat("MaxDamagePercent" + ID, MaxDamagePercent);
        
        base.Save();
    }

    public override void Load()
    {
        // The shared record is loaded first; the weapon keys then fall back to field defaults when
        // absent.
        base.Load();
        Effect = (StatusEffectType)GameSave.GetGlobalInt("WeaponEffect" + ID, (int)StatusEffectType.None);
        EffectChance = GameSave.GetGlobalFloat("WeaponEffectChance" + ID, 0);
        Quality = GameSave.GetGlobalInt("WeaponQuality" + ID, LowQuality);
        WeaponType = GameSave.GetGlobalString("WeaponType" + ID, WeaponType);
        SpriteSet = GameSave.GetGlobalString("WeaponSpriteSet" + ID, SpriteSet);
        Damage = GameSave.GetGlobalInt("WeaponDamage" + ID, Damage);
        SwingSpeed = GameSave.GetGlobalFloat("WeaponSpeed" + ID, SwingSpeed);
        SwingSpeed = GameSave.GetGlobalFloat("WeaponSpeed" + ID, SwingSpeed);
        MinDamagePercent = GameSave.GetGlobalFloat("MinDamagePercent" + ID, MinDamagePercent);
        MaxDamagePercent = GameSave.GetGlobalFloat("MaxDamagePercent" + ID, MaxDamagePercent);
    }
    #endregion
}
