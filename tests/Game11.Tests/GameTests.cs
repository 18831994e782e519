/*
 * xUnit tests that play the platformerPeli game through the console stub of Jypeli. Play feeds the
 * given input lines, runs the game until it exits or input runs out, and returns one printed block
 * per line read, each listing the non-static objects and their positions. The tests compare those
 * blocks, count them, or read a player's height with Y.
 */
using Xunit;

namespace Game11.Tests;

public class GameTests
{
    /// <summary>
    /// Each player's printed line after the opening 60 frames, with player 1 listed first.
    /// </summary>
    private const string Player1 = "PlatformCharacter (-300, -96)";
    private const string Player2 = "PlatformCharacter (300, -96)";

    private static string[] Play(params string[] lines)
    {
        var output = new StringWriter();
        Console.SetIn(new StringReader(string.Join("\n", lines)));
        Console.SetOut(output);
        using var game = new platformerPeli.platformerPeli();
        game.Run();
        // Every input line's block ends in a blank line, so splitting on it gives one block per
        // line; RemoveEmptyEntries drops the empty piece after the last.
        return output.ToString().Split("\n\n", StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Reads the y coordinate from the player-th line of a block: "PlatformCharacter (300, -96)"
    /// splits at ", " into "-96)", which gives -96.
    /// </summary>
    private static double Y(string block, int player) => double.Parse(block.Split('\n')[player].Split(", ")[1].TrimEnd(')'));

    [Fact]
    public void RoundStartsWithBothPlayersOnTheFloorOfTheLevel()
    {
        Assert.Equal($"{Player1}\n{Player2}", Play("60")[0]);
    }

    [Fact]
    public void KeysMoveEachPlayer()
    {
        var blocks = Play("60", "D Left 30", "A Right 30");
        Assert.Equal("PlatformCharacter (-200, -96)\nPlatformCharacter (200, -96)", blocks[1]);
        Assert.Equal($"{Player1}\n{Player2}", blocks[2]);
    }

    [Fact]
    public void PlayersJumpTwiceInTheAirAndAgainAfterLanding()
    {
        var blocks = Play("60", "W", "40", "W 10", "47", "Up", "W 10", "120", "W Up 40", "W 10");
        Assert.True(Y(blocks[3], 0) > Y(blocks[2], 0), "second jump");
        Assert.True(Y(blocks[6], 0) < Y(blocks[5], 0), "no third jump");
        Assert.True(Y(blocks[8], 0) > -96 && Y(blocks[8], 1) > -96 && Y(blocks[9], 0) > Y(blocks[8], 0), "jumps after landing");
    }

    [Fact]
    public void KnivesFlyTheWayThePlayerLastWalkedOneEachHalfSecond()
    {
        var blocks = Play("60", "Left", "E L 10");
        // Skips the two player lines so only the knife lines remain.
        Assert.Equal("PhysicsObject (-133, -96)\nPhysicsObject (130, -96)", blocks[2].Split('\n', 3)[2]);
    }

    [Fact]
    public void KnifeThatHitsTheOtherPlayerWinsTheRound()
    {
        var blocks = Play("60", "L 10", "D 30", "E 60", "D 30");
        Assert.Equal($"{Player1}\n{Player2}", blocks[1]);
        var won = "PlatformCharacter (-200, -96)\nLabel \"Congratulations Player 1! You win!\"\nPushButton \"Play Again\"\nPushButton \"Exit Game\"";
        Assert.Equal(won, blocks[3]);
        Assert.Equal(won, blocks[4]);
        Assert.EndsWith("Player 2! You win!\"\nPushButton \"Play Again\"\nPushButton \"Exit Game\"", Play("60", "Left", "Up 74", "E L", "40")[4]);
    }

    [Fact]
    public void PlayAgainStartsANewRound()
    {
        var blocks = Play("E 60", "Play Again", "60", "D 30");
        Assert.Equal($"PlatformCharacter (-200, -96)\n{Player2}", blocks[3]);
    }

    [Fact]
    public void ExitGameEscapeAndBackEndTheGame()
    {
        // Clicking Exit Game stops the loop once that line's block is printed, so the third line
        // is never read; Escape and Back likewise leave a single block.
        Assert.Equal(2, Play("E 60", "Exit Game", "60").Length);
        Assert.Single(Play("Escape", "60"));
        Assert.Single(Play("Back", "60"));
    }
}
