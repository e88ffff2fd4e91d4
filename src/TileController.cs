/*
 * Handles mouse input on a hex TileMap and turns it into game actions. Mouse motion converts the
 * cursor through the camera's zoom and position into a cell, stores it in localMap and draws a
 * hover highlight. A left click then selects or moves a unit, and a right click builds a row of
 * Button children as a context menu. The buttons call Attack, Capture or BuyUnit, which rewrite
 * cells on the layers and spend gold and moves through gameController. RemoveContextMenu then
 * frees every Button child. _ready must run first, because every other method uses the nodes it
 * looks up.
 */
using Godot;
using System;
using System.Collections.Generic;

// Mouse clicks
// Attack enemies
// Unit Movement

public partial class TileController : TileMap
{
	/// <summary>
	/// Layer indices for SetCell and GetCell. The main layer holds ownership tiles (p1, p2,
	/// unclaimed) and the unit layer holds units and castles. The additional layer holds the hover
	/// highlight and the selected layer holds the selection marker.
	/// </summary>
	public const int mainLayer = 0;
	public const int additionalLayer = 2;
	public const int unitLayer = 3;
	public const int selectedLayer = 1;
	/// <summary>
	/// Cell under the cursor, updated on every mouse motion. lastLocalMap keeps the previous cell
	/// so its highlight can be cleared.
	/// </summary>
	Vector2I localMap = Vector2I.Zero;
	Vector2I atlasPos = Vector2I.Zero;
	/// <summary>
	/// Unit-layer atlas of the hovered cell, handed to MoveUnits as the unit to carry on a left
	/// click.
	/// </summary>
	Vector2I atlasPosUnits = Vector2I.Zero;
	Vector2I lastLocalMap = Vector2I.Zero;
	/// <summary>
	/// These hold the picked unit between the two clicks of a move and are meaningful only while
	/// selectedUnit is true.
	/// </summary>
	Vector2I selectedOrigin;
	Vector2I selectedUnitAtlas;
	public Button button1 = new Button();
    public Button button2 = new Button();
    public Button button3 = new Button();
	
	CameraControl camera;
	GameController gameController;
	
	/// <summary>
	/// While true, _Input ignores clicks and removes the hover highlight instead of drawing it.
	/// </summary>
	public bool overMenu;
    public bool selectedUnit;
	Hexes Hexes;
	public Godot.Label infoLabel;

    private const float ZoomSpeed = 0.1f;
    private const float PanSpeed = 10.0f;

