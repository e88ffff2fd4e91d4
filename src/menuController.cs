/*
 * Replaces the scene under the tree root. GotoScene maps 1, 2 and 3 to gameplay, end screen and
 * main menu, and queues the matching method with CallDeferred. Each method frees currentScene,
 * instantiates its packed scene, adds it to the root and stores it as the new currentScene.
 */
using Godot;
using System;

public partial class menuController : Node
{

    public string WinInfo = "Time:";

    private Node currentScene { get; set; }
    private Node gameplayNode { get; set; }

    private string playerId;


    public override void _Ready()
    {
        Viewport root = GetTree().Root;
        // Index 1 skips the root's first child and takes the next one as the scene the first
        // switch will free.
        currentScene = root.GetChild(1);
        playerId = Guid.NewGuid().ToString();
    }

    public override void _Process(double delta)
    {

    }

    public void GotoScene(int scene)
    {
        if (scene == 1)
        {
            // Deferring lets a button handler inside the scene about to be freed finish first. Any
            // number other than 1, 2 or 3 does nothing.
            CallDeferred(MethodName.goToGameplay);
        }
        if (scene == 2)
        {
            CallDeferred(MethodName.goToEndGame);
        }
        if (scene == 3)
        {
            CallDeferred(MethodName.goToMainMenu);
        }
    }

    public void goToGameplay()
    {
        // The old scene is freed before the new one is added, so only one of these scenes is under
        // the root at a time.
        currentScene.Free();

        PackedScene GameplayScene = (PackedScene)ResourceLoader.Load("res://Gameplay.tscn");

        currentScene = GameplayScene.Instantiate();

        GetTree().Root.AddChild(currentScene);
    }

    public void goToEndGame()
    {
        currentScene.Free();

        PackedScene EndScreenScene = (PackedScene)ResourceLoader.Load("res://EndScreen.tscn");

        currentScene = EndScreenScene.Instantiate();

        GetTree().Root.AddChild(currentScene);
    }
    public void goToMainMenu()
    {
        currentScene.Free();

        PackedScene MainMenuScene = (PackedScene)ResourceLoader.Load("res://MainMenu.tscn");

        currentScene = MainMenuScene.Instantiate();

        GetTree().Root.AddChild(currentScene);
    }
}
