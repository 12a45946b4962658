/*
 * Creates a new playlist from the name typed into the input field. The save button's listener
 * reads the playlists index file, appends an entry with the next ID, rewrites the file and creates
 * an empty list file for that ID, then asks the Playlist component to reload. Every frame, the
 * panel shows or hides the name field and button depending on whether a main folder is set in
 * player prefs and whether Playlist reports a folder error.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Text.RegularExpressions;

public class AddToPlaylist : MonoBehaviour
{
    public TextMeshProUGUI message;
    public TMP_InputField plname;
    public Button plButton;
    Playlist playList;
    HomeMenu homeMenu;

    [System.Serializable]
    public struct PlayLists {
        public string playlist;
        public int plID;
        public string time;
    }

    private void Start()
    {
        homeMenu = FindObjectOfType<HomeMenu>();
        playList = FindObjectOfType<Playlist>();
        plButton.onClick.AddListener(delegate ()
        {
            DoList("saveButton");
        });
    }
    private void DoList(string itemName)
    {
        // The index file sits under the home menu's playlist location, which HomeMenu sets in its
        // Start.
        string saveLocation = FindObjectOfType<HomeMenu>().playListLocation;
        // An empty name does nothing and shows no message.
        if (plname.text != "")
        {
            try
            {
                StreamReader rd = new StreamReader(saveLocation + "/DO NOT REMOVE - Playlists/playlists.txt");
                string text = rd.ReadToEnd();
                rd.Close();
                PlayLists[] _plItems = JsonHelper.getJsonArray<PlayLists>(text);
                int newPlId;
                bool noPlaylists = false;
                if(_plItems.Length != 0)
                {
                    // The new ID is one more than the ID of the last entry in the file; for
                    // example, entries with IDs 1, 2 and 5 give 6.
                    newPlId = _plItems[_plItems.Length - 1].plID + 1;
                }
                else
                {
                    newPlId = 1;
                    noPlaylists = true;
                }
                
                // The brackets are removed so the new object can be appended as plain text, and
                // they are added back around the whole list afterwards.
                text = text.Replace("[", "");
                text = text.Replace("]", "");
                // Only letters, digits and spaces are kept, so the name cannot break the JSON
                // built by hand below; for example, "Rock & Roll!" becomes "Rock  Roll".
                plname.text = Regex.Replace(plname.text, "[^a-zA-Z0-9 ]", "");
                // An empty array has no entry before the new one, so no leading comma is written.
                if (noPlaylists)
                {
                    text = text + "{\"playlist\":\"" + plname.text + "\",\"plID\":" + newPlId + ",\"time\":\"0\"}\r";
                }
                else
                {
                    text = text + ",{\"playlist\":\"" + plname.text + "\",\"plID\":" + newPlId + ",\"time\":\"0\"}\r";
                }
                text = "[" + text + "]";
                using (StreamWriter sw = new StreamWriter(saveLocation + "/DO NOT REMOVE - Playlists/playlists.txt", false))
                {
                    sw.Write(text);
                    sw.Close();
                }
                // Each playlist's songs are kept in their own file named after its ID, which
                // starts as an empty JSON array.
                StreamWriter listWriter = new StreamWriter(saveLocation + "/DO NOT REMOVE - Playlists/playlist-" + newPlId + ".txt", false);
                listWriter.Write("[]");
                listWriter.Close();
                FindObjectOfType<Playlist>().GetPlayLists();
                plname.text = null;

            }
            catch
            {
                // Any failure to read or write these files, including a missing index file, ends
                // up here.
                message.text = "There is an issue with yoru main folder. Please reset it.";


            }




        }

    }
    private void Update()
    {
        // Without a main folder set, the add controls stay hidden.
        if(!PlayerPrefs.HasKey("MainFolder"))
        {
            message.text = "Please set up the main music folder.";
            plname.gameObject.SetActive(false);
            plButton.gameObject.SetActive(false);
        } else
        {
            // When Playlist reports a folder error, the message and controls are left as they are.
            if(!FindObjectOfType<Playlist>().folderError)
            {
                message.text = "Add a playlist";
                plname.gameObject.SetActive(true);
                plButton.gameObject.SetActive(true);
            }
        }
    }
}
