/*
 * Builds the two song lists for the set-list screen. Start reads the text at the home menu's
 * mainDir path, split on carriage returns, as the saved order of song names. It also lists the
 * track folders under mainDir plus tracksLocation, and then a coroutine creates buttons from both
 * lists. Folders not named in the saved list become buttons under this object. Saved names that
 * match a folder become numbered buttons under the SetList object, in saved order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;

public class FullSongList : MonoBehaviour
{
    string tracksLocation;
    public string[] playlist;
    public string[] songNames;
    public List<string> songList;
    public int plID;
    HomeMenu homeMenu;

    string mainDir;
    private void Start()
    {
        homeMenu = FindObjectOfType<HomeMenu>();
        // This depends on HomeMenu.Start having already set mainDir and tracksLocation. Each piece
        // of the split text is one song name and may still carry a newline.
        StreamReader sr = new StreamReader(homeMenu.mainDir);
        string[] plNames = sr.ReadToEnd().Split('\r');
        sr.Close();
        playlist = plNames;
        mainDir = homeMenu.mainDir;
        tracksLocation = homeMenu.tracksLocation;
        songNames = System.IO.Directory.GetDirectories(mainDir + tracksLocation);
        StartCoroutine(LoadSongs());



    }
    IEnumerator LoadSongs()
    {
        yield return new WaitForEndOfFrame();
        int cnt = 0;
        //add new tracks to first list
        foreach (string line in songNames) 
        {
            bool isPresent = false;
            foreach(string name in playlist)
            {
                // Names are compared with line breaks removed; for example, a saved "\nSong A"
                // matches a folder named "Song A".
                string cleaned = name.Replace("\r", "").Replace("\n", "");

                if (string.Equals(Path.GetFileName(line), cleaned ))
                {
                    Debug.Log("we hav eit ");
                    isPresent = true;
                }
              

            }
            if (!isPresent)
            {
                GameObject go = Instantiate(Resources.Load("SongButton")) as GameObject;
                SongButton bf = go.GetComponent<SongButton>();
                // song is the folder's position in songNames, and every folder is counted, so
                // numbers skip the folders already in the saved list. For example, with folders A,
                // B and C and only B saved, A gets 0 and C gets 2.
                bf.song = cnt;
                go.GetComponentInChildren<TextMeshProUGUI>().text = Path.GetFileName(line);
                go.transform.parent = this.transform;
            }
            cnt = cnt + 1;
        }
        //add songs to top list if they are in the folder, numbered from 0 as they are added
        cnt = 0;
        for (int i =0; i < playlist.Length; i++)
        {
            // A piece that is only a newline, such as the one after the final carriage return, is
            // skipped.
            if (playlist[i] != "\n")
            {
                string cleaned = playlist[i].Replace("\n","");
                bool isPresent = false;
                foreach (string line in songNames)
                {
                    if (string.Equals(Path.GetFileName(line), cleaned))
                    {
                        Debug.Log("still ok");
                        isPresent = true;
                    }


                }
                if (isPresent)
                {
                    GameObject go = Instantiate(Resources.Load("SongButton")) as GameObject;
                    SongButton bf = go.GetComponent<SongButton>();
                    // Here cnt counts only matched names, so set-list buttons are numbered 0, 1, 2
                    // with no gaps. The label shows the number before the name, for example
                    // "0:Song A".
                    bf.song = cnt;
                    go.GetComponentInChildren<TextMeshProUGUI>().text = cnt + ":" + cleaned;
                    // A SetList component must exist in the scene. Adding children in loop order
                    // keeps the saved order.
                    go.transform.parent = FindObjectOfType<SetList>().transform;
                    cnt = cnt + 1;
                  
                }
                  
            }
        }

    }

   
}
