/*
 * Tests the minigame components by building scenes from boxes, driving them with simulated taps,
 * engine steps and timed runs, and then checking component state, saved values and the callbacks
 * recorded by an InputProbe. The constructor boots a fresh engine and probe for each test. Game<T>
 * and the other builders wire help, win and complete actions to the probe's "Hint" and "Won"
 * methods, so probe.Args records them in order. Several tests destroy a scene and rebuild it with
 * the same objGUIDs to check that progress is restored from the save.
 */
using UnityEngine;
using static InputHost;
using Xunit;

/// <summary>The minigames: the base's begin, help, skip and win, and the six games, played by taps and drags.</summary>
public class MinigameTests
{
	/// <summary>
	/// Collects the arguments of routed callbacks; tests compare probe.Args with the expected
	/// "hint" and "won" entries.
	/// </summary>
	readonly InputProbe probe;

	/// <summary>
	/// xUnit builds a new instance for each fact, so every test gets its own Boot.Fresh and probe.
	/// </summary>
	public MinigameTests()
	{
		Boot.Fresh();
		probe = Scene();
	}

	/// <summary>
	/// Creates the object inactive so objGUID and the action targets are set before the component's
	/// Awake runs; callers must SetActive(true) themselves. The test reads the added ShowHide back
	/// as OwnerShowHide.
	/// </summary>
	T Game<T>(string guid) where T : MiniGame
	{
		GameObject go = new GameObject("Game");
		go.SetActive(false);
		T game = go.AddComponent<T>();
		game.objGUID = guid;
		game.OnHelp.reflectTo = game.OnWin.reflectTo = probe;
		game.OnHelp.methodName = "Hint";
		game.OnWin.methodName = "Won";
		go.AddComponent<ShowHide>();
		return game;
	}

	[Fact]
	public void MiniGameBeginsOnceHelpsSkipsAndStaysWon()
	{
		MiniGame game = Game<MiniGame>("mg-1");
		GameObject piece = Box("Piece", Vector3.zero);
		piece.transform.parent = game.transform;
		// Colliders listed here are expected to stay disabled until the game has begun and its
		// delay has passed.
		game.HideDisabledColliders.Add(piece);
		game.gameObject.SetActive(true);
		Engine.Step();
		Assert.False(piece.collider.enabled);

		game.Begin();
		Assert.Same(game, CurrentGameData.CurrentMinigame);
		Assert.True(game.OwnerShowHide.visible);
		// At 0.5 s the colliders are still off, but after a further 0.6 s (1.1 s in all) they are
		// on, so the enable delay falls between these two times.
		Engine.Run(0.5f);
		Assert.False(piece.collider.enabled);
		Engine.Run(0.6f);
		Assert.True(piece.collider.enabled);

		game.HideMiniGame();
		Assert.Null(CurrentGameData.CurrentMinigame);
		game.Begin();
		game.Help();
		// Two hint entries are expected after the two Begin calls and the single Help.
		Assert.Equal(new object[] { "hint", "hint" }, probe.Args);

		// Skip is expected to count toward the global "SkippedMinigames" total, mark the game won,
		// fire the win action as the third probe entry, clear the current minigame and hide it.
		game.Skip();
		Assert.Equal(1, GameSave.GetGlobalInt("SkippedMinigames"));
		Assert.True(game.HasWon());
		Assert.Equal("won", probe.Args[2]);
		Assert.Null(CurrentGameData.CurrentMinigame);
		Assert.False(game.OwnerShowHide.visible);
		// Once the game is won, its colliders stay off even after the enable delay has passed.
		Engine.Run(1.1f);
		Assert.False(piece.collider.enabled);

		Object.Destroy(game.gameObject);
		// Destroy only completes at the end of the frame, so a step is needed before rebuilding.
		Engine.Step();
		// Reusing the guid "mg-1" loads the saved win, so Begin leaves the game won and does not
		// make it current.
		MiniGame again = Game<MiniGame>("mg-1");
		again.gameObject.SetActive(true);
		again.Begin();
		Assert.True(again.HasWon());
		Assert.Null(CurrentGameData.CurrentMinigame);
	}

