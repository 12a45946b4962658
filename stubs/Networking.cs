// Stand-in for UnityEngine.Networking: file: URLs are read and decoded when sent; posts to the
// licensing host are answered by the licence server's stand-in; every other host is unreachable.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
        public bool isDone { get; internal set; }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        internal AudioType type;
        public bool streamAudio { get; set; }
        public AudioClip audioClip { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }
        public bool isNetworkError { get; private set; }
        /// <summary>
        /// Always false in this stub, whereas Unity reports true for an HTTP error response; here
        /// failures show only through isNetworkError and error.
        /// </summary>
        public bool isHttpError => false;
        public string error { get; private set; }
        WWWForm form;

        internal UnityWebRequest(string url, DownloadHandler handler, WWWForm form = null)
        {
            this.url = url;
            downloadHandler = handler;
            this.form = form;
        }

        public static UnityWebRequest Post(string uri, WWWForm postData) => new UnityWebRequest(uri, new DownloadHandler(), postData);

        /// <summary>
        /// The request finishes before this returns, so the operation is already done. In Unity the
        /// request runs in the background over later frames.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                if (downloadHandler is DownloadHandlerAudioClip audio)
                {
                    if (!url.StartsWith("file:")) throw new Exception("Cannot resolve destination host");
                    audio.audioClip = AudioClip.Decode("/" + url.Substring(5).TrimStart('/'), audio.type);
                }
                else
                {
                    var host = new Uri(url).Host;
                    if (host != LicenceServer.Host && host != "www." + LicenceServer.Host) throw new Exception("Cannot resolve destination host");
                    downloadHandler.text = LicenceServer.Answer(form);
                }
                downloadHandler.isDone = true;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, new DownloadHandlerAudioClip { type = audioType });
    }
}
