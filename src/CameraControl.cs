/*
 * Pans the camera each frame from the arrow-key actions and keeps it inside a 1920 by 1080 area
 * for the current zoom, while the mouse wheel zooms between 1 and 2. Space ends the player turn on
 * the GameController, only while neither the end nor the start button node exists, and R restarts;
 * each key fires once per press.
 */
using Godot;

public partial class CameraControl : Camera2D
{
	private bool panning = true;
	private const float ZoomSpeed = 0.1f;
	private const float MoveSpeed = 300f;
	private GameController gameController;
	private bool spaceKeyPressed = false;
	private bool rKeyPressed = false;

	public override void _Ready()
	{
		gameController = GetNode<GameController>("/root/Node2D");
	}

	public override void _Process(double processDelta)
	{
		if(panning){
			// Handle camera panning using arrow keys
			Vector2 panDirection = Vector2.Zero;

			if (Input.IsActionPressed("ui_right"))
				panDirection.X += 1;
			if (Input.IsActionPressed("ui_left"))
				panDirection.X -= 1;
			if (Input.IsActionPressed("ui_down"))
				panDirection.Y += 1;
			if (Input.IsActionPressed("ui_up"))
				panDirection.Y -= 1;

			// spaceKeyPressed latches after one call and clears only once Space is released, so
			// holding the key ends just one turn.
			if (Input.IsKeyPressed(Key.Space) && !spaceKeyPressed
			    && GetNodeOrNull<Godot.Button>("/root/Node2D/endButton") == null
			    && GetNodeOrNull<Godot.Button>("/root/Node2D/StartButton") == null)
			{
				spaceKeyPressed = true;
				gameController.EndPlayerTurn();
			}
			else if (!Input.IsKeyPressed(Key.Space))
			{
				spaceKeyPressed = false;
			}
			if(Input.IsKeyPressed(Key.R) && !rKeyPressed)
			{
				rKeyPressed = true;
				gameController.restart();
			}
			else if(!Input.IsKeyPressed(Key.R))
			{
				rKeyPressed = false;
			}

			// Normalizing keeps diagonal panning at the same speed as straight panning; with no
			// key held the zero vector stays zero.
			panDirection = panDirection.Normalized() * MoveSpeed * (float)processDelta;

			Vector2 newPosition = Position + panDirection;
			// At Zoom 2 the bound is 1920 - 960 = 960; at Zoom 1 it is 0, so the camera is held at
			// the origin.
			float xbound = 1920-1920/Zoom.X;
			float ybound = 1080-1080/Zoom.Y;
			newPosition.X = Mathf.Clamp(newPosition.X, 0, xbound);
			newPosition.Y = Mathf.Clamp(newPosition.Y, 0, ybound);
			Position = newPosition;
		}
	}

	private void HandleZoomOut()
	{
		if(Zoom.Y > 1 && Zoom.X > 1)
		{
			Zoom -= new Vector2(ZoomSpeed, ZoomSpeed);
		}
	}

	private void HandleZoomIn()
	{
		if(Zoom.Y < 2 && Zoom.X < 2)
		{
			Zoom += new Vector2(ZoomSpeed, ZoomSpeed);
		}
	}

    public override void _Input(InputEvent @event)
    {
        if (@event is InputEventMouseButton mouseButtonEvent)
        {
            if (mouseButtonEvent.Pressed)
            {
				switch (mouseButtonEvent.ButtonIndex)
                {
                    case MouseButton.WheelDown:
                            HandleZoomOut();
                        break;
                    case MouseButton.WheelUp:
                            HandleZoomIn();
                        break;
                }
            }
        }
    }
}
