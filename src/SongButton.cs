/*
 * Backs one track button. A click resets every track button to a dark colour, asks MainScript to
 * play this track, and marks this button red. getList scans the playlists index and each
 * playlist-<ID>.txt file for entries equal to songName. It then writes the matching playlist
 * names, or a "not in any list" note, into the PresentList panel, which is found even when
 * inactive and then activated. EditFile opens the track's folder with explorer.exe.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongButton : MonoBehaviour
{
	/// <summary>
	/// Holds the songs of the playlist file read last by getList and is overwritten for each
	/// playlist.
	/// </summary>
	public Songs[] list;
	public string[] songNames;
	/// <summary>
	/// Names of playlists that contain this song, collected fresh by each getList call.
	/// </summary>
	List<string> inList = new List<string>();
	private string putString;
	private string plString;
	public GameObject presentList;
	/// <summary>
	/// Index handed to MainScript as currentSongID when the button is clicked.
	/// </summary>
	public int song;
	public string songName;
	private string folderpath;
	
	string showList;
	[System.Serializable]
	public struct PlayLists
	{

		public string playlist;
		public int plID;

		public string time;

	}

	[System.Serializable]
	public struct Songs
	{
		public string Song;


	}
	// Start is called before the first frame update
	void Start()
	{


		GetComponent<Button>().onClick.AddListener(DoAction);
	}

	public void getList()
    {
		showList = "";
		inList.Clear();
		PlayLists[] playlists;
		string playlistFolder = FindObjectOfType<HomeMenu>().playListLocation;
		string playlistsFile = playlistFolder + "/DO NOT REMOVE - Playlists/playlists.txt";
		string playlistsJson;
		StreamReader playlistsReader = new StreamReader(playlistsFile);
		playlistsJson = playlistsReader.ReadToEnd();
		FileInfo fi = new FileInfo(playlistsFile);
		// Clears the read-only attribute of the index file.
		fi.IsReadOnly = false;
		playlistsReader.Close();
		playlists = JsonHelper.getJsonArray<PlayLists>(playlistsJson);
		foreach (PlayLists pls in playlists)
		{
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
			{
				folderpath = PlayerPrefs.GetString("MainFolder")
		  .Replace('\\', '/');
			}
			else
			{
				folderpath = Application.persistentDataPath;
			}
			// Every entry in the index must have its playlist-<ID>.txt file. A missing one throws,
			// and nothing here catches it.
			string songsFile = playlistFolder + "/DO NOT REMOVE - Playlists/playlist-" + pls.plID + ".txt";
				string songsJson;
				StreamReader songsReader = new StreamReader(songsFile);
				songsJson = songsReader.ReadToEnd();
				songsReader.Close();
				list = JsonHelper.getJsonArray<Songs>(songsJson);
				foreach (Songs sn in list)
				{
					// The match is exact and case-sensitive. A song listed twice in one playlist
					// adds that playlist's name twice.
					if (sn.Song == songName)
					{

					inList.Add(pls.playlist);

					}
				}
			
			
		}
		presentList = FindObjectOfType<PresentList>(true).gameObject;
		presentList.gameObject.SetActive(true);
		if (inList.Count > 0)
		{
			showList = "<b>" + songName + ":</b> \n\n";
			foreach (string ps in inList)
			{


				showList += "• " + ps + " \n\n";
			}
		}
		else
		{
			showList = songName + "\n is not in any list";
		}
		presentList.GetComponentInChildren<TextMeshProUGUI>().text = showList;
    }
	void DoAction()
	{
		SongButton[] songButtons;
		songButtons = FindObjectsOfType<SongButton>();
		foreach(SongButton sb in songButtons)
        {
			sb.GetComponent<Image>().color = new Color(0.1460039f, 0.1531907f, 0.1603774f);
        }
		// Any exception from the play call, such as no active MainScript, is swallowed. The button
		// is still turned red below.
		try
		{
			FindObjectOfType<MainScript>().PlaySong(songName);
			FindObjectOfType<MainScript>().currentSongID = song;
		}
		catch
		{
		}

		GetComponent<Image>().color = Color.red;
	}

    public void EditFile(string sn)
    {
		
			Process fileopener = new Process();
			// The path is quoted so that spaces stay in one argument, and it opens the song's own
			// folder under the tracks folder.
			fileopener.StartInfo = new ProcessStartInfo("explorer.exe", "\"" + PlayerPrefs.GetString("MainFolder") + "\\Tracks Go In Here" + "\\" + songName + "\"");
			fileopener.Start();
		

	}

}
