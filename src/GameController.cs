/*
 * Keeps one run's state on top of the TileController child named TileMap: gold, unit prices, the
 * round's move count, a play clock and the groups of touching p1 knights. _Ready finds the map,
 * builds the groups and adds a Start button whose press starts the clock, which _Process then
 * advances. UsedMove counts moves until five close the round. EndPlayerTurn pays the round's
 * income, reopens moves and rebuilds the groups. WinCondition stops the clock, scores own hexes
 * plus each group's size squared, and adds an End button that calls GotoScene(2).
 */
using Godot;
using System.Collections.Generic;

public partial class GameController : Node2D
{
	public int gold = 30;
	public bool movesLeft = true;
	public int farmerCost = 5;
	public int knightCost = 10;
	public int priestCost = 8;
	/// <summary>
	/// A snapshot that only ProcessGameplayTiles refreshes, so it goes stale after units change
	/// until the next rebuild; WinCondition scores from it as it stands.
	/// </summary>
	public List<List<Vector2I>> knightGroups = new List<List<Vector2I>>();

	private const int MovesPerRound = 5;
	private TileController tileController;
	private bool clockRunning;
	private double elapsedTime;
	/// <summary>
	/// Counts every move of the run for the win summary, while roundMoves restarts at zero at each
	/// EndPlayerTurn.
	/// </summary>
	private int moves;
	private int roundMoves;
	private int round = 1;

	public override void _Ready()
	{
		tileController = GetNode<TileController>("TileMap");
		ProcessGameplayTiles();

		Button startButton = new Button { Name = "StartButton", Text = "Start" };
		startButton.Pressed += () => {
			clockRunning = true;
			startButton.QueueFree();
		};
		AddChild(startButton);
	}

	public override void _Process(double delta)
	{
		if (clockRunning)
		{
			elapsedTime += delta;
		}
	}

	public void overMenu(bool value)
	{
		tileController.overMenu = value;
	}

	public List<Vector2I> GetAdjacentCoords(Vector2I tile)
	{
		return new List<Vector2I>(tileController.GetSurroundingCells(tile));
	}

	/// <summary>
	/// Rebuilds the knight groups: each set of two or more p1 knights standing on p1 tiles that
	/// touch one another.
	/// </summary>
	public void ProcessGameplayTiles()
	{
		knightGroups.Clear();
		HashSet<Vector2I> visited = new HashSet<Vector2I>();
		foreach (Vector2I cell in tileController.GetUsedCells(TileController.unitLayer))
		{
			// visited.Add fails for a knight already reached from an earlier one, so each knight
			// lands in exactly one group.
			if (!IsOwn(TileController.unitLayer, cell, Hexes.knight.AtlasCoords) || !visited.Add(cell))
			{
				continue;
			}
			List<Vector2I> group = new List<Vector2I>();
			Stack<Vector2I> open = new Stack<Vector2I>();
			open.Push(cell);
			while (open.Count > 0)
			{
				Vector2I current = open.Pop();
				group.Add(current);
				foreach (Vector2I next in GetAdjacentCoords(current))
				{
					// Cells are marked when pushed, not when popped, so none enters the stack
					// twice.
					if (IsOwn(TileController.unitLayer, next, Hexes.knight.AtlasCoords) && visited.Add(next))
					{
						open.Push(next);
					}
				}
			}
			if (group.Count >= 2)
			{
				knightGroups.Add(group);
			}
		}
	}

	public void UsedMove()
	{
		moves++;
		roundMoves++;
		if (roundMoves >= MovesPerRound)
		{
			movesLeft = false;
		}
	}

	public void EndPlayerTurn()
	{
		// Income is own hexes, plus two per farmer, less one per knight and one per priest, and it
		// can be negative. Six hexes, a farmer, two knights and a priest give 6 + 2 - 2 - 1 = 5.
		gold += CountOwn(TileController.mainLayer, Hexes.p1.AtlasCoords)
			+ 2 * CountOwn(TileController.unitLayer, Hexes.farmer.AtlasCoords)
			- CountOwn(TileController.unitLayer, Hexes.knight.AtlasCoords)
			- CountOwn(TileController.unitLayer, Hexes.priest.AtlasCoords);
		roundMoves = 0;
		movesLeft = true;
		ProcessGameplayTiles();
		GD.Print($"Round {round} ended. Gold: {gold}");
		round++;
	}

	public void WinCondition()
	{
		clockRunning = false;
		int points = CountOwn(TileController.mainLayer, Hexes.p1.AtlasCoords);
		foreach (List<Vector2I> group in knightGroups)
		{
			// Squaring favours large groups: one group of four scores 16, while two groups of two
			// score only 8.
			points += group.Count * group.Count;
		}
		var menuControl = GetNode<menuController>("/root/MenuController");
		menuControl.WinInfo = $"Time: {elapsedTime:0.00} Moves: {moves} Points: {points}";

		Button endButton = new Button { Name = "endButton", Text = "End" };
		endButton.Pressed += () => menuControl.GotoScene(2);
		AddChild(endButton);
	}

	public void restart()
	{
		GetNode<menuController>("/root/MenuController").GotoScene(1);
	}

	// Whether the cell holds that tile on the given layer and is a p1 hex.
	private bool IsOwn(int layer, Vector2I cell, Vector2I atlasCoords)
	{
		return tileController.GetCellAtlasCoords(layer, cell) == atlasCoords
			&& tileController.GetCellAtlasCoords(TileController.mainLayer, cell) == Hexes.p1.AtlasCoords;
	}

	private int CountOwn(int layer, Vector2I atlasCoords)
	{
		int count = 0;
		foreach (Vector2I cell in tileController.GetUsedCells(layer))
		{
			if (IsOwn(layer, cell, atlasCoords))
			{
				count++;
			}
		}
		return count;
	}
}
