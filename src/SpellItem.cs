/*
 * Spell items are defined by spell name and tier and read their damage, folder and cost from the
 * "MagicData" table. The material is chosen by tier instead of by player level. Once generated,
 * spells are persisted with the shared item record plus their own damage, tier and folder keys,
 * and the displayed damage adds the player's current wisdom.
 */
using UnityEngine;

public class SpellItem : Inventory
{
    float BaseDamage;
    float Damage;
    public int Tier = 1;
    public string Folder = "Tier 1";

    public SpellItem(string SpellName, int Tier) : base(Inventory.InventoryType.Spell)
    {
        // The ID comes from the name's hash plus the tier, so the same name and tier give the same
        // ID instead of a random one.
        ID = SpellName.GetHashCode() + Tier;

        BaseName = SpellName;
        Name = SpellName + " " + Tier;

        this.Tier = Tier;

        CSVToDictionary materials = DBGameGlobal.GetGlobal("Materials").GetComponent<CSVToDictionary>();
        CSVToDictionarySubclassed magicData= DBGameGlobal.GetGlobal("MagicData").GetComponent<CSVToDictionarySubclassed>();

        // This replaces the level-based material picked in the base constructor: tier 1 uses the
        // first material row, tier 2 the second, and so on; MaterialID keeps the level-based
        // index.
        ItemMaterial = materials.Keys[Tier - 1];
        MaterialBaseCost = materials.GetDataAsInt(ItemMaterial, "BaseCost");

        BaseDamage = magicData.GetDataAsFloat(BaseName, Tier, "Base Damage");
        // Damage is the table's base damage times the material's integer DamageMod, for example 6
        // × 2 = 12.
        Damage = this.BaseDamage * materials.GetDataAsInt(ItemMaterial, "DamageMod");

        this.Folder = magicData.GetData(this.BaseName, Tier, "Folder");

        Cost = Mathf.FloorToInt(magicData.GetDataAsFloat(BaseName, Tier, "Base Cost") * MaterialBaseCost);

        Save();
    }

    public SpellItem(int ItemID = -1, int Level = 1) : base(Inventory.InventoryType.Spell)
    {
        // The default -1 leaves ID at 0 and loads nothing, and a known ID without a saved name
        // also skips Load.
        if (ItemID != -1)
        {
            ID = ItemID;

            if (GameSave.GetGlobalString(ID + "ItemName", string.Empty) == string.Empty)
            {
                return;
            }

            Load();
        }
    }

    public int CalculatedDamage
    {
        get
        {
            // Wisdom is added at read time, so damage of 12.5 with wisdom 3 shows as 15 and
            // follows later stat changes.
            return Mathf.FloorToInt(this.Damage + FormulaController.Wisdom);
        }
    }

    public override void Save()
    {
        base.Save();
        GameSave.SetGlobalFloat("BaseDamage" + ID, BaseDamage);
        GameSave.SetGlobalFloat("Damage" + ID, Damage);
        GameSave.SetGlobalInt("SpellTier" + ID, this.Tier);
        GameSave.SetGlobalString("Folder" + ID, this.Folder);
    }

    public override void Load()
    {
        BaseDamage = GameSave.GetGlobalFloat("BaseDamage" + ID, BaseDamage);
        Damage = GameSave.GetGlobalFloat("Damage" + ID, Damage);
        this.Tier = GameSave.GetGlobalInt("SpellTier" + ID, this.Tier);
        this.Folder = GameSave.GetGlobalString("Folder" + ID, this.Folder);

        // Older or missing records fall back to tier 1 and the "Tier 1" folder.
        if (this.Tier < 1)
        {
            this.Tier = 1;
        }

        if (this.Folder == string.Empty)
        {
            this.Folder = "Tier 1";
        }
        
        base.Load();
    }

    public override string GetDescription()
    {
        return (Utils.StartsWithVowel(BaseName) ? "An " : "A ") + BaseName + " Spell " + (BonusType == ItemBonus.None ? 
            string.Empty : "with a bonus to " + BonusName + " ") + "that does " + this.CalculatedDamage + " Damage.";
    }
}
