using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sylenor {
    /// <summary>
    /// Audio engine settings.
    /// </summary>
    [CreateAssetMenu(menuName = "Sylenor/Engine Settings")]
    public class AudioEngineSettings : ScriptableObject {
        /// <summary>
        /// Bank paths are stored as an array of pairs because Unity cannot serialize a Dictionary.
        /// </summary>
        [Serializable] private struct BankPathEntry {
            public int BankID;
            public string Path;
        }

        [SerializeField] private bool m_PreloadInEditor = false;
        [SerializeField] private bool m_UseStreamingAssets = false;
        [SerializeField] private BankPathEntry[] m_Entries = null;
        [SerializeField] private int m_InitialPoolSize = 64;
        /// <summary>
        /// Read through GetMaxConcurrentLoaders; the Create method leaves it unchanged.
        /// </summary>
        [SerializeField] private int m_MaxConcurrentLoaders = 4;

        /// <summary>
        /// Creates the settings.
        /// </summary>
        public void Create(bool inbStreamingAssets, Dictionary<int, string> inBankPaths, int inInitialPoolSize) {
            m_UseStreamingAssets = inbStreamingAssets;
            m_InitialPoolSize = inInitialPoolSize;
            // Rebuilds the array each time, so any earlier entries are dropped.
            m_Entries = new BankPathEntry[inBankPaths.Count];
            int index = 0;
            foreach(var entry in inBankPaths) {
                m_Entries[index].BankID = entry.Key;
                // Backslashes become forward slashes so paths built on Windows also resolve on
                // other platforms and in URLs.
                m_Entries[index].Path = entry.Value.Replace('\\', '/');
                index++;
            }
        }

        /// <summary>
        /// Returns if we're using Streaming Assets for playback.
        /// </summary>
        public bool IsStreamingAssets() { return m_UseStreamingAssets; }

        /// <summary>
        /// Returns the path of the given bank.
        /// </summary>
        public string GetBankPath(int inBankId) {
            // Linear search is fine for a short bank list; with duplicate IDs the first entry
            // wins.
            for(int i = 0; i < m_Entries.Length; ++i) {
                if (m_Entries[i].BankID == inBankId) {
                    return m_Entries[i].Path;
                }
            }
            Debug.LogError("No bank with the given id " + inBankId);
            // A missing bank returns an empty string after logging, so callers get no exception
            // and must handle the empty path.
            return string.Empty;
        }

        /// <summary>
        /// Returns the size of the initial audio source pool.
        /// </summary>
        public int GetInitialPoolSize() { return m_InitialPoolSize; }

        /// <summary>
        /// Returns the max number of concurrent loaders allowed.
        /// </summary>
        public int GetMaxConcurrentLoaders() { return m_MaxConcurrentLoaders; }

        /// <summary>
        /// Returns if banks and samples should be preloaded in editor.
        /// </summary>
        public bool GetPreloadInEditor() { return m_PreloadInEditor; }
    }
}
