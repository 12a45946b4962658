/*
 * Reads ListTest.txt from the main music folder at start, parses it through JsonHelper as a JSON
 * array of entries with a song name and speed, and logs each entry.
 */
using System.IO;
using UnityEngine;

public class JsonTest : MonoBehaviour
{
    [System.Serializable]
    public  struct SongList
    {
        public string songName;
        public float songSpeed;
      
    }
    public string jsonString;
    // Start is called before the first frame update
    void Start()
    {
        // Backslashes in the saved folder path become forward slashes before the file name is
        // appended.
        StreamReader rd = new StreamReader(PlayerPrefs.GetString("MainFolder").Replace('\\', '/') + "/ListTest.txt");
        jsonString = rd.ReadToEnd();
        rd.Close();

        SongList[] _songItems = JsonHelper.getJsonArray<SongList>(jsonString);
        foreach (SongList b in _songItems) { 

            Debug.Log("Song" + b.songName + " Speed " + b.songSpeed);
        }

    }
}
