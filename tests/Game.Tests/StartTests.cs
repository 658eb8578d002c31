/*
 * A smoke test: the main menu runs five frames and prints its scene without any exception.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void MainMenuStartsAndShowsItsScreen()
    {
        Play.Boot();
        var screen = Play.Run("frames 5", "show");
        Assert.Contains("Main Camera", screen);
        Assert.DoesNotContain("[exception]", screen);
    }
}
