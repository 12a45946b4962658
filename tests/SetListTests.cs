/*
 * Checks the set list panel opened from a playlist's View button. Saved songs appear in order in
 * SetList and every other track folder in AllSongs; the tests cover dragging and removing rows,
 * search, per-track info and the total time written back to playlists.txt. The Rock helper makes
 * four track folders and a Rock playlist with id 1. Songs reads that playlist's file, where the
 * app ends each song entry with a carriage return.
 */
using System.IO;
using Xunit;

public class SetListTests
{
    static App Rock(int active, params string[] saved)
    {
        // saved becomes the songs array, so its order is the order written to playlist-1.txt.
        var app = new App(active).WithMain("Song A", "Song B", "Song C", "Love Song").List(1, "Rock", "0", saved);
        return app.Start();
    }

    static string Songs(App app) => File.ReadAllText(app.Lists + "/playlist-1.txt");

    [Fact]
    public void ViewShowsTheSavedTracksInOrderAndEveryOtherTrackBelow()
    {
        // A level-1 account still lists every saved song but warns that only five will show.
        var app = Rock(1, "Song C", "Song A");
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "wait 0.1");
        Assert.Contains("SetListName \"Rock\"", screen);
        // SetList must show C before A, as saved, and both above the Search element.
        Assert.Matches("SetList\\n.*\\n *Label \"Song C\"\\n(.*\\n)*.*Label \"Song A\"\\n(.*\\n)*.*Search", screen);
        Assert.Matches("AllSongs\\n(.*\\n)*.*Label \"Song B\"", screen);
        Assert.Matches("AllSongs\\n(.*\\n)*.*Label \"Love Song\"", screen);
        Assert.Contains("SLCount \"Tracks: 2\"", screen);
        Assert.Contains("Your set list will only show 5 songs from this list.", screen);
        app.Clean();
    }

    [Fact]
    public void DragSavesTheOrderOnScreenAndAsksForANewTotal()
    {
        var app = Rock(2, "Song C", "Song A");
        // Worked order: saved [C, A]; B dropped at index 1 gives [C, B, A]; A moved to index 0
        // gives [A, C, B], the order expected in the file.
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "drag \"AllSongs/Song B\" SetList 1",
            "drag \"SetList/Song A\" SetList 0", "wait 0.1");
        Assert.Equal("[{\"Song\":\"Song A\"}\r,{\"Song\":\"Song C\"}\r,{\"Song\":\"Song B\"}\r]", Songs(app));
        Assert.Contains("List Changed,\\n update before leaving", screen);
        Assert.Contains("SLCount \"Tracks: 3\"", screen);
        app.Clean();
    }

    [Fact]
    public void DragKeepsTheSpeedSavedWithATrack()
    {
        var app = Rock(2);
        // A hand-written Speed field on Song C must come through the reorder unchanged.
        File.WriteAllText(app.Lists + "/playlist-1.txt", "[{\"Song\":\"Song C\",\"Speed\":95.5},{\"Song\":\"Song A\"}]");
        app.Run("click PlaylistsButton", "click Rock/View", "drag \"SetList/Song A\" SetList 0", "wait 0.1");
        Assert.Equal("[{\"Song\":\"Song A\"}\r,{\"Song\":\"Song C\",\"Speed\":95.5}\r]", Songs(app));
        app.Clean();
    }

    [Fact]
    public void FreeAccountRefusesASixthTrack()
    {
        var app = new App(1).WithMain("A", "B", "C", "D", "E", "F").List(1, "Rock", "0", "A", "B", "C", "D", "E").Start();
        var before = File.ReadAllText(app.Lists + "/playlist-1.txt");
        // With five songs on a level-1 account, the drop of F is refused. A message goes to Out, F
        // stays in AllSongs and the file text is unchanged.
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "drag AllSongs/F SetList 0", "wait 0.1");
        Assert.Contains("SetList is full", app.Out.ToString());
        Assert.Matches("AllSongs\\n(.*\\n)*.*Label \"F\"", screen);
        Assert.Equal(before, File.ReadAllText(app.Lists + "/playlist-1.txt"));
    }

    [Fact]
    public void SearchKeepsTheMatchingNamesAndClearShowsAllAgain()
    {
        var app = Rock(2, "Song C");
        // LOVE in capitals still finds Love Song, so the search ignores case. Song C stays on
        // screen because it sits in the set list.
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "type SearchText LOVE", "wait 0.1");
        Assert.Matches("AllSongs\\n(.*\\n)*.*Label \"Love Song\"", screen);
        Assert.DoesNotContain("\"Song B\"", screen);
        Assert.Contains("\"Song C\"", screen);
        screen = app.Run("click ClearSearch", "wait 0.1");
        Assert.Contains("\"Song B\"", screen);
        Assert.Contains("\"Love Song\"", screen);
        app.Clean();
    }

    [Fact]
    public void TotalTimeSumsTheFirstMp3AndWavOfEachTrackAndTheRowShowsItAfterClose()
    {
        // Worked total: 2 + m + (1 + m) = 5 seconds, with m the test MP3, so that MP3 counts as 1
        // s. The total is shown as 00:05 and saved as the playlist's time.
        var app = new App(2).WithMain().Track("Song A", wav: 2).Track("Song B", mp3: true).Track("Song C", wav: 1, mp3: true)
            .List(1, "Rock", "0", "Song A", "Song B", "Song C").Start();
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "click TotalTime", "wait 0.5");
        Assert.Contains("TotalTimeText \"Total Time: 00:05\"", screen);
        Assert.Contains("\"time\":\"00:05\"", app.PlaylistsFile);
        // Closing the panel hides it, and the playlist's row then shows the new time.
        screen = app.Run("click CloseSetList");
        Assert.DoesNotContain("SetListPanel", screen);
        Assert.Contains("Length \"\uF017 00:05\"", screen);
        app.Clean();
    }

    [Fact]
    public void TotalTimeHandsThePanelBackWhenATrackCannotBeLoaded()
    {
        // Bad's folder gets a Bad.mp3 that holds text, so its audio cannot load.
        var app = new App(2).WithMain("Bad").Track("Song A", wav: 1).List(1, "Rock", "03:00", "Song A", "Bad").Start();
        File.WriteAllText(app.Tracks + "/Bad/Bad.mp3", "not audio");
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "click TotalTime", "wait 0.5");
        // The old 03:00 stays in the button text and in the file, and stopClicks is inactive again
        // after the failure.
        Assert.Contains("TotalTimeText \"Click to update total time \\n \uF017 03:00\"", screen);
        Assert.False(UnityEngine.Object.FindObjectOfType<UnityEngine.UI.Extensions.SetListMaker>().stopClicks.activeSelf);
        Assert.Contains("\"time\":\"03:00\"", app.PlaylistsFile);
    }

    [Fact]
    public void RemoveTakesARowOutOfTheSetListAndSavesIt()
    {
        var app = Rock(2, "Song C", "Song A");
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "wait 0.1", "click \"SetList/Song C/Remove\"", "wait 0.1");
        Assert.Matches("AllSongs\\n(.*\\n)*.*Label \"Song C\"", screen);
        // Song C goes back to AllSongs, and the file keeps only Song A.
        Assert.Equal("[{\"Song\":\"Song A\"}\r]", Songs(app));
        Assert.Contains("List Changed", screen);
        app.Clean();
    }

    [Fact]
    public void InfoListsThePlaylistsThatHoldTheTrackUntilTheNextPress()
    {
        var app = new App(2).WithMain("Song A", "Song B").List(1, "Rock", "0", "Song A").List(2, "Jazz", "0", "Song A").Start();
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "wait 0.1", "click \"SetList/Song A/Info\"");
        // Info on Song A lists both playlists that hold it, each on its own bullet line.
        Assert.Contains("ListText \"<b>Song A:</b> \\n\\n• Rock \\n\\n• Jazz \\n\\n\"", screen);
        Assert.Contains("ListText \"Song B\\n is not in any list\"", app.Run("click \"AllSongs/Song B/Info\""));
        // Pressing TotalTime removes the PresentList info panel.
        Assert.DoesNotContain("PresentList", app.Run("click TotalTime"));
        app.Clean();
    }

    [Fact]
    public void FolderShowsTheTracksOwnFolderInTheFileManager()
    {
        var app = new App(2).WithMain().Track("Song A", lyrics: "la").List(1, "Rock", "0");
        // The Folder button of an AllSongs row prints the track's own folder followed by its one
        // file, lyrics.txt.
        var output = app.RunProgram("click PlaylistsButton", "click Rock/View", "wait 0.1", "click \"AllSongs/Song A/Folder\"");
        Assert.Contains("explorer: " + app.Tracks + "/Song A\nlyrics.txt\n", output);
    }
}
