/*
 * Drives the end screen: each frame the label shows the WinInfo text kept on the MenuController
 * node, and the button calls GotoScene(3) on it.
 */
using Godot;

public partial class Ending : Node
{
	public int levelNumber;
	public float timeToWin;
	public int moves;
	public int points;
	private string endingInfo = "THE END";
	private Label label;
	public Button menuButton;

	public override void _Ready()
	{
		label = GetNodeOrNull<Label>("/root/EndScreen/Label");
		menuButton = GetNode<Button>("/root/EndScreen/Button");
		menuButton.Pressed += GoToMainMenu;
	}

	public override void _Process(double delta)
	{
		var menuMemory = GetNode<menuController>("/root/MenuController");
		label.Text = menuMemory.WinInfo;
	}

	void GoToMainMenu()
    {
		var menuMemory = GetNode<menuController>("/root/MenuController");
		menuMemory.GotoScene(3);
	}

	public void WinInfo(float elapsedTime, int movesMade, int earnedPoints){
		timeToWin = elapsedTime;
		moves = movesMade;
		points = earnedPoints;
		DisplayEndingInfo();
	}

	private void DisplayEndingInfo()
	{
		// Appends rather than replaces, so each WinInfo call adds one more line after the starting
		// "THE END" text.
		endingInfo += $"Level {levelNumber} : TIME {timeToWin} ; MOVES {moves}; Points {points}\n";
		GD.Print(endingInfo);
	}
}