    /// <summary>
    /// Looks up nodes by absolute path under /root/Node2D, so the scene must contain these nodes.
    /// </summary>
    private void _ready()
    {
		camera = GetNode<CameraControl>("/root/Node2D/Camera2D");
		gameController = GetNode<GameController>("/root/Node2D/");
		Hexes = GetNode<Hexes>("/root/Node2D/Hexes");
		infoLabel = GetNode<Godot.Label>("/root/Node2D/info");
    }
    private void ShowContextMenu(Vector2 position)
    {
		// Turns screen pixels into map space by dividing by zoom and adding the camera position.
		// For example, a click at (400,300) with zoom 2 and the camera at (100,50) gives
		// (300,200).
		Vector2 localPosition = new Vector2(position.X / camera.Zoom.X + camera.Position.X, position.Y / camera.Zoom.Y + camera.Position.Y);
		Vector2I currentTile = LocalToMap(localPosition);
        
		// The three buttons sit 80 px above the click at x offsets -100, +10 and +120, each 100 px
		// wide, so they do not overlap.
		Button button1 = new Button { Text = "Attack" };
        button1.Size = new Vector2(100, 50);
        button1.Position = position + new Vector2(-100, -80);
		button1.ZIndex = 10;
		// Tells gameController when the cursor is over a button, so the same click does not also
		// act on the map.
		button1.MouseEntered += () => {
			gameController.overMenu(true);
		};
		button1.MouseExited += () => {
			gameController.overMenu(false);
		};
		button1.Pressed += () => Attack(currentTile);
        
		Button button2 = new Button { Text = "Capture" };
        button2.Size = new Vector2(100, 50);
        button2.Position = position + new Vector2(10, -80);
		button2.ZIndex = 10;
		button2.MouseEntered += () => {
			gameController.overMenu(true);
		};
		button2.MouseExited += () => {
			gameController.overMenu(false);
		};
		 // The cost shown on hover is chosen once, when the menu is built: 20 for an enemy p2 tile
		 // and 10 otherwise, matching the two prices charged in Capture.
		 if(GetCellAtlasCoords(mainLayer,currentTile)== Hexes.p2.AtlasCoords){
			button2.MouseEntered += () => {
				setInfo("Capture 20GOLD");
				
			};
		}else{
			button2.MouseEntered += () => {
				setInfo("Capture 10GOLD");
				
			};
		}
		button2.MouseExited += () => {
			setInfo("");
		};
		button2.Pressed += () => Capture(currentTile);
		// Holding keypad 1 during the right click runs Capture at once, and the check below also
		// runs BuyUnit, both on the same tile.
		if(Input.IsKeyPressed(Key.Kp1)){
			Capture(currentTile);
		}
        
		Button button3 = new Button { Text = "Units" };
        button3.Size = new Vector2(100, 50);
        button3.Position = position + new Vector2(120, -80);
		button3.ZIndex = 10;
		button3.MouseEntered += () => {
			gameController.overMenu(true);
		};
		button3.MouseExited += () => {
			gameController.overMenu(false);
		};
		// Passes this button's position so the unit menu can be placed relative to it.
		button3.Pressed += () => BuyUnit(currentTile, button3.Position);
		if(Input.IsKeyPressed(Key.Kp1)){
			BuyUnit(currentTile, button3.Position);
		}

        // The buttons are added as children of this TileMap, which is how RemoveContextMenu finds
        // them.
        AddChild(button1);
        AddChild(button2);
        AddChild(button3);
    }
	public void Attack(Vector2I currentTile)
    {
        
			// The loop stops at the first adjacent p1 knight that belongs to a group. Lone knights
			// only overwrite knightCoord, so with no grouped knight the last lone one scanned is
			// used.
			List<Vector2I> adjacentCoords = gameController.GetAdjacentCoords(currentTile);
			List<Vector2I> chooseKnight = new List<Vector2I>();
			
			bool foundKnight = false;
			Vector2I knightCoord = default;
			int knightGroupIndex = -1;

			// Check adjacent coordinates for a knight
			foreach (var adjCoord in adjacentCoords)
			{
				if (GetCellAtlasCoords(unitLayer,adjCoord) == Hexes.knight.AtlasCoords && GetCellAtlasCoords(mainLayer,adjCoord) == Hexes.p1.AtlasCoords)
				{
					knightGroupIndex = FindKnightGroupIndex(adjCoord);
					knightCoord = adjCoord;
					foundKnight = true;
					
					if (knightGroupIndex != -1)
						{
							chooseKnight = gameController.knightGroups[knightGroupIndex];
							
							GD.Print($"Attacking knight group {knightGroupIndex + 1} with {chooseKnight.Count} knights.");
							break;
						}
					else
						{
							GD.Print("Knight is alone");
						}
				}

			}

			// Check if the clicked cell is occupied by an enemy knight
			if (GetCellSourceId(unitLayer,currentTile) != -1 && GetCellAtlasCoords(unitLayer,currentTile) != Hexes.castle.AtlasCoords && 
				GetCellAtlasCoords(mainLayer,currentTile) == Hexes.p2.AtlasCoords && foundKnight && gameController.movesLeft)
			{
				// With a grouped attacker, one random knight from the group is taken off both the
				// board and the list, and the enemy unit is cleared. A group holding a single
				// knight is instead dropped from knightGroups, with no board change and no move
				// used.
				if (knightGroupIndex != -1)
				{
					    chooseKnight = gameController.knightGroups[knightGroupIndex];

						if (chooseKnight.Count > 1)
						{
							Random random = new Random();
      						
							int randomIndex = random.Next(chooseKnight.Count);
							Vector2I randomKnight = chooseKnight[randomIndex];
							chooseKnight.RemoveAt(randomIndex);
							
							SetCell(unitLayer,randomKnight, -1);
							SetCell(unitLayer,currentTile, -1);
							SetCell(mainLayer,currentTile, 1, Hexes.p1.AtlasCoords);
							
							gameController.UsedMove();
						}
						else
						{
							gameController.knightGroups.RemoveAt(knightGroupIndex);
						}
						
				}
				else
				{
					
					// A lone attacker is spent: the knight and the defender both disappear, and
					// the tile turns p1.
					SetCell(unitLayer,knightCoord, -1);
					SetCell(unitLayer,currentTile, -1);
					SetCell(mainLayer,currentTile, 1, Hexes.p1.AtlasCoords);
					
					gameController.UsedMove();
				}
			}
			else if (GetCellAtlasCoords(unitLayer,currentTile) == Hexes.castle.AtlasCoords && 
				GetCellAtlasCoords(mainLayer,currentTile) == Hexes.p2.AtlasCoords && foundKnight && gameController.movesLeft)
			{
				
				// Taking a castle works like an attack on an ungrouped knight, then asks
				// gameController to check for a win.
				SetCell(unitLayer,knightCoord, -1);
				SetCell(unitLayer,currentTile, -1);
				SetCell(mainLayer,currentTile, 1, Hexes.p1.AtlasCoords);
				
				gameController.UsedMove();
				gameController.WinCondition();
			}
			
			// The menu is closed whether or not the attack happened.
			RemoveContextMenu();

    }
    
