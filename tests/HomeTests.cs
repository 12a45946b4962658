using Xunit;

public class HomeTests
{
    [Fact]
    public void StartsOnTheRegistrationFormWithTheNavHidden()
    {
        var app = new App().Start();
        var screen = app.Run("show");
        Assert.Contains("Email [input", screen);
        Assert.Contains("Key [input", screen);
        Assert.Contains("Activate [button]", screen);
        Assert.DoesNotContain("HomeButton", screen);
        Assert.DoesNotContain("PlaylistsButton", screen);
        Assert.DoesNotContain("SetupButton", screen);
        app.Clean();
    }
}