	/// <summary>
	/// A parent of null leaves the piece at the scene root.
	/// </summary>
	static T Piece<T>(string name, float x, float y, Transform parent = null) where T : Component
	{
		GameObject go = Box(name, new Vector3(x, y, 0f));
		go.transform.parent = parent;
		Mat(go).color = Color.grey;
		return go.AddComponent<T>();
	}

	static void Pick(float x, float y)
	{
		Tap(Px(x, y));
		// The one-second run lets the selection or match animation finish before the next tap.
		Engine.Run(1f);
	}

	MatchTwoGame Match(string guid)
	{
		// Pairs match by index. A0 at (-2,1) pairs with B0 at (2,-1), so each pair crosses the
		// board rather than sitting in one row.
		MatchTwoObject[] a = { Piece<MatchTwoObject>("A0", -2, 1), Piece<MatchTwoObject>("A1", -2, -1) };
		MatchTwoObject[] b = { Piece<MatchTwoObject>("B0", 2, -1), Piece<MatchTwoObject>("B1", 2, 1) };
		for (int i = 0; i < 2; i++)
		{
			// Each piece gets a guid built from the game's guid, for example "m2a0" or "m2b1", so
			// a rebuild with the same guid restores which pieces were removed.
			a[i].objGUID = guid + "a" + i;
			b[i].objGUID = guid + "b" + i;
		}
		MatchTwoGame game = new GameObject("Match").AddComponent<MatchTwoGame>();
		game.objGUID = guid;
		game.ObjectSetA = a;
		game.ObjectSetB = b;
		game.ActionsOnWin.reflectTo = probe;
		game.ActionsOnWin.methodName = "Won";
		Engine.Step();
		return game;
	}

	[Fact]
	public void MatchTwoRemovesTappedPairsSavesTheScoreAndWins()
	{
		MatchTwoGame game = Match("m2");
		Pick(-2, 1);
		Assert.True(game.MatchActive);
		Tap(Px(2, -1));
		// Input is turned off while the matched pair animates away and is back on after 1.5 s.
		Assert.False(FGSystem.enable);
		Engine.Run(1.5f);
		Assert.True(FGSystem.enable);
		Assert.False(game.ObjectSetA[0].gameObject.activeSelf);
		Assert.False(game.ObjectSetB[0].gameObject.activeSelf);
		Assert.Equal(1, game.Remaining);
		Assert.Empty(probe.Args);

		Pick(-2, -1);
		Pick(2, 1);
		Assert.Equal(new object[] { "won" }, probe.Args);

		foreach (MatchTwoGame m in Object.FindObjectsOfType(typeof(MatchTwoGame)))
			Object.Destroy(m.gameObject);
		Engine.Step();
		MatchTwoGame again = Match("m2");
		// The rebuilt game reads the saved removals: nothing remains and the pieces start
		// inactive.
		Assert.Equal(0, again.Remaining);
		Assert.False(again.ObjectSetA[1].gameObject.activeSelf);
	}

