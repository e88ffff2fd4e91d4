// Stand-in for the Godot engine: the main loop. It loads the MenuController autoload and the
// main scene, then reads one command a line from standard input and turns it into the input
// Godot would deliver, each followed by one frame.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Godot;

public class Host
{
	public readonly SceneTree Tree = new SceneTree();
	private Vector2 pointer;
	private Button hovered;

	public Host()
	{
		Input.held.Clear();
		Tree.Root.AddChild(new menuController { Name = "MenuController" });
		Tree.Root.AddChild(((PackedScene)ResourceLoader.Load("res://MainMenu.tscn")).Instantiate());
		Tree.Start();
	}

	public static void Main()
	{
		Host host = new Host();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			host.Run(line);
		}
	}

	public void Run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		string text = line.Trim().Substring(words[0].Length).Trim();
		int frames = 1;
		try
		{
			switch (words[0])
			{
				case "mouse": MoveTo(words); break;
				// A click sends only a button-down event at the pointer, with none of the release
				// event Godot delivers after it.
				case "click": MoveTo(words); Click(MouseButton.Left); break;
				case "rclick": MoveTo(words); Click(MouseButton.Right); break;
				case "wheel": Click(Enum.Parse<MouseButton>("Wheel" + words[1], true)); break;
				case "down": SendKey(Enum.Parse<Key>(text), true); break;
				case "up": SendKey(Enum.Parse<Key>(text), false); break;
				case "key": SendKey(Enum.Parse<Key>(text), true); Tree.Frame(); SendKey(Enum.Parse<Key>(text), false); break;
				case "hover": Hover(text); break;
				case "press":
					Button button = Hover(text);
					Click(MouseButton.Left);
					// Buttons are pressed by name, with Pressed invoked directly, and hover comes
					// only from these commands. Godot instead picks the control under the pointer.
					button.Pressed?.Invoke();
					Leave();
					break;
				case "joybutton": Tree.Input(new InputEventJoypadButton { ButtonIndex = (JoyButton)int.Parse(words[1]), Pressed = true }); break;
				case "joyaxis": Tree.Input(new InputEventJoypadMotion { Axis = (JoyAxis)int.Parse(words[1]), AxisValue = float.Parse(words[2], CultureInfo.InvariantCulture) }); break;
				case "wait": frames = int.Parse(words[1]); break;
				case "show": Show(); break;
				default: throw new ArgumentException("unknown command");
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine($"ERROR: {line}: {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}");
		}
		for (int i = 0; i < frames; i++)
		{
			Tree.Frame();
		}
	}

	private void MoveTo(string[] words)
	{
		pointer = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
		Leave();
		Tree.Input(new InputEventMouseMotion { Position = pointer });
	}

	private void Click(MouseButton button) => Tree.Input(new InputEventMouseButton { ButtonIndex = button, Pressed = true, Position = pointer });

	private void SendKey(Key key, bool pressed)
	{
		if (pressed)
		{
			Input.held.Add(key);
		}
		else
		{
			Input.held.Remove(key);
		}
		Tree.Input(new InputEventKey { Keycode = key, Pressed = pressed });
	}

	private Button Hover(string text)
	{
		Button button = Tree.Root.Subtree().OfType<Button>().FirstOrDefault(b => b.Text == text || b.Name == text)
			?? throw new ArgumentException("no button " + text);
		if (button != hovered)
		{
			Leave();
			hovered = button;
			button.MouseEntered?.Invoke();
		}
		return button;
	}

	private void Leave()
	{
		Button button = hovered;
		hovered = null;
		if (GodotObject.IsInstanceValid(button))
		{
			button.MouseExited?.Invoke();
		}
	}

	private void Show()
	{
		foreach (Node node in Tree.Root.Subtree())
		{
			switch (node)
			{
				case Label label: Console.WriteLine($"Label {label.Name}: {label.Text.Replace("\n", "\\n")}"); break;
				case Button button: Console.WriteLine($"Button {button.Name}: {button.Text}"); break;
				case Camera2D camera: Console.WriteLine($"Camera2D {camera.Name}: position {camera.Position} zoom {camera.Zoom}"); break;
				case TileMap map:
					for (int layer = 0; layer < 4; layer++)
					{
						Console.WriteLine($"layer {layer}: " + string.Join(", ", map.GetUsedCells(layer).Select(cell => $"{cell} {TileName(map.GetCellAtlasCoords(layer, cell))}")));
					}
					break;
			}
		}
	}

	public static string TileName(Vector2I atlasCoords) => typeof(Hexes).GetFields(BindingFlags.Public | BindingFlags.Static)
		.FirstOrDefault(field => field.GetValue(null) is Hexes.HexTile tile && tile.AtlasCoords == atlasCoords)?.Name;
}
