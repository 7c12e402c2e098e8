/*
 * Tracks one audio clip described by sample data and loads or unloads it on demand under a
 * reference count. Request adds a reference, and the first reference queues a load coroutine on
 * the manager's loader, either from Resources or from StreamingAssets through a web request. Each
 * caller gets an enumerator that finishes once loading ends. Release drops a reference and unloads
 * at zero, while TryUnload and ForceUnload unload directly. A finished load sets the loaded flag
 * even on failure, and the error flag records the failure.
 */
using BeauData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Sylenor.Internal
{
    /// <summary>
    /// Class for accessing a loaded Sample.
    /// </summary>
    public class Sample
    {
        #region Internal

        private Format.SampleData m_Data;

        private AudioClip m_LoadedClip;
        /// <summary>
        /// Count of Request calls minus Release calls. Release does not clamp it, and the load
        /// coroutines treat a negative count as a signal to drop their result.
        /// </summary>
        private int m_RefCount;
        private bool m_Loaded;
        private bool m_Error;

        #endregion // Internal

        /// <summary>
        /// Sample ID.
        /// </summary>
        public int ID {
            get { return m_Data.ID; }
        }

        /// <summary>
        /// Sample volume.
        /// </summary>
        public float Volume {
            get { return m_Data.Volume; }
        }

        /// <summary>
        /// Sample status.
        /// </summary>
        public LoadStatus Status {
            // A failed load also sets m_Loaded, so the error check must come first for Error to be
            // reported instead of Loaded.
            get {
                if (m_Error) {
                    return LoadStatus.Error;
                }
                else if (m_Loaded) {
                    return LoadStatus.Loaded;
                }
                else {
                    return LoadStatus.NotLoaded;
                }
            }
        }

        public Sample(Format.SampleData inData) {
            Initialize(inData);
        }

        private void Initialize(Format.SampleData inData) {
            m_Data = inData;
        }

        /// <summary>
        /// Force unloads the clip.
        /// </summary>
        public void ForceUnload() {
            // Clips from streaming assets are created at runtime and are destroyed, while
            // Resources clips are returned through UnloadAsset. Unlike TryUnload, this ignores
            // outstanding references and zeroes the count.
            if(m_LoadedClip) {
                if (m_Data.StreamingAssets)
                    UnityEngine.Object.Destroy(m_LoadedClip);
                else
                    Resources.UnloadAsset(m_LoadedClip);

                AudioMgr.Get().Log(LogLevel.Verbose, "Unloaded Sample: {0} ({1})", m_Data.ID, m_Data.ResourcePath);
            }

            m_LoadedClip = null;
            m_Loaded = m_Error = false;
            m_RefCount = 0;
        }

        /// <summary>
        /// Attempts to unload the clip.
        /// </summary>
        public void TryUnload() {
            // Unloads only when no references remain; otherwise it does nothing.
            if (m_RefCount <= 0) {
                if (m_LoadedClip) {
                    if (m_Data.StreamingAssets)
                        UnityEngine.Object.Destroy(m_LoadedClip);
                    else
                        Resources.UnloadAsset(m_LoadedClip);

                    AudioMgr.Get().Log(LogLevel.Verbose, "Unloaded Sample: {0} ({1})", m_Data.ID, m_Data.ResourcePath);
                }

                m_LoadedClip = null;
                m_Loaded = m_Error = false;
                m_RefCount = 0;
            }
        }

        /// <summary>
        /// Returns the loaded asset.
        /// </summary>
        public AudioClip Asset {
            get { return m_LoadedClip; }
        }

        /// <summary>
        /// Returns if the sample is loaded.
        /// </summary>
        public bool Loaded {
            get { return m_Loaded; }
        }

        #region Loading

        /// <summary>
        /// Explicitly starts the loading process.
        /// </summary>
        public IEnumerator Request() {
            // The reference is counted even when the clip is already loaded, so every Request
            // needs a matching Release. A null return means there is nothing to wait for.
            m_RefCount++;

            if (m_Loaded)
                return null;

            // Only the first reference queues a load; later ones just wait for it. Example: two
            // Requests before loading finishes give a count of 2 and one queued load.
            if (m_RefCount == 1) {
                if (m_Data.StreamingAssets) {
                    AudioMgr.Get().Loader.EnqueueSample(LoadSampleFromStreamingAssets());
                } else {
                    AudioMgr.Get().Loader.EnqueueSample(LoadSampleFromResources());
                }
            }

            return WaitUntilLoaded();
        }

        /// <summary>
        /// Explicitly retries loading.
        /// </summary>
        public IEnumerator Retry() {
            // A retry is only possible while someone holds a reference, and only a failed load
            // passes this check: loaded and pending samples are left alone.
            if (!m_Error || m_RefCount <= 0)
                return null;
            // Clearing both flags makes waiters block again until the re-queued load finishes.
            m_Loaded = false;
            m_Error = false;

            if (m_Data.StreamingAssets) {
                AudioMgr.Get().Loader.EnqueueSample(LoadSampleFromStreamingAssets());
            }
            else {
                AudioMgr.Get().Loader.EnqueueSample(LoadSampleFromResources());
            }
            return WaitUntilLoaded();
        }

        /// <summary>
        /// Explicitly releases the sample.
        /// </summary>
        public void Release(bool inbUnload = true) {
            // With inbUnload false the count still drops, but the clip stays loaded until
            // TryUnload or ForceUnload frees it.
            if (--m_RefCount <= 0 && inbUnload) {
                if (m_LoadedClip) {
                    if (m_Data.StreamingAssets)
                        UnityEngine.Object.Destroy(m_LoadedClip);
                    else
                        Resources.UnloadAsset(m_LoadedClip);

                    AudioMgr.Get().Log(LogLevel.Verbose, "Unloaded Sample: {0} ({1})", m_Data.ID, m_Data.ResourcePath);
                }

                m_LoadedClip = null;
                m_Loaded = m_Error = false;
            }
        }

        private IEnumerator WaitUntilLoaded() {
            // Ends once the loader sets m_Loaded, which also happens on failure, so callers should
            // check Status afterwards.
            while (!m_Loaded) {
                yield return null;
            }
        }

        #endregion // Loading

        #region Resources

        private IEnumerator LoadSampleFromResources() {
            AudioMgr.Get().Log(LogLevel.Verbose, "Loading Sample: {0} ({1})", m_Data.ID, m_Data.ResourcePath);

            // Resources paths carry no extension and use forward slashes. Example: Audio\Hit.wav
            // becomes Audio/Hit.
            string finalPath = Path.Combine(Path.GetDirectoryName(m_Data.ResourcePath), Path.GetFileNameWithoutExtension(m_Data.ResourcePath)).Replace('\\', '/');

            var request = Resources.LoadAsync<AudioClip>(finalPath);
            yield return request;

            // A count below zero means the sample was released past zero while loading. The
            // fetched clip is then unloaded and m_Loaded stays false.
            if (m_RefCount < 0) {
                AudioClip clip = (AudioClip)request.asset;
                if (clip) {
                    Resources.UnloadAsset(clip);
                }
                yield break;
            }

            m_LoadedClip = (AudioClip)request.asset;
            if (!m_LoadedClip) {
                m_Error = true;
                Debug.LogError("Error loading audio from " + finalPath);
            } else {
                m_Error = false;
                AudioMgr.Get().Log(LogLevel.Verbose, "Finished loading Sample: {0} ({1})", m_Data.ID, m_Data.ResourcePath);
            }

            m_Loaded = true;
        }

        #endregion

        #region Streaming Assets

        private IEnumerator LoadSampleFromStreamingAssets() {
            AudioMgr.Get().Log(LogLevel.Verbose, "Loading Sample: {0} ({1})", m_Data.ID, m_Data.ResourcePath);

            string finalPath = PathUtility.StreamingAssetsPath(m_Data.ResourcePath);

            CorrectAudioPathForPlatform(ref finalPath);

            finalPath = PathUtility.PathToURL(finalPath);

            // The extension, including one added by the default, selects the AudioType used for
            // decoding.
            string extension = Path.GetExtension(finalPath).TrimStart('.');

            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(finalPath, AudioPlugins.AudioTypeForExtension(extension)))
            {
                DownloadHandlerAudioClip handler = (DownloadHandlerAudioClip)www.downloadHandler;

                // Keeps the clip compressed in memory when the sample data asks for it; this must
                // be set before the request is sent.
                if (m_Data.LoadCompressed)
                {
                    handler.compressed = true;
                }

                yield return www.SendWebRequest();

                // As in the Resources loader, a release past zero during the download discards the
                // result without setting any flag.
                if (m_RefCount < 0) {
                    yield break;
                }

                m_Error = !string.IsNullOrEmpty(www.error);

                if (!m_Error) {
                    m_LoadedClip = handler.audioClip;
                    // Names the clip after its file, without the extension.
                    m_LoadedClip.name = Path.GetFileNameWithoutExtension(finalPath);
                    AudioMgr.Get().Log(LogLevel.Verbose, "Finished loading Sample: {0} ({1})", m_Data.ID, m_Data.ResourcePath);
                } else {
                    Debug.LogError("Error loading audio from " + finalPath + ": " + www.error);
                }

                m_Loaded = true;
            }
        }

        static private void CorrectAudioPathForPlatform(ref string ioPath) {
            if (Path.HasExtension(ioPath))
                return;

            // A path without an extension gets the runtime settings' default sample extension, and
            // ChangeExtension adds the dot. Example: music/theme becomes music/theme followed by
            // that extension.
            ioPath = Path.ChangeExtension(ioPath, AudioMgr.Get().RuntimeSettings.DefaultSampleExtension);
        }

        #endregion // Streaming Assets
    }
}
