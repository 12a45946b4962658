/*
 * Plays tracks listed in a playlist file and scrolls their lyrics on two screens. LoadSongs reads
 * the playlist, matches each entry to a track folder and builds numbered buttons. PlaySong stops
 * playback and runs the SongGo coroutine, which loads the folder's audio and lyrics, reads or
 * creates the track's details file and restarts the SaveSpeed chain. FixedUpdate scrolls the
 * lyrics, keeps the time sliders in step and calls AudioFinished near the clip's end; Update
 * measures loudness, shows the clock and maps keys and joystick buttons to the same methods.
 * currentSongID and the button indexes drive next and previous, canSave marks edits for SaveSpeed,
 * and Start must run first because it finds the objects the other methods use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = System.Random;


public class MainScript : MonoBehaviour
{
    /// <summary>
    /// Shape of one entry in a track's SD/SongDetails.txt array; Speed is stored at ten times
    /// ScrollSpeed, so 150 loads as a ScrollSpeed of 15.
    /// </summary>
    [Serializable]
    public struct SongDetails
    {
        public float  Speed;
        public bool   DoubleSpace;
        public float  trackVolume;
    }
    
    /// <summary>
    /// One playlist entry; LoadSongs compares Song with the last part of each track folder's path.
    /// </summary>
    [Serializable]
    public struct Songs
    {
        public string Song;
    }
    
    /// <summary>
    /// The speed field shows this value times ten, and FixedUpdate and SaveSpeed read that field,
    /// not this value.
    /// </summary>
    public float ScrollSpeed = 10;

    public   AudioClip       blankClip;
    private  CountIn         countIn;
    /// <summary>
    /// Seconds left on the count-in; FixedUpdate lowers it each step and shows its ceiling, so 2.3
    /// shows as 3.
    /// </summary>
    private  float           countInTime    = 3;
    public   TextMeshProUGUI trackCount;
    public   Button          panelcontrol;
    public   int             plID;
    public   TextMeshProUGUI currentTime;
    public   TextMeshProUGUI currentTimeScreen2;
    private  LyricsPanel     lyrics;
    public   string          songName;
    public   TextMeshProUGUI sname;
    public   TextMeshProUGUI otherSongName;
    private  float           length;
    public   string[]        songNames;
    private  string          pathpl;
    public   TextMeshProUGUI words;
    public   TextMeshProUGUI wordsSecondScreen;
    private  GameObject      songPanel;
    private  AudioSource     audio;
    public   ScrollRect      sr;
    public   ScrollRect      srSecondScreen;
    public   bool            scroll;
    /// <summary>
    /// Every PlayTime, inactive ones included; each holds a Slider for the playback position from 0
    /// at the start to 1 at the end, and AudioDropped seeks from the first one.
    /// </summary>
    private  PlayTime[]      timer;
    public   Toggle          toggleScroll;
    public   Toggle          doubleSpace;
    public   Songs[]         list;
    public   int             currentSongID;
    public   TMP_InputField  scrollSpeed;
    public   TMP_Text        fontSize;
    public   Slider          volume;
    public   Slider          trackvolume;
    public   Button          autoPlayButton;
    public   Button          autoNextButton;
    /// <summary>
    /// 0 or 1; unlike autoNext it is not stored in PlayerPrefs, so it starts at 0 each run.
    /// </summary>
    private  int             autoplay;
    private  int             autoNext;
    /// <summary>
    /// Set by the speed, volume and manual edit handlers; SaveSpeed writes the details file only
    /// while it is true and then clears it, and SongGo clears it before loading a track's settings.
    /// </summary>
    public   bool            canSave        = true;
    public   Image           maxDB;
    public   Image           currentBD;
    public   TextMeshProUGUI trackDB;
    public   AudioSource     audioSource;

    /// <summary>
    /// Seconds since the last loudness reading, compared with updateStep in Update.
    /// </summary>
    private float        currentUpdateTime;
    /// <summary>
    /// Mean of the absolute sample values in the last reading.
    /// </summary>
    private float        clipLoudness;
    private float[]      clipSampleData;

    /// <summary>
    /// Seconds between loudness readings; 0.1 gives about ten readings a second.
    /// </summary>
    public  float updateStep        = 0.1f;
    /// <summary>
    /// Samples averaged per reading; clipSampleData is allocated at this length in Awake,
    /// PlayButton and SongGo.
    /// </summary>
    public  int   sampleDataLength = 1024;
    /// <summary>
    /// Highest clipLoudness since SongGo last reset it; AutoVolume's window uses it to set the
    /// track volume.
    /// </summary>
    private float highestDB         = 0;
    private HomeMenu homeMenu;
    private bool flipped;
    private Vector2 pos;

    /// <summary>
    /// Every KeyCode value, read once for the key logging in Update.
    /// </summary>
    private readonly Array keyCodes = Enum.GetValues(typeof(KeyCode));

    /// <summary>
    /// Restores the font size and volume from PlayerPrefs or stores defaults, then finds the scene
    /// objects the other methods rely on.
    /// </summary>
    private void Start()
    {
        homeMenu                          = FindObjectOfType<HomeMenu>();
        if (PlayerPrefs.HasKey("FontSize"))
        {
            fontSize.text         = PlayerPrefs.GetFloat("FontSize").ToString();
            words.fontSize        = PlayerPrefs.GetFloat("FontSize");
            // Line spacing is kept at half the font size, so a stored 40 gives 20.
            words.lineSpacing     = PlayerPrefs.GetFloat("FontSize") / 2;
            wordsSecondScreen.fontSize      = PlayerPrefs.GetFloat("FontSize");
            wordsSecondScreen.lineSpacing   = PlayerPrefs.GetFloat("FontSize") / 2;
        }
        else
        {
            words.fontSize      = 30;
            words.lineSpacing   = 15;
            wordsSecondScreen.fontSize = 30;
            wordsSecondScreen.lineSpacing = 15;
            PlayerPrefs.SetFloat("FontSize",30);
            fontSize.text           = PlayerPrefs.GetFloat("FontSize").ToString();

        }



        // The true argument includes inactive objects, so the hidden count-in is found, given its
        // starting number and hidden again.
        countIn                           = FindObjectOfType<CountIn>(true);
        countIn.GetComponentInChildren<TextMeshProUGUI>().text = countInTime.ToString();
        countIn.gameObject.SetActive(false);
        if (PlayerPrefs.HasKey("Volume"))
        {
            volume.value = PlayerPrefs.GetFloat("Volume");
        }
        else
        {
            PlayerPrefs.SetFloat("Volume", 0.5f);
            volume.value = PlayerPrefs.GetFloat("Volume");
        }

        lyrics   = FindObjectOfType<LyricsPanel>();
        // Includes inactive PlayTime objects, so sliders on a hidden screen are moved as well.
        timer    = FindObjectsOfType<PlayTime>(true);
        songPanel = FindObjectOfType<songPanel>().gameObject;
        audio    = GetComponent<AudioSource>();
        // Only autoNext is restored from PlayerPrefs.
        if (PlayerPrefs.GetInt("autoNext") == 1)
        {
            autoNext = 1;
        }
 
    }


    /// <summary>
    /// Moves the scroll view's right edge between -100 and -385.383 and swaps the button's glyph;
    /// flipped records which of the two is current.
    /// </summary>
    public void FlipPanel()
    {
        if (!flipped)
        {
            sr.GetComponent<RectTransform>().offsetMax = new Vector2(-100, 0);
            flipped                                      = true;
            panelcontrol.GetComponentInChildren<TextMeshProUGUI>().text = "\uf359";
        }
        else
        {
            sr.GetComponent<RectTransform>().offsetMax = new Vector2(-385.383f, 0);
            panelcontrol.GetComponentInChildren<TextMeshProUGUI>().text = "\uf35a";
            flipped                                      = false;

        }
    }
    public void LoadSongs()
    {
        // Removes the buttons from an earlier load; children without a SongButton stay.
        foreach (Transform i in songPanel.transform)
        {
            if (i.GetComponent<SongButton>())
            {
                Destroy(i.gameObject);
            }
        }

        // Full paths of every subfolder; each folder is one track and is matched by
        // Path.GetFileName.
        songNames = Directory.GetDirectories(homeMenu.mainDir + homeMenu.tracksLocation);         //all track names in the path, including directories
        // The playlist file is chosen by plID, so plID must be set before this runs.
        var playlistReader = new StreamReader(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlist-" + plID + ".txt");
        var all = playlistReader.ReadToEnd(); //all file text
        playlistReader.Close(); //done reading(good practice to close!)
        list = JsonHelper.getJsonArray<Songs>(all);
        // c counts the buttons made and is the index given to the next one, so indexes run in
        // playlist order with no gaps.
        var c = 0;
        // A playlist entry with no matching folder gets no button; for [A, X, B] with folders A
        // and B, A gets index 0 labelled "1: A" and B gets index 1 labelled "2: B". An entry
        // listed twice gets two buttons.
        foreach (var j in list)
        {
            foreach (var i in songNames)
            {
                if (c < list.Length && string.Equals(Path.GetFileName(i), j.Song))
                {
                    var newbie  = Instantiate(Resources.Load("SongButton")) as GameObject;
                    var bt      = newbie.GetComponent<SongButton>();
                    bt.song       = c;
                    var index   = c + 1;
                    bt.songName = j.Song;
                    newbie.GetComponentInChildren<TextMeshProUGUI>().text = index + ": " + j.Song;
                    newbie.transform.parent                                 = songPanel.transform;
                    newbie.transform.localScale                             = new Vector3(1, 1, 1);
                    c++;
                    // When "Active" is 1, the fifth button raises c to list.Length, so the c <
                    // list.Length test fails for every later entry and at most five buttons are
                    // made.
                    if (PlayerPrefs.GetInt("Active") == 1 && c > 4)
                    {
                        c = list.Length;
                    }
                }
            }
        }

        // In the limited case c holds list.Length rather than the button count, so a fixed label
        // replaces the count.
        if (PlayerPrefs.GetInt("Active") == 1)
        {
            trackCount.text = "<color=red>5 track limit</color>";
        }
        else
        {
            trackCount.text = c + " Tracks";
        }
    }

    /// <summary>
    /// StopButton rewinds and resets the scroll views before SongGo loads the new track.
    /// </summary>
    public void PlaySong(string song)
    {
        StopButton();
        StartCoroutine(SongGo(song));
    }

    /// <summary>
    /// Clicks the button whose index is one past currentSongID, as a user would; after the last
    /// track nothing matches and nothing happens.
    /// </summary>
    public void PlayNextSong()
    {
        // Taken before the loop: a click sets currentSongID, and the buttons after it must not match.
        var nextSong = currentSongID + 1;
        foreach (var i in FindObjectsOfType<SongButton>())
        {
            if (i.song == nextSong)
            {
                i.GetComponent<Button>().onClick.Invoke();
                StopButton();
            }
        }
    }

    /// <summary>
    /// The same as PlayPreviousSong's partner with index minus one; from index 0 it looks for -1,
    /// which no button has.
    /// </summary>
    public void PlayPreviousSong()
    {
        var previousSong = currentSongID - 1;
        foreach (var i in FindObjectsOfType<SongButton>())
        {
            if (i.song == previousSong)
            {
                i.GetComponent<Button>().onClick.Invoke();
                StopButton();
            }
        }
    }

    public IEnumerator SongGo(string song)
    {
        // A folder with no mp3 or wav keeps this placeholder instead of the previous track's clip.
        audio.clip = blankClip;

        // Switching the auto-volume toggle off and clearing canSave and wasPlaying keeps the new
        // track's settings from being overwritten or playback resuming on its own.
        volumeToggle.isOn = false;
        canSave = false;
        wasPlaying        = false;
        words.text = "loading..." + song;
        wordsSecondScreen.text = "loading..." + song;

        songName               = song;
        sname.text             = song;
        otherSongName.text     = song; //for the visual display in panel

        // Only the first match of each pattern is used; when a folder holds both, the wav is
        // loaded second and replaces the mp3 clip.
        var mp3 = Directory.GetFiles(homeMenu.mainDir + homeMenu.tracksLocation + song, "*.mp3");
        var wav = Directory.GetFiles(homeMenu.mainDir + homeMenu.tracksLocation + song, "*.wav");
        

        var txt = Directory.GetFiles(homeMenu.mainDir + homeMenu.tracksLocation + song, "*.txt");

        if (mp3.Length != 0)
        {
            UnityWebRequest uwr;
            
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
            {
                uwr = UnityWebRequestMultimedia.GetAudioClip("file:///" + mp3[0], AudioType.MPEG);
            } else
            {
                // With streamAudio off, the whole file is decoded before the clip is handed over.
                uwr = UnityWebRequestMultimedia.GetAudioClip("file://" + mp3[0], AudioType.MPEG);
                ((DownloadHandlerAudioClip) uwr.downloadHandler).streamAudio =
                    false;
            }

            using (uwr)
            {
                yield return uwr.SendWebRequest();

                // On failure the coroutine ends here, leaving the placeholder clip and
                // "loading..." text, and no save chain is started.
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.LogError(uwr.error);
                    yield break;
                }
                else
                {
                    var handler = (DownloadHandlerAudioClip) uwr.downloadHandler;
                    if (handler.isDone)
                    {
                        audio.clip = handler.audioClip;
                    }
                }
            }
        }
        
        if (wav.Length != 0)
        {
            Debug.Log("the WAV path exists");
            UnityWebRequest uwr;
            // As for the mp3: three slashes before a Windows drive letter, two before a slash.
            uwr = UnityWebRequestMultimedia.GetAudioClip((Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor ? "file:///" : "file://") + wav[0], AudioType.WAV);
            using (uwr)
            {
                yield return uwr.SendWebRequest();

                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.LogError(uwr.error);
                    yield break;
                }
                else
                {
                    var handler = (DownloadHandlerAudioClip) uwr.downloadHandler;
                    if (handler.isDone)
                    {
                        audio.clip = handler.audioClip;
                    }
                }
            }
        }
        
        // The first .txt file in the folder is taken as the lyrics, shown on both screens.
        if (txt.Length == 0)
        {
            words.text = "Playing Sound Only";
            wordsSecondScreen.text = "Playing Sound Only";
        }
        else
        {
            var reader  = new StreamReader(txt[0]); //import text from file
            var lyricsText = reader.ReadToEnd();//txt file
            reader.Close();
            words.text = lyricsText;
            wordsSecondScreen.text = lyricsText;
        }
        var playlistReader = new StreamReader(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlist-" + plID + ".txt");
        var all = playlistReader.ReadToEnd(); //all file text
        playlistReader.Close(); //done reading(good practice to close!)
        if (File.Exists(homeMenu.mainDir + homeMenu.tracksLocation + song + "/SD/SongDetails.txt"))
        {
            var songToEdit = new StreamReader(homeMenu.mainDir + homeMenu.tracksLocation + song + "/SD/SongDetails.txt");
            var songToJson = songToEdit.ReadToEnd();
            songToEdit.Close();
            // The file holds a one-element array; only the first element is read.
            var songDetails = JsonHelper.getJsonArray<SongDetails>(songToJson);
            ScrollSpeed       = songDetails[0].Speed / 10;
            doubleSpace.isOn = songDetails[0].DoubleSpace;
            // A stored volume below 0.05, such as 0 or 0.02, is replaced by full volume.
            if (songDetails[0].trackVolume < 0.05f)
            {
                trackvolume.value = 1;
                Debug.Log("setting up song volume");
            }
            else
            {
                Debug.Log("setting up song volume accoring to the file speed");
                trackvolume.value = songDetails[0].trackVolume;
            }

            GetComponent<AudioSource>().volume = trackvolume.value;
        }
        else
        {
            
            // No details file yet: the SD folder and a default file are made, and ScrollSpeed 15
            // matches the Speed 150 written there.
            Directory.CreateDirectory(homeMenu.mainDir + homeMenu.tracksLocation + song + "/SD/");
            //Create the initial SD file here
            using (var sw = new StreamWriter(homeMenu.mainDir + homeMenu.tracksLocation + song + "/SD/SongDetails.txt", false))
            {
                Debug.Log("making file");
                sw.Write("[{\"Speed\":150,\"DoubleSpace\":\"True\",\"trackVolume\":1}]");
                sw.Close();
            }

            ScrollSpeed           = 15; //this is the default scrollspeed
            doubleSpace.isOn     = true;
            trackvolume.value = 1;
        }

        // One save chain at a time: the one that an earlier track started stops here.
        if (saveRoutine != null) StopCoroutine(saveRoutine);
        saveRoutine = StartCoroutine(SaveSpeed());

        // Shown at ten times ScrollSpeed, rounded to two places, so 15 shows as 150.
        scrollSpeed.text = Math.Round(ScrollSpeed * 10, 2).ToString();
        GetComponent<AudioSource>().volume = trackvolume.value;
        audio.time = 0;
        foreach (var i in timer)
        {
            i.GetComponentInChildren<Slider>().value = 0;
        }

        // Play then Pause leaves the source paused at the start unless autoplay goes on to play
        // it.
        audio.Play();
        audio.Pause();
        // With autoplay the count-in shows for three seconds while FixedUpdate counts countInTime
        // down from 3, showing 3, 2, 1, then the track plays.
        if (autoplay == 1)
        { countInTime = 3;
            countIn.gameObject.SetActive(true);
            yield return new WaitForSeconds(3);
            countIn.gameObject.SetActive(false);
            audio.Play();
        }

        // The loudness peak starts again for each track.
        highestDB = 0;
        clipSampleData = new float[sampleDataLength];
    }

    


    /// <summary>
    /// Slider handler; the value is written to the details file by SaveSpeed's next check.
    /// </summary>
    public void TrackVolume()
    {
        canSave = true;
        GetComponent<AudioSource>().volume = trackvolume.value;
    }

    /// <summary>
    /// AudioListener.volume scales all audio; the value is stored under "Volume" for Start to
    /// restore.
    /// </summary>
    public void VolumeControl()
    {
        AudioListener.volume = volume.value;
        PlayerPrefs.SetFloat("Volume", volume.value);
    }

    /// <summary>
    /// wasPlaying records the play state so AudioDropped resumes after a seek only if the track was
    /// playing.
    /// </summary>
    public void PlayButton()
    {
        if (!audio.isPlaying)
        {
            wasPlaying = true;
            clipSampleData = new float[sampleDataLength];
            audio.Play();
        }


        else
        {
            wasPlaying = false;
            audio.Pause();
        }
    }

    /// <summary>
    /// UnPause first makes a paused source count as playing, so it also takes the stop-and-rewind
    /// branch; any exception from it is ignored.
    /// </summary>
    public void StopButton()
    {
        try
        {
            audio.UnPause();
        }
        catch
        {
        }

        if (audio.isPlaying)
        {
            
            audio.Stop();
            audio.time = 0;
            foreach (var i in timer)
            {
                
                i.GetComponentInChildren<Slider>().value = 0;
                
            }
        }

        wasPlaying = false;
        // Both scroll views return to the top whether or not audio was playing.
        sr.content.localPosition = new Vector2(sr.content.localPosition.x, 0);
        srSecondScreen.content.localPosition = new Vector2(srSecondScreen.content.localPosition.x, 0);
        FindObjectOfType<PlayButton>().GetComponentInChildren<TextMeshProUGUI>().text = "\uf04b";
        FindObjectOfType<PlayButton>().GetComponentInChildren<TextMeshProUGUI>().color = Color.green;
    }

    /// <summary>
    /// Called by FixedUpdate once the clip is within 0.1 s of its end; autoplay or autoNext moves
    /// on to the next button, otherwise playback is paused and the play glyph shown.
    /// </summary>
    public void AudioFinished()
    {
        if (autoplay == 1)
        {
            PlayNextSong();
        }
        else
        {
            try
            {
                audio.UnPause();
                if (autoNext == 1)
                {
                    PlayNextSong();
                }
            }
            catch
            {
            }
            if (audio.isPlaying)
            {
                audio.Pause();
            }
            wasPlaying = false;
            FindObjectOfType<PlayButton>().GetComponentInChildren<TextMeshProUGUI>().text  = "\uf04b";
            FindObjectOfType<PlayButton>().GetComponentInChildren<TextMeshProUGUI>().color = Color.green;
        }
    }

    public void ToggleScroll()
    {
        scroll = !scroll;
    }

    /// <summary>
    /// Handler for typing in the speed field; the typed text is applied when SaveSpeed next reads
    /// it.
    /// </summary>
    public void ManualChangeSpeed()
    {
        canSave = true;
    }

    /// <summary>
    /// Each step adds 0.1, one unit on the display, so 15 becomes 15.1 and shows as 151.
    /// </summary>
    public void SpeedUp()
    {
        canSave = true;
        ScrollSpeed += 0.1f;
        scrollSpeed.text  = Math.Round(ScrollSpeed * 10, 2).ToString();
    }

    /// <summary>
    /// Steps down only while ScrollSpeed is above zero.
    /// </summary>
    public void SpeedDown()
    {
        if (ScrollSpeed > 0)
        {
            canSave = true;
            ScrollSpeed -= 0.1f;
            scrollSpeed.text = Math.Round(ScrollSpeed * 10, 2).ToString();
        }
    }

    /// <summary>
    /// Every 2 seconds this writes the details file if a change set canSave and the speed text is a
    /// number, clears the flag and schedules itself again.
    /// </summary>
    IEnumerator SaveSpeed()
    {
        yield return new WaitForSeconds(2);
        if (canSave && float.TryParse(scrollSpeed.text, out var speed))
        {
            var playlistReader = new StreamReader(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlist-" + plID + ".txt");
            playlistReader.ReadToEnd();
            playlistReader.Close();
            // songName is the track SongGo loaded last, so edits are saved to that track's file.
            using (var sw = new StreamWriter(homeMenu.mainDir + homeMenu.tracksLocation + songName + "/SD/SongDetails.txt", false))
            {
                // Speed is stored as the displayed value, ten times ScrollSpeed; DoubleSpace is
                // written as the quoted text of the bool. Numbers are written with a point whatever
                // the system's locale.
                sw.Write("[{\"Speed\":" + speed.ToString(CultureInfo.InvariantCulture) + ",\"DoubleSpace\":\"" + doubleSpace.isOn + "\",\"trackVolume\":"+trackvolume.value.ToString(CultureInfo.InvariantCulture)+"}]");
                sw.Close();
            }

            // The saved text is read back as ScrollSpeed, so a value typed into the field takes
            // effect here.
            ScrollSpeed = speed / 10;
        }

        canSave       = false;
        saveRoutine = StartCoroutine(SaveSpeed());
    }

    
    /// <summary>
    /// Runs every fixed step: auto volume, count-in, play glyph, spacing, end detection, slider
    /// sync and lyric scrolling.
    /// </summary>
    public void FixedUpdate()
    {
        // During AutoVolume's five seconds the track volume follows 1 minus the loudness peak, so
        // a peak of 0.2 gives 0.8.
        if (allowSetTrackVolume)
        {
            trackvolume.value = 1 - highestDB;
        }

        // The count keeps falling until it reaches zero, showing its ceiling, so 2.3 shows as 3.
        if (countInTime > 0)
        {
            countInTime -= Time.deltaTime;
            countIn.GetComponentInChildren<TextMeshProUGUI>(true).text = Mathf.CeilToInt(countInTime).ToString();
        }

        if (audio.isPlaying)
        {
            FindObjectOfType<PlayButton>().GetComponentInChildren<TextMeshProUGUI>().text = "\uf04c";
            FindObjectOfType<PlayButton>().GetComponentInChildren<TextMeshProUGUI>().color = Color.black;
        }
        else
        {
            FindObjectOfType<PlayButton>().GetComponentInChildren<TextMeshProUGUI>().text = "\uf04b";
            FindObjectOfType<PlayButton>().GetComponentInChildren<TextMeshProUGUI>().color = Color.green;
        }

        // Set every step, so the line spacing set by Start and the font size methods is replaced
        // here: 15 with double spacing on and 0 with it off.
        if (doubleSpace.isOn)
        {
            words.paragraphSpacing = 80;
            words.lineSpacing      = 15;
            wordsSecondScreen.paragraphSpacing = 80;
            wordsSecondScreen.lineSpacing      = 15;
        }
        else
        {
            words.paragraphSpacing = 0;
            words.lineSpacing      = 0;
            wordsSecondScreen.paragraphSpacing = 0;
            wordsSecondScreen.lineSpacing      = 0;
        }

        if (audio.clip)
        {
            // A 180 s clip counts as finished from 179.9 s on.
            if (audio.time > audio.clip.length - 0.1f)
            {
                AudioFinished();
            }

            // While a slider is held the sliders are left alone; otherwise 45 s into a 180 s clip
            // sets them to 0.25.
            if (!beingDragged)
            {
                var normTime = audio.time / audio.clip.length;
                foreach (var i in timer)
                {
                    i.GetComponentInChildren<Slider>().value = normTime;
                }
            }
        }

        // An empty or unfinished speed text holds the lyrics still.
        if (toggleScroll.isOn && audio.isPlaying && float.TryParse(scrollSpeed.text, out var speed))
        {
            // The main view moves up by fixedDeltaTime times the shown speed over ten; a shown 150
            // at a 0.02 s step moves 0.3 units a step, 15 a second.
            sr.content.localPosition = new Vector2(sr.content.localPosition.x,
                                                          sr.content.localPosition.y + Time.fixedDeltaTime *
                                                          (speed / 10));

            srSecondScreen.content.localPosition = new Vector2(sr.content.localPosition.x,
                                                          sr.content.localPosition.y + Time.fixedDeltaTime *
                                                          (speed / 10));
        }
    }

    /// <summary>
    /// Runs before Start, so the buffer exists before the first Update reads samples into it.
    /// </summary>
    private void Awake()
    {
        // Create array
        clipSampleData = new float[sampleDataLength];
    }

    /// <summary>
    /// Every frame: loudness meter, key logging, the autoplay joystick toggle, the clock, the key
    /// controls and the pulsing auto buttons.
    /// </summary>
    private void Update()
    {
        if (audioSource.clip)
        {
            // On timer update
            currentUpdateTime += Time.deltaTime;
            // Every updateStep seconds, sampleDataLength samples from the current position are
            // averaged as absolute values.
            if (currentUpdateTime >= updateStep)
            {
                currentUpdateTime = 0f;
                audioSource.clip.GetData(clipSampleData, audioSource.timeSamples); // Get data
                clipLoudness      = 0f;
                foreach (var c in clipSampleData)
                {
                    clipLoudness += Mathf.Abs(c);
                }

                clipLoudness /= sampleDataLength; //sample mean

                // Both bars are scaled by ten, so a mean of 0.05 fills half a bar; the peak bar is
                // drawn before this reading updates highestDB.
                maxDB.fillAmount = highestDB  * 10;
                currentBD.fillAmount  = clipLoudness * 10;
                if (highestDB < clipLoudness)
                {
                    highestDB = clipLoudness;
                }

                // Shown with two places, so 0.137 shows as 00.14.
                trackDB.text      = $"{highestDB:00.00}";
            }
        }


        //this is for detecting all the key inputs just for debugging
        
        if (Input.anyKeyDown)
        {
            // Logs the first key in enum order that is held when any key goes down.
            foreach (KeyCode kcode in keyCodes)
            {
                if (Input.GetKey(kcode))
                {
                    Debug.Log("KeyCode down: " + kcode);
                    break;
                }
            }
        }

        //DEV 
        if (Input.GetKeyDown(KeyCode.JoystickButton4))
        {
            // Joystick button 4 flips autoplay as AutoPlayToggle does.
            if (autoplay == 0)
            {
                autoplay = 1;
            }
            else
            {
                autoplay = 0;
            }
        }
        
        // The clock and the key controls work only when a clip is loaded.
        if (audio.clip)
        {
            // 125.7 s gives 2 minutes and 5 seconds, shown as 02:05.
            float minutes                       = Mathf.FloorToInt(audio.time / 60);
            float seconds                       = Mathf.FloorToInt(audio.time % 60);
            currentTime.text                    = $"{minutes:00}:{seconds:00}";
            currentTimeScreen2.text = $"{minutes:00}:{seconds:00}";
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton1))
            {
                PlayButton();
            } //spacebar toggle play/pause

            if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.JoystickButton5))
            {
                PlayPreviousSong();
            } //left arrow 
            
            if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.JoystickButton2))
            {
                PlayNextSong();
            } 
            //right arrow

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                SpeedUp();
            }


            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                SpeedDown();
            }

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.JoystickButton3))
            {
                StopButton();
            }
        }

        if (autoplay == 0)
        {
            
            autoPlayButton.GetComponentInChildren<TextMeshProUGUI>().color = Color.grey;
        }
        else
        {
            // PingPong over one unit makes the colour swing from red to yellow and back every two
            // seconds.
            autoPlayButton.GetComponentInChildren<TextMeshProUGUI>().color = Color.Lerp(Color.red,Color.yellow,Mathf.PingPong(Time.time,1));
        }

        if (autoNext == 0)
        {
            autoNextButton.GetComponentInChildren<TextMeshProUGUI>().color = Color.grey;
        }
        else
        {
            autoNextButton.GetComponentInChildren<TextMeshProUGUI>().color = Color.Lerp(Color.red,Color.yellow,Mathf.PingPong(Time.time,1));
        }
    }

    /// <summary>
    /// Flips autoNext and stores it so Start restores it next run.
    /// </summary>
    public void AutoNextToggle()
    {
        if (autoNext == 0)
        {
            autoNext = 1;
        }
        else
        {
            autoNext = 0;
        }
        PlayerPrefs.SetInt("autoNext", autoNext);
    }
    /// <summary>
    /// Flips autoplay for this run only; it is not stored.
    /// </summary>
    public void AutoPlayToggle()
    {
        if (autoplay == 0)
        {
            autoplay = 1;
        }
        else
        {
            autoplay = 0;
        }
    }

    /// <summary>
    /// Set by PlayButton and cleared by stop, finish and loading, so a seek resumes only playback
    /// the user started.
    /// </summary>
    public  bool wasPlaying;
    /// <summary>
    /// True from SetAudioTime until AudioDropped; FixedUpdate leaves the sliders alone while it is
    /// set.
    /// </summary>
    private bool beingDragged;
    public  Toggle volumeToggle;
    /// <summary>
    /// True only during AutoVolume's five-second wait.
    /// </summary>
    private bool allowSetTrackVolume;
    /// <summary>
    /// Each SaveSpeed run stores its successor here, so SongGo can stop the chain before starting a
    /// new one.
    /// </summary>
    private Coroutine saveRoutine;
    /// <summary>
    /// Seeks to the first slider's fraction of the clip, so 0.5 of a 200 s clip seeks to 100 s,
    /// then resumes if wasPlaying and lets FixedUpdate move the sliders again.
    /// </summary>
    public void AudioDropped()
    {
        if (audio.clip)
        {
            audio.time = audio.clip.length * timer[0].GetComponentInChildren<Slider>().value; //1 = end
        } //we use the audio time from the slider(value) times by the max float

        if (wasPlaying)
        {
            audio.Play();
        }

        beingDragged = false;
    }

    /// <summary>
    /// Called when a slider drag starts; without a clip nothing is marked.
    /// </summary>
    public void SetAudioTime()
    {
        if (audio.clip)
        {
            beingDragged = true;
        } //we set a dragging value to true so it sets the time properly and doesnt set itself locked to the time while being dragged}
    }

   

    public void DisableThis()
    {
        StopCoroutine(SaveSpeed());
        // Hides the player panel held by HomeMenu.
        FindObjectOfType<HomeMenu>().playerPanel.SetActive(false);
    }

    /// <summary>
    /// Adds 1 to the font size and 0.5 to the line spacing on both screens, keeping the half ratio,
    /// so 30 and 15 become 31 and 15.5; the size is stored for Start.
    /// </summary>
    public void FontSizeUp()
    {
        words.fontSize= words.fontSize + 1;
        words.lineSpacing = words.lineSpacing + 0.5f;
        wordsSecondScreen.fontSize = wordsSecondScreen.fontSize + 1;
        wordsSecondScreen.lineSpacing = wordsSecondScreen.lineSpacing + 0.5f;
        PlayerPrefs.SetFloat("FontSize",words.fontSize);
        fontSize.text           = PlayerPrefs.GetFloat("FontSize").ToString();
    }

    /// <summary>
    /// Removes 1 and 0.5 the same way and stores the new size.
    /// </summary>
    public void FontSizeDown()
    {
        words.fontSize = words.fontSize - 1;
        words.lineSpacing = words.lineSpacing - 0.5f;
        wordsSecondScreen.fontSize = wordsSecondScreen.fontSize - 1;
        wordsSecondScreen.lineSpacing = wordsSecondScreen.lineSpacing - 0.5f;
        PlayerPrefs.SetFloat("FontSize", words.fontSize);
        fontSize.text = PlayerPrefs.GetFloat("FontSize").ToString();
    }

    public void AutVolumeSet()
    {
        StartCoroutine(AutoVolume());
    }
    
    /// <summary>
    /// Lets FixedUpdate set the track volume from the loudness peak for five seconds, then switches
    /// the toggle and the window off.
    /// </summary>
    public IEnumerator AutoVolume()
    {
        allowSetTrackVolume = true;
        yield return new WaitForSeconds(5);
        volumeToggle.isOn    = false;
        allowSetTrackVolume = false;
    }
}
