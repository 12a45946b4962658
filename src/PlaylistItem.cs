/*
 * Drives one playlist row. Start finds the shared home menu, delete panel, close button and
 * confirm button, and routes each row button to ButtonAction with a string key. Edit and save
 * switch the row between its view and rename modes. Save rewrites the whole playlists index file
 * with this row's name replaced. View and play hand the row's ID and time to the set-list maker,
 * and play also loads the player. Delete stores the row's ID on the shared confirm button.
 * RemoveList then runs in every row on confirmation, rewriting the index without that ID and
 * rebuilding the list, and only the matching row deletes its song file.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlaylistItem : MonoBehaviour
{
    HomeMenu homeMenu;
    public Button openFolder;
    public Button saveButton;
    public Button editButton;
    public Button viewbutton;
    public Button playButton;
    public Button deleteButton;
    public ClosePanel closePanel;
    public ConfirmButton confirmDelete;
    public TMP_InputField inputField;
    /// <summary>
    /// Scratch text for the index file; putString is cleared after each write.
    /// </summary>
    private string plString;
    private string putString;
    private string oldName;
    /// <summary>
    /// Identifies the playlist, both in the index file and in the per-playlist file name
    /// playlist-&lt;plID&gt;.txt.
    /// </summary>
    public int plID;
    private DeletePanel delpan;
    private MainScript playerPanel;
    public TextMeshProUGUI trackCount;
    public TextMeshProUGUI playlistLength;
    /// <summary>
    /// Glyph-prefixed time text set by Playlist and passed to the set-list maker as
    /// currentTotalTime.
    /// </summary>
    public string plLength;
    /// <summary>
    /// Same layout as Playlist.PlayLists. The save and remove code writes these three fields back
    /// by hand, so a new field would be dropped on the next write.
    /// </summary>
    [System.Serializable]
    public struct PlayLists
    {

        public string playlist;
        public int plID;

        public string time;

    }
    // Start is called before the first frame update
    void Start()
    {
        // Finding with true also returns inactive objects, which lets these references resolve
        // while the delete panel is still hidden.
        homeMenu = FindObjectOfType<HomeMenu>();
        closePanel = FindObjectOfType<ClosePanel>(true);
        delpan = FindObjectOfType<DeletePanel>(true);
        confirmDelete = FindObjectOfType<ConfirmButton>(true);
        openFolder.onClick.AddListener(() => ButtonAction("openFolder"));
        saveButton.onClick.AddListener(() => ButtonAction("saveButton"));
        editButton.onClick.AddListener(() => ButtonAction("editButton"));
        viewbutton.onClick.AddListener(() => ButtonAction("viewbutton"));
        playButton.onClick.AddListener(() => ButtonAction("playButton"));
        // Every row adds its own listeners to the shared close and confirm buttons, so one click
        // runs them in every row; OnDestroy takes them off again.
        closePanel.GetComponent<Button>().onClick.AddListener(CloseDeletePanel);
        deleteButton.onClick.AddListener(() => ButtonAction("openDelPan"));
        confirmDelete.GetComponent<Button>().onClick.AddListener(RemoveList);

       
    }

    private void CloseDeletePanel()
    {
        ButtonAction("closePanel");
    }

    /// <summary>
    /// A row that the list rebuilt takes its listeners off the shared buttons; one destroyed
    /// before its Start has none.
    /// </summary>
    private void OnDestroy()
    {
        if (closePanel)
        {
            closePanel.GetComponent<Button>().onClick.RemoveListener(CloseDeletePanel);
            confirmDelete.GetComponent<Button>().onClick.RemoveListener(RemoveList);
        }
    }

    /// <summary>
    /// The index path is built before the switch, so every action needs homeMenu, which is set in
    /// Start.
    /// </summary>
    private void ButtonAction(string myaction)
    {
        string fileName = homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlists.txt";
        switch (myaction)
        {
            case "closePanel":
                delpan.gameObject.SetActive(false);
                break;
            case "openDelPan":
                UnityEngine.Debug.Log("opening panel");
                delpan.gameObject.SetActive(true);
                // The chosen ID is parked on the shared confirm button, because every row receives
                // the confirm click and RemoveList reads the ID back from there.
                FindObjectOfType<ConfirmButton>().plId = plID;
                FindObjectOfType<UnityEngine.UI.Extensions.SetListMaker>(true).RidAll();
                FindObjectOfType<UnityEngine.UI.Extensions.SetListMaker>(true).toManyFolders.SetActive(false);
                FindObjectOfType<UnityEngine.UI.Extensions.SetListMaker>(true).DisableThis();
                break;
            case "openFolder":



                Process fileopener = new Process();
                // The path is quoted so that a folder with spaces stays one argument. It uses the
                // MainFolder preference directly, not homeMenu.tracksLocation.
                fileopener.StartInfo = new ProcessStartInfo("explorer.exe", "\"" + PlayerPrefs.GetString("MainFolder") + "\\Tracks Go In Here" + "\"");
                fileopener.Start();

                break;

            case "saveButton":

                UnityEngine.Debug.Log("I pressed the save button");


                StreamReader readerSave = new StreamReader(fileName);
                plString = readerSave.ReadToEnd();
                readerSave.Close();
                PlayLists[] playlists = JsonHelper.getJsonArray<PlayLists>(plString);
                for (int i = 0; i < playlists.Length; i++)
                {
                    if (playlists[i].plID == plID)
                    {
                        // The regex drops everything except ASCII letters, digits and spaces, so
                        // "Rock & Roll!" is saved as "Rock  Roll".
                        playlists[i].playlist = Regex.Replace(inputField.text, @"[^a-zA-Z0-9 ]", "");
                    }


                }
                // The JSON is rebuilt by hand. Each entry gets a leading comma and a trailing
                // carriage return, so two entries become ",{..}\r,{..}\r", then "[{..}\r,{..}\r]"
                // once the first comma is cut. An empty list is written as "[]".
                putString = "";
                foreach (PlayLists pls in playlists)
                {

                    putString += ",{\"playlist\":\"" + JsonHelper.escapeString(pls.playlist) + "\",\"plID\":" + pls.plID + ",\"time\":\"" + pls.time + "\"}\r";

                }
                if (putString.StartsWith(","))
                {
                    putString = putString.Substring(1);
                }
                putString = "[" + putString + "]";
                using (var writer = new StreamWriter(fileName, false))
                {
                    writer.Write(putString);
                    writer.Close();
                }


                putString = "";
                // Restores view mode: the buttons hidden by edit come back, save is hidden, and
                // the field becomes read-only without its background.
                openFolder.gameObject.SetActive(true);
                editButton.gameObject.SetActive(true);
                deleteButton.gameObject.SetActive(true);
                saveButton.gameObject.SetActive(false);
                viewbutton.gameObject.SetActive(true);
                playButton.gameObject.SetActive(true);
                inputField.interactable = false;
                inputField.GetComponent<Image>().enabled = false;
                break;

            case "editButton":
                UnityEngine.Debug.Log("I pressed the edit button");
                openFolder.gameObject.SetActive(false);
                playButton.gameObject.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                editButton.gameObject.SetActive(false);
                viewbutton.gameObject.SetActive(false);
                saveButton.gameObject.SetActive(true);
                inputField.interactable = true;
                inputField.GetComponent<Image>().enabled = true;
                // oldName keeps the text from before editing, while saving takes the current field
                // text.
                oldName = inputField.text;
                break;
            case "viewbutton":
                UnityEngine.Debug.Log("I pressed the view playlist button");
                // The set-list name label is found even when inactive, and it shows the row's
                // current field text.
                FindObjectOfType<SetListName>(true).GetComponent<TextMeshProUGUI>().text = inputField.text;
                homeMenu.setListPanel.SetActive(true);

                // The time and ID are set before LoadSongs starts, so the loader sees this
                // playlist's values.
                homeMenu.setListPanel.GetComponentInChildren<UnityEngine.UI.Extensions.SetListMaker>().currentTotalTime = plLength;
                homeMenu.setListPanel.GetComponentInChildren<UnityEngine.UI.Extensions.SetListMaker>().plID = plID;
                StartCoroutine(homeMenu.setListPanel.GetComponentInChildren<UnityEngine.UI.Extensions.SetListMaker>().LoadSongs());

                break;
            case "playButton":
                FindObjectOfType<SetListName>(true).GetComponent<TextMeshProUGUI>().text = inputField.text;
                homeMenu.setListPanel.SetActive(true);
                homeMenu.setListPanel.GetComponentInChildren<UnityEngine.UI.Extensions.SetListMaker>().currentTotalTime = plLength;

                homeMenu.setListPanel.GetComponentInChildren<UnityEngine.UI.Extensions.SetListMaker>().plID = plID;
                StartCoroutine(homeMenu.setListPanel.GetComponentInChildren<UnityEngine.UI.Extensions.SetListMaker>().LoadSongs());
                // The player panel is activated before ActivatePlayPanel runs, because that
                // coroutine's FindObjectOfType call only finds active objects.
                homeMenu.playerPanel.SetActive(true);
                StartCoroutine(ActivatePlayPanel());
                break;


        }

    }

    /// <summary>
    /// Every row runs this on one confirm click. After the first rewrite the ID is already gone, so
    /// later rows write the same filtered list, and each one starts another rebuild.
    /// </summary>
    public void RemoveList()
    {
        // Reads the ID that the openDelPan action stored, not this row's own plID.
        int ConfId = FindObjectOfType<ConfirmButton>(true).plId;

        StreamReader readerRemove = new StreamReader(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlists.txt");
        UnityEngine.Debug.Log("I pressed the delete button");


        plString = readerRemove.ReadToEnd();
        readerRemove.Close();
        PlayLists[] playlists = JsonHelper.getJsonArray<PlayLists>(plString);
        putString = "";
        foreach (PlayLists pls in playlists)
        {
            if (pls.plID != ConfId)
            {
                // The playlist names are written back escaped, so a quote in a name keeps the file
                // readable.
                putString += ",{\"playlist\":\"" + JsonHelper.escapeString(pls.playlist) + "\",\"plID\":" + pls.plID + ",\"time\":\"" + pls.time + "\"}\r";
            }

        }
        if (putString.StartsWith(","))
        {
            putString = putString.Substring(1);
        }
        putString = "[" + putString + "]";

        using (var writer = new StreamWriter(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlists.txt", false))
        {
            writer.Write(putString);
            writer.Close();
        }
        // GetPlayLists runs synchronously inside this call and destroys all rows at the end of the
        // frame, including this one.
        StartCoroutine(FindObjectOfType<Playlist>().RedoList());
        delpan.gameObject.SetActive(false);
        putString = "";
        // Only the row whose ID was confirmed deletes the playlist-<ID>.txt file. If that file is
        // already missing, this row is not destroyed here and is removed only by the rebuild.
        if (ConfId == plID)
        {
            if (File.Exists(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlist-" + ConfId + ".txt"))
            {
                File.Delete(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlist-" + ConfId + ".txt");
                Destroy(gameObject);
            }

        }


    }

    /// <summary>
    /// Waits until the end of the frame, after the set-list panel and player panel were activated,
    /// and then points the active MainScript at this playlist and loads its songs.
    /// </summary>
    private IEnumerator ActivatePlayPanel()
    {
        yield return new WaitForEndOfFrame();
        FindObjectOfType<MainScript>().plID = plID;
        FindObjectOfType<MainScript>().LoadSongs();

    }
}