    public void Capture(Vector2I currentTile){
		 // A capture needs any adjacent p1 tile and moves left. An unclaimed tile costs 10, and an
		 // enemy tile with no unit costs 20. For example, with 15 gold an unclaimed tile leaves 5
		 // gold, but an enemy tile fails.
		 List<Vector2I> adjacentCoords = gameController.GetAdjacentCoords(currentTile);
		bool foundCity = false;
			foreach (var adjCoord in adjacentCoords)
            {
				if(GetCellAtlasCoords(mainLayer,adjCoord) == Hexes.p1.AtlasCoords){
					foundCity = true;
					break;
				}
			}
		
		
        if (GetCellAtlasCoords(mainLayer, currentTile) == Hexes.unclaimed.AtlasCoords && foundCity && gameController.movesLeft)
        {
            // Check if the player has enough gold
            if (gameController.gold >= 10)
            {
                SetCell(mainLayer, currentTile, 1, Hexes.p1.AtlasCoords);

                GD.Print("Capture successful!");

                gameController.gold -= 10; // Deduct the capture cost
				gameController.UsedMove();
            }
            else
            {
                GD.Print("Capture failed. Not enough gold.");
            }
        }
        else if (GetCellAtlasCoords(mainLayer, currentTile) == Hexes.p2.AtlasCoords && foundCity && GetCellSourceId(unitLayer, currentTile) == -1 && gameController.movesLeft)
        {
            // Check if the player has enough gold
            if (gameController.gold >= 20)
            {
                SetCell(mainLayer, currentTile, 1, Hexes.p1.AtlasCoords);

                GD.Print("Capture successful!");

                gameController.gold -= 20; // Deduct the capture cost
				gameController.UsedMove();
            }
            else
            {
                GD.Print("Capture failed. Not enough gold.");
            }
        }
        else
        {
            GD.Print("Capture failed. Invalid Atlas position or no adjacent player tile.");
        }
       
        RemoveContextMenu();
    }
	
	public void BuyUnit(Vector2I currentTile, Vector2 buttonPos){
		// The unit menu opens only on the player's own empty tile. The context buttons stay until
		// a later RemoveContextMenu.
		if (GetCellAtlasCoords(mainLayer, currentTile) == Hexes.p1.AtlasCoords && GetCellSourceId(unitLayer,currentTile) == -1){
			ShowUnitMenu(currentTile, buttonPos);
		}else{
			RemoveContextMenu();
		}
	}
	private void ShowUnitMenu(Vector2I currentTile, Vector2 buttonPos){
		// Offsets are added to button3's position. With a click at (0,0) that is (120,-80), so
		// these buttons land at (20,-160), (130,-160) and (240,-160).
		Button button1 = CreateButton("Farmer", new Vector2(-100, -80), () => spawnUnit(Hexes.farmer.AtlasCoords, currentTile), currentTile, buttonPos, gameController.farmerCost);
		Button button2 = CreateButton("Knight", new Vector2(10, -80), () => spawnUnit(Hexes.knight.AtlasCoords, currentTile), currentTile, buttonPos, gameController.knightCost);
		Button button3 = CreateButton("Priest", new Vector2(120, -80), () => spawnUnit(Hexes.priest.AtlasCoords, currentTile), currentTile, buttonPos, gameController.priestCost);

        AddChild(button1);
        AddChild(button2);
        AddChild(button3);
	}
	
	public void setInfo(string info){
		infoLabel.Text = info;
	}
	
	private Button CreateButton(string text, Vector2 position, Action onPressed, Vector2I currentTile, Vector2 buttonPos, int cost){
		Button button = new Button { Text = text };
        button.Size = new Vector2(100, 50);
        button.Position = position + buttonPos;
		button.ZIndex = 10;
		
		button.MouseEntered += () => {
			gameController.overMenu(true);
		};
		button.MouseExited += () => {
			gameController.overMenu(false);
		};
		button.MouseEntered += () => {
			// The cost is captured when the button is built. spawnUnit reads the current cost when
			// pressed.
			setInfo($"{text}  :  {cost}");
		};
		button.MouseExited += () => {
			setInfo("");
		};
		button.Pressed += onPressed;
		
		return button;
	}

