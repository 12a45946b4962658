/*
 * Checks the Playlists page against the files it writes. playlists.txt holds one JSON object per
 * playlist with name, plID and time, and each playlist-N.txt holds that playlist's songs. Rows are
 * addressed by name in commands, such as Old/Edit. The expected file text shows the app ending
 * each entry with a carriage return, unlike the test helper's own join.
 */
using System.IO;
using Xunit;

public class PlaylistTests
{
    [Fact]
    public void AddAppendsTheCleanedNameAndAnEmptyPlaylistFile()
    {
        var app = new App(active: 2).WithMain("Song A").Start();
        // The typed name loses its exclamation mark. With no playlists yet, the new one gets plID
        // 1 and an empty song file.
        var screen = app.Run("click PlaylistsButton", "type PlaylistName \"Rock Night!\"", "click AddPlaylist");
        Assert.Contains("Name [input \"Rock Night\", locked]", screen);
        Assert.Equal("[{\"playlist\":\"Rock Night\",\"plID\":1,\"time\":\"0\"}\r]", app.PlaylistsFile);
        Assert.Equal("[]", File.ReadAllText(app.Lists + "/playlist-1.txt"));

        // Jazz gets plID 2. An empty name adds nothing, so no playlist-3.txt appears.
        app.Run("type PlaylistName Jazz", "click AddPlaylist", "type PlaylistName \"\"", "click AddPlaylist");
        Assert.EndsWith(",{\"playlist\":\"Jazz\",\"plID\":2,\"time\":\"0\"}\r]", app.PlaylistsFile);
        Assert.False(File.Exists(app.Lists + "/playlist-3.txt"));
        app.Clean();
    }

    [Fact]
    public void WithoutAMainFolderTheInputIsHidden()
    {
        // Without WithMain the prefs hold no MainFolder, so the page asks for one and offers no
        // name input.
        var screen = new App(active: 2).Start().Run("click PlaylistsButton", "wait 0.1");
        Assert.Contains("Please set up the main music folder.", screen);
        Assert.DoesNotContain("PlaylistName", screen);
    }

    [Fact]
    public void PremiumListsEveryPlaylistNewestFirstWithItsTracksOnDiskAndTime()
    {
        // Old shows 03:10 and two songs: Gone has no folder and is not counted. New, with the
        // higher plID, is listed first.
        var app = new App(active: 2).WithMain("Song A", "Song B")
            .List(1, "Old", "03:10", "Song A", "Gone", "Song B").List(2, "New", "0").Start();
        var screen = app.Run("click PlaylistsButton");
        Assert.Matches("Name \\[input \"New\", locked\\]\\n *TrackCount \"\uF001 0\"\\n *Length \"\uF017 0\"\\n(.*\\n)*.*Name \\[input \"Old\", locked\\]\\n *TrackCount \"\uF001 2\"\\n *Length \"\uF017 03:10\"", screen);
        Assert.Contains("PlaylistName", screen);
        Assert.DoesNotContain("UpgradeText", screen);
        app.Clean();
    }

    [Fact]
    public void FreeAccountListsOnlyTheNewestAndOffersTheUpgradeInstead()
    {
        // A level-1 account sees only New, the newest, with an upgrade text in place of the input.
        var app = new App(active: 1).WithMain("Song A").List(1, "Old").List(2, "New").Start();
        var screen = app.Run("click PlaylistsButton");
        Assert.Contains("\"New\"", screen);
        Assert.DoesNotContain("\"Old\"", screen);
        Assert.Contains("UpgradeText", screen);
        Assert.DoesNotContain("PlaylistInput", screen);
        app.Clean();
    }

