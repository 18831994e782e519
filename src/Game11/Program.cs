/*
 * Creates the game, runs its loop, and disposes it when Run returns.
 */
namespace platformerPeli;

public static class Program
{
    [STAThread]
    private static void Main()
    {
        using var game = new platformerPeli();
        game.Run();
    }
}
