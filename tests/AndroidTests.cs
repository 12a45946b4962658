using System.IO;
using UnityEngine;
using Xunit;

public class AndroidTests
{
    /// <summary>Adds a playlist of both tracks, totals it, and plays the first track.</summary>
    static string AddViewTotalAndPlay(App app)
    {
        app.Run("click PlaylistsButton", "type PlaylistName Road", "click AddPlaylist", "click Road/View",
            "drag AllSongs/A SetList 0", "drag AllSongs/B SetList 1", "click TotalTime", "wait 0.5");
        // The total is checked in the saved playlists file rather than on screen.
        Assert.Contains("\"time\":\"00:03\"", File.ReadAllText(app.Data + "/DO NOT REMOVE - Playlists/playlists.txt"));
        // The quoted "1: A" stays one word when the host splits the command, and Find matches it
        // against the label a row shows rather than its name.
        var screen = app.Run("click CloseSetList", "click Road/Play", "wait 0.1", "click \"1: A\"", "wait 0.1", "click PlayerPanel/Play", "wait 0.5");
        Assert.Contains("SongName \"A\"", screen);
        Assert.True(Object.FindObjectOfType<AudioSource>().isPlaying);
        app.Clean();
        return screen;
    }

    [Fact]
    public void FromSdk29TheAppKeepsEverythingInItsOwnFolder()
    {
        var app = new App(2, platform: "Android", sdk: 29);
        app.Tracks = app.Data + "/Tracks Go In Here";
        app.Track("A", mp3: true).Track("B", wav: 2).Start();
        Assert.Equal("[]", File.ReadAllText(app.Data + "/DO NOT REMOVE - Playlists/playlists.txt"));
        Assert.Equal("29", Object.FindObjectOfType<HomeMenu>().androidVersionText.text);
        // The SetupButton's absence at SDK 29 contrasts with its presence in the SDK 28 test
        // below.
        Assert.DoesNotContain("SetupButton", AddViewTotalAndPlay(app));
    }

    [Fact]
    public void BelowSdk29TracksSitInTheChosenFolderAndPlaylistsInTheAppsOwn()
    {
        var app = new App(2, platform: "Android", sdk: 28);
        app.Tracks = app.Main;
        app.Track("A", mp3: true).Track("B", wav: 2).Start();
        // The main folder is set through the setup screen before any playlist is made.
        app.Run("click SetupButton", "type MainFolder " + app.Main, "click Save", "wait 0.1");
        Assert.Equal("28", Object.FindObjectOfType<HomeMenu>().androidVersionText.text);
        Assert.Contains("SetupButton", AddViewTotalAndPlay(app));
        // The playlists folder must not be created inside the chosen tracks folder.
        Assert.False(Directory.Exists(app.Main + "/DO NOT REMOVE - Playlists"));
    }

    [Fact]
    public void RegistrationIsRefusedByTheLicenceServer()
    {
        var app = new App(platform: "Android").Start();
        var screen = app.Run("type Email a@b.example", "type Key K-1", "click Activate", "wait 0.1");
        Assert.Contains("Message \"Pleas activate your account at www.singalong.example : Received: Refused", screen);
        Assert.DoesNotContain("\"Active\"", app.Prefs);
        app.Clean();
    }
}
