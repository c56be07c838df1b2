/*
 * Builds a world-map test scene for each test and drives the game through it with simulated pad
 * input. The constructor resets the engine through Boot.Fresh, then creates the DBGlobal clone, a
 * camera, the CSV table objects read from the project's Resources folders, a shared sprite
 * collection and a tutorial that is switched off. Helpers assemble screens from plain objects:
 * Screen<T> gives each screen the current Tutorial, so a test that needs an active tutorial must
 * call MakeTutorial before building any screen. Press and Axis hold one input for a single
 * Engine.Step and release it on the next. Each fact then checks save data through GameSave and the
 * screens' fields and texts.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Dungeon mode, world map: the tables, the items, and the store, equipment, stats, quest, trial and
/// tutorial screens, built here as the world-map scene holds them.
/// </summary>
public class DungeonDataTests
{
	/// <summary>
	/// The tutorial each screen receives from Screen&lt;T&gt;. Tutorial tests replace it before
	/// building screens, because screens built earlier keep the old one.
	/// </summary>
	DBController_Tutorial Tutorial;
	/// <summary>
	/// Static so the static Spot helper can reach it, but the constructor rebuilds it for every
	/// test.
	/// </summary>
	static tk2dSpriteCollectionData Sprites;

	public DungeonDataTests()
	{
		// Must come first: it resets the engine and sets Engine.ProjectRoot, which the Resources
		// file lookup in Csv searches below.
		Boot.Fresh();
		Host.RegisterGame(Boot.Root ?? System.IO.Path.GetFullPath(Here() + "/../../.."));
		// This clone is the DBGlobal that the Ouya test later finds with FindObjectOfType and
		// switches to the Ouya platform.
		Object.Instantiate(Resources.Load("Prefabs/DBGlobal", typeof(GameObject)));
		// Orthographic camera at z = -10 with a half-height of 20, so objects the helpers place at
		// heights from -9 to 9 lie inside its view.
		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 20;
		cam.transform.position = new Vector3(0, 0, -10);
		// Each object is named after the CSV it reads. The first test fetches MagicData,
		// QuestMadlibs and ArmorList back by these names through DBGameGlobal.GetGlobal.
		foreach (string n in new[] { "DistributionData", "Materials", "PotionData", "WeaponBonuses", "Tilesets", "Boss Behavior", "QuestMadlibs" })
			new GameObject(n).AddComponent<CSVToDictionary>().CSVFile = Csv(n);
		// Tables keyed by a base key plus a subclass: the first test reads MagicData by spell name
		// and tier.
		foreach (string n in new[] { "MagicData", "EnemyBehaviours" })
			new GameObject(n).AddComponent<CSVToDictionarySubclassed>().CSVFile = Csv(n);
		// List tables, read back as a whole column with GetList or as one random entry with
		// GetRand.
		foreach (string n in new[] { "WeaponList", "ArmorList", "QuestMadlibsData" })
			new GameObject(n).AddComponent<CSVToCollection>().CSVFile = Csv(n);
		Sprites = new GameObject("Sprites").AddComponent<tk2dSpriteCollectionData>();
		// Index order matters: spriteId 0 is "btn" and 1 is "btn_down". The pad test reads these
		// ids back for an unselected button and the selected one.
		Sprites.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "btn" }, new tk2dSpriteDefinition { name = "btn_down" }, new tk2dSpriteDefinition { name = "btn_pressed" } };
		// Hero level 3 underlies the later expectations unless a test changes it; for example, the
		// quest test expects minimum levels 2 to 4 at this level.
		MainCharacter.CurrentLevel = 3;
		FormulaController.Reset();
		// A fixed seed makes the store stock, item rolls and quests repeat between runs, so the
		// exact counts and names asserted below stay stable.
		Random.seed = 7;
		// Built before any screen, because Screen<T> copies this field into each screen it makes.
		Tutorial = MakeTutorial(false);
	}

	/// <summary>
	/// Returns this source file's compile-time path, filled in by CallerFilePath.
	/// </summary>
	static string Here([System.Runtime.CompilerServices.CallerFilePath] string path = "") { return path; }

	/// <summary>
	/// Loads name.* from the first matching folder named Resources below the project root; a
	/// missing file gives null.
	/// </summary>
	static TextAsset Csv(string name) { return (TextAsset)Resources.Load(name); }

	static GameObject Obj(string name, Transform parent = null, float y = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		// The parent is set first and the world position afterwards, so every object ends at world
		// x = 0, z = 0 and the given height, whatever its parent's pose.
		go.transform.position = new Vector3(0, y, 0);
		return go;
	}

	/// <summary>Gives every unset text field of a screen (and of its Stats panel) a text object.</summary>
	static void Fill(object o, Transform parent)
	{
		// GetFields() sees only public fields. Each null tk2dTextMesh field gets a child object
		// named after the field, and a StatScreenVariables field is walked the same way, with its
		// texts also placed under the screen.
		foreach (FieldInfo f in o.GetType().GetFields())
		{
			if (f.FieldType == typeof(tk2dTextMesh) && f.GetValue(o) == null)
				f.SetValue(o, Obj(f.Name, parent).AddComponent<tk2dTextMesh>());
			else if (f.FieldType == typeof(StatScreenVariables))
				Fill(f.GetValue(o), parent);
		}
	}

	/// <summary>
	/// A clickable row made of a sprite from the shared collection, a tk2dButton, a "Name" text
	/// child (the tests read button labels from it) and a HotSpot. When a method is given, clicking
	/// calls it on target with arg.
	/// </summary>
	static HotSpot Spot(string name, Transform parent, float y = 0, MonoBehaviour target = null, string method = null, string arg = "")
	{
		GameObject go = Obj(name, parent, y);
		go.AddComponent<tk2dSprite>().Collection = Sprites;
		tk2dButton b = go.AddComponent<tk2dButton>();
		b.buttonDownSprite = "_down";
		b.buttonPressedSprite = "_pressed";
		Obj("Name", go.transform).AddComponent<tk2dTextMesh>();
		HotSpot h = go.AddComponent<HotSpot>();
		if (method != null)
			h.ActionsOnClick.methodReflects.Add(new MethodReflects(target, method, arg, arg == "" ? MethodReflects.ParseType.String : MethodReflects.ParseType.Int));
		return h;
	}

	/// <summary>A screen: a visible object under the camera, with its ShowHide vignette.</summary>
	T Screen<T>(string name, bool shown) where T : DBControllerHandler
	{
		GameObject go = Obj(name);
		go.AddComponent<MeshRenderer>();
		ShowHide sh = go.AddComponent<ShowHide>();
		sh.visible = shown;
		sh.Vignette = true;
		T screen = go.AddComponent<T>();
		screen.TutorialHandle = Tutorial;
		Fill(screen, go.transform);
		return screen;
	}

	DBController_Tutorial MakeTutorial(bool on, params DBController_TutorialElement[] steps)
	{
		// The saved TutorialCompleted flag is the opposite of on, so a tutorial that is off counts
		// as already done.
		GameSave.SetGlobalBool("TutorialCompleted", !on);
		DBController_Tutorial t = Obj("Tutorial").AddComponent<DBController_Tutorial>();
		t.TutorialOn = on;
		t.Elements = steps;
		GameObject p = Obj("Pointer");
		p.AddComponent<MeshRenderer>();
		p.AddComponent<tk2dSlicedSprite>();
		t.Pointer = p.AddComponent<VignettePointer>();
		t.Pointer.LockY = false;
		t.InitialQuestion = Obj("Question").AddComponent<ShowHide>();
		// Placed at height 9 outside any screen; the last test expects the pointer on it after
		// switching to another window mid-step.
		t.RightButton = Spot("Right", null, 9);
		return t;
	}

	/// <summary>
	/// One step with the joystick button down and one with it up, so the game sees both the press
	/// and the release. Key value n maps to JoystickButton0 + n.
	/// </summary>
	static void Press(OuyaSDK.KeyEnum key)
	{
		Engine.SetKey(KeyCode.JoystickButton0 + (int)key, true);
		Engine.Step();
		Engine.SetKey(KeyCode.JoystickButton0 + (int)key, false);
		Engine.Step();
	}

	/// <summary>
	/// Holds the axis for one step and then returns it to 0 for another, so each call is a single
	/// flick. Two calls in a row move twice, as the filter and slider tests rely on.
	/// </summary>
	static void Axis(string axis, float value)
	{
		Engine.SetAxis(axis, value);
		Engine.Step();
		Engine.SetAxis(axis, 0);
		Engine.Step();
	}

	/// <summary>
	/// A fresh copy on each read, empty when nothing is saved, so a list taken before an action can
	/// be compared with one taken after it.
	/// </summary>
	static List<int> Owned { get { return new List<int>(GameSave.GetGlobalIntArray("PlayerInventoryList", new int[0])); } }

	DBController_Store Store()
	{
		DBController_Store s = Screen<DBController_Store>("Store", true);
		s.ItemButtonTemplate = Spot("Row", s.transform, 5).GetComponent<tk2dButton>();
		Obj("Cost", s.ItemButtonTemplate.transform).AddComponent<tk2dTextMesh>();
		s.SecondButtonTemplate = Spot("Row2", s.transform, 4).GetComponent<tk2dButton>();
		// Name and Cost point at the children of the first row template; Row2 is a separate second
		// template.
		s.ItemButtonName = s.ItemButtonTemplate.transform.Find("Name").gameObject;
		s.ItemButtonCost = s.ItemButtonTemplate.transform.Find("Cost").gameObject;
		s.Selector = Obj("Selector", s.transform).AddComponent<tk2dSprite>();
		s.ScrollableContent = Obj("Scroll", s.transform).AddComponent<tk2dUIScrollableArea>();
		s.ScrollableContent.contentContainer = Obj("Content", s.ScrollableContent.transform);
		// Five filter buttons; the tutorial test expects the pointer on FilterButtons[2] when a
		// step asks for filter 1.
		s.FilterButtons = new tk2dBaseSprite[5];
		for (int i = 0; i < 5; i++)
			s.FilterButtons[i] = Spot("Filter" + i, s.transform, -9).GetComponent<tk2dSprite>();
		DBController_BuyConfirmation c = Screen<DBController_BuyConfirmation>("Buy", false);
		c.StoreScreen = s;
		// Yes comes first: the tutorial test expects the pointer on this dialog's
		// ButtonsToPress[0], and pressing A with the dialog open completes the purchase.
		c.ButtonsToPress = new[] { Spot("Yes", c.transform), Spot("No", c.transform) };
		s.ConfirmationScreen = c;
		return s;
	}

	[Fact]
	public void TablesServeTheirCallersByKeySubclassAndColumn()
	{
		CSVToDictionarySubclassed magic = DBGameGlobal.GetGlobal("MagicData") as CSVToDictionarySubclassed;
		Assert.Equal(new[] { "Fireball", "Frost", "Earthquake" }, magic.DistinctBaseKeys);
		// Removing from the returned list leaves the count at 3, so DistinctBaseKeys hands out a
		// copy each time.
		magic.DistinctBaseKeys.Remove("Frost");
		Assert.Equal(3, magic.DistinctBaseKeys.Count);
		Assert.Equal(new[] { "1", "2", "3" }, magic.GetSubclassesFromKey("Frost"));
		Assert.Equal(5f, magic.GetDataAsFloat("Fireball", 2, "Base Damage"));
		Assert.Equal("Tier 3", magic.GetData("Frost", "3", "Folder"));
		// A tier with no row gives an empty string, and a missing column read as an int gives 0.
		Assert.Equal(string.Empty, magic.GetData("Frost", 9, "Folder"));
		CSVToDictionary quests = DBGameGlobal.GetGlobal("QuestMadlibs") as CSVToDictionary;
		Assert.Equal(new[] { "1", "2", "3" }, quests.Keys);
		Assert.Contains(", lost in @Destination", quests.GetData("1", "Quest Synopsis"));
		Assert.Equal(0, quests.GetDataAsInt("1", "Nothing"));
		CSVToCollection armor = DBGameGlobal.GetGlobal("ArmorList") as CSVToCollection;
		Assert.Equal(new[] { "Sturdy", "Reinforced" }, armor.GetList("Quality2"));
		Assert.Contains(armor.GetRand("Armor"), armor.GetList("Armor"));
		Assert.Equal(1, FormulaController.GetMaterialID(3));
		Assert.Equal(0, FormulaController.GetMaterialID(2));
		Assert.Equal(60f, FormulaController.EnemyHealthMedium(4));
		Assert.Equal(4, FormulaController.GetDistributionData("Max Floors"));
	}

	[Fact]
	public void ItemsRollFromTheTablesByLevelAndLoadBackFromTheirID()
	{
		// Twenty rolls at level 3 all come out Bronze, and each one rebuilds from its ID alone
		// with the same name, damage, cost, quality, bonus and sprite set.
		for (int i = 0; i < 20; i++)
		{
			WeaponItem w = new WeaponItem(-1, -1);
			Assert.Equal("Bronze", w.ItemMaterial);
			Assert.StartsWith("Bronze ", w.Name);
			WeaponItem back = (WeaponItem)Inventory.FromID(w.ID);
			Assert.Equal(new object[] { w.Name, w.Damage, w.Cost, w.Quality, w.BonusType, w.BonusModifier, w.SpriteSet },
				new object[] { back.Name, back.Damage, back.Cost, back.Quality, back.BonusType, back.BonusModifier, back.SpriteSet });
		}
		ArmorItem a = new ArmorItem(-1, 1);
		Assert.Equal(0, a.Quality);
		Assert.Equal(a.ArmorModifier, ((ArmorItem)Inventory.FromID(a.ID)).ArmorModifier);
		SpellItem s = new SpellItem("Fireball", 2);
		Assert.Equal(30, s.Cost);
		Assert.Equal(10 + Mathf.FloorToInt(FormulaController.Wisdom), s.CalculatedDamage);
		SpellItem sBack = (SpellItem)Inventory.FromID(s.ID);
		Assert.Equal(new object[] { 2, "Tier 2", s.CalculatedDamage }, new object[] { sBack.Tier, sBack.Folder, sBack.CalculatedDamage });
		PotionItem p = new PotionItem("Strength");
		Assert.Equal(20, p.Cost);
		Assert.Equal(StatusEffectType.BonusPower, ((PotionItem)Inventory.FromID(p.ID)).StatusEffect);
	}

	[Fact]
	public void StoreStocksFiltersPreviewsAndSells()
	{
		DBController_Store s = Store();
		Engine.Step();
		// With the tutorial off, the first step leaves no pointer and keeps the opening question
		// hidden.
		Assert.True(Tutorial.Pointer == null && !Tutorial.InitialQuestion.visible);
		Assert.Equal(10, s.RefreshItems.Count);
		Assert.Equal(new[] { "Fireball 1", "Frost 1", "Health", "Magika", "Strength", "Phoenix" }, s.StaticItems.ConvertAll(i => i.Name));
		// 10 rolled items plus 6 fixed ones give 16 rows; one flick right sets Filter 0 and leaves
		// 8.
		Assert.Equal(16, s.ButtonsToPress.Length);
		Axis("Horizontal", 1);
		Assert.Equal(0, s.Filter);
		Assert.Equal(8, s.ButtonsToPress.Length);
		WeaponItem w = (WeaponItem)s.RefreshItems[0];
		Assert.Equal("Melee: " + (w.Damage + FormulaController.Power), s.Stats.MeleeDamage.text);
		Assert.Equal("POWER: " + Mathf.CeilToInt((1 + FormulaController.LevelAdd) * (1 + w.BonusPower)), s.Stats.Power.text);

		List<int> owned = Owned;
		// Before any gold is set, opening the first row and pressing A leaves the owned list
		// unchanged.
		s.ButtonsToPress[0].RunAction();
		Press(OuyaSDK.KeyEnum.BUTTON_A);
		Assert.Equal(owned, Owned);
		MainCharacter.CurrentGold = 500;
		s.ButtonsToPress[0].RunAction();
		Assert.EndsWith(s.ConfirmationScreen.Title.text, w.Name);
		// With 500 gold, confirming pays exactly the weapon's cost and moves its ID from the saved
		// stock to the player's list, so the stock drops from 10 to 9.
		Press(OuyaSDK.KeyEnum.BUTTON_A);
		Assert.Equal(500 - w.Cost, MainCharacter.CurrentGold);
		Assert.Contains(w.ID, Owned);
		Assert.DoesNotContain(w.ID, GameSave.GetGlobalIntArray("InventoryList", new int[0]));
		Assert.Equal(9, s.RefreshItems.Count);
	}

	[Fact]
	public void StoreStacksPotionsReplacesSpellTiersAndRerollsItsStock()
	{
		DBController_Store s = Store();
		Engine.Step();
		MainCharacter.CurrentGold = 1000;
		System.Action<string> buy = name =>
		{
			// Fixed items follow the rolled ones in ButtonsToPress. With 10 rolled items, "Health"
			// at fixed index 2 is button 12. FindIndex gives -1 for a name not on offer, so buying
			// "Fireball 2" requires the list to offer it once "Fireball 1" is owned.
			s.ButtonsToPress[s.RefreshItems.Count + s.StaticItems.FindIndex(i => i.Name == name)].RunAction();
			Press(OuyaSDK.KeyEnum.BUTTON_A);
		};
		buy("Health");
		buy("Health");
		buy("Fireball 1");
		int fireball1 = Owned.Find(id => Inventory.FromID(id).Name == "Fireball 1");
		buy("Fireball 2");
		List<Inventory> owned = Owned.ConvertAll(id => Inventory.FromID(id));
		// The two Health potions stack into a single entry with Count 2, and Fireball 2 replaces
		// Fireball 1.
		Assert.Equal(2, ((PotionItem)owned.Find(i => i.Name == "Health")).Count);
		Assert.Single(owned, i => i.Name == "Health");
		Assert.DoesNotContain(fireball1, Owned);
		Assert.Single(owned, i => i.Name == "Fireball 2");
		// Costs in the order bought: 10 + 10 for the potions, 15 and 30 for the spell tiers,
		// leaving 935.
		Assert.Equal(1000 - 10 - 10 - 15 - 30, MainCharacter.CurrentGold);

		int[] stock = GameSave.GetGlobalIntArray("InventoryList", null);
		// With no time passed, a refresh keeps the saved stock as it is.
		s.RefreshInventory();
		Assert.Equal(stock, s.RefreshItems.ConvertAll(i => i.ID));
		// After a PlayerTime of 2000, a refresh rerolls the stock and leaves PlayerTime at 200
		// (checked to 3 decimals); a change of level also rerolls it.
		GameSave.PlayerTime = 2000;
		s.RefreshInventory();
		Assert.Equal(200, GameSave.PlayerTime, 3);
		Assert.DoesNotContain(stock[0], s.RefreshItems.ConvertAll(i => i.ID));
		stock = GameSave.GetGlobalIntArray("InventoryList", null);
		MainCharacter.CurrentLevel = 4;
		s.RefreshInventory();
		Assert.DoesNotContain(stock[0], s.RefreshItems.ConvertAll(i => i.ID));
	}

	[Fact]
	public void EquipmentEquipsUnequipsFillsSpellSlotsAndSells()
	{
		DBController_Equipment e = Screen<DBController_Equipment>("Equipment", true);
		e.ItemButtonTemplate = Spot("Row", e.transform, 5).GetComponent<tk2dButton>();
		e.SecondButtonTemplate = Spot("Row2", e.transform, 4).GetComponent<tk2dButton>();
		e.Selector = Obj("Selector", e.transform).AddComponent<tk2dSprite>();
		e.ScrollableContent = Obj("Scroll", e.transform).AddComponent<tk2dUIScrollableArea>();
		e.ScrollableContent.contentContainer = Obj("Content", e.transform);
		DBController_EquipConfirm c = Screen<DBController_EquipConfirm>("Confirm", false);
		c.EquipmentScreen = e;
		c.EquipButton = Spot("Equip", c.transform);
		c.SellButton = Spot("Sell", c.transform);
		c.SpellBuyingParent = Obj("Slots", c.transform);
		HotSpot slot1 = Spot("Slot1", c.SpellBuyingParent.transform, 0, c, "EquipSpell", "1");
		c.ButtonsToPress = new[] { c.EquipButton, Spot("Cancel", c.transform), c.SellButton };
		e.ConfirmationScreen = c;
		// ItemFill saves the starting weapon under CurrentWeapon, which becomes row 0 ahead of the
		// armor and the Frost spell.
		MainCharacter.ItemFill();
		ArmorItem armor = new ArmorItem(-1, 1);
		SpellItem frost = new SpellItem("Frost", 1);
		GameSave.SetGlobalIntArray("PlayerInventoryList", new[] { GameSave.GetGlobalInt("CurrentWeapon"), armor.ID, frost.ID });
		Engine.Step();
		// Opens a row and returns the label of the equip button, or null when that button is
		// hidden.
		System.Func<int, string> open = row =>
		{
			e.ButtonsToPress[row].RunAction();
			return c.EquipButton.gameObject.activeSelf ? c.EquipButton.GetComponentInChildren<tk2dTextMesh>().text : null;
		};

		// The equipped weapon offers Unequip and the armor offers Equip; A toggles CurrentArmor
		// between the armor's ID and -1.
		Assert.Equal("Unequip", open(0));
		Assert.Equal("Equip", open(1));
		Press(OuyaSDK.KeyEnum.BUTTON_A);
		Assert.Equal(armor.ID, GameSave.GetGlobalInt("CurrentArmor", -1));
		Assert.Equal("Unequip", open(1));
		Press(OuyaSDK.KeyEnum.BUTTON_A);
		Assert.Equal(-1, GameSave.GetGlobalInt("CurrentArmor", -1));

		// A spell shows no equip button and goes into a slot instead: Slot1 calls EquipSpell with
		// 1.
		Assert.Null(open(2));
		slot1.RunAction();
		Assert.Equal(frost.ID, GameSave.GetGlobalInt("CurrentSpell1", -1));

		open(1);
		Press(OuyaSDK.KeyEnum.BUTTON_A);
		open(1);
		// The sell price is the cost times 0.65, rounded down; for example, a cost of 47 sells for
		// floor(30.55) = 30.
		Assert.Equal("Cost: " + Mathf.FloorToInt(armor.Cost * 0.65f), c.Description.text);
		// Y sells the re-equipped armor: gold becomes the price, the armor is unequipped and
		// removed, and 2 rows remain.
		Press(OuyaSDK.KeyEnum.BUTTON_Y);
		Assert.Equal(Mathf.FloorToInt(armor.Cost * 0.65f), MainCharacter.CurrentGold);
		Assert.Equal(-1, GameSave.GetGlobalInt("CurrentArmor", -1));
		Assert.DoesNotContain(armor.ID, Owned);
		Assert.Equal(2, e.ButtonsToPress.Length);
	}

	[Fact]
	public void StatsSpendAndTakeBackSkillPointsAndShowTheFormulas()
	{
		DBController_Stats st = Screen<DBController_Stats>("Stats", true);
		st.Selector = Obj("Selector", st.transform).AddComponent<tk2dSprite>();
		st.ButtonsToPress = new[] { Spot("Power", st.transform, 3), Spot("Dex", st.transform, 2), Spot("Stamina", st.transform, 1), Spot("Wisdom", st.transform, 0) };
		GameSave.SetGlobalInt("PlayerSkillPoints", 2);
		Engine.Step();
		// A flick right on the first row (Power) raises Power from 1 to 2 and lowers the points
		// from 2 to 1.
		Axis("Horizontal", 1);
		Assert.Equal(new object[] { 2, 1, "POWER : 2", "POWER: 4" }, new object[] { GameSave.GetGlobalInt("PlayerPower"), GameSave.GetGlobalInt("PlayerSkillPoints"), st.Power.text, st.Stats.Power.text });
		st.IncreaseStat(2);
		// Stamina spends the last point, so the Wisdom increase finds none and Wisdom stays 1;
		// Health reads 160 at Stamina 2.
		st.IncreaseStat(3);
		Assert.Equal(new object[] { 2, 1, 0, "Health: 160", "Magic: 10" }, new object[] { GameSave.GetGlobalInt("PlayerStamina"), GameSave.GetGlobalInt("PlayerWisdom", 1), GameSave.GetGlobalInt("PlayerSkillPoints"), st.Stats.HP.text, st.Stats.MagicDamage.text });
		st.DecreaseStat(2);
		// Stats stop at 1: of the four decreases, only Stamina and the first Power call return a
		// point, bringing the points back to 2, and Health drops to 150.
		st.DecreaseStat(0);
		st.DecreaseStat(0);
		st.DecreaseStat(1);
		Assert.Equal(new[] { 1, 1, 1, 2 }, new[] { GameSave.GetGlobalInt("PlayerPower"), GameSave.GetGlobalInt("PlayerDexterity", 1), GameSave.GetGlobalInt("PlayerStamina"), GameSave.GetGlobalInt("PlayerSkillPoints") });
		Assert.Equal("Health: 150", st.Stats.HP.text);
	}

	DBController_Quests Quests()
	{
		GameObject mapObject = Obj("Map");
		mapObject.AddComponent<MeshRenderer>();
		WorldMap map = mapObject.AddComponent<WorldMap>();
		map.AlphaMask = new Texture2D(64, 64);
		// i % 64 is x and i / 64 is y, so the 4096 = 64 × 64 iterations paint each pixel red once.
		for (int i = 0; i < 4096; i++)
			map.AlphaMask.SetPixel(i % 64, i / 64, Color.red);
		map.MapCamera = Obj("MapCamera").AddComponent<Camera>();
		// The marker prefab that the quest test counts: one "Marker(Clone)" per loaded quest.
		Engine.RegisterPrefab("Prefabs/Map Marker/TerrainScene", new GameObject("Marker"));
		DBController_Quests q = Screen<DBController_Quests>("Quests", true);
		q.QuestButtonTemplate = Spot("Row", q.transform, 5).GetComponent<tk2dButton>();
		q.SecondButtonTemplate = Spot("Row2", q.transform, 4).GetComponent<tk2dButton>();
		q.Selector = Obj("Selector", q.transform).AddComponent<tk2dSprite>();
		q.ScrollableContent = Obj("Scroll", q.transform).AddComponent<tk2dUIScrollableArea>();
		q.ScrollableContent.contentContainer = Obj("Content", q.transform);
		q.Map = map;
		q.ConfirmBox = Screen<DBController_QuestConfirm>("QuestConfirm", false);
		q.ConfirmBox.Map = map;
		// The Go button calls GoToQuest with an empty argument, passed as a String.
		q.ConfirmBox.ButtonsToPress = new[] { Spot("Go", q.ConfirmBox.transform, 0, q.ConfirmBox, "GoToQuest") };
		return q;
	}

	[Fact]
	public void QuestsKeepNearTheHerosLevelAndTheChosenOneLoads()
	{
		DBController_Quests q = Quests();
		Engine.Step();
		// At level 3 the five quests need levels 2, 2, 3, 3, 4, and each row is labeled with its
		// quest's destination.
		Assert.Equal(new[] { 2, 2, 3, 3, 4 }, q.LoadedQuests.ConvertAll(x => x.MinimumLevel));
		Assert.Equal(q.LoadedQuests.ConvertAll(x => x.Destination), System.Array.ConvertAll(q.ButtonsToPress, b => b.GetComponentInChildren<tk2dTextMesh>().text));
		Assert.Equal(5, System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Marker(Clone)").Length);
		DungeonQuest chosen = q.LoadedQuests[2];
		// Choosing row 2 opens the confirm box titled with that destination and saves its ID as
		// CurrentQuest; A then loads the QuestLoader scene.
		q.ButtonsToPress[2].RunAction();
		Assert.True(q.ConfirmBox.GetComponent<ShowHide>().visible);
		Assert.Equal(chosen.Destination, q.ConfirmBox.Title.text);
		Assert.Equal(chosen.ID, GameSave.GetGlobalInt("CurrentQuest"));
		Press(OuyaSDK.KeyEnum.BUTTON_A);
		Assert.Equal("QuestLoader", GlobalSceneController.LoadedParentScene);

		// At level 6 the list moves to 4, 5, 6, 6, 7, and the five IDs are saved under QuestList.
		MainCharacter.CurrentLevel = 6;
		q.RefreshQuests();
		Assert.Equal(new[] { 4, 5, 6, 6, 7 }, q.LoadedQuests.ConvertAll(x => x.MinimumLevel));
		Assert.Equal(5, GameSave.GetGlobalIntArray("QuestList", null).Length);
	}

	[Fact]
	public void LockedOuyaListsTheFirstQuestsAndTheTrialNoticeComesWhenTheyAreDone()
	{
		Object.FindObjectOfType<DBGlobal>()._DevicePlatform = DevicePlatform.Ouya;
		DBController_Quests q = Quests();
		DBController_TrialMessage trial = Screen<DBController_TrialMessage>("Trial", false);
		trial.QuestHandler = q;
		// On Ouya only quests 0 and 1 are listed, and the trial notice stays hidden after a
		// simulated second.
		Engine.Run(1f);
		Assert.Equal(new[] { 0, 1 }, q.LoadedQuests.ConvertAll(x => x.ID));
		Assert.False(trial.GetComponent<ShowHide>().visible);
		foreach (DungeonQuest quest in q.LoadedQuests)
		{
			// Once both listed quests are saved as completed, refreshing and initializing the
			// notice shows it within 0.6 seconds.
			quest.Completed = true;
			quest.Save();
		}
		q.RefreshQuests();
		trial.Initialize();
		Engine.Run(0.6f);
		Assert.True(trial.GetComponent<ShowHide>().visible);
	}

	[Fact]
	public void PadStepsThroughActiveButtonsPressesThemReachesHotspotsAndMovesSliders()
	{
		DBControllerHandler h = Screen<DBControllerHandler>("Menu", true);
		System.Func<string, HotSpot> spot = name =>
		{
			HotSpot hs = Spot(name, h.transform);
			hs.ActionsOnClick.ShowObjects = new[] { Obj(name + "Shown").AddComponent<ShowHide>() };
			return hs;
		};
		h.ButtonsToPress = new[] { spot("A0"), spot("A1"), spot("A2") };
		// A1 is inactive, so moving down from button 0 skips it and lands on 2, which shows sprite
		// 1 while A0 shows 0.
		h.ButtonsToPress[1].gameObject.SetActive(false);
		tk2dUIScrollbar slider = Obj("Slider", h.ButtonsToPress[2].transform).AddComponent<tk2dUIScrollbar>();
		slider.Value = 0.5f;
		h.OnBack = spot("Back");
		h.OnLB = spot("LB");
		h.OnRB = spot("RB");
		Engine.Step();
		Axis("Vertical", 1);
		Assert.Equal(2, h.CurrentButton);
		Assert.Equal(new[] { 0, 1 }, new[] { h.ButtonsToPress[0].GetComponent<tk2dSprite>().spriteId, h.ButtonsToPress[2].GetComponent<tk2dSprite>().spriteId });
		// One flick right and two left on the selected row's slider net one step left: 0.5 ends at
		// 0.35.
		Axis("Horizontal", 1);
		Axis("Horizontal", -1);
		Axis("Horizontal", -1);
		Assert.Equal(0.35f, slider.Value, 3);
		// Moving back up from 2 also skips A1 and returns to 0.
		Axis("Vertical", -1);
		Assert.Equal(0, h.CurrentButton);
		// A presses the current button A0, and O, L1 and R1 fire OnBack, OnLB and OnRB, so A2's
		// object stays hidden.
		foreach (OuyaSDK.KeyEnum key in new[] { OuyaSDK.KeyEnum.BUTTON_A, OuyaSDK.KeyEnum.BUTTON_O, OuyaSDK.KeyEnum.BUTTON_L1, OuyaSDK.KeyEnum.BUTTON_R1 })
			Press(key);
		foreach (string name in new[] { "A0", "Back", "LB", "RB" })
			Assert.True(GameObject.Find(name + "Shown").GetComponent<ShowHide>().visible, name);
		Assert.False(GameObject.Find("A2Shown").GetComponent<ShowHide>().visible);
	}

	[Fact]
	public void TutorialStepsThroughItsElementsPointsAtTheControlsAndFillsTheItem()
	{
		ShowHide buyDialog = Obj("BuyDialog").AddComponent<ShowHide>();
		Obj("Text", buyDialog.transform).AddComponent<tk2dTextMesh>().text = "Buy the @Item";
		ShowHide filterDialog = Obj("FilterDialog").AddComponent<ShowHide>();
		// The buy step points at row 1 and replaces that item with a forced Broadsword; the filter
		// step then asks for filter 1.
		DBController_TutorialElement buy = new DBController_TutorialElement { StepName = DBStepName.SelectBuyItem, Argument = 1, StepShowHide = buyDialog, OverrideItem = true };
		buy.Settings = new DBController_TutorialItemOverride { ForceType = Inventory.InventoryType.Weapon, ForceBaseName = "Broadsword", ForceName = "Tutorial Broadsword" };
		Tutorial = MakeTutorial(true, buy, new DBController_TutorialElement { StepName = DBStepName.ChangeFilterTo, Argument = 1, StepShowHide = filterDialog });
		ShowHide failed = Obj("Failed").AddComponent<ShowHide>();
		Tutorial.OnFail.ShowObjects = new[] { failed };
		DBController_Store s = Store();
		Tutorial.StoreScreen = s;
		Engine.Step();
		// With the tutorial on, the opening question shows and the fail object stays hidden.
		Assert.True(Tutorial.InitialQuestion.visible && !failed.visible);
		Tutorial.StartTutorial();
		Engine.Step();
		Assert.True(GameSave.GetGlobalBool("TutorialCompleted", false) && GameSave.GetGlobalBool("InGameTutorial", false));
		// Starting marks both the tutorial and the in-game tutorial as done, points at row 1,
		// prices the forced item at 60 and fills the "@Item" text.
		Assert.Equal(s.ButtonsToPress[1].transform.position, Tutorial.Pointer.transform.position);
		Assert.Equal(new object[] { "Tutorial Broadsword", 60, true }, new object[] { Inventory.FromID(s.RefreshItems[1].ID).Name, s.RefreshItems[1].Cost, buyDialog.visible });
		Assert.Equal("Buy the Tutorial Broadsword", buyDialog.GetComponentInChildren<tk2dTextMesh>().text);

		// Choosing a row other than the asked one shows the fail object and opens no confirmation.
		s.ButtonsToPress[0].RunAction();
		Assert.True(failed.visible);
		Assert.False(s.ConfirmationScreen.GetComponent<ShowHide>().visible);
		MainCharacter.CurrentGold = 100;
		s.ButtonsToPress[1].RunAction();
		Engine.Step();
		Assert.Equal(s.ConfirmationScreen.ButtonsToPress[0].transform.position, Tutorial.Pointer.transform.position);
		Press(OuyaSDK.KeyEnum.BUTTON_A);
		// Confirming with A pays 100 - 60, leaving 40 gold, then moves to step 1: the buy dialog
		// closes, the filter dialog opens and the pointer moves to FilterButtons[2].
		Assert.Equal(new object[] { 1, 40, false, true }, new object[] { Tutorial.TutorialStep, MainCharacter.CurrentGold, buyDialog.visible, filterDialog.visible });
		Assert.Equal(s.FilterButtons[2].transform.position, Tutorial.Pointer.transform.position);
		// Filters start at -1. Right then left returns to -1 with the tutorial still on, and two
		// rights reach filter 1 and end it.
		Axis("Horizontal", 1);
		Axis("Horizontal", -1);
		Assert.True(Tutorial.TutorialOn && s.Filter == -1);
		Axis("Horizontal", 1);
		Axis("Horizontal", 1);
		Assert.False(Tutorial.TutorialOn);
	}

	[Fact]
	public void InitialWeaponIsThePlainShortswordWhateverTheRollAndAnglesTakeAnyLength()
	{
		// Thirty seeds with the saved weapon and item-1 name cleared each give the plain Stone
		// Basic Shortsword, both in hand and rebuilt from ID 1.
		for (int seed = 1; seed <= 30; seed++)
		{
			Random.seed = seed;
			GameSave.SetGlobalInt("CurrentWeapon", -1);
			GameSave.SetGlobalString("1ItemName", string.Empty);
			MainCharacter.ItemFill();
			WeaponItem saved = (WeaponItem)Inventory.FromID(1);
			foreach (WeaponItem w in new[] { MainCharacter.PlayerWeapon, saved })
				Assert.Equal(new object[] { "Stone Basic Shortsword", 1f, 0f, string.Empty }, new object[] { w.Name, w.SwingSpeed, w.EffectChance, w.BonusDescriptor });
		}
		// Only x and y count and the lengths differ: (2, 0) and (3, 3) are 45 degrees apart, or
		// π/4, and (0, 4) and (0, -0.5) are π apart.
		Assert.Equal(Mathf.PI / 4, Utils.AngleRadians2D(new Vector3(2, 0, 5), new Vector3(3, 3, 0)), 4);
		Assert.Equal(Mathf.PI, Utils.AngleRadians2D(new Vector3(0, 4, 0), new Vector3(0, -0.5f, 1)), 4);
	}

	[Fact]
	public void PadStepsOntoAHotspotWithoutAButtonAndOutOfAShortenedList()
	{
		DBControllerHandler h = Screen<DBControllerHandler>("Menu", true);
		HotSpot[] three = { Spot("A0", h.transform), Obj("Plain", h.transform).AddComponent<HotSpot>(), Spot("A2", h.transform) };
		h.ButtonsToPress = three;
		Engine.Step();
		// The pad steps onto the Plain hotspot even though it has no button or sprite; A0 keeps
		// sprite 0.
		Axis("Vertical", 1);
		Assert.Equal(1, h.CurrentButton);
		Assert.Equal(0, three[0].GetComponent<tk2dSprite>().spriteId);
		foreach (float dir in new[] { 1f, -1f })
		{
			h.ButtonsToPress = three;
			h.UpdateButtons();
			// On the first pass, down from 1 goes to 2. On the second pass, up from 0 wraps to 2.
			// After each pass the list shrinks to one entry and a horizontal move brings the index
			// back to 0.
			Axis("Vertical", dir);
			Assert.Equal(2, h.CurrentButton);
			h.ButtonsToPress = new[] { three[0] };
			h.UpdateButtons();
			Axis("Horizontal", dir);
			Assert.Equal(0, h.CurrentButton);
		}
	}

	[Fact]
	public void TutorialStepAskingForAllPointsTheWayAndPassesOnAllAndItsDialogCloses()
	{
		ShowHide armourDialog = Obj("ArmourDialog").AddComponent<ShowHide>();
		ShowHide allDialog = Obj("AllDialog").AddComponent<ShowHide>();
		Tutorial = MakeTutorial(true, new DBController_TutorialElement { StepName = DBStepName.ChangeFilterTo, Argument = 1, StepShowHide = armourDialog },
			new DBController_TutorialElement { StepName = DBStepName.ChangeFilterTo, Argument = -1, StepShowHide = allDialog });
		DBController_Store s = Store();
		Tutorial.StoreScreen = s;
		DBControllerHandler other = Screen<DBControllerHandler>("Other", false);
		Engine.Step();
		Tutorial.StartTutorial();
		WorldMapUI map = Obj("MapUI").AddComponent<WorldMapUI>();
		map.Windows = new[] { s.GetComponent<ShowHide>(), other.GetComponent<ShowHide>() };
		map.TutorialHandle = Tutorial;
		Engine.Step();
		// Two flicks right reach filter 1, which completes the first step: the armour dialog
		// closes and the All dialog opens.
		Axis("Horizontal", 1);
		Axis("Horizontal", 1);
		Assert.Equal(new object[] { 1, false, true }, new object[] { Tutorial.TutorialStep, armourDialog.visible, allDialog.visible });
		// On another window the pointer moves to the RightButton.
		map.NextWindow();
		Engine.Step();
		Assert.Equal(Tutorial.RightButton.transform.position, Tutorial.Pointer.transform.position);
		map.PreviousWindow();
		Engine.Step();
		// Back on the store, the first flick left reaches 0 and keeps the tutorial going; the
		// second reaches -1 (All), ends it and closes its dialog.
		Axis("Horizontal", -1);
		Assert.True(Tutorial.TutorialOn);
		Axis("Horizontal", -1);
		Assert.Equal(new object[] { false, -1, false }, new object[] { Tutorial.TutorialOn, s.Filter, allDialog.visible });
	}
}