	[Fact]
	public void SwapSpotsSwapAdjacentNodesByThemselvesOrThroughTheController()
	{
		SwapSpotsController board = new GameObject("Board").AddComponent<SwapSpotsController>();
		SwapSpotsNode l = Piece<SwapSpotsNode>("L", -1, 0, board.transform);
		SwapSpotsNode m = Piece<SwapSpotsNode>("M", 0, 0, board.transform);
		SwapSpotsNode r = Piece<SwapSpotsNode>("R", 1, 0, board.transform);
		Piece<SwapSpotsNode>("U", 0, 1, board.transform);
		SwapSpotsNode a = Piece<SwapSpotsNode>("Auto", 0, -3), b = Piece<SwapSpotsNode>("Other", 1, -3);
		a.AutoSwap = true;
		a.OnlySwapWithThese = new[] { b };
		Engine.Step();

		// L at x=-1 and R at x=1 are not neighbours, so this tap pair leaves L where it was.
		Tap(Px(-1, 0));
		Tap(Px(1, 0));
		Engine.Run(1.2f);
		Assert.Equal(-1f, l.transform.position.x, 2);
		Tap(Px(-1, 0));
		Tap(Px(0, 0));
		Engine.Run(1.2f);
		Assert.Equal(0f, l.transform.position.x, 2);
		Assert.Equal(-1f, m.transform.position.x, 2);
		// (0,0) now holds L after the previous swap, so this pair moves L to x=1 and R to x=0.
		Tap(Px(0, 0));
		Tap(Px(1, 0));
		Engine.Run(1.2f);
		Assert.Equal(1f, l.transform.position.x, 2);
		Assert.Equal(0f, r.transform.position.x, 2);

		// A node with AutoSwap swaps with its listed partner on a single tap, with no controller
		// needed.
		Tap(Px(0, -3));
		Engine.Run(1.2f);
		Assert.Equal(1f, a.transform.position.x, 2);
		Assert.Equal(0f, b.transform.position.x, 2);

		// Only up-left is allowed: the down-left neighbour is refused, the up-left one taken.
		SwapSpotsController diag = new GameObject("Diagonal").AddComponent<SwapSpotsController>();
		diag.ValidEvaluationAngles = new[] { new ValidEvaluationAngle(315f) };
		SwapSpotsNode c = Piece<SwapSpotsNode>("Centre", -4, 3, diag.transform);
		SwapSpotsNode downLeft = Piece<SwapSpotsNode>("DownLeft", -5, 2, diag.transform);
		SwapSpotsNode upLeft = Piece<SwapSpotsNode>("UpLeft", -5, 4, diag.transform);
		// Both diagonal neighbours are listed, so the angle setting alone decides which one is
		// taken.
		c.AutoSwap = true;
		c.OnlySwapWithThese = new[] { downLeft, upLeft };
		Engine.Step();
		Tap(Px(-4, 3));
		Engine.Run(1.2f);
		Near(new Vector3(-5f, 4f, 0f), c.transform.position);
		Near(new Vector3(-4f, 3f, 0f), upLeft.transform.position);
		Near(new Vector3(-5f, 2f, 0f), downLeft.transform.position);
	}

	[Fact]
	public void ConnectingEveryNodeOfEveryParentWins()
	{
		AllConnectionsMadeMinigame game = Game<AllConnectionsMadeMinigame>("acm");
		AllConnectionsMadeParent[] parents = new AllConnectionsMadeParent[2];
		for (int i = 0; i < 2; i++)
		{
			Transform part = new GameObject("Part" + i).transform;
			part.parent = game.transform;
			AllConnectionsMadeNode node = Piece<AllConnectionsMadeNode>("Socket" + i, i * 3, 0, part);
			node.collider.isTrigger = true;
			// A kinematic Rigidbody lets the trigger sockets raise trigger events without physics
			// moving them.
			node.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			parents[i] = part.gameObject.AddComponent<AllConnectionsMadeParent>();
		}
		game.gameObject.SetActive(true);
		game.Begin();
		Engine.Step();
		Assert.False(parents[0].AllConnected);

		// Moves socket 0 from x=0 to x=2.5, half a unit from socket 1 at x=3; the test expects
		// this to connect both parents and win the game.
		parents[0].transform.position = new Vector3(2.5f, 0f, 0f);
		Engine.Run(0.2f);
		Assert.True(parents[0].AllConnected && parents[1].AllConnected);
		Assert.True(game.HasWon());
		Assert.Contains("won", probe.Args);
	}

	[Fact]
	public void TappingAwayOrDisablingEveryNodeWins()
	{
		AllThingsDestroyedMinigame game = Game<AllThingsDestroyedMinigame>("atd");
		for (int i = 0; i < 2; i++)
		{
			// Each rock's tap tells the game, then destroys the rock.
			HotSpot rock = Piece<HotSpot>("Rock" + i, i * 2 - 1, 0, game.transform);
			rock.ActionsOnClick.reflectTo = game;
			rock.ActionsOnClick.methodName = "CheckWin";
			rock.ActionsOnClick.MinigameOptions.DestroyObject = rock.gameObject;
			game.EvaluationNodes.Add(rock.gameObject);
		}
		// With the Inactive check, destroying rock 0 is not enough while rock 1 is still active.
		game.CheckMethod = AllThingsDestroyedMinigame.AllThingsDestroyedCheckMethod.Inactive;
		game.gameObject.SetActive(true);
		game.Begin();
		Tap(Px(-1, 0));
		Engine.Step();
		Assert.False(game.HasWon());
		game.CheckMethod = AllThingsDestroyedMinigame.AllThingsDestroyedCheckMethod.Destroyed;
		// Under Destroyed, a node that is only deactivated still counts as present, so the game
		// stays unwon.
		game.EvaluationNodes[1].SetActive(false);
		Engine.Step();
		Assert.False(game.HasWon());
		game.EvaluationNodes[1].SetActive(true);
		// Tapping rock 1 calls CheckWin and destroys it, which completes the Destroyed check.
		Tap(Px(1, 0));
		Engine.Step();
		Assert.True(game.HasWon());
		Assert.Contains("won", probe.Args);
	}

