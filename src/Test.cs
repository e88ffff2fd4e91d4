/*
 * Runs the main menu. On ready it finds the Challenge and Tutorial buttons at fixed paths under
 * /root/MainMenu and subscribes to their Pressed signals. Challenge asks the node at
 * /root/MenuController to switch to scene 1. Tutorial builds an overlay, a TextureRect holding a
 * label and four pictures as children, and keeps it in img. An unhandled Escape press frees the
 * overlay so the menu shows again.
 */
using Godot;

public partial class Test : Node2D
{
    private Button gameplayButton;
    private Button TutorialButton;
    private TextureRect img;
    public override void _Ready()
    {
        // These absolute paths require this scene to sit at /root/MainMenu with buttons named
        // Challenge and Tutorial.
        gameplayButton = GetNode<Button>("/root/MainMenu/Challenge");
        TutorialButton = GetNode<Button>("/root/MainMenu/Tutorial");

        gameplayButton.Pressed += ButtonPress;
        TutorialButton.Pressed += TutorialPress;
    }

    public override void _Process(double delta)
    {
    }

    public override void _UnhandledInput(InputEvent @event) {
        if(@event is InputEventKey keyEvent)
        {
            // IsInstanceValid is false both before any overlay is built and after an earlier
            // Escape freed it, so Escape with no overlay open does nothing.
            if(keyEvent.Keycode == Key.Escape && keyEvent.Pressed && IsInstanceValid(img))
            {
                // Free removes the overlay immediately, together with the label and pictures
                // attached to it.
                img.Free();
            }
        }
    }

    public void ButtonPress()
    {
        // GotoScene defers the switch, so this handler returns before the menu scene is freed.
        var menuControl = GetNode<menuController>("/root/MenuController");
        menuControl.GotoScene(1);
    }

    public void TutorialPress()
    {
		// While the overlay is open, another press keeps it, so Escape always reaches it.
		if (IsInstanceValid(img))
		{
			return;
		}
        Texture2D background = (Texture2D)GD.Load("EndScreen.PNG");
		img = new TextureRect();
        img.Texture = background;
        img.Size = new Vector2(1920,1080);
		AddChild(img);

        // The children draw above this backdrop because their z indices are higher. Since z is
        // relative by default, the label ends up at 13 and the pictures at 5 to 8.
        img.ZIndex = 2;
		
        Label tutorialText = new Label();
        tutorialText.ZIndex = 11;
        tutorialText.Position = new Vector2(800,100);
        tutorialText.HorizontalAlignment = HorizontalAlignment.Left;
        tutorialText.VerticalAlignment = VerticalAlignment.Center;

        tutorialText.Text = "Welcom to ConHextions.\n"
            + "This is a short tutorial to try and \n"
            +"explain how the game works.\n"
            + "The game is a Speedrunning Round based \n"
            +"Strategy game where the goal is to destroy the enemy castle.\n"
            + " Each Round you get Gold based \n" 
            +"on your Hexes and Number of farmers\n"
            +"Each Round you get a maximum number \nof moves(Include capturing, moving units and attacking)\n"
            + "You can capture unclamed and enemy hexes. \n"
            + "Enemy hexes  cost more!\nYour units cost gold \n"
            +"to buy and to maintain!\n"
            +"You gain more points for \nconnecting your units in groups"
            +"\n" + "Pressing R will reset your Run\n" + "Press ESC to go back";          

        LabelSettings tutorialLabels = (LabelSettings)GD.Load("res://32Text.tres");
        tutorialText.LabelSettings = tutorialLabels;

        // Hanging the label and pictures on img rather than on this node lets one Free on img
        // remove the whole tutorial.
        img.AddChild(tutorialText);


        Texture2D tutorial4 = (Texture2D)GD.Load("res://Tutorial pic4.PNG");
        TextureRect tutorialPic4 = new TextureRect();
        tutorialPic4.Texture = tutorial4;
        tutorialPic4.Position = new Vector2(20,20);
        tutorialPic4.ZIndex = 3;
        img.AddChild(tutorialPic4);

        Texture2D tutorial3 = (Texture2D)GD.Load("res://Tutorial pic3.PNG");
        TextureRect tutorialPic3 = new TextureRect();
        tutorialPic3.Texture = tutorial3;
        tutorialPic3.Position = new Vector2(20,180);
        tutorialPic3.ZIndex = 3;
        img.AddChild(tutorialPic3);
       
        Texture2D tutorial2 = (Texture2D)GD.Load("res://Tutorial pic2.PNG");
        TextureRect tutorialPic2 = new TextureRect();
        tutorialPic2.Texture = tutorial2;
        tutorialPic2.Position = new Vector2(20,475);
        tutorialPic2.ZIndex = 4;
        img.AddChild(tutorialPic2);

        Texture2D tutorial1 = (Texture2D)GD.Load("res://Tutorial pic1.PNG");
        TextureRect tutorialPic1 = new TextureRect();
        tutorialPic1.Texture = tutorial1;
        tutorialPic1.Position = new Vector2(20,666);
        tutorialPic1.ZIndex = 6;

        tutorialPic1.Size = new Vector2(0.7f,0.7f);

        img.AddChild(tutorialPic1);
    }


}
