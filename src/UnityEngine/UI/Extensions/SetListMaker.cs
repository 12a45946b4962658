/*
 * Edits one playlist's set list and its stored total time. LoadSongs reads "playlist-<plID>.txt"
 * and the track folders. It puts a button for each listed song under the SetList object in file
 * order, and the other folders, filtered by the search box, under this object. Whenever a
 * reorderable element is dropped, DoWrite rewrites the playlist file from the current SetList
 * button order. GetTimer and GetSetDuration load each listed song's audio to total its length,
 * then write that time into playlists.txt. plID and homeMenu are shared by every file operation,
 * and homeMenu must be found (Start or LoadSongs) before DoWrite or GetSetDuration run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using TMPro;
using System.Linq;
using System.IO;
using System.Globalization;
using UnityEngine.Networking;
namespace UnityEngine.UI.Extensions
{
	public class SetListMaker : MonoBehaviour {		
		public GameObject toManyFolders;
		/// <summary>
		/// Text of the previously stored total time; it is shown in the prompt by LoadSongs and
		/// StopCalculating, and nothing in this class sets it.
		/// </summary>
		public string currentTotalTime;
		/// <summary>
		/// Selects both the playlist file "playlist-&lt;plID&gt;.txt" and the matching entry in
		/// playlists.txt.
		/// </summary>
		public int plID;
		public string[] playlist;
        /// <summary>
        /// Full folder paths from Directory.GetDirectories, filled by LoadSongs; only
        /// Path.GetFileName of each is compared or displayed.
        /// </summary>
        public string[] songNames;
        private string path;
        private searchBox mySearchBox;
        private HomeMenu homeMenu;
        /// <summary>
        /// Running sum in seconds of clip lengths; reset at the start of each GetSetDuration run.
        /// </summary>
        private float totalTime = 0;
        public GameObject loadingimg;
        public GameObject stopClicks;
        public GameObject timerButton;
        public TextMeshProUGUI totalTimeText;
        /// <summary>
        /// Holds the rebuilt playlists.txt JSON while GetSetDuration builds it, and is emptied
        /// after the write.
        /// </summary>
        private string putString;
        private string plString;
        public GameObject loading;
        /// <summary>
        /// Hooks ElementDropped on every ReorderableList present at Start; lists created later are
        /// not hooked.
        /// </summary>
        void Start() {
            homeMenu = FindObjectOfType<HomeMenu>();
            mySearchBox = FindObjectOfType<searchBox>();
            ReorderableList[] reorderables = FindObjectsOfType<ReorderableList>();
            foreach (ReorderableList reorderable in reorderables)
            {
                reorderable.OnElementDropped.AddListener(ElementDropped);
            }
        }
        /// <summary>
        /// Any drop, in any hooked list, rewrites the whole playlist file rather than just the
        /// moved element.
        /// </summary>
        private void ElementDropped(ReorderableList.ReorderableListEventStruct droppedStruct)
        {
            StartCoroutine(DoWrite());
           
        }

		public IEnumerator DoWrite()
		{
            totalTimeText.text = "List Changed,\n update before leaving";
            // Defers reading the SetList children until the end of the current frame.
            yield return new WaitForEndOfFrame();
            // For example, plID 3 gives "<playListLocation>/DO NOT REMOVE -
            // Playlists/playlist-3.txt".
            path = homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/" + "playlist-" + plID.ToString() + ".txt";
            StreamReader streamReader = new StreamReader(path);
            string jsonString = streamReader.ReadToEnd();
            streamReader.Close();
            // The old entries are read only so that each song's Speed can be carried over.
            Songs[] sourcedSongList = JsonHelper.getJsonArray<Songs>(jsonString);         
            // GetComponentsInChildren returns buttons in hierarchy order, so the written order
            // follows the on-screen order.
            var setListButtons = FindObjectOfType<SetList>().GetComponentsInChildren<SongButton>();
            var writeThis = "";
            foreach (var songButton in setListButtons)
            {
                if (sourcedSongList.Count() > 0)
                {
                    string toAdd = "";
                    // When several old entries share a name, the last match sets toAdd.
                    foreach (Songs s in sourcedSongList)
                    {
                        if (s.Song == songButton.GetComponentInChildren<TextMeshProUGUI>().text)
                        {
                            // A Speed value in the old file is carried into the new one.
                            toAdd = ",{\"Song\":\"" + songButton.GetComponentInChildren<TextMeshProUGUI>().text + "\"" + (s.Speed != 0 ? ",\"Speed\":" + s.Speed.ToString(CultureInfo.InvariantCulture) : "") + "}\r";
                        }
                    }
                    // An empty toAdd means the song had no old entry, so it is written with no
                    // Speed.
                    if (toAdd.Count() > 0)
                    {
                        writeThis = writeThis + toAdd;
                    }
                    else
                    {
                        writeThis = writeThis + ",{\"Song\":\"" + songButton.GetComponentInChildren<TextMeshProUGUI>().text + "\"}\r";
                    }
                }
                else
                {
                    writeThis = writeThis + ",{\"Song\":\"" + songButton.GetComponentInChildren<TextMeshProUGUI>().text + "\"}\r";
                }
            }           
            // Every entry starts with a comma, so only the first is trimmed: ",{A}\r,{B}\r"
            // becomes "[{A}\r,{B}\r]", and no buttons gives "[]".
            if (writeThis.StartsWith(","))
            {
                writeThis = writeThis.Substring(1);
            }
            writeThis = "[" + writeThis + "]";
            Debug.Log("our string is " + writeThis);
            // The false argument overwrites the file instead of appending.
            using (StreamWriter outputFile = new StreamWriter(path, false))
            {
                outputFile.Write(writeThis);
                outputFile.Close();
            }
        }

		/// <summary>
		/// Rebuilds both button lists from disk. Both are cleared first, so calling it again
		/// replaces the old buttons instead of adding to them.
		/// </summary>
		public IEnumerator LoadSongs()
		{
			
			homeMenu = FindObjectOfType<HomeMenu>();
            totalTimeText.text = "Click to update total time \n " + currentTotalTime;
            FindObjectOfType<SetList>().RidAll();
            RidAll();
			songNames = Directory.GetDirectories(homeMenu.mainDir + homeMenu.tracksLocation);
			StreamReader streamReader = new StreamReader(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/" + "playlist-" + plID.ToString() + ".txt");
			string jsonString = streamReader.ReadToEnd();
			streamReader.Close();
			Songs[] songList = JsonHelper.getJsonArray<Songs>(jsonString);
			yield return new WaitForEndOfFrame();
			// Looping over the playlist first keeps the file's order. An entry with no matching
			// folder gets no button, and a name listed twice gets two buttons.
			foreach (Songs song in songList)
			{
				foreach (string songName in songNames)
                {
                    // The match is exact and case-sensitive against the whole folder name, e.g. a
                    // folder "Song.v2" matches only "Song.v2".
                    if ( string.Equals(Path.GetFileName(songName),song.Song))
					{
						GameObject go = Instantiate(Resources.Load("SongButton")) as GameObject;
						go.GetComponent<SongButton>().songName = song.Song;
						go.GetComponentInChildren<TextMeshProUGUI>().text = song.Song;
						// Assigning transform.parent keeps world scale, so localScale is reset to
						// 1 afterwards.
						go.transform.parent = FindObjectOfType<SetList>().transform;
						go.transform.localScale = new Vector3(1f, 1f, 1f);
						go.GetComponent<SongButton>().enabled = false;
					}
				}
			}
			// The second pass collects folders that are not in the playlist, which become the
			// available songs under this object.
			foreach (string songName in songNames)
			{
                bool inSetList = false;
                foreach (Songs song in songList)
                {
                    if ( string.Equals(Path.GetFileName(songName),song.Song))
                    {
                        inSetList = true;
                    }
                }
                if (!inSetList)
                {
                    var checkName = Path.GetFileName(songName).ToLower();
                    // An empty search shows every remaining folder; otherwise both sides are
                    // lowercased, so "rock" matches "Rock Anthem".
                    if (mySearchBox.searchTextBox.text != ""){
                        if (checkName.Contains(mySearchBox.searchTextBox.text.ToLower())){
                            GameObject go = Instantiate(Resources.Load("SongButton")) as GameObject;
                            go.GetComponent<SongButton>().songName = Path.GetFileName(songName);
                            go.GetComponentInChildren<TextMeshProUGUI>().text = Path.GetFileName(songName);
                            go.transform.parent = this.transform;
                            go.transform.localScale = new Vector3(1f, 1f, 1f);
                            go.GetComponent<SongButton>().enabled = false;
                        }
                    }
                    else
                    {
                        GameObject go = Instantiate(Resources.Load("SongButton")) as GameObject;
                        go.GetComponent<SongButton>().songName = Path.GetFileName(songName);
                        go.GetComponentInChildren<TextMeshProUGUI>().text = Path.GetFileName(songName);
                        go.transform.parent = this.transform;
                        go.transform.localScale = new Vector3(1f, 1f, 1f);
                        go.GetComponent<SongButton>().enabled = false;
                    }
                }
			}
		}
		
		/// <summary>
		/// Refreshes the playlist list before hiding this panel.
		/// </summary>
		public void DisableThis()
		{
			FindObjectOfType<Playlist>().GetPlayLists();
			FindObjectOfType<HomeMenu>().setListPanel.SetActive(false);
		}
        /// <summary>
        /// Clears only the available-songs buttons under this object; Destroy takes effect at the
        /// end of the frame, so the children are still present for the rest of this frame.
        /// </summary>
        public void RidAll()
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
        }
        /// <summary>
        /// Blocks input and hides the timer button while the duration is computed; GetSetDuration
        /// restores both on success and StopCalculating does so on failure.
        /// </summary>
        public void GetTimer()
        {
            stopClicks.SetActive(true);
            totalTimeText.text = "Calculating...";
            timerButton.SetActive(false);
            StartCoroutine(GetSetDuration());
        }
        public IEnumerator GetSetDuration()
        {
            totalTime = 0;
            StreamReader streamReader = new StreamReader(homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/" + "playlist-" + plID.ToString() + ".txt");
                string setListJson = streamReader.ReadToEnd();
                streamReader.Close();
                Songs[] songList = JsonHelper.getJsonArray<Songs>(setListJson);
                yield return new WaitForEndOfFrame();
                foreach (Songs song in songList)
                {
                    // song.Song is appended straight to mainDir + tracksLocation, so the folder is
                    // found only if that prefix already ends in a path separator; a song whose
                    // folder is missing adds nothing.
                    if (Directory.Exists(homeMenu.mainDir + homeMenu.tracksLocation + song.Song))
                    {
                        // Only the first mp3 and the first wav are loaded, so a folder holding
                        // both adds both lengths.
                        string[] mp3Files = Directory.GetFiles(homeMenu.mainDir + homeMenu.tracksLocation + song.Song, "*.mp3");
                        string[] wavFiles = Directory.GetFiles(homeMenu.mainDir + homeMenu.tracksLocation + song.Song, "*.wav");
                        if (mp3Files.Length != 0)
                        {
                            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                using UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip("file:///" + mp3Files[0], AudioType.MPEG);

                                yield return uwr.SendWebRequest();

                                // One failed load stops the whole run. playlists.txt is then not
                                // rewritten, and StopCalculating restores the panel.
                                if (uwr.isNetworkError || uwr.isHttpError)
                                {
                                    Debug.LogError(uwr.error);
                                    StopCalculating();
                                    yield break;
                                }

                                DownloadHandlerAudioClip dld = (DownloadHandlerAudioClip)uwr.downloadHandler;

                                // A clip's length is added only when the handler reports it is
                                // done.
                                if (dld.isDone)
                                {
                                    totalTime = totalTime + dld.audioClip.length;
                                }
                            }
                            else
                            {
                                using UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip("file://" + mp3Files[0], AudioType.MPEG);
                                ((DownloadHandlerAudioClip)uwr.downloadHandler).streamAudio = false;
                                // With streamAudio off, the clip is fully loaded before the
                                // request completes, so its length is known.
                                yield return uwr.SendWebRequest();

                                if (uwr.isNetworkError || uwr.isHttpError)
                                {
                                    Debug.LogError(uwr.error);
                                    StopCalculating();
                                    yield break;
                                }

                                DownloadHandlerAudioClip dld = (DownloadHandlerAudioClip)uwr.downloadHandler;

                                if (dld.isDone)
                                {
                                    totalTime = totalTime + dld.audioClip.length;
                                }
                            }
                        }
                        if (wavFiles.Length != 0)
                        {
                            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                            {
                                using UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip("file:///" + wavFiles[0], AudioType.WAV);

                                yield return uwr.SendWebRequest();

                                if (uwr.isNetworkError || uwr.isHttpError)
                                {
                                    Debug.LogError(uwr.error);
                                    StopCalculating();
                                    yield break;
                                }

                                DownloadHandlerAudioClip dld = (DownloadHandlerAudioClip)uwr.downloadHandler;

                                if (dld.isDone)
                                {
                                    totalTime = totalTime + dld.audioClip.length;
                                }
                            }
                            else
                            {
                                using UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip("file://" + wavFiles[0], AudioType.WAV);
                                ((DownloadHandlerAudioClip)uwr.downloadHandler).streamAudio = false;
                                yield return uwr.SendWebRequest();

                                if (uwr.isNetworkError || uwr.isHttpError)
                                {
                                    Debug.LogError(uwr.error);
                                    StopCalculating();
                                    yield break;
                                }

                                DownloadHandlerAudioClip dld = (DownloadHandlerAudioClip)uwr.downloadHandler;

                                if (dld.isDone)
                                {
                                    totalTime = totalTime + dld.audioClip.length;
                                }
                            }
                        }
                    }
                }
            // For 3725.4 seconds, minutes is Floor(62.09) = "62" and seconds is Floor(5.4) = "05",
            // giving "62:05". Minutes do not roll over into hours.
            var minutes = Mathf.Floor(totalTime / 60).ToString("00");
            var seconds = Mathf.Floor(totalTime % 60).ToString("00");
            var forTimer = string.Format("{0}:{1}", minutes, seconds);
            var playlistsPath = homeMenu.playListLocation + "/DO NOT REMOVE - Playlists/playlists.txt";
            StreamReader reader = new StreamReader(playlistsPath);
            string jsonString = reader.ReadToEnd();
            var theFileInfo = new FileInfo(playlistsPath);
            // Clears the read-only attribute so that the overwrite further down can open the file
            // for writing.
            theFileInfo.IsReadOnly = false;
            reader.Close();
            PlayLists[] playlistCheck = JsonHelper.getJsonArray<PlayLists>(jsonString);
            putString = "";
            // Every playlist is written back, and only the entry whose plID matches gets the new
            // time; the others keep their stored time, and all names pass through
            // JsonHelper.escapeString.
            foreach (PlayLists item in playlistCheck)
            {
                if (item.plID == plID)
                {
                    putString += ",{\"playlist\":\"" + JsonHelper.escapeString(item.playlist) + "\",\"plID\":" + item.plID.ToString() + ",\"time\":\"" + forTimer + "\"}\r";
                }
                else
                {
                    putString += ",{\"playlist\":\"" + JsonHelper.escapeString(item.playlist) + "\",\"plID\":" + item.plID.ToString() + ",\"time\":\"" + item.time + "\"}\r";
                }
            }
            // Same leading-comma trim as in DoWrite, so the result is a JSON array.
            if (putString.StartsWith(","))
            {
                putString = putString.Substring(1);
            }
            putString = "[" + putString + "]";
            using (StreamWriter outputFile = new StreamWriter(playlistsPath, false))
            {
                outputFile.Write(putString);
                outputFile.Close();
            }
            putString = "";
            totalTimeText.text = "Total Time: " + forTimer;
            timerButton.SetActive(true);
            stopClicks.SetActive(false);
        }
        /// <summary>
        /// Hands the panel back when a track's audio can't be loaded, with the stored time shown again.
        /// </summary>
        void StopCalculating()
        {
            totalTimeText.text = "Click to update total time \n " + currentTotalTime;
            timerButton.SetActive(true);
            stopClicks.SetActive(false);
        }
        void Update()
        {
            // Spins the loading image 22 degrees about z each frame, whether or not it is visible.
            loading.transform.eulerAngles = new Vector3(loading.transform.eulerAngles.x, loading.transform.eulerAngles.y, loading.transform.eulerAngles.z + 22f);
        }
        /// <summary>
        /// One playlist-file entry; DoWrite treats a Speed of 0 as absent and leaves it out of the
        /// rewritten file.
        /// </summary>
        [System.Serializable]
        public struct Songs
        {
            public string Song;
            public float Speed;
        }
        /// <summary>
        /// One playlists.txt entry; time holds the "mm:ss" text that GetSetDuration writes.
        /// </summary>
        [System.Serializable]
        public struct PlayLists
        {
            public string playlist;
            public int plID;
            public string time;
        }
	}
}
