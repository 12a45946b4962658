/*
 * Saves the user's main folder and prepares the playlist storage under it. Start fills the input
 * from the saved MainFolder preference and sets up the file browser. FileB lets the user pick a
 * folder, which is copied into the input. SaveNow stores the input as a preference and on
 * HomeMenu, or reports an empty input through the message and Playlist.folderError. SetPlaylist
 * then creates the playlists folder with an empty "[]" index file when it is missing, using the
 * main folder on Windows and HomeMenu.playListLocation elsewhere, and clears folderError.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleFileBrowser;
using System.Collections;
using System.IO;
using System.Linq;

public class SaveSettings : MonoBehaviour
{
    public TMP_InputField mainFolder;
    public TMP_InputField playList;
    public TextMeshProUGUI message;
    HomeMenu homeMenu;
    // Start is called before the first frame update
    void Start()
    {
        homeMenu = FindObjectOfType<HomeMenu>();
        // Filters and quick link are registered on the static FileBrowser once, when this
        // component starts.
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Images", ".jpg", ".png"), new FileBrowser.Filter("Text Files", ".txt", ".pdf"));
        FileBrowser.AddQuickLink("Users", "C:\\Users", null);

        if (PlayerPrefs.HasKey("MainFolder"))
        {
            mainFolder.text = PlayerPrefs.GetString("MainFolder");
        }
       
    }

    public void FileB()
    {
        StartCoroutine(ShowLoadDialogCoroutine());
    }
    /// <summary>
    /// Waits for the dialog to close. Nothing changes if the user cancels.
    /// </summary>
    IEnumerator ShowLoadDialogCoroutine()
    {
        // Show a load file dialog and wait for a response from user

        yield return FileBrowser.WaitForLoadDialog(true, false, null, "Select Folder", "Select");

        if (FileBrowser.Success)
        {
            // With several results, each one overwrites the text, so the last result wins.
            for (int i = 0; i < FileBrowser.Result.Length; i++)
            {
                FileBrowser.Result[i].Replace("\\", "/");
                mainFolder.text = FileBrowser.Result[i];
            }
        }
    }

    public void SaveNow()
    {
        // An empty input only shows the error text and marks the playlist list as failed, and no
        // preference is written.
        if (mainFolder.text != "")
        {
            PlayerPrefs.SetString("MainFolder", mainFolder.text);
            homeMenu.mainDir = mainFolder.text;
            // On a Windows or macOS player the playlists live under the chosen folder. On other
            // platforms, including the editor, playListLocation keeps its previous value.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer) homeMenu.playListLocation = homeMenu.mainDir;
          
            StartCoroutine(SetPlaylist());
        }
        else
        {
            message.text = "no folder selected!";
            FindObjectOfType<Playlist>(true).folderError = true;
        }

    }


    IEnumerator SetPlaylist()
    {
        homeMenu = FindObjectOfType<HomeMenu>();
        // Waits one end of frame before checking or creating any folders.
        yield return new WaitForEndOfFrame();

        // On Windows the path comes from the saved preference with backslashes turned into forward
        // slashes, so the joined path uses one separator style.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
           
            // Only the playlists folder is checked. When it exists, neither the tracks folder nor
            // playlists.txt is created, even if they are missing.
            if (!Directory.Exists(PlayerPrefs.GetString("MainFolder")
          .Replace('\\', '/') + "/DO NOT REMOVE - Playlists/"))
            {
                Directory.CreateDirectory(PlayerPrefs.GetString("MainFolder").Replace('\\', '/') + "/DO NOT REMOVE - Playlists/");
                Directory.CreateDirectory(PlayerPrefs.GetString("MainFolder").Replace('\\', '/') + homeMenu.tracksLocation);
                using (StreamWriter writer = new StreamWriter(PlayerPrefs.GetString("MainFolder")
          .Replace('\\', '/') + "/DO NOT REMOVE - Playlists/playlists.txt", false))
                {
                    UnityEngine.Debug.Log("making file");
                    // "[]" is written so that Playlist parses an empty array instead of failing on
                    // a missing file.
                    writer.Write("[]");
                    writer.Flush();
                    writer.Close();

                }
                message.text = "Saved";
                FindObjectOfType<Playlist>(true).folderError = false;
                // The button stays disabled while "Saved" is shown for 3 seconds, which stops
                // repeated presses during that time.
                GetComponent<Button>().interactable = false;
                yield return new WaitForSeconds(3);

                message.text = "";
                GetComponent<Button>().interactable = true;
            }
            else
            {
                message.text = "Folder already exists. Setting updated.";
                FindObjectOfType<Playlist>(true).folderError = false;
            }
        }
        else
        {
            // This branch does not create the tracks folder, only the playlists folder and its
            // index file.
            string path = FindObjectOfType<HomeMenu>().playListLocation;
            if (!Directory.Exists(path
          + "/DO NOT REMOVE - Playlists/"))
            {
                Directory.CreateDirectory(path
          + "/DO NOT REMOVE - Playlists/");
                using (StreamWriter writer = new StreamWriter(path
          + "/DO NOT REMOVE - Playlists/playlists.txt", false))
                {
                    UnityEngine.Debug.Log("making file");
                    writer.Write("[]");
                    writer.Flush();
                    writer.Close();

                }
                message.text = "Saved";
                FindObjectOfType<Playlist>(true).folderError = false;
                GetComponent<Button>().interactable = false;
                yield return new WaitForSeconds(3);
                message.text = "";
                GetComponent<Button>().interactable = true;
            }
            else
            {
                message.text = "Folder already exists. Setting updated.";
                FindObjectOfType<Playlist>(true).folderError = false;
            }
        }

    }
}
