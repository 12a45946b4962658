/*
 * Builds the list of playlist rows from the playlists index file. GetPlayLists clears the existing
 * rows, reads and parses the index file, and decides whether the new-playlist input or the upgrade
 * text is shown. It then instantiates one PlaylistItem row per entry, filling in the name, ID,
 * time and a count of the entry's songs that match existing track folders. Any exception on this
 * path sets folderError instead of propagating. RedoList is the coroutine form that other
 * components start after they change the index file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityTemplateProjects;
using Debug = UnityEngine.Debug;

public class Playlist : MonoBehaviour
{
    public GameObject upgradeText;
    public string allPlaylists;
    public GameObject plInput;
    private HomeMenu homeMenu;
    public bool folderError;

    /// <summary>
    /// Mirrors one entry of playlists.txt. The field names must match the JSON keys that
    /// PlaylistItem writes (playlist, plID, time), and plID also names the per-playlist file
    /// playlist-&lt;plID&gt;.txt.
    /// </summary>
    [System.Serializable]
    public struct PlayLists
    {

        public string playlist;
        public int plID;

        public string time;
    }

    /// <summary>
    /// One entry of a playlist-&lt;plID&gt;.txt file. Song is compared with the names of folders
    /// under the tracks location.
    /// </summary>
    [System.Serializable]
    public struct Songs
    {
        public string Song;
     

    }
    // Start is called before the first frame update
    void Start()
    {
        homeMenu = FindObjectOfType<HomeMenu>();
    }

    /// <summary>
    /// The rebuild runs synchronously before the first yield, so the list is rebuilt in the same
    /// frame the coroutine starts.
    /// </summary>
    public IEnumerator RedoList()
    {

        GetPlayLists();
        yield return new WaitForEndOfFrame();



    }
    public void GetPlayLists()
    {
        // Destroy is deferred to the end of the frame, so the old rows still exist while the new
        // ones are added.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
       
            try
            {
                homeMenu = FindObjectOfType<HomeMenu>();
                string fileName = homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlists.txt";
                Debug.Log("path is not in catch" + fileName);
                StreamReader reader = new StreamReader(fileName);
                allPlaylists = reader.ReadToEnd();
                reader.Close();
                PlayLists[] list;



                list = JsonHelper.getJsonArray<PlayLists>(allPlaylists);
                // The reversal puts the last entry in the file at the top of the list.
                Array.Reverse(list);
                // With at least one playlist and the Active preference below 2 (an unset key reads
                // as 0), the input for new playlists is hidden and the upgrade text is shown.
                if (list.Length != 0 && PlayerPrefs.GetInt("Active") < 2)
                {
                    upgradeText.SetActive(true);
                    plInput.SetActive(false);

                }
                else
                {
                    upgradeText.SetActive(false);
                    plInput.SetActive(true);
                }
                // listCount only rises under the same condition, so in that state only the first
                // entry after the reversal gets a row. Otherwise it stays 0 and every entry gets
                // one.
                int listCount = 0;
                foreach (PlayLists pls in list)
                {

                    if (listCount < 1)
                    {
                        string playlistFile = homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlist-" + pls.plID + ".txt";
                        string[] songs = Directory.GetDirectories(homeMenu.mainDir + homeMenu.tracksLocation);
                        StreamReader playlistReader = new StreamReader(playlistFile);
                        string playlistJson = playlistReader.ReadToEnd();
                        playlistReader.Close();
                        Songs[] pl = JsonHelper.getJsonArray<Songs>(playlistJson);
                        int i = 0;
                        // Counts the playlist's entries that exactly match an existing track
                        // folder name. Example: entries A, B and C with folders A and C give 2,
                        // and a name listed twice counts twice.
                        foreach (Songs sn in pl)
                        {
                            foreach (string s in songs)
                            {
                                var folderName = Path.GetFileName(s);
                                if (string.Equals(folderName, sn.Song))
                                {
                                    i++;
                                }
                            }

                        }

                        GameObject newButton = Instantiate(Resources.Load("PlaylistItem")) as GameObject;

                        newButton.GetComponent<PlaylistItem>().inputField.text = pls.playlist;
                        newButton.GetComponent<PlaylistItem>().plID = pls.plID;
                        // Assigning parent keeps the world transform, so the local scale is reset
                        // to 1 afterwards to undo the parent's scaling.
                        newButton.transform.parent = transform;
                        newButton.transform.localScale = new Vector3(1f, 1f, 1f);
                        newButton.GetComponent<PlaylistItem>().trackCount.text = "\uF001 " + i.ToString();
                        // plLength keeps the same glyph-prefixed time text, which the row later
                        // hands to the set-list view.
                        newButton.GetComponent<PlaylistItem>().plLength = "\uF017 " + pls.time;
                        newButton.GetComponent<PlaylistItem>().playlistLength.text = "\uF017 " + pls.time;
                        if (list.Length != 0 && PlayerPrefs.GetInt("Active") < 2)
                        {
                            listCount++;

                        }
                    }




                }
                // This line is reached only when every step succeeds. Any exception, such as a
                // missing folder or file, bad JSON or no HomeMenu, goes to the catch, and rows
                // made before the failure stay in place.
                folderError = false;
            }
            catch
            {
                Debug.Log("path is in catch ");
                folderError = true;
            }
       
       
    }

  
  
}