    [Fact]
    public void RenameWritesTheCleanedNameAndLocksTheField()
    {
        var app = new App(active: 2).WithMain().List(1, "Old", "02:00").Start();
        // The Save path uses the name as typed. The field keeps New-Name, while the file stores
        // NewName without the hyphen and keeps the time 02:00.
        var screen = app.Run("click PlaylistsButton", "click Old/Edit", "type Old/Name \"New-Name\"", "click New-Name/Save");
        Assert.Contains("Name [input \"New-Name\", locked]", screen);
        Assert.Equal("[{\"playlist\":\"NewName\",\"plID\":1,\"time\":\"02:00\"}\r]", app.PlaylistsFile);
        app.Clean();
    }

    [Fact]
    public void ConfirmDeletesTheChosenPlaylistAfterTheListWasRebuilt()
    {
        var app = new App(active: 2).WithMain().List(1, "A").List(2, "B").List(3, "C").Start();
        // Adding D, saving B and leaving the page all rebuild the rows before Delete is pressed,
        // so the confirm must still act on B.
        app.Run("click PlaylistsButton", "type PlaylistName D", "click AddPlaylist", "click B/Edit", "click B/Save",
            "click HomeButton", "click PlaylistsButton");
        Assert.Contains("ConfirmDelete", app.Run("click B/Delete"));
        var screen = app.Run("click ConfirmDelete");
        Assert.DoesNotContain("DeletePanel", screen);
        Assert.DoesNotContain("\"B\"", screen);
        Assert.Contains("\"C\"", screen);
        // Only B's entry and playlist-2.txt are removed; C's entry and file remain.
        Assert.DoesNotContain("\"B\"", app.PlaylistsFile);
        Assert.Contains("\"C\"", app.PlaylistsFile);
        Assert.False(File.Exists(app.Lists + "/playlist-2.txt"));
        Assert.True(File.Exists(app.Lists + "/playlist-3.txt"));
        app.Clean();
    }

    [Fact]
    public void AQuotedNameStaysReadableThroughRenameDeleteAndTotalTime()
    {
        // The C# literal puts backslash-escaped quotes into the JSON, so the playlist reads as Say
        // "Hi". After the rename and delete, the first remaining row is viewed and its total time
        // computed.
        var app = new App(active: 2).WithMain().List(1, "Old").List(2, "Gone").List(3, "Say \\\"Hi\\\"").Start();
        var screen = app.Run("click PlaylistsButton", "click Old/Edit", "type Old/Name New", "click New/Save", "click Gone/Delete",
            "click ConfirmDelete", "click PlaylistItem(Clone)/View", "click TotalTime", "wait 0.1", "click CloseSetList");
        Assert.Contains("Name [input \"Say \"Hi\"\", locked]", screen);
        Assert.Contains("Name [input \"New\", locked]", screen);
        // The empty list's total is 00:00, and the saved name keeps its escaped quotes.
        Assert.Contains("{\"playlist\":\"Say \\\"Hi\\\"\",\"plID\":3,\"time\":\"00:00\"}", app.PlaylistsFile);
        app.Clean();
    }

    [Fact]
    public void CloseDeleteOnlyClosesThePanel()
    {
        var app = new App(active: 2).WithMain().List(1, "A").Start();
        // CloseDelete hides the panel without removing the row or its file.
        var screen = app.Run("click PlaylistsButton", "click A/Delete", "click CloseDelete");
        Assert.DoesNotContain("DeletePanel", screen);
        Assert.Contains("\"A\"", screen);
        Assert.True(File.Exists(app.Lists + "/playlist-1.txt"));
        app.Clean();
    }

    [Fact]
    public void OpenFolderShowsTheTracksFolderInTheFileManager()
    {
        var app = new App(active: 2).WithMain("Song A").List(1, "A");
        // RunProgram starts the built Player.dll as its own process, with the commands on standard
        // input. Opening a folder prints an explorer line with the path, followed by the folder's
        // entries.
        var output = app.RunProgram("click PlaylistsButton", "click A/OpenFolder");
        Assert.Contains("explorer: " + app.Tracks + "\nSong A\n", output);
    }
}
