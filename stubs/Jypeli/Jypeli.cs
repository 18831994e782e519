// Stand-in for the Jypeli game library, with no window, renderer or sound: played through standard input and output.
using Jypeli.Assets;
using Jypeli.Controls;

namespace Jypeli;

public abstract class Game : IDisposable
{
    internal static Game Current;
    internal readonly List<GameObject> Objects = new();
    internal double Time;
    private bool exiting;

    public Keyboard Keyboard { get; } = new();
    public PhoneBackButton PhoneBackButton => new(Keyboard);
    public Camera Camera { get; } = new();
    public Level Level { get; } = new();
    public MediaPlayer MediaPlayer { get; } = new();
    public double MasterVolume { get; set; }

    internal static string ContentPath(string name) => Path.Combine(AppContext.BaseDirectory, "Content", name);

    public static Image LoadImage(string name)
    {
        // Only reads the file, throwing if it is missing; unlike Jypeli's LoadImage, the Image
        // returned holds nothing.
        File.ReadAllBytes(ContentPath(Path.HasExtension(name) ? name : name + ".png"));
        return new Image();
    }

    public static Image[] LoadImages(string[] names) => Array.ConvertAll(names, LoadImage);

    public virtual void Begin() { }

    /// <summary>
    /// Unlike Jypeli's windowed loop, each input line either clicks the PushButton whose text it
    /// matches or holds the named keys for the trailing number of 60 Hz frames (1 if none), with
    /// Pressed handlers firing only in the first frame; then every non-static object is printed,
    /// ending with a blank line.
    /// </summary>
    public void Run()
    {
        Current = this;
        Begin();
        string line;
        while (!exiting && (line = Console.ReadLine()) != null)
        {
            var button = Objects.OfType<PushButton>().FirstOrDefault(b => b.Text == line.Trim());
            if (button != null) button.Click();
            else
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int frames = words.Length > 0 && int.TryParse(words[^1], out int count) ? count : 1;
                var keys = new List<Key>();
                foreach (var word in words)
                    if (!int.TryParse(word, out _) && Enum.TryParse(word, true, out Key key)) keys.Add(key);
                for (int frame = 0; frame < frames; frame++)
                {
                    foreach (var listener in Keyboard.Listeners.ToList())
                        if (keys.Contains(listener.Key) && (listener.State == ButtonState.Down || frame == 0)) listener.Handler();
                    Update();
                    Time += 1.0 / 60;
                    Objects.RemoveAll(o => o.IsDestroyed || Time - o.AddedAt > o.MaximumLifetime.TotalSeconds);
                }
            }
            foreach (var o in Objects.Where(o => o is not PhysicsObject { IsStatic: true })) Console.WriteLine(o);
            Console.WriteLine();
        }
    }

    protected virtual void Update() { }

    public void Add(GameObject o)
    {
        o.AddedAt = Time;
        Objects.Add(o);
    }

    public List<GameObject> GetAllObjects() => Objects.ToList();
    public void ClearControls() => Keyboard.Listeners.Clear();

    public void ClearAll()
    {
        Objects.Clear();
        ClearControls();
    }

    public void Exit() => exiting = true;
    /// <summary>
    /// Exits at once, where Jypeli first asks the player to confirm.
    /// </summary>
    public void ConfirmExit() => Exit();
    public void Dispose() { }
}

public class PhysicsGame : Game
{
    public Vector Gravity { get; set; }

    protected override void Update()
    {
        var all = Objects.OfType<PhysicsObject>().ToList();
        foreach (var o in all.Where(o => !o.IsStatic))
        {
            if (o.ShotBy == null) o.Velocity += Gravity * (1.0 / 60);
            o.Position += new Vector(o.Velocity.X + o.WalkSpeed, o.Velocity.Y) * (1.0 / 60);
            o.WalkSpeed = 0;
            if (o.ShotBy != null)
            {
                var target = all.FirstOrDefault(x => x != o && x != o.ShotBy.Owner && !x.IsDestroyed && Overlap(o, x) is { X: > 0, Y: > 0 });
                if (target == null) continue;
                o.ShotBy.ProjectileCollision?.Invoke(o, target);
                o.Destroy();
            }
            else foreach (var s in all.Where(x => x.IsStatic))
            {
                // Jypeli's physics engine also makes moving objects collide with each other; here
                // an object that is not a projectile is only pushed out of static ones, along the
                // smaller overlap.
                var overlap = Overlap(o, s);
                if (overlap.X <= 0 || overlap.Y <= 0) continue;
                if (overlap.X < overlap.Y) o.Position += new Vector(Math.Sign(o.Position.X - s.Position.X) * overlap.X, 0);
                else
                {
                    o.Position += new Vector(0, Math.Sign(o.Position.Y - s.Position.Y) * overlap.Y);
                    o.Velocity = new Vector(o.Velocity.X, 0);
                }
            }
        }
    }

