/*
 * Runs a two-player platformer on Jypeli, where Begin binds keys, builds the level, starts music,
 * sets the background and then arms the players. The tile map creates both characters and stores
 * them in the pelaaja and pelaaja2 fields. The key lambdas, the weapon setup and the hit handler
 * all read those fields later, so weapons must be added after LuoKentta. Each jump counter allows
 * one extra jump in the air and is reset by a ground check against platform tiles. The first
 * projectile hit on a player ends the round with a menu whose restart runs Begin again.
 */
using Jypeli;
using Jypeli.Assets;
using Jypeli.Controls;

namespace platformerPeli;

/**
 * Kurssiprojektin platformerpeli, jossa pelissä on kaksi pelaajaa.
 */

public class platformerPeli : PhysicsGame
{
    /// <summary>
    /// Tile width and height passed to the tile map, so every platform tile is 40 by 40 units.
    /// </summary>
    private const int RuudunKoko = 40;
    private const double nopeus = 200;
    private const double hyppyNopeus = 650;
    private Image pelaajankuva = LoadImage("alpha000.png");
    private Image background = LoadImage("Illustration27.png");

    private Image[] idleanimaatio = LoadImages(new[]
    {
        "stand000",
        "stand001",
        "stand003",
        "stand004",
        "stand005",
        "stand006",
        "stand007",
        "stand008",
        "stand009",
        "stand010",
        "stand011",
        "stand012",
        "stand013",
        "stand014",
        "stand015"
    });

    private Image[] kavelyanimaatio = LoadImages(new[]
    {
        "dashFront000",
        "dashFront001",
        "dashFront002",
        "dashFront003",
        "dashFront004",
        "dashFront005",
        "dashFront006"
    });

    private Image[] hyppyanimaatio = LoadImages(new[]
    {
        "jump000",
        "jump001",
        "jump003",
        "jump004",
        "jump005",
        "jump006",
        "jump007",
        "jump008"
    });

    /// <summary>
    /// Per-player jump counters passed by ref to Hyppaa; they are reset to 0 on a platform and
    /// reaching 2 blocks further air jumps.
    /// </summary>
    double jumpcount = 0, jumpcount2 = 0;

    PlatformCharacter pelaaja;
    PlatformCharacter pelaaja2;


    public override void Begin()
    {
        Gravity = new Vector(0, -1000);

        // Keys can be bound before the players exist because the lambdas read the fields when a
        // key fires, not when it is bound.
        LisaaNappaimet();
        LuoKentta();
        LisaaMusiikki();

        Camera.StayInLevel = true;

        Level.Background.Image = background;
        Level.Background.FitToLevel();
        MasterVolume = 0.5;


        LisaaAseet();
    }

    private void LuoKentta()
    {
        TileMap kentta = TileMap.FromLevelAsset("kentta1.txt");
        kentta.SetTileMethod('#', LuoTaso);
        // Passing the field by ref stores the new character in pelaaja or pelaaja2; if a letter
        // appears twice in the map, the field keeps the last one.
        kentta.SetTileMethod('N', (paikka, leveys, korkeus) => LisaaPelaaja(paikka, ref pelaaja));
        kentta.SetTileMethod('M', (paikka, leveys, korkeus) => LisaaPelaaja(paikka, ref pelaaja2));

        kentta.Execute(RuudunKoko, RuudunKoko);
        Camera.ZoomToLevel();
    }

    private void LuoTaso(Vector paikka, double leveys, double korkeus)
    {
        PhysicsObject taso = PhysicsObject.CreateStaticObject(leveys, korkeus);
        taso.Position = paikka;
        taso.Color = Color.Red;
        taso.Tag = "taso";
        Add(taso);
    }

    private void LisaaPelaaja(Vector paikka, ref PlatformCharacter pelaaja)
    {
        pelaaja = new PlatformCharacter(52, 128);
        pelaaja.Position = paikka;
        pelaaja.Image = pelaajankuva;
        pelaaja.AnimIdle = new Animation(idleanimaatio) {FPS = 10.0};
        // The walk animation uses only frames 2 and 3 of the dash sequence.
        pelaaja.AnimWalk = new Animation(new[] {kavelyanimaatio[2], kavelyanimaatio[3]}) {FPS = 10.0};
        pelaaja.AnimJump = new Animation(hyppyanimaatio) {FPS = 10.0};
        pelaaja.AnimIdle.Start();
        Add(pelaaja);
    }

    private void LisaaAseet()
    {
        LisaaAse(pelaaja);
        LisaaAse(pelaaja2);
    }

    private void LisaaAse(PlatformCharacter pelaaja)
    {
        // A player missing from the map leaves its field null, so that player gets no weapon.
        if (pelaaja != null)
        {
            pelaaja.Weapon = new AssaultRifle(30, 10);
            pelaaja.Weapon.Ammo.Value = 1000;
            pelaaja.Weapon.FireRate = 2;
            pelaaja.Weapon.Image = Game.LoadImage("Empty.png");
            pelaaja.Weapon.ProjectileCollision = AmmusOsui;
        }
    }

    private void LisaaMusiikki()
    {
        MediaPlayer.Play("Twin_Crystal.wav");
        MediaPlayer.IsRepeating = true;
    }