	[Fact]
	public void CanvasBrushPaintsTheTappedPixels()
	{
		CanvasWidget canvas = Piece<CanvasWidget>("Canvas", 0, 0);
		canvas.transform.localScale = new Vector3(4f, 4f, 1f);
		Texture2D tex = (Texture2D)canvas.renderer.material.GetTexture("_AlphaTex");
		Assert.Equal(1f, tex.GetPixel(96, 96).a);
		// The tap at world (1,1) on the 4x-scaled canvas is expected to clear pixel (96,96) and
		// the nearby (93,98), while (90,96), six pixels to the left, and the far corner (10,10)
		// stay opaque.
		Tap(Px(1, 1));
		Engine.Step();
		Assert.Equal(0f, tex.GetPixel(96, 96).a);
		Assert.Equal(0f, tex.GetPixel(93, 98).a);
		Assert.Equal(1f, tex.GetPixel(90, 96).a);
		Assert.Equal(1f, tex.GetPixel(10, 10).a);
	}

	ListOfMultiStateToggles Toggles()
	{
		ListOfMultiStateToggles list = new GameObject("Code").AddComponent<ListOfMultiStateToggles>();
		// Persist together with fixed guids ("code", "slot0", "slot1") lets the rebuilt list and
		// slots restore their positions.
		list.Persist = true;
		list.objGUID = "code";
		list.Toggles = new MultiStateToggle[2];
		list.ActionOnComplete.reflectTo = probe;
		list.ActionOnComplete.methodName = "Won";
		for (int i = 0; i < 2; i++)
		{
			MultiStateToggle slot = Piece<MultiStateToggle>("Slot" + i, i, 2);
			slot.Persist = true;
			slot.objGUID = "slot" + i;
			slot.theImageList = new GameObject[3];
			for (int k = 0; k < 3; k++)
				slot.theImageList[k] = new GameObject("Rune" + k);
			HotSpot option = Piece<HotSpot>("Option" + i, i, -2);
			// Each option calls list.Toggle with i+1 parsed as an int, so the option at x=0 passes
			// 1 and the one at x=1 passes 2.
			option.ActionsOnClick.methodReflects.Add(new MethodReflects(list, "Toggle", (i + 1).ToString(), MethodReflects.ParseType.Int));
			list.Toggles[i] = slot;
		}
		Engine.Step();
		return list;
	}

	[Fact]
	public void MultiStateTogglesStepTheirImagesRunTheLastActionAndAreSaved()
	{
		ListOfMultiStateToggles list = Toggles();
		// The first tap passes 2, which sets the first slot to position 2 and moves its third
		// image onto the slot at (0,2).
		Tap(Px(1, -2));
		Assert.Equal(2, list.Toggles[0].TogglePosition);
		Near(new Vector3(0f, 2f, 0f), list.Toggles[0].theImageList[2].transform.position);
		Assert.Empty(probe.Args);
		// The second tap passes 1 to the second slot, after which the complete action fires once.
		Tap(Px(0, -2));
		Assert.Equal(1, list.Toggles[1].TogglePosition);
		Assert.Equal(new object[] { "won" }, probe.Args);
		list.Toggles[1].ToggleNext();
		Assert.Equal(2, list.Toggles[1].TogglePosition);

		// Everything except the object named Listener and those holding a Camera or FGSystem is
		// removed, so the rebuild depends only on saved state.
		foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
			if (go.name != "Listener" && go.GetComponent<Camera>() == null && go.GetComponent<FGSystem>() == null)
				Object.Destroy(go);
		Engine.Step();
		list = Toggles();
		Assert.Equal(1, list.CurrentPosition);
		Assert.Equal(2, list.Toggles[0].TogglePosition);
		Assert.Equal(2, list.Toggles[1].TogglePosition);
	}
}