	private void spawnUnit(Vector2I unitAtlas, Vector2I currentTile)
    {
		// Each branch checks gold against that unit's current price, then raises the price: knight
		// +3, farmer +1, priest +2. For example, with knightCost 10 and gold 25, buying leaves 15
		// gold and knightCost 13. With too little gold nothing is placed, but the menu still
		// closes.
		if (gameController.gold >= gameController.knightCost && unitAtlas == Hexes.knight.AtlasCoords){
			SetCell(unitLayer,currentTile, 1, unitAtlas);
			gameController.gold -= gameController.knightCost;
			gameController.knightCost +=3;
			gameController.UsedMove();
		}else if(gameController.gold >= gameController.farmerCost && unitAtlas == Hexes.farmer.AtlasCoords){
			SetCell(unitLayer,currentTile, 1, unitAtlas);
			gameController.gold -= gameController.farmerCost;
			gameController.farmerCost++;
			gameController.UsedMove();
		}else if(gameController.gold >= gameController.priestCost && unitAtlas == Hexes.priest.AtlasCoords){
			SetCell(unitLayer,currentTile, 1, unitAtlas);
			gameController.gold -= gameController.priestCost;
			gameController.priestCost +=2;
			gameController.UsedMove();
		}
		
		RemoveContextMenu();

    }
	
	public override void _Input(InputEvent @event)
   {
        if (@event is InputEventMouseButton mouseButtonEvent && mouseButtonEvent.Pressed)
        {
            // Clicks act on localMap from the last motion event, not on the click's own position.
            // The right-click menu is placed at the click's screen position.
            if (mouseButtonEvent.ButtonIndex == MouseButton.Left){
				if(!overMenu){
					RemoveContextMenu();
					MoveUnits(localMap, atlasPosUnits);
					}
			}
			if(mouseButtonEvent.ButtonIndex == MouseButton.Right){
				if(!overMenu){
					RemoveContextMenu();
					ShowContextMenu(mouseButtonEvent.Position);
				}
			}
        }
		
		if (@event is InputEventMouseMotion mouseEvent)
		{
		lastLocalMap = localMap;
		 localMap = LocalToMap(new Vector2((mouseEvent.Position.X) / camera.Zoom.X + camera.Position.X, (mouseEvent.Position.Y) / camera.Zoom.Y + camera.Position.Y));
			atlasPos = GetCellAtlasCoords(mainLayer,localMap);
			atlasPosUnits = GetCellAtlasCoords(unitLayer,localMap);
			
			if(!overMenu){	
				// The highlight is drawn only over cells with a main-layer tile. The old cell is
				// cleared once the cursor moves to a different cell.
				if (GetCellSourceId(mainLayer, localMap) != -1){
					SetCell(additionalLayer,localMap, 1, Hexes.selected.AtlasCoords);
					}
				
				if(localMap != lastLocalMap){
					SetCell(additionalLayer,lastLocalMap, -1, Hexes.selected.AtlasCoords);
					}
			}else if(overMenu){
				SetCell(additionalLayer,lastLocalMap, -1, Hexes.selected.AtlasCoords);
			}
		}
    }
    public void RemoveContextMenu()
    {
        // Frees every Button child, so it closes both the context menu and the unit menu.
        // QueueFree defers deletion to the end of the frame.
        foreach (Node child in GetChildren())
        {
            if (child is Button button)
            {
                button.QueueFree(); // Remove the button from the scene
            }
        }
		
    }
	
	private void MoveUnits(Vector2I origin, Vector2I Unit){
		// A move takes two left clicks. The first, on an own tile with a source-1 unit, selects
		// it. The second, on an own tile without one, moves it and uses a move. The second check
		// needs source id other than 1, so one click cannot both select and place.
		if(gameController.movesLeft){
			
			if(GetCellSourceId(unitLayer,origin) == 1 && GetCellAtlasCoords(mainLayer,origin) == Hexes.p1.AtlasCoords){
				if(!selectedUnit){
					SetCell(selectedLayer,origin, 1, Hexes.selected.AtlasCoords);
					selectedOrigin = origin;
					selectedUnitAtlas = Unit;
					selectedUnit = true;
					GD.Print("Selected Unit");
				}
			}
			if(GetCellSourceId(unitLayer,origin) != 1 && GetCellAtlasCoords(mainLayer,origin) == Hexes.p1.AtlasCoords){
				if(selectedUnit){
					SetCell(selectedLayer,selectedOrigin, -1);
					SetCell(unitLayer,selectedOrigin, -1);
					SetCell(unitLayer,origin, 1, selectedUnitAtlas);
					selectedUnit = false;
					GD.Print($"Placed Unit{selectedUnitAtlas} on {selectedOrigin} | Unit{selectedUnitAtlas} on {selectedOrigin} ");
					
					gameController.UsedMove();
				}
			}
			// Runs after every left click while moves remain, even when nothing was selected or
			// moved.
			gameController.ProcessGameplayTiles();
		}
	}
	private int FindKnightGroupIndex(Vector2I knightCoord)
	{
		// Linear search that returns the index of the first group containing the coordinate, or
		// -1.
		for (int i = 0; i < gameController.knightGroups.Count; i++)
		{
			if (gameController.knightGroups[i].Contains(knightCoord))
			{
				return i;
			}
		}
		return -1;
	}
	
}
