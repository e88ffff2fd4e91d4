/*
 * Drives the game end to end through Host commands, starting each test from a fresh main menu with
 * standard output captured so that printed messages can be asserted. GameTest supplies helpers
 * that turn cell coordinates into screen points, read tiles by name and set up common positions.
 * JobTests checks that each feature works, and RuleTests checks the limits and failures. Parallel
 * runs are off because Console output and the held-key set are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the host's commands, from the main menu, as a player would.</summary>
public abstract class GameTest
{
	protected const int Main = TileController.mainLayer, Units = TileController.unitLayer, Highlight = TileController.additionalLayer;
	protected readonly StringWriter output = new StringWriter();
	protected readonly Host host;

	protected GameTest()
	{
		// Output is redirected before the Host is built, so anything printed while the first scene
		// readies is captured too.
		Console.SetOut(output);
		host = new Host();
	}

	protected Node Root => host.Tree.Root;
	protected GameController Game => Root.GetNodeOrNull<GameController>("Node2D");
	protected TileController Map => Root.GetNodeOrNull<TileController>("Node2D/TileMap");
	protected Camera2D Camera => Root.GetNodeOrNull<Camera2D>("Node2D/Camera2D");
	protected string Info => Root.GetNodeOrNull<Label>("Node2D/info").Text;
	protected string WinInfo => Root.GetNodeOrNull<menuController>("MenuController").WinInfo;
	/// <summary>
	/// The right-click menu's buttons are looked for as children of the TileMap, so an empty array
	/// means the menu is closed.
	/// </summary>
	protected string[] MenuButtons => Map.GetChildren().OfType<Button>().Select(button => button.Text).ToArray();

	// The centre of cell (x, y) on screen while the camera is unmoved.
	protected static string At(int x, int y) => $"{64 * x + 32} {64 * y + 32}";

	/// <summary>
	/// An empty cell gives null, because its (-1, -1) atlas coordinates match no Hexes field.
	/// </summary>
	protected string Tile(int layer, int x, int y) => Host.TileName(Map.GetCellAtlasCoords(layer, new Vector2I(x, y)));

	protected void Run(params string[] commands)
	{
		foreach (string command in commands)
		{
			host.Run(command);
		}
	}

	protected string Capture(int x, int y)
	{
		// Clearing first makes the result only this capture's message.
		output.GetStringBuilder().Clear();
		Run("rclick " + At(x, y), "press Capture");
		return output.ToString().Trim();
	}

	// Moves the knight at (1, 1) to (0, 2) and back until the round's five moves are used.
	protected void UseAllMoves()
	{
		// Swapping the ends makes each pair of clicks one move there or back. Five rounds use the
		// round's five moves and leave the knight on (0, 2).
		string from = At(1, 1), to = At(0, 2);
		for (int i = 0; i < 5; i++)
		{
			Run("click " + from, "click " + to);
			(from, to) = (to, from);
		}
	}

	// Puts a p1 knight on (5, 0), next to the castle at (5, 1), and attacks the castle.
	protected void TakeCastle()
	{
		// The map is edited directly, so no move is spent; the attack is the first move the run
		// counts.
		Map.SetCell(Main, new Vector2I(5, 0), 1, Hexes.p1.AtlasCoords);
		Map.SetCell(Units, new Vector2I(5, 0), 1, Hexes.knight.AtlasCoords);
		Run("rclick " + At(5, 1), "press Attack");
	}

	protected void PlaceEnemyKnight(int x, int y)
	{
		Map.SetCell(Main, new Vector2I(x, y), 1, Hexes.p2.AtlasCoords);
		Map.SetCell(Units, new Vector2I(x, y), 1, Hexes.knight.AtlasCoords);
	}
}

public class JobTests : GameTest
{
	[Fact]
	public void StartShowsTheMainMenuAfterTheMenuController()
	{
		Assert.IsType<menuController>(Root.GetChild(0));
		Assert.Equal("MainMenu", Root.GetChild(1).Name);
		Assert.Equal("Challenge", Root.GetNodeOrNull<Button>("MainMenu/Challenge").Text);
		Assert.Equal("Tutorial", Root.GetNodeOrNull<Button>("MainMenu/Tutorial").Text);
	}

	[Fact]
	public void ChallengeLoadsTheLevelAndFreesTheMenu()
	{
		Node menu = Root.GetChild(1);
		Run("press Challenge");
		Assert.Same(Game, Root.GetChild(1));
		// The menu's free is queued, so it is gone by the end of the press frame.
		Assert.False(GodotObject.IsInstanceValid(menu));
	}

	[Fact]
	public void TutorialOpensTheOverlayAndEscapeClosesIt()
	{
		Run("press Tutorial");
		TextureRect overlay = Root.GetChild(1).GetChildren().OfType<TextureRect>().Single();
		Assert.NotNull(overlay.Texture);
		Assert.NotNull(overlay.GetChildren().OfType<Label>().Single().LabelSettings);
		Assert.Equal(4, overlay.GetChildren().OfType<TextureRect>().Count(picture => picture.Texture != null));
		Run("key Escape");
		Assert.False(GodotObject.IsInstanceValid(overlay));
	}

	[Fact]
	public void ThePointerHighlightsTheHexUnderIt()
	{
		// At(2, 1) gives "160 96", the middle of that 64-pixel cell.
		Run("press Challenge", "mouse " + At(2, 1));
		Assert.Equal("selected", Tile(Highlight, 2, 1));
		Run("mouse " + At(3, 1));
		Assert.Null(Tile(Highlight, 2, 1));
		Assert.Equal("selected", Tile(Highlight, 3, 1));
	}

	[Fact]
	public void RightClickOpensTheMenuAndShowsTheCapturePrice()
	{
		Run("press Challenge", "rclick " + At(2, 1), "hover Capture");
		Assert.Equal("Capture 10GOLD", Info);
		Run("rclick " + At(4, 0), "hover Capture");
		Assert.Equal(new[] { "Attack", "Capture", "Units" }, MenuButtons);
		Assert.Equal("Capture 20GOLD", Info);
	}

	[Fact]
	public void CaptureTakesUnclaimedHexesForTenAndEnemyHexesForTwenty()
	{
		Run("press Challenge");
		Assert.Equal("Capture successful!", Capture(2, 1));
		Capture(3, 1);
		// Two captures of unclaimed hexes: 30 - 10 - 10 = 10.
		Assert.Equal(10, Game.gold);
		Game.gold = 25;
		Capture(4, 0);
		Assert.Equal("p1", Tile(Main, 4, 0));
		// An enemy hex costs 20: 25 - 20 = 5.
		Assert.Equal(5, Game.gold);
	}

	[Fact]
	public void UnitsBuysAUnitAndRaisesItsPrice()
	{
		Run("press Challenge", "rclick " + At(0, 0), "press Units", "hover Knight");
		Assert.Equal("Knight  :  10", Info);
		Run("press Knight");
		Assert.Equal("knight", Tile(Units, 0, 0));
		Assert.Equal(20, Game.gold);
		// Buying spends the old price, 30 - 10 = 20, and then raises the knight price by 3.
		Assert.Equal(13, Game.knightCost);
		Assert.Empty(MenuButtons);
	}

	[Fact]
	public void ClickingAUnitThenAnOwnEmptyHexMovesIt()
	{
		Run("press Challenge", "click " + At(1, 1), "click " + At(0, 2));
		Assert.Null(Tile(Units, 1, 1));
		Assert.Equal("knight", Tile(Units, 0, 2));
	}

	[Fact]
	public void ALoneKnightIsSpentTakingAnEnemyUnitsHex()
	{
		Run("press Challenge", "press Start");
		Capture(2, 1);
		Capture(3, 1);
		// Moves three to five walk the knight to (3, 1), to (2, 1) and back, so none are left.
		Run("click " + At(1, 1), "click " + At(3, 1), "click " + At(3, 1), "click " + At(2, 1), "click " + At(2, 1), "click " + At(3, 1));
		Run("rclick " + At(4, 1), "press Attack");
		Assert.Equal("p2", Tile(Main, 4, 1));
		// Space starts a new round, so the same attack now has moves to use.
		Run("key Space", "rclick " + At(4, 1), "press Attack");
		Assert.Equal("p1", Tile(Main, 4, 1));
		Assert.Null(Tile(Units, 4, 1));
		Assert.Null(Tile(Units, 3, 1));
	}

	[Fact]
	public void KnightGroupsAreRebuiltAfterALeftClick()
	{
		Run("press Challenge", "rclick " + At(0, 0), "press Units", "press Knight");
		// Buying does not rebuild the groups, so the new knight on (0, 0) joins the (1, 0) and (1,
		// 1) group only after the left click.
		Assert.Equal(2, Assert.Single(Game.knightGroups).Count);
		Run("click " + At(2, 2));
		Assert.Equal(3, Assert.Single(Game.knightGroups).Count);
	}

	[Fact]
	public void TakingTheCastleWinsAndTheEndScreenShowsTheResult()
	{
		Run("press Challenge");
		TakeCastle();
		// Time reads 0.00 because Start was never pressed, so the clock never ran.
		Assert.Equal("Time: 0.00 Moves: 1 Points: 12", WinInfo);
		Run("press End");
		Assert.Equal(WinInfo, Root.GetNodeOrNull<Label>("EndScreen/Label").Text);
		Run("press Main Menu");
		Assert.NotNull(Root.GetNodeOrNull<Button>("MainMenu/Challenge"));
	}

	[Fact]
	public void FiveMovesEndTheRoundUntilSpaceStartsANewOne()
	{
		Run("press Challenge", "press Start");
		UseAllMoves();
		Assert.False(Game.movesLeft);
		Run("key Space", "click " + At(0, 2), "click " + At(1, 1));
		Assert.True(Game.movesLeft);
		// Income at the round's end is 6 own hexes less 2 knights, so 30 + 6 - 2 = 34.
		Assert.Contains("Round 1 ended. Gold: 34", output.ToString());
	}

	[Fact]
	public void StartRunsTheClockUntilTheCastleFalls()
	{
		Run("press Challenge", "press Start");
		Assert.Null(Root.GetNodeOrNull<Button>("Node2D/StartButton"));
		Run("wait 60");
		TakeCastle();
		Run("wait 60");
		// Sixty frames at 1/60 s each run the clock for one second. The frames of the Start and
		// attack commands add a little more, and the later wait adds nothing because the clock
		// stopped.
		Assert.Matches(@"^Time: 1\.0\d ", WinInfo);
	}

	[Fact]
	public void RRestartsTheRun()
	{
		Run("press Challenge");
		Capture(2, 1);
		GameController first = Game;
		Run("key R");
		Assert.False(GodotObject.IsInstanceValid(first));
		Assert.Equal("unclaimed", Tile(Main, 2, 1));
		Assert.Equal(30, Game.gold);
	}

	[Fact]
	public void TheWheelZoomsAndArrowKeysPan()
	{
		Run("press Challenge", "wheel up", "wheel up", "down Right", "wait 30");
		// Two wheel-ups lift the zoom from 1 to 1.2.
		Assert.Equal(1.2f, Camera.Zoom.X, 3);
		Assert.Equal(155, Camera.Position.X, 2);
		Assert.Equal(0, Camera.Position.Y);
	}

	[Fact]
	public void InputListenerPrintsKeyAndJoypadPresses()
	{
		Run("press Challenge", "key Escape", "joybutton 0", "joyaxis 1 0.5");
		// Each command ends in one frame, and the axis value is parsed with the invariant culture,
		// so it prints as 0.5.
		Assert.Equal(new[] { "Key Pressed: Escape", "Joypad Button Pressed: A", "Joypad Axis: LeftY, Value: 0.5" },
			output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));
	}

	[Fact]
	public void EndingWinInfoAppendsASummaryLine()
	{
		new Ending().WinInfo(2, 3, 7);
		Assert.Equal("THE ENDLevel 0 : TIME 2 ; MOVES 3; Points 7", output.ToString().Trim());
	}
}

public class RuleTests : GameTest
{
	[Fact]
	public void CaptureFailsWithoutGoldNeighbourOrMovesAndOnBlockedHexes()
	{
		const string invalid = "Capture failed. Invalid Atlas position or no adjacent player tile.";
		Run("press Challenge");
		Game.gold = 9;
		Assert.Equal("Capture failed. Not enough gold.", Capture(2, 1));
		Game.gold = 30;
		// (3, 1) fails here because column 2 is not yet owned, so it has no adjacent p1 tile.
		Assert.Equal(invalid, Capture(3, 1));
		Capture(2, 1);
		Assert.Equal(invalid, Capture(3, 2));
		Assert.Equal("blocked", Tile(Main, 3, 2));
		UseAllMoves();
		// The same hex, now next to owned (2, 1), fails because no moves are left, and it fails
		// with the same message.
		Assert.Equal(invalid, Capture(3, 1));
		Assert.Equal("unclaimed", Tile(Main, 3, 1));
		// Only the one successful capture cost gold: 30 - 10 = 20.
		Assert.Equal(20, Game.gold);
	}

	[Fact]
	public void AKnightGroupLosesOneMemberAndAGroupOfOneIsDropped()
	{
		Run("press Challenge");
		PlaceEnemyKnight(2, 1);
		Run("rclick " + At(2, 1), "press Attack");
		Assert.Equal("p1", Tile(Main, 2, 1));
		Assert.Null(Tile(Units, 2, 1));
		// Exactly one of the two starting knights is left, because the other was spent on the
		// attack.
		Assert.Single(new[] { Tile(Units, 1, 0), Tile(Units, 1, 1) }, "knight");
		PlaceEnemyKnight(2, 0);
		Run("rclick " + At(2, 0), "press Attack");
		// The knight that is left forms no group, and (2, 0) keeps its p2 owner and its knight.
		Assert.Empty(Game.knightGroups);
		Assert.Equal("p2", Tile(Main, 2, 0));
		Assert.Equal("knight", Tile(Units, 2, 0));
	}

	[Fact]
	public void RoundIncomeIsOwnHexesAndTwicePerFarmerLessKnightsAndPriests()
	{
		Run("press Challenge", "press Start", "rclick " + At(0, 0), "press Units", "press Farmer");
		Run("rclick " + At(0, 1), "press Units", "press Priest", "key Space");
		// Farmer and priest prices come off first. Then the income is 6 hexes, plus 2 for the
		// farmer, less 2 for the knights and 1 for the priest.
		Assert.Equal(30 - 5 - 8 + 6 + 2 - 2 - 1, Game.gold);
	}

	[Fact]
	public void SpaceIsIgnoredWhileAStartOrEndButtonShows()
	{
		Run("press Challenge", "key Space", "press Start");
		TakeCastle();
		Run("key Space");
		// No "Round" line means EndPlayerTurn never ran for either Space press.
		Assert.DoesNotContain("Round", output.ToString());
	}

	[Fact]
	public void ZoomStaysBetweenOneAndTwoAndPanningInsideTheBounds()
	{
		Run("press Challenge", "wheel down", "down Right", "down Down");
		Assert.Equal(1, Camera.Zoom.X);
		// Zoom already at its lowest and the camera at the origin stay where they are.
		Assert.Equal(new Vector2(0, 0), Camera.Position);
		for (int i = 0; i < 12; i++)
		{
			Run("wheel up");
		}
		Run("wait 300");
		// Twelve steps of 0.1 would pass 2, so the zoom stops at 2.
		Assert.Equal(2, Camera.Zoom.X, 3);
		Assert.Equal(960, Camera.Position.X, 2);
		Assert.Equal(540, Camera.Position.Y, 2);
	}
}
