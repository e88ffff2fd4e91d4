// Stand-in for the Godot engine: the three scenes (.tscn files in a Godot project) built in
// code, with the level, and the member names class that Godot's source generator writes for
// menuController.
using System;
using System.Collections.Generic;
using Godot;

public static class Scenes
{
	internal static readonly Dictionary<string, Func<Node>> Build = new Dictionary<string, Func<Node>>
	{
		["MainMenu.tscn"] = MainMenu,
		["Gameplay.tscn"] = Gameplay,
		["EndScreen.tscn"] = EndScreen,
	};

	private static Node MainMenu()
	{
		Test menu = new Test { Name = "MainMenu" };
		menu.AddChild(new Button { Name = "Challenge", Text = "Challenge" });
		menu.AddChild(new Button { Name = "Tutorial", Text = "Tutorial" });
		return menu;
	}

	// Main layer: p1 in columns 0-1, unclaimed in 2-3 with (3, 2) blocked, p2 in 4-5. Units:
	// p1 knights at (1, 0) and (1, 1), a p2 knight at (4, 1) and the castle at (5, 1).
	private static Node Gameplay()
	{
		GameController game = new GameController { Name = "Node2D" };
		TileController map = new TileController { Name = "TileMap" };
		for (int x = 0; x < 6; x++)
		{
			for (int y = 0; y < 3; y++)
			{
				Hexes.HexTile tile = x < 2 ? Hexes.p1 : x >= 4 ? Hexes.p2 : x == 3 && y == 2 ? Hexes.blocked : Hexes.unclaimed;
				map.SetCell(TileController.mainLayer, new Vector2I(x, y), 1, tile.AtlasCoords);
			}
		}
		map.SetCell(TileController.unitLayer, new Vector2I(1, 0), 1, Hexes.knight.AtlasCoords);
		map.SetCell(TileController.unitLayer, new Vector2I(1, 1), 1, Hexes.knight.AtlasCoords);
		map.SetCell(TileController.unitLayer, new Vector2I(4, 1), 1, Hexes.knight.AtlasCoords);
		map.SetCell(TileController.unitLayer, new Vector2I(5, 1), 1, Hexes.castle.AtlasCoords);
		game.AddChild(map);
		game.AddChild(new CameraControl { Name = "Camera2D" });
		game.AddChild(new Hexes { Name = "Hexes" });
		game.AddChild(new Label { Name = "info" });
		game.AddChild(new InputListener { Name = "InputListener" });
		return game;
	}

	private static Node EndScreen()
	{
		Ending end = new Ending { Name = "EndScreen" };
		end.AddChild(new Label { Name = "Label" });
		end.AddChild(new Button { Name = "Button", Text = "Main Menu" });
		return end;
	}
}

public partial class menuController
{
	public class MethodName
	{
		public const string goToGameplay = "goToGameplay";
		public const string goToEndGame = "goToEndGame";
		public const string goToMainMenu = "goToMainMenu";
	}
}
