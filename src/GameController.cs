using Godot;
using System.Collections.Generic;

public partial class GameController : Node2D
{
	public int gold = 30;
	public bool movesLeft = true;
	public int farmerCost = 5;
	public int knightCost = 10;
	public int priestCost = 8;
	public List<List<Vector2I>> knightGroups = new List<List<Vector2I>>();

	private const int MovesPerRound = 5;
	private TileController tileController;
	private bool clockRunning;
	private double elapsedTime;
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
			if (!IsOwnUnit(cell, Hexes.knight.AtlasCoords) || !visited.Add(cell))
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
					if (IsOwnUnit(next, Hexes.knight.AtlasCoords) && visited.Add(next))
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
		gold += CountOwnHexes() + 2 * CountOwnUnits(Hexes.farmer.AtlasCoords)
			- CountOwnUnits(Hexes.knight.AtlasCoords) - CountOwnUnits(Hexes.priest.AtlasCoords);
		roundMoves = 0;
		movesLeft = true;
		ProcessGameplayTiles();
		GD.Print($"Round {round} ended. Gold: {gold}");
		round++;
	}

	public void WinCondition()
	{
		clockRunning = false;
		int points = CountOwnHexes();
		foreach (List<Vector2I> group in knightGroups)
		{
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

	private bool IsOwnUnit(Vector2I cell, Vector2I unitAtlas)
	{
		return tileController.GetCellAtlasCoords(TileController.unitLayer, cell) == unitAtlas
			&& tileController.GetCellAtlasCoords(TileController.mainLayer, cell) == Hexes.p1.AtlasCoords;
	}

	private int CountOwnUnits(Vector2I unitAtlas)
	{
		int count = 0;
		foreach (Vector2I cell in tileController.GetUsedCells(TileController.unitLayer))
		{
			if (IsOwnUnit(cell, unitAtlas))
			{
				count++;
			}
		}
		return count;
	}

	private int CountOwnHexes()
	{
		int count = 0;
		foreach (Vector2I cell in tileController.GetUsedCells(TileController.mainLayer))
		{
			if (tileController.GetCellAtlasCoords(TileController.mainLayer, cell) == Hexes.p1.AtlasCoords)
			{
				count++;
			}
		}
		return count;
	}
}
