/*
 * Runs dungeon mode end to end against a test Engine, with blank placeholder objects standing in
 * for scenes and art. The constructor resets Boot and builds a persistent DBGlobal object (scene
 * controller, audio, gesture system, loading screen), a main camera and the CSV data tables. It
 * then registers builders for the terrain, world-map and boss scenes and two spell prefabs. Each
 * test enters a quest through EnterQuest and Settle, moves between floors with
 * GoDownstairs/GoUpstairs, and asserts on shared static state: QuestLoader,
 * DBTerrain.CurrentBuilder, MainCharacter, GameSave and FormulaController. The small static
 * factories below assemble pieces with the colliders, sprites and animators the game components
 * look for.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Dungeon mode, inside a quest: the quest scene's QuestLoader, the terrain scene (builder, piece
/// collection, hero) and the boss scene, built here with blank placeholder art.
/// </summary>
public class DungeonQuestTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this setup runs before each one; the boss
	/// test also calls it once per loop pass to get a fresh state.
	/// </summary>
	public DungeonQuestTests()
	{
		Boot.Fresh();
		// The project root is taken from this source file's path, two folders up. For example,
		// .../repo/tests/Game.Tests/DungeonQuestTests.cs gives the directory
		// .../repo/tests/Game.Tests, and going up twice gives .../repo.
		if (Boot.Root == null)
			Engine.ProjectRoot = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Here()), "..", ".."));
		// The object stays inactive while its components are added and wired, and is only
		// activated further down. Unity defers Awake for components on an inactive object, so
		// their Awake sees the fields already set.
		GameObject go = new GameObject("DBGlobal");
		go.SetActive(false);
		DBGlobal global = go.AddComponent<DBGlobal>();
		global.PlatformCSV = Resources.Load("PlatformCSV", typeof(TextAsset)) as TextAsset;
		global._Settings.NonManagedScenes.Add("Main_Menu");
		global._Settings.NonManagedScenes.Add("WorldMap");
		global._globalSceneController = go.AddComponent<GlobalSceneController>();
		GlobalAudioListener audio = go.AddComponent<GlobalAudioListener>();
		audio.m_musicObject = go.AddComponent<AudioSource>();
		audio.m_sfxObject = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
		audio.m_enviromentObject = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
		global._globalAudioListener = audio;
		FGSystem fg = go.AddComponent<FGSystem>();
		fg.rayCaster = go.AddComponent<ScreenRaycaster>();
		// GetComponent does not add anything. These two are non-null only if adding FGSystem or
		// ScreenRaycaster already put the recognizers on this object.
		fg.tapRecognizer = go.GetComponent<TapRecognizer>();
		fg.dragRecognizer = go.GetComponent<DragRecognizer>();
		global._fgSystem = fg;
		global._LoadingScreen = Obj("Loading", go.transform, 0, 0).AddComponent<LoadingScreen>();
		go.SetActive(true);
		// Camera.main returns an enabled camera tagged MainCamera. The hero's FollowCamera and the
		// DungeonPlayer test both reach this camera through Camera.main.
		Camera cam = Obj("Main Camera", null, 0, 0).AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 10;
		cam.tag = "MainCamera";
		// Kept across scene loads so the same camera survives every floor change.
		Object.DontDestroyOnLoad(cam.gameObject);
		// Each data table becomes a persistent GameObject named after its CSV resource, with a
		// loader component chosen by the shape of the name.
		foreach (string n in new[] { "DistributionData", "Materials", "PotionData", "WeaponBonuses", "Tilesets", "Boss Behavior", "QuestMadlibs", "MagicData", "EnemyBehaviours", "WeaponList", "ArmorList", "QuestMadlibsData" })
		{
			GameObject table = new GameObject(n);
			Object.DontDestroyOnLoad(table);
			TextAsset csv = (TextAsset)Resources.Load(n);
			// && binds tighter than ||, so this reads EndsWith("List") || (EndsWith("Data") &&
			// StartsWith("Quest")). WeaponList, ArmorList and QuestMadlibsData get a collection.
			// DistributionData ends in Data but does not start with Quest, and QuestMadlibs ends
			// in neither suffix, so both fall through to the plain dictionary.
			if (n.EndsWith("List") || n.EndsWith("Data") && n.StartsWith("Quest"))
				table.AddComponent<CSVToCollection>().CSVFile = csv;
			else if (n == "MagicData" || n == "EnemyBehaviours")
				table.AddComponent<CSVToDictionarySubclassed>().CSVFile = csv;
			else
				table.AddComponent<CSVToDictionary>().CSVFile = csv;
		}
		FormulaController.Reset();
		// Scene builders are keyed by the scene names the quests load. The first test asserts that
		// quest 5's QuestScene is "TerrainScene", and the boss test stores "BossScene" as the boss
		// scene. WorldMap only needs a root object so that leaving a quest has somewhere to land.
		Engine.RegisterScene("TerrainScene", BuildTerrain);
		Engine.RegisterScene("WorldMap", () => new GameObject("WorldMapRoot"));
		Engine.RegisterScene("BossScene", BuildBossFloor);
		// Registered under the same paths that BuildBossFloor and the spell and trap tests later
		// pass to Resources.Load.
		Engine.RegisterPrefab("Prefabs/Spells/Tier 1/Fireball", SpellPrefab<SpellProjectile>("Fireball"));
		Engine.RegisterPrefab("Prefabs/Spells/Tier 1/Earthquake", SpellPrefab<SpellAreaOfEffect>("Earthquake"));
		// One frame runs so the objects activated above get their first update before any test
		// starts.
		Engine.Step();
	}

	/// <summary>
	/// C# fills a CallerFilePath parameter with the source path of the call site, so Here() returns
	/// the path of this file.
	/// </summary>
	static string Here([System.Runtime.CompilerServices.CallerFilePath] string path = "") { return path; }

	static GameObject Obj(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the position, so x and y are world coordinates whatever the
		// parent's own position.
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	// A piece of the collection, its wall type set as in the inspector.
	static T Piece<T>(string name, Transform parent, float size = 1f, bool trigger = false, string tag = "Untagged") where T : Component
	{
		T piece = Part<T>(name, parent, size, trigger, tag);
		DungeonWallType type;
		// The name, with "Wall" removed, is parsed as a DungeonWallType: "WallTop" becomes Top,
		// while "Chest" and "LeftDoor" parse as they stand. Names that don't parse leave WallType
		// untouched. Only DungeonObject pieces are typed this way.
		if (piece is DungeonObject && System.Enum.TryParse(name.Replace("Wall", ""), out type))
			(piece as DungeonObject).WallType = type;
		return piece;
	}

	static T Part<T>(string name, Transform parent, float size = 1f, bool trigger = false, string tag = "Untagged") where T : Component
	{
		// A part is created at its parent's position, not at the origin.
		GameObject go = Obj(name, parent, parent.position.x, parent.position.y);
		go.tag = tag;
		// The layer takes the tag's name, except that Untagged maps to Default. A "Wall" part
		// therefore lands on the "Wall" layer.
		go.layer = LayerMask.NameToLayer(tag == "Untagged" ? "Default" : tag);
		// Renderer, sprite and a cube BoxCollider of edge `size` are added before T. Any of T's
		// setup that runs on AddComponent therefore already finds them.
		go.AddComponent<MeshRenderer>();
		go.AddComponent<tk2dSprite>();
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = Vector3.one * size;
		box.isTrigger = trigger;
		return go.AddComponent<T>();
	}

	static tk2dSpriteAnimator Animator(GameObject go, params string[] clips)
	{
		tk2dSpriteAnimation lib = go.AddComponent<tk2dSpriteAnimation>();
		// Every clip gets 10 fps and a five-slot frame array whose entries are left unset. That is
		// half a second of playback per clip.
		lib.clips = clips.Select(c => new tk2dSpriteAnimationClip { name = c, fps = 10, frames = new tk2dSpriteAnimationFrame[5] }).ToArray();
		tk2dSpriteAnimator anim = go.AddComponent<tk2dSpriteAnimator>();
		anim.Library = lib;
		return anim;
	}

	static GameObject SpellPrefab<T>(string spell) where T : SpellCastGeneric
	{
		GameObject go = new GameObject(spell);
		// Built inactive, then activated once the child is in place. The child "Energy" carries
		// the Spell tag, a trigger sphere, a particle system and NegativeEnergy.
		go.SetActive(false);
		T cast = go.AddComponent<T>();
		cast.SpellName = spell;
		GameObject energy = Obj("Energy", go.transform, 0, 0);
		energy.tag = "Spell";
		energy.AddComponent<SphereCollider>().isTrigger = true;
		energy.AddComponent<ParticleSystem>();
		energy.AddComponent<NegativeEnergy>();
		go.SetActive(true);
		Object.DontDestroyOnLoad(go);
		// The prefab is parked far from the origin, where the floors, the arena and the piece
		// collection (at -1000, -1000) are built.
		go.transform.position = new Vector3(5000, 5000, 0);
		return go;
	}

	static InGamePickup Pickup(string name, Transform parent, InGamePickup.PickupType type, int amount)
	{
		// A half-size trigger tagged Pickup, sitting under and on its owner. The chest, clutter
		// and enemy use these as their drop templates.
		InGamePickup p = Part<InGamePickup>(name, parent, 0.5f, true, "Pickup");
		p.Type = type;
		p.Amount = amount;
		return p;
	}

	// The terrain scene: the floor's root, its builder with the tileset's collection of pieces, an enemy kind, and the hero.
	void BuildTerrain()
	{
		// One terrain root holds the builder, the piece collection and the hero, so the whole
		// floor is one hierarchy.
		GameObject root = Obj("Terrain", null, 0, 0);
		root.AddComponent<DBTerrain>();
		DBTerrainBuilder builder = Obj("Builder", root.transform, 0, 0).AddComponent<DBTerrainBuilder>();
		// Fixed limits make the layout predictable for the tests: exactly two rooms, a chest in
		// each, no traps and one enemy. Rooms[0], Rooms[1] and Rooms[1].Enemies[0] are therefore
		// always there to use.
		builder.MinRooms = 2; builder.MaxRooms = 2; builder.MinRoomSize = 5; builder.MaxRoomSize = 6; builder.CorridorLength = 2;
		builder.ChestChance = 1; builder.TrapChance = 0; builder.MinEnemies = 1; builder.MaxEnemies = 1;
		// The template pieces sit at (-1000, -1000), away from the built floor near the origin.
		GameObject col = Obj("TerrainScene", root.transform, -1000, -1000);
		foreach (string n in new[] { "Top", "Bottom", "Left", "Right", "OuterTopLeft", "OuterTopRight", "OuterBottomLeft", "OuterBottomRight" })
			Piece<DungeonObject>("Wall" + n, col.transform, 1f, false, "Wall");
		DungeonObject floor = Piece<DungeonObject>("Floor", col.transform);
		floor.SortToBottom = true;
		// DestroyImmediate removes the floor's collider at once. Destroy would wait until the end
		// of the frame, after the collection is added.
		Object.DestroyImmediate(floor.collider);
		foreach (string n in new[] { "LeftDoor", "RightDoor", "UpDoor", "BottomDoor" })
			Piece<DungeonDoor>(n, col.transform, 1f, false, "Wall");
		// Stairs are smaller triggers rather than solid walls, and their door type says which way
		// they lead.
		Piece<DungeonDoor>("StairsUp", col.transform, 0.8f, true).Type = DungeonDoor.DoorType.GoesUpstairs;
		Piece<DungeonDoor>("StairsDown", col.transform, 0.8f, true).Type = DungeonDoor.DoorType.GoesDownstairs;
		DungeonChest chest = Piece<DungeonChest>("Chest", col.transform);
		chest.OpenAnimation = "Open";
		chest.Animate = Animator(chest.gameObject, "Open");
		// The chest's drop is one Gold pickup worth 1, parented under the chest template.
		chest.DestructSettings.PotentialItems = new[] { new DestructableItems { PotentialItem = Pickup("Gold", chest.transform, InGamePickup.PickupType.Gold, 1) } };
		DungeonClutter clutter = Piece<DungeonClutter>("Clutter", col.transform, 1f, false, "Clutter");
		clutter.Destructable = true;
		// Clutter appears 1 to 2 times, and a GlobalPercentage of 1 together with a single entry
		// makes the Health pickup (10) its only drop.
		clutter.MainSettings.MinNumber = 1; clutter.MainSettings.MaxNumber = 2;
		clutter.DestructSettings.GlobalPercentage = 1;
		clutter.DestructSettings.PotentialItems = new[] { new DestructableItems { PotentialItem = Pickup("Health", clutter.transform, InGamePickup.PickupType.Health, 10) } };
		DungeonEnemy axe = Piece<DungeonEnemy>("Axe", col.transform, 0.6f, false, "Enemy");
		// Gravity is off because the game plays on the XY plane and the enemy would otherwise
		// fall.
		Rigidbody body = axe.gameObject.AddComponent<Rigidbody>();
		body.useGravity = false;
		axe.EnemyName = "Axe";
		axe.DestructSettings.PotentialItems = new[] { new DestructableItems { PotentialItem = Pickup("Magika", axe.transform, InGamePickup.PickupType.Magika, 5) } };
		// Each angle expands into four clips: 0 gives Idle_0, Run_0, Attack_0, Dead_0, then 90 and
		// 180 follow the same pattern, twelve clips in all.
		Animator(axe.gameObject, new[] { 0, 90, 180 }.SelectMany(a => new[] { "Idle_" + a, "Run_" + a, "Attack_" + a, "Dead_" + a }).ToArray());
		builder.Enemies = new[] { axe };
		// The collection is added last, after every template piece is already a child of col.
		builder.Collection = col.AddComponent<DungeonCollection>();

		Hero(root.transform, 0);
	}

	static void Hero(Transform root, float y)
	{
		// The hero is placed at the root's x with the given y. BuildTerrain passes 0 and the boss
		// floor passes -4, which matches its Start spot.
		GameObject hero = Obj("Hero", root, 0, y);
		hero.tag = "Player";
		hero.layer = LayerMask.NameToLayer("Player");
		hero.AddComponent<tk2dSprite>();
		// 0.6 matches the Axe's collider edge, and gravity is off for the same flat-plane reason.
		hero.AddComponent<BoxCollider>().size = Vector3.one * 0.6f;
		hero.AddComponent<Rigidbody>().useGravity = false;
		Animator(hero, "Idle_0", "Run_0", "Run_90", "Run_180", "Attack_0", "Dead_0");
		// FollowCamera targets the persistent camera from the constructor.
		hero.AddComponent<MainCharacter>().FollowCamera.Target = Camera.main;
	}

	static Transform[] Spots(Transform parent, params float[] xs)
	{
		// Each spot is a bare transform at y = 4; only x varies.
		return xs.Select(x => Obj("Spot", parent, x, 4).transform).ToArray();
	}

	// The boss scene: an arena of four walls, the hero's start, the spots bosses use, one boss of each kind named by its BossSeq.
	void BuildBossFloor()
	{
		GameObject root = Obj("BossTerrain", null, 0, 0);
		DBTerrainBoss terrain = root.AddComponent<DBTerrainBoss>();
		// The hero's start lies below the centre, and both sets of boss spots sit at y = 4 above
		// it.
		terrain.PlayerStart = Obj("Start", root.transform, 0, -4).transform;
		terrain.WorkingPositions = Spots(root.transform, -3, 3);
		terrain.SpawnPositions = Spots(root.transform, -2, 2);
		foreach (Vector3 w in new[] { new Vector3(8, 0, 0), new Vector3(-8, 0, 0), new Vector3(0, 8, 0), new Vector3(0, -8, 0) })
			Part<BoxCollider>("Wall", root.transform, 1, false, "Wall").transform.position = w;
		// This runs before the bosses and the hero are added, so only the four walls' colliders
		// are resized. Each wall has two BoxColliders (Part adds one and T is BoxCollider), and
		// both get the same size. A wall at (8,0,0) has x ≠ 0 and becomes a 1×16 vertical side; a
		// wall at (0,8,0) becomes a 16×1 top.
		foreach (BoxCollider wall in root.GetComponentsInChildren<BoxCollider>())
			wall.size = wall.transform.position.x == 0 ? new Vector3(16, 1, 1) : new Vector3(1, 16, 1);
		// Both spell-casting bosses share the Fireball prefab registered in the constructor.
		SpellCastGeneric spell = (Resources.Load("Prefabs/Spells/Tier 1/Fireball") as GameObject).GetComponent<SpellCastGeneric>();
		// Four tier entries, each 20; each per-tier array below has four entries as well.
		float[] tiers = { 20, 20, 20, 20 };
		RamJamBossChase chase = Boss<RamJamBossChase>("RamJamChase", root.transform);
		chase.Speed = tiers; chase.CollisionsToDizzy = new[] { 2, 2, 2, 2 };
		RamJamBossXY xy = Boss<RamJamBossXY>("RamJamXY", root.transform);
		xy.Speed = tiers; xy.CollisionsToDizzy = new[] { 2, 2, 2, 2 }; xy.TurnsBeforeFullCharge = new[] { 1, 1, 1, 1 };
		RockSpawnBoss rock = Boss<RockSpawnBoss>("RockSpawn", root.transform);
		rock.BossSpell = spell; rock.AttackTime = new float[] { 1, 1 };
		// One pound spot at (0, 4), plus one 0.8 FallingStone template for the rock boss to spawn.
		rock.PoundLocations = Spots(root.transform, 0);
		rock.RockSpawn = new[] { Part<FallingStone>("Stone", root.transform, 0.8f) };
		ScattershotBoss scatter = Boss<ScattershotBoss>("Scattershot", root.transform);
		scatter.BossSpell = spell; scatter.AttackTime = new float[] { 1, 1 };
		Hero(root.transform, -4);
	}

	static T Boss<T>(string seq, Transform parent) where T : DungeonBoss
	{
		// Bosses are 1.5 units, tagged Enemy, and use the same flat, gravity-free body as the Axe.
		T boss = Part<T>(seq, parent, 1.5f, false, "Enemy");
		boss.gameObject.AddComponent<Rigidbody>().useGravity = false;
		// Same twelve direction clips as the Axe plus Intro_ for each angle, fifteen in all.
		Animator(boss.gameObject, new[] { 0, 90, 180 }.SelectMany(a => new[] { "Idle_" + a, "Run_" + a, "Attack_" + a, "Dead_" + a, "Intro_" + a }).ToArray());
		return boss;
	}

	// The quest scene: its loader, which loads floor 1 on its first frame.
	static QuestLoader EnterQuest(int quest)
	{
		// The static ID is set before the loader is added, so the loader already sees it when
		// AddComponent runs its Awake on this active object.
		QuestLoader.CurrentQuestID = quest;
		new GameObject("QuestLoader").AddComponent<QuestLoader>();
		Settle();
		// QuestLoader.instance is returned after settling rather than a kept reference to the
		// component added above.
		return QuestLoader.instance;
	}

	static void Settle()
	{
		Engine.Step();
		// && binds tighter than ||, so stepping continues while (a loader exists and is changing
		// scenes) or a level is still loading. The 200-step cap ends the loop even if neither
		// clears. A final 0.1 s run lets the new scene's objects update once they are in place.
		for (int i = 0; i < 200 && (QuestLoader.Exists && QuestLoader.ChangingScenes || Application.isLoadingLevel); i++)
			Engine.Step();
		Engine.Run(0.1f);
	}

	static void Press(KeyCode key, float seconds)
	{
		// The key stays down for every frame of the run and is released after it.
		Engine.SetKey(key, true);
		Engine.Run(seconds);
		Engine.SetKey(key, false);
	}

	static float StairsDistance(DungeonDoor stairs)
	{
		// Straight-line distance from hero to stairs. The tests compare it to 1 at two decimal
		// places, so the hero must arrive one unit from the stairs.
		return (MainCharacter.instance.transform.position - stairs.transform.position).magnitude;
	}

	[Fact]
	public void EnteringAQuestLoadsItsFloorsCarryingHealthAndLeavesByTheStairs()
	{
		// Quest 5 draws its synopsis and scene from the loaded data, and has 2 or 3 floors
		// starting at 1.
		QuestLoader loader = EnterQuest(5);
		Assert.Equal(5, QuestLoader.CurrentQuest.ID);
		Assert.NotEqual(string.Empty, QuestLoader.CurrentQuest.QuestSynopsis);
		Assert.Equal("TerrainScene", QuestLoader.CurrentQuest.QuestScene);
		Assert.InRange(loader.NumberOfFloors, 2, 3);
		Assert.Equal(1, loader.CurrentFloor);
		// Entering a quest places the hero one unit from the entrance stairs.
		Assert.Equal(1f, StairsDistance(DBTerrain.CurrentBuilder.Entrance), 2);

		// The HP value is odd on purpose, so that seeing 37 on the next floor proves it was
		// carried over rather than reset.
		MainCharacter.instance.HP = 37;
		DBTerrain.CurrentBuilder.Exit.Open();
		Settle();
		Assert.Equal(2, loader.CurrentFloor);
		Assert.Equal(37f, MainCharacter.instance.HP);
		// Only one DBTerrain may exist after the change, so the old floor must have been removed.
		Assert.Single(Object.FindObjectsOfType(typeof(DBTerrain)));

		loader.GoUpstairs();
		Settle();
		Assert.Equal(1, loader.CurrentFloor);
		// Coming back up puts the hero beside the floor's exit (its down stairs), not its
		// entrance.
		Assert.Equal(1f, StairsDistance(DBTerrain.CurrentBuilder.Exit), 2);

		// Going up from floor 1 leaves the quest. The two-second run gives the world-map load time
		// to finish.
		loader.GoUpstairs();
		Settle();
		Engine.Run(2f);
		Assert.Equal("WorldMap", Application.loadedLevelName);
	}

	static List<string> FloorPieces()
	{
		// Each entry joins name, position and ObjectID, so the ID is always the suffix, and list
		// order follows the hierarchy. The comparison in the next test therefore needs the rebuilt
		// floor to have the same pieces in the same order.
		return DBTerrain.CurrentBuilder.GetComponentsInChildren<DungeonObject>().Select(o => o.name + o.transform.position + o.ObjectID)
			.Concat(DBTerrain.CurrentBuilder.GetComponentsInChildren<DungeonEnemy>().Select(e => e.name + e.transform.position + e.ObjectID)).ToList();
	}

	[Fact]
	public void AFloorIsBuiltTheSameEachTimeWithItsSavedState()
	{
		QuestLoader loader = EnterQuest(8);
		DBTerrainBuilder builder = DBTerrain.CurrentBuilder;
		DungeonRoom first = builder.Rooms[0];
		// Two rooms follow from MinRooms = MaxRooms = 2. One immediately opening door links them
		// (rooms − 1), and ChestChance 1 gives one chest per room.
		Assert.Equal(2, builder.Rooms.Count);
		// The first room's bottom-left outer corner sits on the room's own grid position.
		Assert.Contains(builder.GetComponentsInChildren<DungeonObject>(), o => o.WallType == DungeonWallType.OuterBottomLeft && o.PosX == first.PosX && o.PosY == first.PosY);
		Assert.Equal(builder.Rooms.Count - 1, builder.GetComponentsInChildren<DungeonDoor>().Count(d => d.Type == DungeonDoor.DoorType.OpensImmediately));
		Assert.Equal(builder.Rooms.Count, builder.GetComponentsInChildren<DungeonChest>().Length);
		Assert.All(builder.Rooms.Skip(1), r => Assert.Single(r.Enemies));
		List<string> before = FloorPieces();
		DungeonClutter clutter = builder.GetComponentsInChildren<DungeonClutter>()[0];
		string broken = clutter.ObjectID;
		// One Step lets the hit and any destruction take effect before leaving the floor.
		clutter.Hit();
		Engine.Step();

		loader.GoDownstairs();
		Settle();
		loader.GoUpstairs();
		Settle();
		List<string> after = FloorPieces();
		// EndsWith works because FloorPieces puts the ObjectID last. The broken clutter must not
		// come back, and every other piece must be rebuilt identically.
		Assert.DoesNotContain(after, p => p.EndsWith(broken));
		Assert.Equal(before.Where(p => !p.EndsWith(broken)), after);
		Assert.Equal(1f, StairsDistance(DBTerrain.CurrentBuilder.Exit), 2);
	}

	static MainCharacter HeroIn(DungeonRoom room, int dx = 0)
	{
		MainCharacter hero = MainCharacter.instance;
		// Room centres are grid points, so they are converted to world space; dx shifts the hero
		// that many units along x, e.g. -1 puts it one unit left of centre.
		hero.transform.position = DBTerrainBuilder.ConvertPointToPosition(room.Center) + Vector3.right * dx;
		return hero;
	}

	[Fact]
	public void TheHeroMovesFightsCastsPicksUpLevelsUpAndIsHurt()
	{
		EnterQuest(5);
		DBTerrainBuilder builder = DBTerrain.CurrentBuilder;
		DungeonEnemy enemy = builder.Rooms[1].Enemies[0];
		MainCharacter hero = HeroIn(builder.Rooms[1]);
		Vector3 start = hero.transform.position;
		Press(KeyCode.RightArrow, 0.1f);
		Assert.True(hero.transform.position.x > start.x);
		Assert.Equal(Vector3.right, hero.CurrentDirection);
		Assert.StartsWith("Run_", hero.GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
		start = hero.transform.position;
		// Mouse press and drag, in screen coordinates. The button goes down for one step first so
		// the press registers, then the pointer moves 60 pixels down; the hero should end up more
		// than 0.2 units lower.
		Engine.SetMousePosition(new Vector3(100, 100, 0));
		Engine.SetMouseButton(0, true);
		Engine.Step();
		Engine.SetMousePosition(new Vector3(100, 40, 0));
		Engine.Run(0.1f);
		Engine.SetMouseButton(0, false);
		Assert.True(hero.transform.position.y < start.y - 0.2f);

		// With 1 HP and standing 0.8 to the right of the hero, which still faces right from the
		// arrow press, one attack is enough to kill the enemy.
		enemy.transform.position = hero.MidPoint + Vector3.right * 0.8f;
		enemy.HP = 1;
		// Experience one short of the threshold, so this kill causes exactly one level-up.
		MainCharacter.Exp = FormulaController.ExperiencetoLevelUp - 1;
		// When the key is unset the read returns 3, so the comparison works whether or not the key
		// was ever saved.
		int points = GameSave.GetGlobalInt("PlayerSkillPoints", 3);
		Press(KeyCode.Space, 0.1f);
		Assert.True(enemy.Dead);
		Assert.Equal(2, MainCharacter.CurrentLevel);
		Assert.Equal(points + 1, GameSave.GetGlobalInt("PlayerSkillPoints", 3));

		int cast = 0;
		// OnSpellCast is a delegate field, so a counter can be attached to it directly.
		hero.OnSpellCast += () => cast++;
		// Slot 0 is given a level-1 Fireball, which Alpha1 then casts.
		GameSave.SetGlobalInt("CurrentSpell0", new SpellItem("Fireball", 1).ID);
		Engine.Run(0.3f);
		float magika = hero.Magika;
		Press(KeyCode.Alpha1, 0.01f);
		Assert.Equal(1, cast);
		// Precision 0 compares rounded whole numbers, so any small regeneration during the press
		// is tolerated.
		Assert.Equal(magika - 10, hero.Magika, 0);
		Assert.NotNull(GameObject.Find("Fireball(Clone)"));

		int gold = MainCharacter.CurrentGold;
		// The chest template's Gold pickup is inactive, so GetComponentsInChildren is passed true
		// to find it; the copy is then activated at the hero's midpoint.
		InGamePickup coin = Object.Instantiate(builder.Collection.GetWalls(DungeonWallType.Chest)[0].GetComponentsInChildren<InGamePickup>(true)[0]) as InGamePickup;
		coin.gameObject.SetActive(true);
		coin.transform.position = hero.MidPoint;
		Engine.Run(0.1f);
		Assert.Equal(gold + 1, MainCharacter.CurrentGold);
		Assert.Equal(1, QuestLoader.instance.GoldGained);

		// 5 − 3 leaves exactly 2; the second hit of 3 takes HP below zero and must kill the hero.
		hero.HP = 5;
		hero.Hit(null, 3);
		Assert.Equal(2f, hero.HP);
		hero.Hit(null, 3);
		Assert.True(hero.Dead);
	}

	[Fact]
	public void TheDungeonTutorialStepsThroughMoveChestDoorAndSpell()
	{
		EnterQuest(5);
		// The flag is set before the tutorial is added. The test later expects it cleared once the
		// tutorial takes over.
		DungeonTutorial.InGameOn = true;
		DungeonTutorial tutorial = new GameObject("Tutorial").AddComponent<DungeonTutorial>();
		tutorial.LastStepTime = 0.2f;
		// Five ShowHide elements, one per tutorial step; LastStepTime is shortened to 0.2 s so the
		// final step ends quickly.
		tutorial.Elements = Enumerable.Range(0, 5).Select(i => Obj("Step" + i, tutorial.transform, 0, 0).AddComponent<ShowHide>()).ToArray();
		Engine.Run(0.6f);
		MainCharacter hero = HeroIn(DBTerrain.CurrentBuilder.Rooms[0]);
		Engine.Run(0.5f);
		Assert.False(DungeonTutorial.InGameOn);
		Assert.True(tutorial.Elements[0].IsShowing());
		// One sideways unit is not enough movement: step 0 must still be showing afterwards.
		hero.transform.position += Vector3.right;
		Engine.Run(0.5f);
		Assert.True(tutorial.Elements[0].IsShowing());
		// Five moves of alternating ±1.5 along y, one frame each, are what advance to step 1.
		for (int i = 0; i < 5; i++)
		{
			hero.transform.position += Vector3.up * (i % 2 == 0 ? 1.5f : -1.5f);
			Engine.Step();
		}
		Assert.True(tutorial.Elements[1].IsShowing());
		// The hero's chest, door and spell delegates are invoked directly instead of opening real
		// objects. The chest and door calls together move the tutorial from step 1 to step 3.
		hero.OnOpenChest();
		Engine.Step();
		hero.OnOpenDoor();
		Engine.Step();
		Assert.True(tutorial.Elements[3].IsShowing());
		hero.OnSpellCast();
		Engine.Step();
		Assert.True(tutorial.Elements[4].IsShowing());
		// LastStepTime plus a margin, after which every element must be hidden.
		Engine.Run(tutorial.LastStepTime + 0.5f);
		Assert.All(tutorial.Elements, e => Assert.False(e.IsShowing()));
	}

	[Fact]
	public void DungeonPlayerMovesByArrowKeysWithItsCamera()
	{
		// This test uses a bare DungeonPlayer with no quest, so it only needs a gravity-free
		// Rigidbody and a camera reference.
		GameObject go = new GameObject("Player");
		go.AddComponent<Rigidbody>().useGravity = false;
		DungeonPlayer player = go.AddComponent<DungeonPlayer>();
		player.PlayerCamera = Camera.main;
		Press(KeyCode.UpArrow, 0.5f);
		Assert.True(go.transform.position.y > 1);
		// The camera moving above 0.5 shows it followed the player rather than staying at the
		// origin.
		Assert.True(Camera.main.transform.position.y > 0.5f);
		float x = go.transform.position.x;
		Press(KeyCode.LeftArrow, 0.5f);
		Assert.True(go.transform.position.x < x - 1);
	}

	[Fact]
	public void EnemiesLoadTheirKindChaseAttackCastAndDieOnce()
	{
		QuestLoader loader = EnterQuest(5);
		DungeonRoom room = DBTerrain.CurrentBuilder.Rooms[1];
		DungeonEnemy axe = room.Enemies[0];
		// Subclass, level range and HP come from the loaded enemy data and formulas, e.g. HP is
		// the floor of the medium-health formula for the enemy's level.
		Assert.Equal("Grunt", axe.EnemySubclass);
		Assert.InRange(axe.Level, 1, 2);
		Assert.Equal(Mathf.Floor(FormulaController.EnemyHealthMedium(axe.Level)), axe.HP);
		Assert.NotNull(axe.DestructSettings.ItemLeftBehind);
		// Live enemies are tracked by ID on the loader; killing one must remove it from that list.
		Assert.Contains(axe.ObjectID, loader.EnemyIDs);

		MainCharacter hero = HeroIn(room, -1);
		// The enemy starts two units right of the hero, which stands one unit left of the room
		// centre.
		axe.transform.position = hero.transform.position + Vector3.right * 2;
		float health = hero.HP;
		Engine.Step();
		// The starting distance is measured after one Step, so the first comparison counts only
		// movement made during the run.
		float distance = (axe.MidPoint - hero.MidPoint).magnitude;
		Engine.Run(2f);
		Assert.True((axe.MidPoint - hero.MidPoint).magnitude < distance - 0.2f);
		Engine.Run(2f);
		Assert.True(hero.HP < health);

		// Starting at 49 means this kill makes the count 50, which the achievement check depends
		// on.
		GameSave.SetGlobalInt("Axe_KillCount", 49);
		int exp = MainCharacter.Exp;
		// A fixed seed makes any random choice made during the kill repeat from run to run.
		Random.seed = 1;
		axe.Hit(hero, 1000, Vector3.right);
		Assert.True(axe.Dead);
		Assert.DoesNotContain(axe.ObjectID, loader.EnemyIDs);
		Assert.Equal(50, GameSave.GetGlobalInt("Axe_KillCount", 0));
		Assert.Contains("its_0012_50Axes", AchievementScript.Reported);
		// Experience grows by exactly the same-level formula for the Axe's level.
		Assert.Equal(exp + FormulaController.MonsterExperenceSameLevel(axe.Level), MainCharacter.Exp);
		Assert.True(axe.DestructSettings.ItemLeftBehind.gameObject.activeInHierarchy);
		Assert.Empty(room.Enemies);
		string id = axe.ObjectID;

		// Down and back up rebuilds the floor, and the dead Axe must not reappear in its room or
		// under the builder.
		loader.GoDownstairs();
		Settle();
		loader.GoUpstairs();
		Settle();
		Assert.Empty(DBTerrain.CurrentBuilder.Rooms[1].Enemies);
		Assert.DoesNotContain(DBTerrain.CurrentBuilder.GetComponentsInChildren<DungeonEnemy>(), e => e.ObjectID == id);

		hero = HeroIn(DBTerrain.CurrentBuilder.Rooms[1], -1);
		// A copy of the builder's enemy template, renamed and loaded into the room, makes a
		// Weaver; within two seconds a Fireball clone must exist.
		DungeonEnemy weaver = Spawn(DBTerrain.CurrentBuilder.Enemies[0], hero.transform.position + Vector3.right * 2);
		weaver.EnemyName = "Weaver";
		weaver.Load(DBTerrain.CurrentBuilder.Rooms[1]);
		Engine.Run(2f);
		Assert.NotNull(GameObject.Find("Fireball(Clone)"));
	}

	[Fact]
	public void SpellsCastAsTheirKindAndEnergyHurtsWithStatusEffects()
	{
		EnterQuest(5);
		DungeonEnemy enemy = DBTerrain.CurrentBuilder.Rooms[1].Enemies[0];
		// Clutter, chests and doors are removed so nothing blocks the shots. Destroy is deferred,
		// and the Step below applies it.
		foreach (DungeonObject piece in DBTerrain.CurrentBuilder.GetComponentsInChildren<DungeonObject>())
			if (piece.WallType == DungeonWallType.Clutter || piece.WallType == DungeonWallType.Chest || piece is DungeonDoor)
				Object.Destroy(piece.gameObject);
		MainCharacter hero = HeroIn(DBTerrain.CurrentBuilder.Rooms[1], -1);
		enemy.transform.position = hero.transform.position + Vector3.right * 2;
		Engine.Step();
		Random.seed = 3;
		float hp = enemy.HP;
		SpellCastGeneric fireball = (Resources.Load("Prefabs/Spells/Tier 1/Fireball") as GameObject).GetComponent<SpellCastGeneric>();
		// The same Fireball prefab object that the boss scene uses is cast here directly; its
		// current cast reports a projectile speed of 8.
		fireball.Cast(hero.gameObject, Vector3.right, 5);
		Assert.Equal(8f, (fireball.CurrentCast as SpellProjectile).ProjectileSpeed);
		Engine.Run(0.5f);
		Assert.True(enemy.HP < hp);

		hp = enemy.HP;
		SpellCastGeneric quake = (Resources.Load("Prefabs/Spells/Tier 1/Earthquake") as GameObject).GetComponent<SpellCastGeneric>();
		// The Earthquake is aimed at the enemy's midpoint. After 2.5 s it must have dealt damage
		// and deactivated its cast object.
		quake.Cast(hero.gameObject, Vector3.zero, enemy.MidPoint, 2);
		Assert.Equal(1f, quake.CurrentCast.AreaDamageRepeat);
		Engine.Run(2.5f);
		Assert.True(enemy.HP < hp);
		Assert.False(quake.CurrentCast.gameObject.activeSelf);

		SpellParentToPlayer aura = SpellPrefab<SpellParentToPlayer>("Frost").GetComponent<SpellParentToPlayer>();
		aura.Cast(hero.gameObject, Vector3.right, 1);
		Assert.Equal(hero.transform, aura.CurrentCast.transform.parent);

		SpellCloud cloud = SpellPrefab<SpellCloud>("Fireball").GetComponent<SpellCloud>();
		// The cloud repeats the Fireball every 0.1 s for 0.25 s; the assertion expects three new
		// projectiles within the half-second run.
		cloud.SpellToCast = fireball;
		cloud.Duration = 0.25f;
		cloud.Iteration = 0.1f;
		int before = Object.FindObjectsOfType(typeof(SpellProjectile)).Length;
		cloud.Cast(hero.gameObject, Vector3.up, hero.MidPoint, 1);
		Engine.Run(0.5f);
		Assert.Equal(before + 3, Object.FindObjectsOfType(typeof(SpellProjectile)).Length);
		// Shots must come from the original prefab: a clone of a clone would carry this doubled
		// name.
		Assert.Null(GameObject.Find("Fireball(Clone)(Clone)"));

		// While Freeze is on, the enemy moves at 0.1 of its speed. After the run the StatusEffects
		// component is gone and the modifier is back to 1.
		StatusEffects.AddStatusEffect(enemy, StatusEffectType.Freeze, 1f, 0.5f);
		Engine.Step();
		Assert.Equal(0.1f, enemy.MoveSpeedModifier);
		Engine.Run(1.5f);
		Assert.Null(enemy.GetComponent<StatusEffects>());
		Assert.Equal(1f, enemy.MoveSpeedModifier);
	}

	static T Spawn<T>(T template, Vector3 at) where T : Component
	{
		// Templates can be inactive, so the copy is activated, then parented under the current
		// builder so it belongs to this floor.
		T copy = Object.Instantiate(template, at, Quaternion.identity) as T;
		copy.gameObject.SetActive(true);
		copy.transform.parent = DBTerrain.CurrentBuilder.transform;
		return copy;
	}

	[Fact]
	public void RoomPiecesBreakOpenFireAndRelayAndStaySo()
	{
		EnterQuest(5);
		DBTerrainBuilder builder = DBTerrain.CurrentBuilder;
		MainCharacter hero = HeroIn(builder.Rooms[0]);
		int gold = MainCharacter.CurrentGold;
		DungeonChest chest = builder.GetComponentsInChildren<DungeonChest>()[0];
		// The hero stands one unit left of the chest and faces it before attacking.
		hero.transform.position = chest.transform.position - Vector3.right;
		hero.Attack();
		Engine.Run(1.2f);
		// Chest gold is the floor of the Gold distribution value times 5; a value of 1.3, for
		// instance, would give floor(6.5) = 6.
		Assert.Equal(gold + Mathf.FloorToInt(FormulaController.GetDistributionData("Gold") * 5), MainCharacter.CurrentGold);
		// Opened chests are remembered in GameSave under their ID plus the suffix as spelled here.
		Assert.True(GameSave.GetGlobalBool(chest.ObjectID + "Destoyed", false));

		DungeonClutter clutter = builder.GetComponentsInChildren<DungeonClutter>()[0];
		clutter.Hit();
		Engine.Step();
		// Unity's == reports a destroyed object as null, so this checks that the clutter was
		// destroyed.
		Assert.True(clutter == null);
		// The Health drop lands under the builder's OtherParent, not under the destroyed clutter.
		Assert.Contains(builder.OtherParent.GetComponentsInChildren<InGamePickup>(), p => p.Type == InGamePickup.PickupType.Health);

		// A key door is cloned from the LeftDoor template three units above the hero and loaded
		// with no room.
		DungeonDoor door = Spawn(builder.Collection.GetWalls(DungeonWallType.LeftDoor)[0] as DungeonDoor, hero.transform.position + Vector3.up * 3);
		door.Type = DungeonDoor.DoorType.RequiresKey;
		door.Load(null);
		hero.transform.position = door.transform.position - Vector3.up * 0.8f;
		Engine.Run(0.1f);
		// With no key the door stays shut. After a key is given, a small sideways nudge makes the
		// hero touch the door again, and the door must open, vanish and use up the key.
		Assert.False(door.Opened);
		MainCharacter.Keys = 1;
		hero.transform.position += Vector3.right * 0.3f;
		Engine.Run(0.1f);
		Assert.True(door == null);
		Assert.Equal(0, MainCharacter.Keys);

		DungeonTrap trap = Part<DungeonTrap>("Trap", builder.transform, 0.8f, true);
		trap.ObjectToMake = Resources.Load("Prefabs/Spells/Tier 1/Fireball") as GameObject;
		trap.ObjectToWarn = new GameObject("Warn");
		trap.Load(builder.Rooms[0]);
		// Moving the trap onto the hero fires it once, which adds exactly one projectile, and
		// saves it as triggered.
		trap.transform.position = hero.transform.position;
		int casts = Object.FindObjectsOfType(typeof(SpellProjectile)).Length;
		Engine.Run(0.1f);
		Assert.Equal(casts + 1, Object.FindObjectsOfType(typeof(SpellProjectile)).Length);
		Assert.True(GameSave.GetGlobalBool(trap.ObjectID + "TrapTriggered", false));

		DungeonTrigger trigger = Part<DungeonTrigger>("Trigger", builder.transform, 0.8f, true);
		Listener listener = new GameObject("Listener").AddComponent<Listener>();
		// The listener is registered with the trigger. Moving onto it and then three units away
		// should produce exactly one enter and one exit.
		trigger.AddTrigger(listener.gameObject);
		trigger.transform.position = hero.transform.position;
		Engine.Run(0.1f);
		hero.transform.position += Vector3.up * 3;
		Engine.Run(0.1f);
		Assert.Equal(new[] { 1, 1 }, new[] { listener.Heard, listener.Left });
	}

	/// <summary>
	/// Its handlers are private and have no callers in this file; they are found by their method
	/// names.
	/// </summary>
	class Listener : MonoBehaviour
	{
		public int Heard, Left;
		void DungeonTriggerEnter() { Heard++; }
		void DungeonTriggerExit() { Left++; }
	}

	[Fact]
	public void CollectionsTypeDoorsByNameAndLoadTheGenericWallsOnceKeepingTheirWeights()
	{
		GameObject doors = Obj("Doors", null, 0, 0);
		// Doors are typed by name, and "WallLeft" types as Left, so each of the four types holds
		// exactly one piece.
		foreach (string n in new[] { "LeftDoor", "RightDoor", "BottomDoor", "WallLeft" })
			Part<DungeonDoor>(n, doors.transform);
		DungeonCollection byName = doors.AddComponent<DungeonCollection>();
		foreach (DungeonWallType type in new[] { DungeonWallType.LeftDoor, DungeonWallType.RightDoor, DungeonWallType.BottomDoor, DungeonWallType.Left })
			Assert.Single(byName.GetWalls(type));

		// The tileset stays inactive until both collections are attached, so they start up
		// together when it is activated.
		GameObject tileset = new GameObject("Tileset");
		tileset.SetActive(false);
		GameObject cave = Obj("Cave", tileset.transform, 0, 0);
		GameObject generic = Obj("GenericCollection", tileset.transform, 0, 0);
		// This marker child sits under Cave alongside its own WallTop.
		Obj("UsesGenericCollection", cave.transform, 0, 0);
		DungeonObject own = Piece<DungeonObject>("WallTop", cave.transform);
		own.Percentage = 2;
		Piece<DungeonObject>("WallTop", generic.transform);
		Piece<DungeonObject>("WallTop", generic.transform);
		DungeonCollection caveSet = cave.AddComponent<DungeonCollection>();
		DungeonCollection genericSet = generic.AddComponent<DungeonCollection>();
		tileset.SetActive(true);
		// The generic set holds its own two pieces, not a doubled list. Its two weights come out
		// as 0.5 each, and Cave's own weight of 2 comes out as 1, both summing to 1 within their
		// set. Cave sees three Top walls: its own plus the two generic ones.
		Assert.Equal(2, genericSet.Walls.Count);
		Assert.Equal(new[] { 0.5f, 0.5f }, genericSet.GetWalls(DungeonWallType.Top).Select(w => w.Percentage));
		Assert.Equal(3, caveSet.GetWalls(DungeonWallType.Top).Count);
		Assert.Equal(1f, own.Percentage);
	}

	static List<SpellProjectile> Shots(DungeonTrap trap)
	{
		// Only projectiles whose Caster is this trap's object are counted, so shots from other
		// traps are left out.
		return Object.FindObjectsOfType(typeof(SpellProjectile)).Cast<SpellProjectile>().Where(p => p.Caster == trap.gameObject).ToList();
	}

	[Fact]
	public void TrapsWithoutAWarningStillFireAndShootingTrapsArmTheShotsTheyFire()
	{
		EnterQuest(5);
		DBTerrainBuilder builder = DBTerrain.CurrentBuilder;
		MainCharacter hero = HeroIn(builder.Rooms[0]);
		// Each trap built by this helper is 0.8 and a trigger, places nothing on itself and is
		// loaded into room 0. None of them gets an ObjectToWarn.
		System.Func<GameObject, DungeonTrap> trap = make =>
		{
			DungeonTrap t = Part<DungeonTrap>("Trap", builder.transform, 0.8f, true);
			t.ObjectToMake = make;
			t.PlaceObjectOnTrap = false;
			t.Load(builder.Rooms[0]);
			return t;
		};
		DungeonTrap onTrap = trap(Resources.Load("Prefabs/Spells/Tier 1/Fireball") as GameObject);
		// The fields are changed after the first Load, so Load runs again to apply them.
		onTrap.PlaceObjectOnTrap = true;
		onTrap.LeftOverObject = new GameObject("Rubble");
		onTrap.Load(builder.Rooms[0]);
		string id = onTrap.ObjectID;
		onTrap.transform.position = hero.transform.position;
		Engine.Run(0.1f);
		Assert.Single(Shots(onTrap));
		Assert.True(GameSave.GetGlobalBool(id + "TrapTriggered", false));
		// Exactly one Rubble leftover ends up under the trap after it fires.
		Assert.Single(onTrap.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("Rubble"));

		DungeonTrap scatter = trap(new GameObject("Spikes"));
		scatter.PlaceObjectsRandomly = true;
		// Random placement with at most two copies; at least one Spikes clone must appear.
		scatter.MaxNumber = 2;
		scatter.transform.position = hero.transform.position;
		Engine.Run(0.1f);
		Assert.NotNull(GameObject.Find("Spikes(Clone)"));

		GameObject bolt = SpellPrefab<SpellProjectile>("Fireball");
		// The bolt gets a second NegativeEnergy on its root, on top of the one on its Energy
		// child. The final check covers every NegativeEnergy in each shot.
		bolt.AddComponent<NegativeEnergy>();
		DungeonTrap shooter = trap(bolt);
		shooter.ShootObjectAtPlayer = true;
		shooter.MinNumber = 2;
		shooter.MaxNumber = 3;
		shooter.transform.position = hero.transform.position;
		Engine.Run(0.05f);
		// Within 0.05 s the shooter fires exactly its minimum of two.
		Assert.Equal(2, Shots(shooter).Count);
		Assert.All(Shots(shooter).SelectMany(p => p.GetComponentsInChildren<NegativeEnergy>()), e => Assert.Contains("Wall", e.IgnoreColliderTagList));
	}

	[Fact]
	public void TheHeroStrikesTheWayItFacesAndTiltedSpellsKeepTheirTilt()
	{
		EnterQuest(5);
		DungeonEnemy enemy = DBTerrain.CurrentBuilder.Rooms[1].Enemies[0];
		MainCharacter hero = HeroIn(DBTerrain.CurrentBuilder.Rooms[1]);
		// Pressing up turns the hero to face up, so the attack must land on the enemy placed
		// above.
		Press(KeyCode.UpArrow, 0.1f);
		enemy.transform.position = hero.MidPoint + Vector3.up * 0.8f;
		enemy.HP = 1;
		Press(KeyCode.Space, 0.1f);
		Assert.True(enemy.Dead);
		// A kill count of 1 shows the count starts from zero in this fresh test.
		Assert.Equal(1, GameSave.GetGlobalInt("Axe_KillCount", 0));

		GameObject bolt = SpellPrefab<SpellProjectile>("Fireball");
		NegativeEnergy energy = bolt.GetComponentInChildren<NegativeEnergy>();
		energy.RotateObjectToMovement = true;
		// The child is tilted 30° about x. After a cast to the right, the tilt must survive to one
		// decimal even though the energy turns to follow its movement.
		energy.transform.rotation = Quaternion.Euler(30, 0, 0);
		SpellCastGeneric cast = bolt.GetComponent<SpellCastGeneric>();
		cast.Cast(hero.gameObject, Vector3.right, 5);
		Assert.Equal(30f, (cast.CurrentCast as SpellProjectile).Energy.transform.eulerAngles.x, 1);

		SpellParentToPlayer aura = SpellPrefab<SpellParentToPlayer>("Frost").GetComponent<SpellParentToPlayer>();
		// The aura rotates with the player, yet its 30° x tilt must still be there after a cast
		// upwards and 0.1 s of play.
		aura.RotateWithPlayer = true;
		aura.transform.rotation = Quaternion.Euler(30, 0, 0);
		aura.Cast(hero.gameObject, Vector3.up, 1);
		Engine.Run(0.1f);
		Assert.Equal(30f, aura.CurrentCast.transform.eulerAngles.x, 1);
	}

	[Fact]
	public void PickupsGiveTheHeroAndInventoryUnlessFull()
	{
		EnterQuest(5);
		MainCharacter hero = HeroIn(DBTerrain.CurrentBuilder.Rooms[0]);
		// The chest template's inactive Gold pickup is the base for every drop in this test.
		InGamePickup template = DBTerrain.CurrentBuilder.Collection.GetWalls(DungeonWallType.Chest)[0].GetComponentsInChildren<InGamePickup>(true)[0];
		// Each drop spawns at the hero's midpoint with its type, amount and argument set, then
		// runs 0.1 s so the pickup can be collected.
		System.Func<InGamePickup.PickupType, int, string, InGamePickup> drop = (type, amount, name) =>
		{
			InGamePickup p = Spawn(template, hero.MidPoint);
			p.Type = type; p.Amount = amount; p.Arguments = name;
			Engine.Run(0.1f);
			return p;
		};
		// At full health a Health pickup is left in place, since the hero does not need it.
		Assert.True(drop(InGamePickup.PickupType.Health, 10, "") != null);
		hero.HP -= 20;
		drop(InGamePickup.PickupType.Health, 10, "");
		// 20 lost and 10 regained leaves the hero 10 below maximum health.
		Assert.Equal(FormulaController.Health - 10, hero.HP);
		hero.Magika = 0;
		drop(InGamePickup.PickupType.Magika, 7, "");
		// The range allows for regeneration during the run on top of the 7 picked up.
		Assert.InRange(hero.Magika, 7, 8);
		drop(InGamePickup.PickupType.Key, 2, "");
		Assert.Equal(2, MainCharacter.Keys);
		int items = GameSave.GetGlobalIntArray("PlayerInventoryList").Length;
		drop(InGamePickup.PickupType.Weapon, 1, "");
		drop(InGamePickup.PickupType.Potion, 1, "Health");
		drop(InGamePickup.PickupType.Potion, 1, "Health");
		int[] list = GameSave.GetGlobalIntArray("PlayerInventoryList");
		// A weapon and two potions add only two entries, because the second Health potion stacks
		// with the first and the last entry's count becomes 2.
		Assert.Equal(items + 2, list.Length);
		Assert.Equal(2, (Inventory.FromID(list[list.Length - 1]) as PotionItem).Count);
	}

	[Fact]
	public void EachBossLoadsOnTheBossFloorRunsItsPhasesAttacksAndDies()
	{
		string[] achievements = { "its_0006", "its_0007", "its_0009", "its_0010" };
		string[] seqs = { "RamJamChase", "RamJamXY", "RockSpawn", "Scattershot" };
		for (int i = 0; i < seqs.Length; i++)
		{
			// Setup runs again on each pass, so every boss starts from fresh state.
			new DungeonQuestTests();
			foreach (string[] key in new[] { new[] { "Destination", "Cave" }, new[] { "QuestScene", "TerrainScene" }, new[] { "BossScene", "BossScene" }, new[] { "BossSeq", seqs[i] } })
				GameSave.SetGlobalString((20 + i) + key[0], key[1]);
			QuestLoader loader = EnterQuest(20 + i);
			// Jumping to the last floor and going down leads to the boss floor.
			loader.CurrentFloor = loader.NumberOfFloors;
			loader.GoDownstairs();
			Settle();
			DungeonBoss boss = Object.FindObjectsOfType(typeof(DungeonBoss)).Cast<DungeonBoss>().Single();
			Assert.Equal(seqs[i], boss.BossSeq);
			Assert.Equal(FormulaController.BossHealth(1), boss.HP);
			float hp = MainCharacter.instance.HP;
			int shots = Object.FindObjectsOfType(typeof(SpellProjectile)).Length;
			Engine.Run(6f);
			Assert.NotEqual(0, boss.Phase);
			// Within six seconds the boss must have left phase 0 and either hurt the hero or
			// fired; the message names the failing boss.
			Assert.True(MainCharacter.instance.HP < hp || Object.FindObjectsOfType(typeof(SpellProjectile)).Length > shots, seqs[i]);
			// Invincibility is switched off so that the oversized hit can land and the boss dies.
			boss.Invincible = false;
			boss.Hit(MainCharacter.instance, 100000, Vector3.zero);
			Engine.Run(0.5f);
			Assert.True(boss.Dead);
			Assert.Contains(AchievementScript.Reported, a => a.StartsWith(achievements[i]));
		}
	}

	static T Screen<T>(string name) where T : DBControllerHandler
	{
		GameObject go = Obj(name, null, 0, 0);
		go.AddComponent<ShowHide>();
		T screen = go.AddComponent<T>();
		// GetFields returns public fields. Each public tk2dTextMesh field is filled with a child
		// text mesh named after it, so the screen's text writes have targets.
		foreach (System.Reflection.FieldInfo f in typeof(T).GetFields().Where(f => f.FieldType == typeof(tk2dTextMesh)))
			f.SetValue(screen, Obj(f.Name, go.transform, 0, 0).AddComponent<tk2dTextMesh>());
		return screen;
	}

	[Fact]
	public void DeathLeavesTheQuestUnpaidWhileLockedAndTheBossEndsItWithABonus()
	{
		DBController_DeathConfirm death = Screen<DBController_DeathConfirm>("Death");
		// The death screen's buy button gets a HotSpot, which the test expects to be hidden.
		death.BuyButton = Obj("Buy", death.transform, 0, 0).AddComponent<HotSpot>();
		DBController_WinConfirm win = Screen<DBController_WinConfirm>("Win");
		QuestLoader loader = EnterQuest(5);
		MainCharacter.CurrentGold = 50;
		// 50 gold is held before the quest and 10 is earned inside it. After death only the 50
		// remains.
		MainCharacter.instance.AddGold(10);
		MainCharacter.instance.Hit(null, 100000);
		Engine.Step();
		Assert.True(death.GetComponent<ShowHide>().IsShowing());
		Assert.False(death.BuyButton.gameObject.activeSelf);
		// The confirm button is pressed as a joystick key, offset from JoystickButton0 by the
		// button's enum value.
		Press(KeyCode.JoystickButton0 + (int)OuyaSDK.KeyEnum.BUTTON_O, 0.1f);
		Settle();
		Assert.Equal(50, MainCharacter.CurrentGold);
		Assert.Equal(1, QuestLoader.CurrentQuest.CurrentRound);
		Assert.False(MainCharacter.instance.Dead);
		// After confirming, the quest restarts with round 1 and a living hero at full health.
		Assert.Equal(FormulaController.Health, MainCharacter.instance.HP);

		loader.CurrentFloor = loader.NumberOfFloors;
		loader.GoDownstairs();
		Settle();
		DungeonBoss boss = Object.FindObjectOfType(typeof(DungeonBoss)) as DungeonBoss;
		boss.Invincible = false;
		boss.Hit(MainCharacter.instance, 100000, Vector3.zero);
		// The boss is made killable and hit hard; 2.5 s lets the win screen appear.
		Engine.Run(2.5f);
		Assert.True(win.GetComponent<ShowHide>().IsShowing());
		int bonus = GameSave.GetGlobalInt("QuestBonusGold5", 0);
		// The bonus is saved per quest ID, lies between 2 and 9, and has already been added to the
		// gold.
		Assert.InRange(bonus, 2, 9);
		Assert.Equal(50 + bonus, MainCharacter.CurrentGold);
		// Calling Load on the win screen must not pay the bonus a second time.
		win.Load();
		Assert.Equal(50 + bonus, MainCharacter.CurrentGold);
		GameSave.SetGlobalInt("CompletedQuests", 1);
		// Returning to the map adds one completed quest, marks quest 5 as done, prompts for a
		// rating once and loads WorldMap.
		win.BackToMap();
		Engine.Run(2f);
		Assert.Equal(2, GameSave.GetGlobalInt("CompletedQuests", 0));
		Assert.True(GameSave.GetGlobalBool("5Completed", false));
		Assert.Equal(1, DBMobileInterface.RatingPrompts);
		Assert.Equal("WorldMap", Application.loadedLevelName);
	}
}
