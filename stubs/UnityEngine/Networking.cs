// A plain stand-in for the Unity engine, written for this project: web requests, served here
// for file:// URLs from the local disk.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;

        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }

        /// <summary>
        /// Returns an error where the downloaded data can't be used.
        /// </summary>
        internal virtual string Receive(string inPath, byte[] inData)
        {
            m_Data = inData;
            return null;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public bool compressed { get; set; }
        public AudioClip audioClip { get; private set; }

        internal override string Receive(string inPath, byte[] inData)
        {
            audioClip = AudioClip.Decode(inPath);
            return audioClip == null ? "Unable to decode audio: " + inPath : null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        private readonly string m_Url;

        /// <summary>
        /// Attaches no download handler.
        /// </summary>
        public UnityWebRequest(string inUrl)
        {
            m_Url = inUrl;
        }

        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }

        static public UnityWebRequest Get(string inUrl)
        {
            return new UnityWebRequest(inUrl) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = new Uri(m_Url).LocalPath;
            if (!File.Exists(path))
                error = "Cannot read file: " + path;
            else if (downloadHandler != null)
                error = downloadHandler.Receive(path, File.ReadAllBytes(path));
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }

    static public class UnityWebRequestMultimedia
    {
        /// <summary>
        /// Any file is decoded as OGG Vorbis, whatever the audio type.
        /// </summary>
        static public UnityWebRequest GetAudioClip(string inUrl, AudioType inAudioType)
        {
            return new UnityWebRequest(inUrl) { downloadHandler = new DownloadHandlerAudioClip() };
        }
    }
}
