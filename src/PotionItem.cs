using UnityEngine;

/// <summary>
/// Potions are stackable inventory entries whose effects come from the "PotionData" table row named
/// by the potion. The named constructor creates and saves a fresh potion with its stats and cost.
/// The ID constructor loads an existing record, and Count holds how many the player owns.
/// </summary>
public class PotionItem : Inventory
{
    public float Health = 0;
    public float Magika = 0;
    public bool Resurrect = false;
    public StatusEffectType StatusEffect = StatusEffectType.None;

    public int Count = 1;

    public PotionItem(string PotionName) : base(Inventory.InventoryType.Potion)
    {
        ID = NewID(Inventory.InventoryType.Spell);

        this.BaseName = PotionName;
        this.Name = PotionName;

        CSVToDictionary potionData= DBGameGlobal.GetGlobal("PotionData").GetComponent<CSVToDictionary>();

        // Cost is the table's percentage of the level-based material base cost, rounded down: 0.4
        // with a base of 25 gives 10.
        this.Cost = Mathf.FloorToInt(potionData.GetDataAsFloat(BaseName, "Cost Percent") * MaterialBaseCost);

        this.Health = potionData.GetDataAsFloat(BaseName, "Health");
        this.Magika = potionData.GetDataAsFloat(BaseName, "Magika");
        // Only a value of exactly 1 in the Resurrect column enables resurrection.
        this.Resurrect = potionData.GetDataAsInt(BaseName, "Resurrect") == 1;
        this.StatusEffect = StatusEffects.GetFromString(potionData.GetData(BaseName, "Status Effect"));

        Save();
    }
    public PotionItem(int ItemID = -1, int Level = 1) : base(Inventory.InventoryType.Potion)
    {
        // A negative ID leaves the default ID of 0 and loads nothing; an ID with no saved name
        // also returns early with table-free defaults.
        if (ItemID >= 0)
        {
            ID = ItemID;
            
            if (GameSave.GetGlobalString(ID + "ItemName", string.Empty) == string.Empty)
            {
                return;
            }

            Load();
        }
    }

    public string EntryName
    {
        get
        {
            // Count 2 with the name "Elixir" gives "2 Elixirs"; Count 1 gives "1 Elixir".
            return Count + " " + Name + (Count > 1 ? "s" : string.Empty);
        }
    }

    public override void Save()
    {
        base.Save();
        GameSave.SetGlobalFloat("Health" + ID, Health);
        GameSave.SetGlobalFloat("Magika" + ID, Magika);
        GameSave.SetGlobalBool("Resurrect" + ID, Resurrect);
        GameSave.SetGlobalInt("StatusEffect" + ID, (int)StatusEffect);
        GameSave.SetGlobalInt("Count" + ID, Count);
    }

    public override void Load()
    {
        Health = GameSave.GetGlobalFloat("Health" + ID, Health);
        Magika = GameSave.GetGlobalFloat("Magika" + ID, Magika);
        Resurrect = GameSave.GetGlobalBool("Resurrect" + ID, Resurrect);
        StatusEffect = (StatusEffectType)GameSave.GetGlobalInt("StatusEffect" + ID, 0);
        // Records without a stored count read as a single potion.
        Count = GameSave.GetGlobalInt("Count" + ID, 1);
        base.Load();
    }

    public override string GetDescription()
    {
        return ((Utils.StartsWithVowel(BaseName) ? "An " : "A ") + BaseName + " Potion" +
            (BonusType == ItemBonus.None ? string.Empty : " with a bonus to " + BonusName) + ".");
    }
}
