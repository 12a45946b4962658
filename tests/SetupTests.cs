/*
 * Exercises the setup screen end to end by driving an App with scripted commands (click, type,
 * pick, choose, wait, cancel) and checking the returned screen text, the files under app.Main and
 * the saved Prefs. Each test starts a fresh App with active: 1, and all but the last end with
 * app.Clean().
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SetupTests
{
    [Fact]
    public void BrowsePutsThePickedFolderIntoMainFolderAndCancelLeavesIt()
    {
        var app = new App(active: 1).Start();
        var screen = app.Run("click SetupButton", "click Browse");
        Assert.Contains("dialog: Select Folder", screen);
        screen = app.Run("pick " + app.Main, "wait 0.1");
        Assert.Contains("MainFolder [input \"" + app.Main + "\"]", screen);
        // After cancelling, the field must still hold the earlier pick, so a cancelled dialog
        // writes nothing.
        screen = app.Run("click Browse", "cancel", "wait 0.1");
        Assert.Contains("dialog: none", screen);
        Assert.Contains("MainFolder [input \"" + app.Main + "\"]", screen);
        app.Clean();
    }

    [Fact]
    public void SaveMakesTheFoldersAndThePlaylistsPageOffersTheInputAtOnce()
    {
        var app = new App(active: 1).Start();
        // Before any save, the playlists page shows the setup prompt rather than the PlaylistName
        // input checked at the end.
        Assert.Contains("Please set up the main music folder.", app.Run("click PlaylistsButton"));
        var screen = app.Run("click SetupButton", "type MainFolder " + app.Main, "click Save");
        Assert.Contains("SetupMessage \"Saved\"", screen);
        // Save is off right after saving and is expected back on after the 3 second wait below.
        Assert.Contains("Save [button, off]", screen);
        // A first save writes an empty JSON list to playlists.txt and creates the tracks folder.
        Assert.Equal("[]", File.ReadAllText(app.Main + "/DO NOT REMOVE - Playlists/playlists.txt"));
        Assert.True(Directory.Exists(app.Main + "/Tracks Go In Here"));
        Assert.Contains("\"MainFolder\":\"" + app.Main + "\"", app.Prefs);
        Assert.Contains("Save [button]", app.Run("wait 3"));

        Assert.Contains("PlaylistName [input", app.Run("click PlaylistsButton"));
        app.Clean();
    }

    [Fact]
    public void SavingAnExistingFolderUpdatesTheSettingAndAnEmptyOneIsRefused()
    {
        var app = new App(active: 1).Start();
        // Pre-creating the playlists folder takes Save down the already-exists path, which must
        // still write the MainFolder pref.
        Directory.CreateDirectory(app.Main + "/DO NOT REMOVE - Playlists");
        var screen = app.Run("click SetupButton", "type MainFolder " + app.Main, "click Save");
        Assert.Contains("Folder already exists. Setting updated.", screen);
        Assert.Contains("\"MainFolder\":\"" + app.Main + "\"", app.Prefs);
        // An empty quoted path must be refused.
        Assert.Contains("no folder selected!", app.Run("type MainFolder \"\"", "click Save"));
        app.Clean();
    }

    [Fact]
    public void FontChoiceGoesOnBothLyricsTextsAndIsBackAtTheNextStart()
    {
        var app = new App(active: 1).Start();
        app.Run("click SetupButton", "choose Font 1");
        var menu = Object.FindObjectOfType<HomeMenu>();
        Assert.Equal("Alternate", menu.lyricsPanels[0].font.name);
        Assert.Equal("Alternate", menu.lyricsPanels[1].font.name);

        // Starting the app again must restore choice 1 on both the dropdown and the lyrics panel.
        Assert.Contains("Font [choice 1: Alternate]", app.Start().Run("click SetupButton"));
        Assert.Equal("Alternate", Object.FindObjectOfType<HomeMenu>().lyricsPanels[0].font.name);
        app.Clean();
    }

    [Fact]
    public void FullScreenFlips()
    {
        var app = new App(active: 1).Start();
        Assert.Contains("full screen: on", app.Run("click SetupButton", "click FullScreen"));
        // Two clicks must give opposite states: on, then off.
        Assert.Contains("full screen: off", app.Run("click FullScreen"));
    }
}
