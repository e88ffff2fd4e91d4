/*
 * Prints key presses, joypad button presses and all joypad axis motion to the output, and does
 * nothing else with the events.
 */
using Godot;

public partial class InputListener : Node2D
{
    public override void _Ready()
    {
    }

    public override void _Input(InputEvent @event)
    {
        if (@event is InputEventKey keyEvent && keyEvent.IsPressed())
        {
            GD.Print("Key Pressed: " + keyEvent.Keycode);
        }
        else if (@event is InputEventJoypadButton joyButtonEvent && joyButtonEvent.Pressed)
        {
            GD.Print("Joypad Button Pressed: " + joyButtonEvent.ButtonIndex);
        }
        else if (@event is InputEventJoypadMotion joyAxisEvent)
        {
            GD.Print("Joypad Axis: " + joyAxisEvent.Axis + ", Value: " + joyAxisEvent.AxisValue);
        }
    }
}
