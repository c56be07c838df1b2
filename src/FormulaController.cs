using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The hero's and the monsters' figures. The numbers come from the "DistributionData" table, one
/// row per level (a level between rows uses the row at or below it; the row found for a level is
/// kept until Reset); the hero's saved stats and equipped items feed the hero's figures.
/// </summary>
public static class FormulaController
{
	static Dictionary<int, string> Rows = new Dictionary<int, string>();

	static CSVToDictionary Distribution
	{
		get { return DBGameGlobal.GetGlobal("DistributionData") as CSVToDictionary; }
	}

	static string DistributionRow(int Level)
	{
		string row;
		if (Rows.TryGetValue(Level, out row))
			return row;
		List<string> keys = Distribution.Keys;
		row = keys[0];
		for (int i = 0; i < keys.Count && int.Parse(keys[i]) <= Level; i++)
			row = keys[i];
		return Rows[Level] = row;
	}

	static float Data(int Level, string Name)
	{
		return Distribution.GetDataAsFloat(DistributionRow(Level), Name);
	}

	public static float GetDistributionData(string Name)
	{
		return Data(MainCharacter.CurrentLevel, Name);
	}

	/// <summary>Drops the kept rows, for tables loaded anew.</summary>
	public static void Reset()
	{
		Rows.Clear();
	}

	/// <summary>The bonus of the equipped weapon and armour together.</summary>
	static float Bonus(System.Func<Inventory, float> Of)
	{
		float bonus = 0;
		if (MainCharacter.PlayerWeapon != null)
			bonus += Of(MainCharacter.PlayerWeapon);
		int armor = GameSave.GetGlobalInt("CurrentArmor", -1);
		if (armor != -1)
			bonus += Of(Inventory.FromID(armor));
		return bonus;
	}

	static float Stat(string Key, System.Func<Inventory, float> Of)
	{
		return (GameSave.GetGlobalInt(Key, 1) + LevelAdd) * (1 + Bonus(Of));
	}

	public static float LevelAdd
	{
		get { return GetDistributionData("Level Add"); }
	}

	public static float Power { get { return Stat("PlayerPower", i => i.BonusPower); } }
	public static float Dexterity { get { return Stat("PlayerDexterity", i => i.BonusDexterity); } }
	public static float Stamina { get { return Stat("PlayerStamina", i => i.BonusStamina); } }
	public static float Wisdom { get { return Stat("PlayerWisdom", i => i.BonusWisdom); } }

	public static float Health
	{
		get { return (GetDistributionData("Health") + Stamina * GetDistributionData("Health Per Stamina")) * (1 + Bonus(i => i.BonusHealth)); }
	}

	public static float Magika
	{
		get { return GetDistributionData("Magika") + Wisdom * GetDistributionData("Magika Per Wisdom"); }
	}

	/// <summary>The equipped weapon's highest hit plus Power.</summary>
	public static int WeaponDamageMax
	{
		get
		{
			WeaponItem w = MainCharacter.PlayerWeapon;
			return Mathf.CeilToInt((w == null ? 0 : Mathf.CeilToInt(w.Damage * w.MaxDamagePercent)) + Power);
		}
	}

	public static float MagicDamage
	{
		get { return GetDistributionData("Magic Damage"); }
	}

	/// <summary>In percent.</summary>
	public static int CriticalHitChance
	{
		get { return Mathf.FloorToInt(Dexterity * GetDistributionData("Crit Per Dexterity") + Bonus(i => i.CriticalChance) * 100); }
	}

	/// <summary>In percent.</summary>
	public static int DodgeChance
	{
		get { return Mathf.FloorToInt(Dexterity * GetDistributionData("Dodge Per Dexterity")); }
	}

	public static int ExperiencetoLevelUp
	{
		get { return Mathf.FloorToInt(GetDistributionData("Exp To Level")); }
	}

	public static float DamageReductionLow
	{
		get { return GetDistributionData("Damage Reduction Low"); }
	}

	public static float DamageReductionHigh
	{
		get { return GetDistributionData("Damage Reduction High"); }
	}

	public static float BossHealth(int Level) { return Data(Level, "Boss Health"); }
	public static float BossAttackDamage(int Level) { return Data(Level, "Boss Damage"); }
	public static float EnemyHealthSmall(int Level) { return Data(Level, "Enemy Health Small"); }
	public static float EnemyHealthMedium(int Level) { return Data(Level, "Enemy Health Medium"); }
	public static float EnemyHealthLarge(int Level) { return Data(Level, "Enemy Health Large"); }
	public static float EnemyAttackDamageSmallEnemy(int Level) { return Data(Level, "Enemy Damage Small"); }
	public static float EnemyAttackDamageMediumEnemy(int Level) { return Data(Level, "Enemy Damage Medium"); }
	public static float EnemyAttackDamageLargeEnemy(int Level) { return Data(Level, "Enemy Damage Large"); }

	public static int MonsterExperenceSameLevel(int Level)
	{
		return Mathf.FloorToInt(Data(Level, "Monster Exp"));
	}

	/// <summary>The last "Materials" row (in level order) whose "Weapon Level Range" the level reaches.</summary>
	public static int GetMaterialID(int Level)
	{
		CSVToDictionary materials = DBGameGlobal.GetGlobal("Materials") as CSVToDictionary;
		int id = 0;
		for (int i = 0; i < materials.Keys.Count && materials.GetDataAsInt(materials.Keys[i], "Weapon Level Range") <= Level; i++)
			id = i;
		return id;
	}
}
