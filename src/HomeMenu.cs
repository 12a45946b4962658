/*
 * Runs the main menu. It wires the navigation buttons so each one shows one entry of the panels
 * array, works out per platform where tracks and playlists live, and applies the saved lyrics
 * font. Desktop players take the main folder from the MainFolder pref, while Android API level 29
 * and above uses the app's persistent data path and creates the folder layout there. Other scripts
 * read mainDir, tracksLocation and playListLocation after Start has run. Each frame, Update shows
 * or hides the navigation buttons and sets the set-list limit from the Active pref.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

public class HomeMenu : MonoBehaviour
{
    public TMP_FontAsset[] lyricsFonts;
    public TextMeshProUGUI [] lyricsPanels;
    public Texture2D cursor;
    public GameObject[] panels;
    public Button homeButton;
    public Button playlistsButton;
    public Button setupButton;
    public Button helpButton;
    public Button exitButton;
    public GameObject playerPanel;
    public GameObject setListPanel;
    public TextMeshProUGUI trackAllowedText;
    public ReorderableList setList;
    public int accountType;
    public TMP_Dropdown fontSelectdd;
    public string tracksLocation;
    public string mainDir;
    public string playListLocation;
    public Text androidVersionText;
    public GameObject listPanel;
   
    /// <summary>
    /// Reads android.os.Build.VERSION.SDK_INT through JNI. It is only called on non-desktop
    /// platforms, from Start and from every Update.
    /// </summary>
    public int GetSDKLevel()
    {
        IntPtr versionClass = AndroidJNI.FindClass("android/os/Build$VERSION");
        IntPtr sdkField = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
        return AndroidJNI.GetStaticIntField(versionClass, sdkField);
    }
    void Start()
    {
       

        // Each listener passes a panel key to ActivatePanel; helpButton gets no listener here.
        homeButton.onClick.AddListener(delegate ()
        {   
            ActivatePanel("homeButton");
            
        });
        playlistsButton.onClick.AddListener(delegate ()
        {
             ActivatePanel("playlistsButton");
          
        });
        setupButton.onClick.AddListener(delegate ()
        {
          ActivatePanel("setupButton");
        });
        exitButton.onClick.AddListener(delegate ()
        {
            ActivatePanel("exitButton");
        });

        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // Backslashes become forward slashes so the paths built with '/' elsewhere stay
            // consistent; for example, C:\Music becomes C:/Music.
            mainDir =  PlayerPrefs.GetString("MainFolder").Replace('\\', '/');
            tracksLocation = "/Tracks Go In Here/";
            playListLocation = mainDir;
        }
        else
        {
            
            playListLocation = Application.persistentDataPath;
            androidVersionText.text = "" + GetSDKLevel();
            // Below API level 29 the main folder from prefs holds the tracks directly, so
            // tracksLocation is just a slash.
            if (GetSDKLevel() < 29)
            {
                tracksLocation = "/";
                mainDir = PlayerPrefs.GetString("MainFolder").Replace('\\', '/');
            }
            else
            {
                tracksLocation = "/Tracks Go In Here/";
                // From API level 29 the pref is given a fixed value, so HasKey("MainFolder")
                // checks such as the one in AddToPlaylist pass, and files go under the app's data
                // path.
                PlayerPrefs.SetString("MainFolder", "androidSetup");
                // The coroutine uses tracksLocation, which is already set above.
                StartCoroutine(SetMainFolderForAndroid());
                mainDir = Application.persistentDataPath;
            }
        }
       
        foreach (GameObject obj in panels)
        {
            obj.SetActive(false);
        }
        // A pref of 0, or no pref, picks the first font and any other value picks the second. Both
        // lyrics panels and the dropdown are kept in step.
        if (PlayerPrefs.GetInt("LyricsFont") == 0)
        {
            lyricsPanels[0].font = lyricsFonts[0];
            lyricsPanels[1].font = lyricsFonts[0];
            fontSelectdd.value = 0;
        }
        else
        {
            lyricsPanels[0].font = lyricsFonts[1];
            lyricsPanels[1].font = lyricsFonts[1];
            fontSelectdd.value = 1;
        }
        ActivatePanel("homeButton");

        if (PlayerPrefs.GetInt("Active") > 0)
        {
            FindObjectOfType<HWID>().GetNews();
        }
    }
    IEnumerator SetMainFolderForAndroid()
    {
        yield return new WaitForEndOfFrame();

        // Setup runs only when the playlists folder is missing, so later launches leave existing
        // files alone.
        if (!Directory.Exists(Application.persistentDataPath + "/DO NOT REMOVE - Playlists/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/DO NOT REMOVE - Playlists/");
            Directory.CreateDirectory(Application.persistentDataPath + tracksLocation);


            using (StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/DO NOT REMOVE - Playlists/playlists.txt", false))
            {
                Debug.Log("making file");
                // AddToPlaylist expects an empty JSON array here when it appends the first
                // playlist.
                sw.Write("[]");
                sw.Flush();
                sw.Close();
            }
            // Passing true finds Playlist even when it is inactive, and clearing its folder error
            // lets AddToPlaylist show its controls.
            FindObjectOfType<Playlist>(true).folderError = false;

        }
    }
    /// <summary>
    /// Dropdown handler: 0 and 1 save and apply the matching font, and any other value changes
    /// nothing.
    /// </summary>
    public void  HandleInputData(int val)
    {
        if (val == 0)
        {
            Debug.Log("set to 0");
            PlayerPrefs.SetInt("LyricsFont", 0);
            lyricsPanels[0].font = lyricsFonts[0];
            lyricsPanels[1].font = lyricsFonts[0];
        }

        if (val == 1)
        {
            Debug.Log("set to 1");
            PlayerPrefs.SetInt("LyricsFont", 1);
            lyricsPanels[0].font = lyricsFonts[1];
            lyricsPanels[1].font = lyricsFonts[1];
        }
    }

    public void FullScreen()
    {
        Screen.fullScreen = !Screen.fullScreen;
    }
    /// <summary>
    /// Hides every panel and then shows the one for the key. An unknown key leaves all panels
    /// hidden, and exitButton quits the application.
    /// </summary>
    void ActivatePanel(string panel)
    {

        
        foreach (GameObject obj in panels)
        {
            obj.SetActive(false);
        }
        switch (panel)
        {
            case "homeButton":
                panels[0].SetActive(true);
                break;
            case "playlistsButton":
                panels[1].SetActive(true);
                // Opening playlists reloads them and resets SetListMaker, which is looked up even
                // when inactive.
                FindObjectOfType<Playlist>().GetPlayLists();
                FindObjectOfType<SetListMaker>(true).toManyFolders.SetActive(false);
                FindObjectOfType<SetListMaker>(true).DisableThis();
                break;
            case "setupButton":
                panels[2].SetActive(true);
                break;
            case "exitButton":
                Application.Quit();
                break;
        }
    }

    void Update()
    {
   
        // Holding the left mouse button anywhere closes the list panel while it is open.
        if (Input.GetMouseButton(0) && listPanel.activeSelf)
        {
            listPanel.SetActive(false);
        }
        if (PlayerPrefs.GetInt("Active") > 0)
        {
            homeButton.gameObject.SetActive(true);
            playlistsButton.gameObject.SetActive(true);
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                setupButton.gameObject.SetActive(true);
            }
            else
            {
                // On Android API level 29 and above the setup button is hidden; below that it
                // keeps whatever state it had.
                if(GetSDKLevel() > 28)
                {
                    setupButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            homeButton.gameObject.SetActive(false);
            playlistsButton.gameObject.SetActive(false);
            setupButton.gameObject.SetActive(false);
        }

        // Level 1 caps the reorderable set list at 5 items and level 2 at 900. Any other level
        // only resets the label text and keeps the previous cap.
        if (PlayerPrefs.GetInt("Active") == 1)
        {
            setList.maxItems = 5;
            trackAllowedText.fontSize = 10;
            trackAllowedText.text = "Your set list will only show 5 songs from this list. <color=yellow>Upgrade to add unlimited tracks!</color>";
        }
        else
        {
            if (PlayerPrefs.GetInt("Active") == 2)
            {
                setList.maxItems = 900;
                trackAllowedText.fontSize = 20;
                trackAllowedText.text = "Set List";
            }
            else
            {
                trackAllowedText.text = "Set List";
            }
        }
    }
}
