/*
 * Builds and persists armor items. A new item rolls a random base armor and a quality tier from
 * the "ArmorList" table, then derives its display name, cost and damage reduction. An ID that
 * already has a saved name is loaded from GameSave instead. The Save and Load overrides add
 * quality and reduction to the shared item record written by the base class.
 */
using UnityEngine;

public class ArmorItem : Inventory
{
    #region Static Variables
    /// <summary>
    /// These are added into the cost factor according to the rolled quality.
    /// </summary>
    public float LowQualityModifier = 0.8f;
    public float MedQualityModifier = 1.0f;
    public float HighQualityModifier = 1.2f;

    public float Elemental1Modifier = 0.125f;
    public float Elemental2Modifier = 0.3f;
    public float Elemental3Modifier = 0.6f;

    public float BonusModifier = 0.5f;
    public float SuffixModifier = 0.75f;
    public string[] ArmorTypes = new string[] { "", "Buckler", "Kite", "Heater", "Targe" };

    public const int LowQuality = 0;
    public const int MediumQuality = 1;
    public const int HighQuality = 2;

    /// <summary>
    /// A roll of 0.9 or more gives High (10%), 0.65 up to 0.9 gives Medium (25%), and anything
    /// lower gives Low (65%).
    /// </summary>
    const float MediumQualityPercentage = 0.65f;
    const float HighQualityPercentage = 0.9f;

    public int Quality;
    public int ArmorModifier;
    #endregion

    #region Definition
    /// <summary>
    /// Create an Item
    /// </summary>
    /// <param name="ItemID">If -1, a random item will be created based off of the Player's level</param> 
    /// <param name="Level">Character's level for random generations</param>
    public ArmorItem(int ItemID = -1, int Level = 1) : base(Inventory.InventoryType.Armor)
    {
        // A caller-supplied ID is used as is; only -1 asks the base class for an unused random ID.
        ID = ItemID == -1 ? NewID(Inventory.InventoryType.Armor) : ItemID;

        // A stored item name marks an existing record, so its absence is what triggers generation.
        if (GameSave.GetGlobalString(ID + "ItemName", string.Empty) == string.Empty)
        {
            var csv = DBGameGlobal.GetGlobal("ArmorList").GetComponent<CSVToCollection>();
            BaseName = csv.GetRand("Armor");
            var master_index = csv.GetList("Armor").IndexOf(BaseName);

            float quality_level = UnityEngine.Random.Range(0f, 1f);
            if (quality_level >= HighQualityPercentage)
            {
                Quality = HighQuality;
            }
            else if (quality_level >= MediumQualityPercentage)
            {
                Quality = MediumQuality;
            }
            else
            {
                Quality = LowQuality;
            }

            // Medium reads column "Quality2" and High reads "Quality3"; Low gets no quality word.
            string quality = Quality > 0 ? csv.GetRand("Quality" + (Quality + 1)) + " " : string.Empty;
            Name = ItemMaterial + " " + (quality + " " + BaseName + " Shield").Trim();

            float costFactor = 0;
            if (Quality == LowQuality) { costFactor += LowQualityModifier; }
            else if (Quality == MediumQuality) { costFactor += MedQualityModifier; }
            else if (Quality == HighQuality) { costFactor += HighQualityModifier; }

            // Below level 10 the quality is forced to Low here, after cost was already computed
            // from the rolled tier, so only the reduction below and the saved quality see Low.
            if (MainCharacter.CurrentLevel < 10)
            {
                Quality = LowQuality;
            }

            // Example: Medium (1.0) plus BaseCost 0.5 plus 1 gives 2.5, and with a material base
            // cost of 20 the cost is 50.
            costFactor += float.Parse(csv.GetList("BaseCost")[master_index]);
            costFactor += 1;

            Cost = Mathf.CeilToInt(costFactor * MaterialBaseCost);

            float reduction = 0;
            // QualityPercentage picks the lerp point between the formula's low and high reduction;
            // the result is clamped to 1..1000 before being scaled by the armor's BaseReduction
            // column and rounded up.
            reduction = Mathf.Clamp(Mathf.Lerp(FormulaController.DamageReductionLow, FormulaController.DamageReductionHigh, this.QualityPercentage), 1, 1000f);
            reduction *= float.Parse(csv.GetList("BaseReduction")[master_index]);

            ArmorModifier = Mathf.CeilToInt(reduction);

            Save();
        }
        else
        {
            Load();
        }
    }

    /// <summary>
    /// Low maps to 0, Medium to 0.5 and High to 1.
    /// </summary>
    public float QualityPercentage
    {
        get
        {
            return Quality / (float)HighQuality;
        }
    }

    /// <summary>
    /// Fixed ID 2 means this either generates or loads that record first, then overwrites it with
    /// the starter shield and saves it again.
    /// </summary>
    public static ArmorItem InitialArmor()
    {
        ArmorItem armor = new ArmorItem(2);
        armor.ArmorModifier = 0;
        armor.BaseName = "Shield";
        armor.Name = "Stone Shield";
        armor.Quality = LowQuality;
        armor.Cost = 0;
        armor.ItemMaterial = "Stone";
        armor.BonusModifier = 0;
        armor.BonusType = ItemBonus.None;
        armor.Save();

        return armor;
    }

    /// <summary>
    /// Quality and reduction use their own keys next to the base record, so Load must read the same
    /// key strings.
    /// </summary>
    public override void Save()
    {
        base.Save();
        GameSave.SetGlobalInt("ArmorQuality" + ID, Quality);
        GameSave.SetGlobalInt("ArmorModifier" + ID, ArmorModifier);
    }

    public override void Load()
    {
        base.Load();
        Quality = GameSave.GetGlobalInt("ArmorQuality" + ID, 0);
        ArmorModifier = GameSave.GetGlobalInt("ArmorModifier" + ID, 0);
    }

    public override string GetDescription()
    {
        return ((Utils.StartsWithVowel(BaseName) ? "An " : "A ") + BaseName + " " + (BonusType == ItemBonus.None ? 
            string.Empty : "with a bonus to " + BonusName + " ") + "that does reduces " + ArmorModifier + " Damage.");
    }
    #endregion
}
