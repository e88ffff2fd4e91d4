// Stand-in for the Godot engine: the keys the host holds down, the input events it delivers,
// and their enums.
using System.Collections.Generic;

namespace Godot
{
	public static class Input
	{
		internal static readonly HashSet<Key> held = new HashSet<Key>();

		public static bool IsKeyPressed(Key keycode) => held.Contains(keycode);

		/// <summary>
		/// Only four ui_ actions are known here, each tied to one arrow key; Godot reads actions
		/// from the project's input map instead.
		/// </summary>
		public static bool IsActionPressed(string action, bool exactMatch = false) => held.Contains(action switch
		{
			"ui_left" => Key.Left,
			"ui_right" => Key.Right,
			"ui_up" => Key.Up,
			"ui_down" => Key.Down,
			_ => Key.None,
		});
	}

	public class InputEvent : Resource
	{
		public virtual bool IsPressed() => false;
	}

	public class InputEventKey : InputEvent
	{
		public Key Keycode;
		public bool Pressed;

		public override bool IsPressed() => Pressed;
	}

	public class InputEventMouse : InputEvent
	{
		public Vector2 Position;
	}

	public class InputEventMouseMotion : InputEventMouse { }

	public class InputEventMouseButton : InputEventMouse
	{
		public MouseButton ButtonIndex;
		public bool Pressed;

		public override bool IsPressed() => Pressed;
	}

	public class InputEventJoypadButton : InputEvent
	{
		public JoyButton ButtonIndex;
		public bool Pressed;

		public override bool IsPressed() => Pressed;
	}

	public class InputEventJoypadMotion : InputEvent
	{
		public JoyAxis Axis;
		public float AxisValue;
	}

	public enum Key { None, Space, Escape, Left, Up, Right, Down, R, Kp1 }

	public enum MouseButton { None, Left, Right, Middle, WheelUp, WheelDown }

	public enum JoyButton { A, B, X, Y, Back, Guide, Start }

	public enum JoyAxis { LeftX, LeftY, RightX, RightY, TriggerLeft, TriggerRight }
}