    private void LisaaNappaimet()
    {
        Keyboard.Listen(Key.W, ButtonState.Pressed, () => Hyppaa(pelaaja, hyppyNopeus, ref jumpcount), "Pelaaja 1: Hyppää");
        Keyboard.Listen(Key.A, ButtonState.Down, () => Liikuta(pelaaja, -nopeus), "Pelaaja 1: Liikuta vasemmalle");
        Keyboard.Listen(Key.D, ButtonState.Down, () => Liikuta(pelaaja, nopeus), "Pelaaja 1: Liikuta oikealle");
        Keyboard.Listen(Key.E, ButtonState.Down, () => AmmuAseella(pelaaja), "Pelaaja 1: Ammu");
        Keyboard.Listen(Key.Up, ButtonState.Pressed, () => Hyppaa(pelaaja2, hyppyNopeus, ref jumpcount2), "Pelaaja 2: Hyppää");
        Keyboard.Listen(Key.Left, ButtonState.Down, () => Liikuta(pelaaja2, -nopeus), "Pelaaja 2: Liikuta vasemmalle");
        Keyboard.Listen(Key.Right, ButtonState.Down, () => Liikuta(pelaaja2, nopeus), "Pelaaja 2: Liikuta oikealle");
        Keyboard.Listen(Key.L, ButtonState.Down, () => AmmuAseella(pelaaja2), "Pelaaja 2: Ammu");
        PhoneBackButton.Listen(ConfirmExit, "Lopeta peli");
        Keyboard.Listen(Key.Escape, ButtonState.Pressed, ConfirmExit, "Lopeta peli");
    }

    void Liikuta(PlatformCharacter pelaaja, double nopeus)
    {
        pelaaja.Walk(nopeus);
    }

    void Hyppaa(PlatformCharacter pelaaja, double hyppyNopeus, ref double jumpcount)
    {
        // The ground check runs first and may reset jumpcount to 0 before the count is compared.
        // Example: a press on a platform resets the count to 0, jumps and sets it to 1. A press in
        // the air then passes with 1 < 2 and sets it to 2. A third press in the air fails.
        if (pelaaja != null &&
            (PelaajaOnMaassa(pelaaja, ref jumpcount) ||
             jumpcount < 2))
        {
            // On the air jump, vertical velocity is set straight to the jump speed, replacing any
            // downward speed before Jump is called.
            if (jumpcount == 1)
            {
                pelaaja.Velocity = new Vector(pelaaja.Velocity.X, hyppyNopeus);
            }

            pelaaja.Jump(hyppyNopeus);
            jumpcount++;
            pelaaja.LoopJumpAnim = true;
        }
    }

    /**
     * Tarkistetaan onko kyseinen pelaaja maanpäällä
     */
    bool PelaajaOnMaassa(PlatformCharacter pelaaja, ref double jumpcount)
    {
        foreach (var obj in GetAllObjects())
        {
            if (obj is PhysicsObject tile)
            {
                // Grounded means horizontal overlap with a platform and a bottom between 5 below
                // and 1 above the tile top. Example: a 52-wide player and a 40-wide tile overlap
                // while their centres are less than 46 apart.
                if (tile.Tag?.ToString() == "taso" &&
                    Math.Abs(pelaaja.Position.X - tile.Position.X) < (pelaaja.Size.X + tile.Size.X) / 2 &&
                    pelaaja.Bottom <= tile.Top + 1 &&
                    pelaaja.Bottom >= tile.Top - 5)
                {
                    jumpcount = 0;
                    return true;
                }
            }
        }

        return false;
    }


    void AmmuAseella(PlatformCharacter pelaaja)
    {
        if (pelaaja?.Weapon != null)
        {
            PhysicsObject ammus = pelaaja.Weapon.Shoot();
            // A null result from Shoot is skipped, and a fired knife is tripled in size and
            // removed after two seconds.
            if (ammus != null)
            {
                ammus.Size *= 3;
                ammus.Image = Game.LoadImage("ThrowingKnife.png");
                ammus.MaximumLifetime = TimeSpan.FromSeconds(2);
            }
        }
    }

    private void AmmusOsui(PhysicsObject ammus, PhysicsObject target)
    {
        // A hit only counts while the other player is still alive, so after one player is
        // destroyed, later hits open no second end menu.
        if (target == pelaaja2 && !pelaaja.IsDestroyed)
        {
            pelaaja2.Destroy(); // hävittää avatar kuvan pelaaja2 kohdalta
            ShowEndMenu("Congratulations Player 1! You win!");
        }

        else if (target == pelaaja && !pelaaja2.IsDestroyed)
        {
            pelaaja.Destroy();
            ShowEndMenu("Congratulations Player 2! You win!");
        }
    }

    private void ShowEndMenu(string message)
    {
        // Removing all controls, Escape included, stops both players from moving or shooting
        // behind the menu.
        ClearControls();

        Label messageLabel = new Label(message);
        messageLabel.TextColor = Color.White;
        messageLabel.Position = new Vector(0, 200);
        Add(messageLabel);

        PushButton playAgainButton = new PushButton("Play Again");
        playAgainButton.Position = new Vector(0, 100);
        playAgainButton.Clicked += RestartGame;
        Add(playAgainButton);

        PushButton exitButton = new PushButton("Exit Game");
        exitButton.Position = new Vector(0, 50);
        exitButton.Clicked += ExitGame;
        Add(exitButton);
    }

    private void RestartGame()
    {
        // ClearAll empties the game before Begin rebuilds it; the jump counters are not reset here
        // but return to 0 at the next ground check.
        ClearAll();
        Begin(); // Restart the game
    }

    private void ExitGame()
    {
        Exit();
    }
}