    private static Vector Overlap(GameObject a, GameObject b) =>
        new((a.Size.X + b.Size.X) / 2 - Math.Abs(a.Position.X - b.Position.X), (a.Size.Y + b.Size.Y) / 2 - Math.Abs(a.Position.Y - b.Position.Y));
}

public record struct Vector(double X, double Y)
{
    public static Vector operator +(Vector a, Vector b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector operator *(Vector v, double k) => new(v.X * k, v.Y * k);
}

public class GameObject
{
    internal double AddedAt;
    public bool IsDestroyed;

    public Vector Position { get; set; }
    public Vector Size { get; set; }
    public double Top => Position.Y + Size.Y / 2;
    public double Bottom => Position.Y - Size.Y / 2;
    public Image Image { get; set; }
    public Color Color { get; set; }
    public object Tag { get; set; }
    public TimeSpan MaximumLifetime { get; set; } = TimeSpan.MaxValue;
    public void Destroy() => IsDestroyed = true;
    public override string ToString() => $"{GetType().Name} ({(int)Math.Round(Position.X)}, {(int)Math.Round(Position.Y)})";
}

public class PhysicsObject : GameObject
{
    internal bool IsStatic;
    internal double WalkSpeed;
    internal AssaultRifle ShotBy;

    public PhysicsObject(double width, double height) => Size = new Vector(width, height);

    public Vector Velocity { get; set; }
    public static PhysicsObject CreateStaticObject(double width, double height) => new(width, height) { IsStatic = true };
}

public class PlatformCharacter(double width, double height) : PhysicsObject(width, height)
{
    private AssaultRifle weapon;
    internal double Facing = 1;

    public Animation AnimIdle { get; set; }
    public Animation AnimWalk { get; set; }
    public Animation AnimJump { get; set; }
    public bool LoopJumpAnim { get; set; }

    public AssaultRifle Weapon
    {
        get => weapon;
        set
        {
            weapon = value;
            weapon.Owner = this;
        }
    }

    public void Walk(double speed)
    {
        WalkSpeed = speed;
        Facing = Math.Sign(speed);
    }

    /// <summary>
    /// Unlike Jypeli, whose Jump only works while the character is on the ground, this stub sets
    /// the upward speed at any height.
    /// </summary>
    public void Jump(double speed) => Velocity = new Vector(Velocity.X, speed);
}

public class Label(string text) : GameObject
{
    public string Text => text;
    public Color TextColor { get; set; }
    public override string ToString() => $"{GetType().Name} \"{Text}\"";
}

public class PushButton(string text) : Label(text)
{
    public event Action Clicked;
    internal void Click() => Clicked?.Invoke();
}

public class IntMeter
{
    public int Value { get; set; }
}

public class TileMap
{
    private readonly Dictionary<char, Action<Vector, double, double>> methods = new();
    private string[] rows;

    public static TileMap FromLevelAsset(string name) => new() { rows = File.ReadAllLines(Game.ContentPath(name)) };
    public void SetTileMethod(char tile, Action<Vector, double, double> method) => methods[tile] = method;

    public void Execute(double tileWidth, double tileHeight)
    {
        int columns = rows.Max(r => r.Length);
        for (int row = 0; row < rows.Length; row++)
            for (int column = 0; column < rows[row].Length; column++)
                if (methods.TryGetValue(rows[row][column], out var method))
                    method(new Vector((column + 0.5 - columns / 2.0) * tileWidth, (rows.Length / 2.0 - row - 0.5) * tileHeight), tileWidth, tileHeight);
    }
}

public class Image { }

public enum Color { Red, White }

public class Animation
{
    public Animation(Image[] frames) { }

    public double FPS { get; set; }
    public void Start() { }
}

public class Camera
{
    public bool StayInLevel { get; set; }
    public void ZoomToLevel() { }
}

public class Level
{
    public Background Background { get; } = new();
}

public class Background
{
    public Image Image { get; set; }
    public void FitToLevel() { }
}

public class MediaPlayer
{
    public bool IsRepeating { get; set; }
    public void Play(string name) => File.ReadAllBytes(Game.ContentPath(name));
}
