/*
 * Builds the app's object tree and wires it by hand. Make creates a named object under an optional
 * parent and can leave it inactive. Add, Label, Click, Switch, Drag, TimerSlider and Lyrics each
 * make a new child object holding one component, and hook a listener where one is given. Build
 * goes section by section, copying references between scripts, so a field can only take objects
 * already made above it. HomeMenu comes last because its fields point into every other section,
 * and two setup listeners reach it through a variable that is filled only then.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Builds the app's scene as Unity's scene loader would: objects in creation order, their
/// components, field bindings and listeners (see SCENE.md).
/// </summary>
public static class Scene
{
    /// <summary>
    /// Assigning parent appends the object as the last child, so siblings keep the order in which
    /// Build creates them; an inactive object is switched off only after it has been placed under
    /// its parent.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Each call makes a separate object, so a second component on the same object has to go
    /// through gameObject.AddComponent, as with SecondScreen, SetList and SetListName below.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component =>
        Make(name, parent, active).AddComponent<T>();

    static TextMeshProUGUI Label(string name, GameObject parent) => Add<TextMeshProUGUI>(name, parent);

    /// <summary>
    /// The action is optional: buttons made without one get no listener here, and some get one
    /// afterwards, once the component it calls exists.
    /// </summary>
    static Button Click(string name, GameObject parent, UnityAction action = null)
    {
        var button = Add<Button>(name, parent);
        if (action != null) button.onClick.AddListener(action);
        return button;
    }

    /// <summary>
    /// The toggle's new bool is dropped, so the action takes no argument and runs on every change,
    /// whether the toggle turns on or off.
    /// </summary>
    static Toggle Switch(string name, GameObject parent, UnityAction action)
    {
        var toggle = Add<Toggle>(name, parent);
        toggle.onValueChanged.AddListener(_ => action());
        return toggle;
    }

    static Slider Drag(string name, GameObject parent, UnityAction action)
    {
        var slider = Add<Slider>(name, parent);
        slider.onValueChanged.AddListener(_ => action());
        return slider;
    }

    /// <summary>
    /// The slider gets no value-change listener. Through an EventTrigger on the same object,
    /// pressing on it calls SetAudioTime and releasing it calls AudioDropped, and both timers feed
    /// the same MainScript.
    /// </summary>
    static void TimerSlider(string name, GameObject timer, MainScript player)
    {
        var trigger = Add<Slider>(name, timer).gameObject.AddComponent<EventTrigger>();
        trigger.pointerDown.AddListener(player.SetAudioTime);
        trigger.pointerUp.AddListener(player.AudioDropped);
    }

    /// <summary>
    /// Three levels: the ScrollRect object, a content object set as its scroll content, and the
    /// text label inside that; the label comes back through text, so the caller keeps both the view
    /// and its words.
    /// </summary>
    static ScrollRect Lyrics(string name, string content, string words, GameObject parent, out TextMeshProUGUI text)
    {
        var view = Add<ScrollRect>(name, parent);
        var inner = Make(content, view.gameObject);
        view.content = (RectTransform)inner.transform;
        text = Label(words, inner);
        return view;
    }

    public static void Build()
    {
        // Declared null up front because the FullScreen and font listeners capture this variable;
        // it is assigned only near the end of Build, so either control fired before then would hit
        // a null reference.
        HomeMenu menu = null;

        Make("Canvas").AddComponent<Canvas>().gameObject.AddComponent<DragThreshold>();
        Make("EventSystem").AddComponent<EventSystem>();

        // Home
        var home = Make("Home");
        // The licence script's fields all point at children of its own object, including the
        // inactive SecondScreenIntro and the UpgradePanel that HomeInfo shares below.
        var licence = Add<HWID>("Licence", home);
        var licenceGo = licence.gameObject;
        licence.email = Add<TMP_InputField>("Email", licenceGo);
        licence.key = Add<TMP_InputField>("Key", licenceGo);
        licence.message = Label("Message", licenceGo);
        licence.thisButton = Click("Activate", licenceGo, licence.DoUpload);
        licence.news = Make("News", licenceGo);
        Label("NewsText", licence.news);
        licence.UpgradePanel = Make("UpgradePanel", licenceGo);
        Click("CheckUpgrade", licence.UpgradePanel, licence.ButtonUG);
        licence.secondScreenIntro = Make("SecondScreenIntro", licenceGo, false);
        var secondScreen = Click("SecondScreen", licence.secondScreenIntro);
        // The button is made without an action because its listener calls a component that can
        // only be added once the button's object exists: ActivateCameras goes on that object, and
        // then its AddScreen is hooked up.
        secondScreen.onClick.AddListener(secondScreen.gameObject.AddComponent<ActivateCameras>().AddScreen);
        Click("Deactivate", licenceGo, licence.Deactivate);
        var homeInfo = Add<HomeActivePanel>("HomeInfo", home);
        homeInfo.UGPanel = licence.UpgradePanel;
        licence.homeInfo = homeInfo.gameObject;
        Click("Upgrade", homeInfo.gameObject, homeInfo.UpgradeAccount);
        Click("Facebook", homeInfo.gameObject, homeInfo.Facebook);

        // Playlists and the set list editor
        var playlists = Make("Playlists");
        var input = Add<AddToPlaylist>("PlaylistInput", playlists);
        input.message = Label("PlaylistMessage", input.gameObject);
        input.plname = Add<TMP_InputField>("PlaylistName", input.gameObject);
        input.plButton = Click("AddPlaylist", input.gameObject);
        var upgradeText = Add<TextMeshProUGUI>("UpgradeText", playlists, false).gameObject;
        var list = Add<Playlist>("PlaylistList", playlists);
        list.upgradeText = upgradeText;
        list.plInput = input.gameObject;
        var setListPanel = Make("SetListPanel", playlists);
        Label("SetListName", setListPanel).gameObject.AddComponent<SetListName>();
        // Only kept in a local here; HomeMenu receives it at the end as trackAllowedText.
        var trackAllowed = Label("TrackAllowed", setListPanel);
        Label("SLCount", setListPanel).gameObject.AddComponent<SLCount>();
        // setList holds the ReorderableList added beside the SetList script, and HomeMenu is given
        // that component, not SetList.
        var setList = Add<SetList>("SetList", setListPanel).gameObject.AddComponent<ReorderableList>();
        var search = Add<searchBox>("Search", setListPanel);
        // The listener ignores the typed text, so each edit reruns DoSearch without passing the
        // new value.
        Add<TMP_InputField>("SearchText", search.gameObject).onValueChanged.AddListener(_ => search.DoSearch());
        Click("ClearSearch", search.gameObject, search.ClearBox);
        var maker = Add<SetListMaker>("AllSongs", setListPanel);
        maker.gameObject.AddComponent<ReorderableList>();
        maker.toManyFolders = Make("TooManyFolders", setListPanel, false);
        maker.stopClicks = Make("StopClicks", setListPanel, false);
        maker.loadingimg = maker.loading = Add<Image>("Spinner", setListPanel).gameObject;
        var totalTime = Click("TotalTime", setListPanel, maker.GetTimer);
        maker.timerButton = totalTime.gameObject;
        maker.totalTimeText = Label("TotalTimeText", totalTime.gameObject);
        Click("CloseSetList", setListPanel, maker.DisableThis);

        // Setup
        var setup = Add<SetUp>("Setup", null).gameObject;
        var mainFolder = Add<TMP_InputField>("MainFolder", setup);
        var setupMessage = Label("SetupMessage", setup);
        var browse = Click("Browse", setup);
        var save = Click("Save", setup);
        // One SaveSettings lives on the Save button and serves both buttons, with Save calling
        // SaveNow and Browse calling FileB on the same instance, so it must exist before either
        // listener is added.
        var settings = save.gameObject.AddComponent<SaveSettings>();
        settings.mainFolder = mainFolder;
        settings.message = setupMessage;
        save.onClick.AddListener(settings.SaveNow);
        browse.onClick.AddListener(settings.FileB);
        Click("FullScreen", setup, () => menu.FullScreen());
        var font = Add<TMP_Dropdown>("Font", setup);
        // The option order matches lyricsFonts at the end of Build: index 0 is Regular and index 1
        // is Alternate, and the selected index goes to HandleInputData.
        font.options = new List<string> { "Regular", "Alternate" };
        font.onValueChanged.AddListener(v => menu.HandleInputData(v));
        var androidVersion = Add<Text>("AndroidVersion", setup);

        // Player
        var player = Add<MainScript>("PlayerPanel", null);
        var playerGo = player.gameObject;
        player.audioSource = playerGo.AddComponent<AudioSource>();
        // A silent placeholder of 44100 samples on one channel at 44100 Hz, which lasts 44100 /
        // 44100 = 1 second.
        player.blankClip = AudioClip.Create("blank", 44100, 1, 44100, false);
        Add<songPanel>("Songs", playerGo);
        player.trackCount = Label("TrackCount", playerGo);
        player.sname = Label("SongName", playerGo);
        // The scroll view goes to sr, and its text label goes straight into player.words through
        // the out argument; the second display repeats this pattern below.
        player.sr = Lyrics("Lyrics", "Content", "Words", playerGo, out player.words);
        player.sr.gameObject.AddComponent<LyricsPanel>();
        player.panelcontrol = Click("PanelControl", playerGo, player.FlipPanel);
        Label("PanelIcon", player.panelcontrol.gameObject);
        player.currentTime = Label("CurrentTime", playerGo);
        TimerSlider("TimerSlider", Add<PlayTime>("Timer", playerGo).gameObject, player);
        var play = Click("Play", playerGo, player.PlayButton);
        play.gameObject.AddComponent<PlayButton>();
        Label("PlayIcon", play.gameObject);
        Click("Stop", playerGo, player.StopButton).gameObject.AddComponent<StopButton>();
        Click("Previous", playerGo, player.PlayPreviousSong);
        Click("Next", playerGo, player.PlayNextSong);
        player.toggleScroll = Switch("AutoScroll", playerGo, player.ToggleScroll);
        // Turning double spacing on or off and finishing an edit of the speed field both end up in
        // ManualChangeSpeed.
        player.doubleSpace = Switch("DoubleSpace", playerGo, player.ManualChangeSpeed);
        player.scrollSpeed = Add<TMP_InputField>("ScrollSpeed", playerGo);
        player.scrollSpeed.onEndEdit.AddListener(_ => player.ManualChangeSpeed());
        Click("SpeedUp", playerGo, player.SpeedUp);
        Click("SpeedDown", playerGo, player.SpeedDown);
        player.fontSize = Label("FontSize", playerGo);
        Click("FontUp", playerGo, player.FontSizeUp);
        Click("FontDown", playerGo, player.FontSizeDown);
        player.volume = Drag("Volume", playerGo, player.VolumeControl);
        player.trackvolume = Drag("TrackVolume", playerGo, player.TrackVolume);
        player.volumeToggle = Switch("AutoVolume", playerGo, player.AutVolumeSet);
        player.autoPlayButton = Click("AutoPlay", playerGo, player.AutoPlayToggle);
        Label("AutoPlayIcon", player.autoPlayButton.gameObject);
        player.autoNextButton = Click("AutoNext", playerGo, player.AutoNextToggle);
        Label("AutoNextIcon", player.autoNextButton.gameObject);
        player.maxDB = Add<Image>("MaxDB", playerGo);
        player.currentBD = Add<Image>("CurrentDB", playerGo);
        player.trackDB = Label("TrackDB", playerGo);
        Label("CountInText", Add<CountIn>("CountIn", playerGo).gameObject);
        var secondDisplay = Make("SecondDisplay", playerGo);
        player.otherSongName = Label("OtherSongName", secondDisplay);
        player.currentTimeScreen2 = Label("CurrentTime2", secondDisplay);
        player.srSecondScreen = Lyrics("Lyrics2", "Content2", "Words2", secondDisplay, out player.wordsSecondScreen);
        TimerSlider("TimerSlider2", Add<PlayTime>("Timer2", secondDisplay).gameObject, player);
        Click("ClosePlayer", playerGo, player.DisableThis).gameObject.AddComponent<ClickButton>();

        // Navigation, window, pop-ups
        var nav = Make("Nav");
        // The four navigation buttons get no listeners here; they are only handed to HomeMenu
        // below.
        var homeButton = Click("HomeButton", nav);
        var playlistsButton = Click("PlaylistsButton", nav);
        var setupButton = Click("SetupButton", nav);
        var exitButton = Click("ExitButton", nav);
        var window = Add<WindowControl>("Window", null).gameObject;
        // DisableThis here is a component type added to the window, not the DisableThis method of
        // MainScript that ClosePlayer calls.
        window.AddComponent<DisableThis>();
        Click("CloseWindow", window);
        Label("WindowIcon", Click("ToggleWindow", window).gameObject);
        var deletePanel = Add<DeletePanel>("DeletePanel", null, false).gameObject;
        Click("ConfirmDelete", deletePanel).gameObject.AddComponent<ConfirmButton>();
        Click("CloseDelete", deletePanel).gameObject.AddComponent<ClosePanel>();
        var presentList = Add<PresentList>("PresentList", null, false).gameObject;
        Label("ListText", presentList);

        // Created after every object its fields point to; once this assignment runs, the
        // FullScreen and font listeners above stop failing on a null menu.
        menu = Add<HomeMenu>("HomeMenu", null);
        menu.panels = new[] { home, playlists, setup };
        menu.homeButton = homeButton;
        menu.playlistsButton = playlistsButton;
        menu.setupButton = setupButton;
        menu.exitButton = exitButton;
        menu.playerPanel = playerGo;
        menu.setListPanel = setListPanel;
        menu.trackAllowedText = trackAllowed;
        menu.setList = setList;
        menu.fontSelectdd = font;
        menu.androidVersionText = androidVersion;
        menu.listPanel = presentList;
        menu.lyricsPanels = new[] { player.words, player.wordsSecondScreen };
        menu.lyricsFonts = new[] { new TMP_FontAsset { name = "Regular" }, new TMP_FontAsset { name = "Alternate" } };
    }
}
