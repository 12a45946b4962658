/*
 * Exercises the track player with a main folder of generated WAV tracks, the test MP3 and lyrics,
 * listed in a playlist and opened with Play. The shared Rock setup leaves the player open on
 * numbered entries. Checks read the screen text, each track's SD/SongDetails.txt, PlayerPrefs.json
 * and the live AudioSource in the scene. Timing depends on wait commands measured against the
 * exact lengths of the generated WAVs.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// The two PlayIcon texts tell the playing state from the paused one by the glyph shown.
    /// </summary>
    const string Pause = "PlayIcon \"\uf04c\"", Paused = "PlayIcon \"\uf04b\"";

    /// <summary>
    /// A lasts 2 s with two lyric lines, B is the MP3 with lyrics, and C lasts 1 s with none. Gone
    /// in the playlist has no folder, so only three entries appear. active defaults to 2, so the
    /// level-1 five-track limit does not apply.
    /// </summary>
    static App Rock(int active = 2)
    {
        var app = new App(active).WithMain().Track("A", wav: 2, lyrics: "Line one\nLine two").Track("B", mp3: true, lyrics: "B words")
            .Track("C", wav: 1).List(1, "Rock", "0", "A", "Gone", "B", "C").Start();
        app.Run("click PlaylistsButton", "click Rock/Play", "wait 0.1");
        return app;
    }

    /// <summary>
    /// Tests read playback state through this single lookup of the scene's AudioSource.
    /// </summary>
    static AudioSource Audio => Object.FindObjectOfType<AudioSource>();
    /// <summary>
    /// Each opened track keeps its speed, spacing and volume in an SD subfolder of its own folder.
    /// </summary>
    static string Details(App app, string track) => File.ReadAllText(app.Tracks + "/" + track + "/SD/SongDetails.txt");
    /// <summary>
    /// Reads the local y position of an object found by path, used to measure how far the lyrics
    /// scrolled.
    /// </summary>
    static float Y(string path) => ((Transform)Host.Find(path).transform).localPosition.y;

    [Fact]
    public void PlayOpensThePlayerWithAButtonForEachTrackOnDisk()
    {
        var app = Rock();
        var screen = app.Run("show");
        // The pattern spans lines, so the three labels must appear in order 1 to 3, with the
        // missing Gone skipped.
        Assert.Matches("Label \"1: A\"(.*\\n)*.*Label \"2: B\"(.*\\n)*.*Label \"3: C\"", screen);
        Assert.Contains("TrackCount \"3 Tracks\"", screen);
        app.Clean();
    }

    [Fact]
    public void FreeAccountGetsFiveButtonsAtMost()
    {
        // Six folders on a level-1 account give only five numbered entries, and the count turns
        // into a red limit message.
        var app = new App(1).WithMain("1", "2", "3", "4", "5", "6").List(1, "Rock", "0", "1", "2", "3", "4", "5", "6").Start();
        var screen = app.Run("click PlaylistsButton", "click Rock/Play", "wait 0.1");
        Assert.Contains("Label \"5: 5\"", screen);
        Assert.DoesNotContain("Label \"6: 6\"", screen);
        Assert.Contains("TrackCount \"<color=red>5 track limit</color>\"", screen);
        app.Clean();
    }

    [Fact]
    public void ATrackLoadsItsAudioLyricsAndSettings()
    {
        var app = Rock();
        // D is added after Start with both a 3-second WAV and the MP3, and is opened later through
        // a new playlist.
        app.Track("D", wav: 3, mp3: true);
        var screen = app.Run("click \"1: A\"", "wait 0.1");
        Assert.Contains("SongName \"A\"", screen);
        Assert.Contains("OtherSongName \"A\"", screen);
        Assert.Contains("Words \"Line one\\nLine two\"", screen);
        Assert.Contains("Words2 \"Line one\\nLine two\"", screen);
        Assert.Contains("ScrollSpeed [input \"150\"]", screen);
        Assert.Contains("DoubleSpace [x]", screen);
        Assert.Contains("TrackVolume [slider 1.00]", screen);
        // Opening A writes a details file holding the defaults: speed 150, double spacing on and
        // volume 1.
        Assert.Equal("[{\"Speed\":150,\"DoubleSpace\":\"True\",\"trackVolume\":1}]", Details(app, "A"));
        Assert.Equal(2, Audio.clip.length, 2);

        Directory.CreateDirectory(app.Tracks + "/C/SD");
        // A details file written before C loads is read back. Its speed, spacing and volume 0.4
        // show on the inputs and set the AudioSource volume.
        File.WriteAllText(app.Tracks + "/C/SD/SongDetails.txt", "[{\"Speed\":200,\"DoubleSpace\":\"False\",\"trackVolume\":0.4}]");
        screen = app.Run("click \"3: C\"", "wait 0.1");
        Assert.Contains("Words \"Playing Sound Only\"", screen);
        Assert.Contains("ScrollSpeed [input \"200\"]", screen);
        Assert.Contains("DoubleSpace [ ]", screen);
        Assert.Contains("TrackVolume [slider 0.40]", screen);
        Assert.Equal(0.4f, Audio.volume, 2);

        // List rewrites playlists.txt with the new Both entry. D's clip then lasts 3 seconds, so
        // its WAV is played, not its MP3.
        app.List(2, "Both", "0", "D").Run("click CloseSetList", "click Both/Play", "wait 0.1", "click \"1: D\"", "wait 0.1");
        Assert.Equal(3, Audio.clip.length, 2);
        app.Clean();
    }

    [Fact]
    public void PlayPauseAndStopFromTheButtonsAndKeys()
    {
        var app = Rock();
        var screen = app.Run("click \"1: A\"", "wait 0.1", "click PlayerPanel/Play", "wait 1.1");
        Assert.True(Audio.isPlaying);
        Assert.Contains(Pause, screen);
        Assert.Contains("CurrentTime \"00:01\"", screen);
        Assert.Contains("CurrentTime2 \"00:01\"", screen);
        // Worked case: 1.1 s into the 2-second A gives 1.1 / 2 = 0.55 on both timer sliders, while
        // the time text shows whole seconds, 00:01.
        Assert.Contains("TimerSlider [slider 0.55]", screen);
        Assert.Contains("TimerSlider2 [slider 0.55]", screen);
        Assert.Contains(Paused, app.Run("key Space", "wait 0.1"));
        Assert.False(Audio.isPlaying);
        app.Run("key JoystickButton1", "wait 0.1");
        Assert.True(Audio.isPlaying);
        // Return stops rather than pauses: playback ends and the time goes back to 0, also seen on
        // the second timer slider.
        screen = app.Run("key Return", "wait 0.1");
        Assert.False(Audio.isPlaying);
        Assert.Equal(0, Audio.time);
        Assert.Contains("TimerSlider2 [slider 0.00]", screen);
        // JoystickButton3 and the Stop button each reset the time to 0 after half a second of
        // play.
        app.Run("click PlayerPanel/Play", "wait 0.5", "key JoystickButton3");
        Assert.Equal(0, Audio.time);
        app.Run("click PlayerPanel/Play", "wait 0.5", "click PlayerPanel/Stop");
        Assert.Equal(0, Audio.time);
        app.Clean();
    }

    [Fact]
    public void NextAndPreviousStepOneTrackAndStopAtTheEnds()
    {
        var app = Rock();
        app.Run("click \"1: A\"", "wait 0.1");
        // Forward steps come from RightArrow, Next and JoystickButton2. At C, the last entry, a
        // further step keeps C.
        Assert.Contains("SongName \"B\"", app.Run("key RightArrow", "wait 0.1"));
        Assert.Contains("SongName \"C\"", app.Run("click PlayerPanel/Next", "wait 0.1"));
        Assert.Contains("SongName \"C\"", app.Run("key JoystickButton2", "wait 0.1"));
        // Backward steps come from LeftArrow, JoystickButton5 and Previous. At A, a further step
        // keeps A.
        Assert.Contains("SongName \"B\"", app.Run("key LeftArrow", "wait 0.1"));
        Assert.Contains("SongName \"A\"", app.Run("key JoystickButton5", "wait 0.1"));
        Assert.Contains("SongName \"A\"", app.Run("click PlayerPanel/Previous", "wait 0.1"));
        app.Clean();
    }

    [Fact]
    public void AutoPlayCountsInThenPlaysAndTheNextTrackFollows()
    {
        var app = Rock();
        // With AutoPlay on, picking A starts a count-in: after 1.5 s it shows 2 and audio has not
        // started.
        var screen = app.Run("click PlayerPanel/AutoPlay", "click \"1: A\"", "wait 1.5");
        Assert.Contains("CountInText \"2\"", screen);
        Assert.False(Audio.isPlaying);
        // At 3.2 s the count-in is gone and A plays. 2.1 s later A's 2 seconds are over, B is
        // loaded and its own count-in shows 3.
        screen = app.Run("wait 1.7");
        Assert.DoesNotContain("CountIn", screen);
        Assert.True(Audio.isPlaying);
        screen = app.Run("wait 2.1");
        Assert.Contains("SongName \"B\"", screen);
        Assert.Contains("CountInText \"3\"", screen);

        app.Run("key JoystickButton4", "wait 4.5");
        Assert.Equal("B", Audio.clip.name);
        Assert.False(Audio.isPlaying);
        app.Clean();
    }

    [Fact]
    public void AtItsEndATrackHoldsUnlessAutoNextLoadsTheNextOne()
    {
        var app = Rock();
        // Without AutoNext, A stops at its end after 2.5 s, with the time held past 1.8 rather
        // than reset to 0.
        app.Run("click \"1: A\"", "wait 0.1", "click PlayerPanel/Play", "wait 2.5");
        Assert.False(Audio.isPlaying);
        Assert.True(Audio.time > 1.8f);
        var screen = app.Run("click PlayerPanel/AutoNext", "click PlayerPanel/Play", "wait 0.1");
        Assert.Contains("SongName \"B\"", screen);
        Assert.Contains("\"autoNext\":1", app.Prefs);

        // Start builds a new Host on the same prefs, so AutoNext is still on. C is loaded only if
        // B, the test MP3, ends within the 1.5-second wait.
        app.Start();
        app.Run("click PlaylistsButton", "click Rock/Play", "wait 0.1", "click \"2: B\"", "wait 0.1", "click PlayerPanel/Play", "wait 1.5");
        Assert.Equal("C", Audio.clip.name);
        app.Clean();
    }

    [Fact]
    public void AutoScrollMovesBothLyricsViewsAtTheShownSpeedOverTen()
    {
        var app = Rock();
        app.Run("click \"1: A\"", "wait 0.1", "toggle PlayerPanel/AutoScroll", "click PlayerPanel/Play", "wait 1");
        // At speed 150 the main lyrics move 150 / 10 = 15 units in one second. The second view is
        // expected at 15.3; both values are compared to one decimal place.
        Assert.Equal(15, Y("PlayerPanel/Lyrics/Content"), 1);
        Assert.Equal(15.3, Y("PlayerPanel/SecondDisplay/Lyrics2/Content2"), 1);
        app.Clean();
    }

    [Fact]
    public void SpeedAndSpacingAreSavedWithTheTrackAndBackWhenItLoads()
    {
        var app = Rock();
        // The net change is +1: UpArrow and two SpeedUp clicks add three steps, DownArrow and
        // SpeedDown take off two, so 150 becomes 151. The toggle turns double spacing off.
        app.Run("click \"1: A\"", "wait 0.1", "key UpArrow", "click PlayerPanel/SpeedUp", "click PlayerPanel/SpeedUp", "key DownArrow",
            "click PlayerPanel/SpeedDown", "toggle PlayerPanel/DoubleSpace", "wait 2");
        Assert.Equal("[{\"Speed\":151,\"DoubleSpace\":\"False\",\"trackVolume\":1}]", Details(app, "A"));
        var words = Object.FindObjectOfType<HomeMenu>().lyricsPanels;
        // With double spacing off, the second lyrics text has a paragraph spacing of 0.
        Assert.Equal(0, words[1].paragraphSpacing);

        app.Run("type PlayerPanel/ScrollSpeed 90", "wait 2");
        Assert.StartsWith("[{\"Speed\":90,", Details(app, "A"));
        // Loading B and then A again reads the saved 90 and the unticked spacing back from A's
        // file.
        var screen = app.Run("click \"2: B\"", "wait 0.1", "click \"1: A\"", "wait 0.1");
        Assert.Contains("ScrollSpeed [input \"90\"]", screen);
        Assert.Contains("DoubleSpace [ ]", screen);
        app.Clean();
    }

    [Fact]
    public void DetailsStayReadableAfterAnEmptySpeedAndUnderACommaLocale()
    {
        var app = Rock();
        // The culture is kept and restored in finally, so a failing step does not leave de-DE set
        // on this thread.
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // Under de-DE the decimal separator is a comma, yet trackVolume is still expected as
            // 0.3 with a point.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // An empty speed is left for 2.1 seconds before valid input, and the later save must
            // still produce a readable file.
            app.Run("click \"1: A\"", "wait 0.1", "type PlayerPanel/ScrollSpeed \"\"", "wait 2.1", "slide PlayerPanel/TrackVolume 0.3",
                "type PlayerPanel/ScrollSpeed 90", "wait 2");
        }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Equal("[{\"Speed\":90,\"DoubleSpace\":\"True\",\"trackVolume\":0.3}]", Details(app, "A"));
        app.Clean();
    }

    [Fact]
    public void ATrackFolderWithADotInItsNameIsCountedListedAndPlayed()
    {
        // The folder name Song.v2 contains a dot. The test checks it is counted, listed by its
        // full name and loaded with its lyrics.
        var app = new App(2).WithMain().Track("Song.v2", wav: 1, lyrics: "dot").List(1, "Rock", "0", "Song.v2").Start();
        var screen = app.Run("click PlaylistsButton", "click Rock/View", "wait 0.1");
        Assert.Contains("TrackCount \"\uF001 1\"", screen);
        Assert.Matches("SetList\\n.*\\n *Label \"Song.v2\"", screen);
        screen = app.Run("click CloseSetList", "click Rock/Play", "wait 0.1", "click \"1: Song.v2\"", "wait 0.1");
        Assert.Contains("Words \"dot\"", screen);
        app.Clean();
    }

    [Fact]
    public void FontSizeChangesBothLyricsTextsAndIsBackAtTheNextStart()
    {
        var app = Rock();
        // Three FontUp clicks and one FontDown click give a net two steps up, shown as 32.
        Assert.Contains("FontSize \"32\"", app.Run("click PlayerPanel/FontUp", "click PlayerPanel/FontUp", "click PlayerPanel/FontUp", "click PlayerPanel/FontDown"));
        Assert.Equal(32, Object.FindObjectOfType<HomeMenu>().lyricsPanels[1].fontSize);
        // After a restart the first lyrics text starts at 32, so the size carries over from one
        // start to the next.
        app.Start();
        Assert.Equal(32, Object.FindObjectOfType<HomeMenu>().lyricsPanels[0].fontSize);
        app.Clean();
    }

    [Fact]
    public void VolumeSetsTheListenerAndTrackVolumeTheTrack()
    {
        var app = Rock();
        app.Run("click \"1: A\"", "wait 0.1", "slide PlayerPanel/Volume 0.8", "slide PlayerPanel/TrackVolume 0.3", "wait 2");
        // Volume sets the global AudioListener and is stored in the prefs. TrackVolume sets the
        // AudioSource and goes to the track's details file.
        Assert.Equal(0.8f, AudioListener.volume);
        Assert.Contains("\"Volume\":0.8", app.Prefs);
        Assert.Equal(0.3f, Audio.volume);
        Assert.Contains("\"trackVolume\":0.3", Details(app, "A"));
        app.Clean();
    }

    [Fact]
    public void AutoVolumeFollowsThePeakMeterForFiveSeconds()
    {
        var app = Rock();
        var screen = app.Run("click \"1: A\"", "wait 0.1", "click PlayerPanel/Play", "toggle PlayerPanel/AutoVolume", "wait 1");
        Assert.Matches("TrackDB \"00\\.1\\d\"", screen);
        Assert.Matches("MaxDB \\[fill 1\\.\\d\\d\\]", screen);
        var peak = float.Parse(Regex.Match(screen, "TrackDB \"(.*)\"").Groups[1].Value);
        // The track volume follows 1 minus the shown peak, checked to one decimal place. For
        // example, a peak of 0.15 gives about 0.85.
        Assert.Equal(1 - peak, Object.FindObjectOfType<MainScript>().trackvolume.value, 1);
        // The extra 4.5 s takes the time since AutoVolume was ticked past five seconds, and by
        // then the toggle is unticked.
        Assert.Contains("AutoVolume [ ]", app.Run("wait 4.5"));
        app.Clean();
    }

    [Fact]
    public void SeekMovesPlaybackAndResumesIt()
    {
        var app = Rock();
        // Seeking to 0.5 of the 2-second A moves playback to 1 s, and it keeps playing.
        app.Run("click \"1: A\"", "wait 0.1", "click PlayerPanel/Play", "seek PlayerPanel/Timer/TimerSlider 0.5");
        Assert.Equal(1, Audio.time, 1);
        Assert.True(Audio.isPlaying);
        // When paused with Space, seeking to 0.25 moves to 0.5 s, and playback stays stopped.
        app.Run("key Space", "seek PlayerPanel/Timer/TimerSlider 0.25");
        Assert.Equal(0.5, Audio.time, 1);
        Assert.False(Audio.isPlaying);
        app.Clean();
    }

    [Fact]
    public void PanelControlFlipsTheLyricsWidthAndClosePlayerHidesIt()
    {
        var app = Rock();
        var screen = app.Run("click PlayerPanel/PanelControl");
        // One PanelControl click moves the lyrics' right edge in by 100; a second click switches
        // the icon back.
        Assert.Equal(-100, ((RectTransform)Host.Find("PlayerPanel/Lyrics").transform).offsetMax.x);
        Assert.Contains("PanelIcon \"\uf359\"", screen);
        Assert.Contains("PanelIcon \"\uf35a\"", app.Run("click PlayerPanel/PanelControl"));
        Assert.DoesNotContain("PlayerPanel", app.Run("click ClosePlayer"));
        app.Clean();
    }
}
