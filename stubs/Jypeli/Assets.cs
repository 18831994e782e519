// Stand-in for the Jypeli game library's weapons.
namespace Jypeli.Assets;

public class AssaultRifle : GameObject
{
    private double lastShot = double.NegativeInfinity;

    public AssaultRifle(double width, double height) => Size = new Vector(width, height);

    public IntMeter Ammo { get; } = new();
    public double FireRate { get; set; }
    public Action<PhysicsObject, PhysicsObject> ProjectileCollision { get; set; }
    internal PlatformCharacter Owner;

    public PhysicsObject Shoot()
    {
        if (Ammo.Value <= 0 || Game.Current.Time - lastShot < 1 / FireRate) return null;
        Ammo.Value--;
        lastShot = Game.Current.Time;
        var projectile = new PhysicsObject(5, 2) { Position = Owner.Position, Velocity = new Vector(1000 * Owner.Facing, 0), ShotBy = this };
        Game.Current.Add(projectile);
        return projectile;
    }
}
