/*
 * Checks start-up, account levels and window controls on fresh temporary folders. Each test builds
 * an App, optionally seeds the Active level in PlayerPrefs.json, starts a Host, drives it with
 * text commands and searches the returned screen text. A second Start on the same App reuses the
 * data folder, so it sees the prefs the first run saved. Many tests end with Clean, which fails on
 * any exception or error in the log.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests
{
    [Fact]
    public void StartsOnTheRegistrationFormWithTheNavHiddenAndThePlayerClosed()
    {
        var app = new App().Start();
        var screen = app.Run("show");
        Assert.Contains("Email [input", screen);
        Assert.Contains("Key [input", screen);
        Assert.Contains("Activate [button]", screen);
        Assert.DoesNotContain("HomeButton", screen);
        Assert.DoesNotContain("PlaylistsButton", screen);
        Assert.DoesNotContain("SetupButton", screen);
        Assert.DoesNotContain("PlayerPanel", screen);
        app.Clean();
    }

    [Fact]
    public void RegistrationIsRefusedByTheLicenceServer()
    {
        var app = new App().Start();
        // With no stored level, the Activate click goes to the licence check. The expected message
        // ends with the server's reply, Refused, and nothing is saved under Active.
        var screen = app.Run("type Email a@b.example", "type Key K-1", "click Activate", "wait 1");
        Assert.Contains("Message \"Please activate your account at www.singalong.example : Received: Refused", screen);
        Assert.DoesNotContain("\"Active\"", app.Prefs);
        Assert.DoesNotContain("HomeButton", app.Run("wait 0.1"));
        app.Clean();
    }

    [Fact]
    public void RegisteredStartHidesTheFormAndTheNextStartCountsDownToTheUpgradeCheck()
    {
        var app = new App(active: 1).Start();
        var screen = app.Run("show");
        Assert.DoesNotContain("Email", screen);
        Assert.Contains("HomeInfo", screen);
        Assert.Contains("HomeButton", screen);
        Assert.Contains("multiScreen", app.Prefs);

        // Start builds a new Host but leaves PlayerPrefs.json as the first run wrote it, since
        // WritePrefs only writes a missing file. The countdown is expected only on this second
        // start.
        screen = app.Start().Run("show");
        // The doubled escaping matches a literal backslash followed by n in the shown text, not a
        // line break.
        Assert.Matches("Please hit the Check Upgrade in the next\\\\n\\d+ days \\d\\dh \\d\\dm", screen);
        app.Clean();
    }

    [Theory]
    [InlineData(1, "displays: 1 of 1 active")]
    [InlineData(2, "displays: 2 of 2 active")]
    public void PremiumShowsTheSecondScreenButtonWhichActivatesASecondDisplay(int displays, string header)
    {
        // Level 2 hides the upgrade panel. The displays argument reaches the program through
        // UNITY_DISPLAYS, and both numbers in the header follow it.
        var app = new App(active: 2, displays: displays).Start();
        var screen = app.Run("show");
        Assert.DoesNotContain("UpgradePanel", screen);
        Assert.Contains(header, app.Run("click SecondScreen"));
        app.Clean();
    }

    [Fact]
    public void RefusedUpgradeCheckMakesTheAccountFree()
    {
        var app = new App(active: 1).Start();
        var screen = app.Run("click CheckUpgrade", "wait 0.1");
        Assert.Contains("Your account has not been upgraded", screen);
        Assert.Contains("UpgradePanel", screen);
        Assert.Contains("You are using a free account", screen);
        // A refused check keeps the stored level at 1 rather than removing it.
        Assert.Contains("\"Active\":1", app.Prefs);
        app.Clean();
    }

    [Fact]
    public void DeactivateForgetsTheAccountAndQuits()
    {
        var app = new App(active: 1).Start();
        app.Run("click Deactivate");
        Assert.True(app.Host.Quit);
        Assert.DoesNotContain("\"Active\"", app.Prefs);
    }

    [Fact]
    public void UpgradeAndFacebookOpenTheirAddresses()
    {
        var app = new App(active: 1).Start();
        app.Run("click Upgrade", "click Facebook");
        // Opening an address shows up as an open line written to Out.
        Assert.Contains("open https://licensing.example/account.php", app.Out.ToString());
        Assert.Contains("open https://www.facebook.com/ExampleStudioPage", app.Out.ToString());
    }

    [Fact]
    public void NavButtonsShowTheirPageAloneAndExitQuits()
    {
        var app = new App(active: 1).Start();
        var screen = app.Run("click SetupButton");
        Assert.Contains("\nSetup\n", screen);
        Assert.DoesNotContain("\nHome\n", screen);
        screen = app.Run("click PlaylistsButton");
        Assert.Contains("\nPlaylists\n", screen);
        Assert.DoesNotContain("\nSetup\n", screen);
        screen = app.Run("click HomeButton");
        Assert.Contains("\nHome\n", screen);
        Assert.DoesNotContain("\nPlaylists\n", screen);
        app.Run("click ExitButton");
        Assert.True(app.Host.Quit);
        app.Clean();
    }

    [Fact]
    public void WindowTogglesFullScreenAndClosesOnDesktopOnly()
    {
        var app = new App().Start();
        var screen = app.Run("click ToggleWindow");
        Assert.Contains("full screen: on", screen);
        Assert.Contains("WindowIcon \"\uF2D0\"", screen);
        Assert.Contains("WindowIcon \"\uF2D2\"", app.Run("click ToggleWindow"));
        app.Run("click CloseWindow");
        Assert.True(app.Host.Quit);

        // A new App sets UNITY_PLATFORM to Android, and its screen then has no element whose name
        // contains Window.
        Assert.DoesNotContain("Window", new App(platform: "Android").Start().Run("show"));
    }

    [Fact]
    public void DragThresholdScalesWithTheCanvas()
    {
        var app = new App();
        // The Host is built from a custom scene action that runs the normal build and then sets
        // the canvas scale to 1.5, so the threshold is read from a scaled scene. The expected 15
        // equals 10 times 1.5.
        app.Host = new Host(() => { Scene.Build(); Object.FindObjectOfType<Canvas>().scaleFactor = 1.5f; }, app.Out, app.Log);
        Assert.Contains("pixelDragThreshold = 15", Host.Inspect(Host.Find("EventSystem")));
    }
}
