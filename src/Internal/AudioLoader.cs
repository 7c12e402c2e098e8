/*
 * Serializes asynchronous loading of audio data through two coroutine-driven queues. Bank loads
 * run one at a time, and sample loads run in batches sized by the settings' concurrency limit.
 * Callers wrap a loader coroutine, such as the one LoadBank returns, and enqueue it. Each queue
 * starts a Routine on the manager's GameObject when needed, and that Routine ends once the queue
 * is empty. Bank loading reads JSON bank data from StreamingAssets through a web request or from
 * Resources, builds a Bank, and merges it into the shared MasterBank together with the master
 * parameter set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Sylenor.Internal.Format;
using BeauRoutine;
using UnityEngine.Networking;
using BeauData;

namespace Sylenor.Internal
{
    /// <summary>
    /// Manages loading and unloading of audio resources.
    /// </summary>
    public class AudioLoader
    {
        private AudioEngineSettings m_Settings;
        private MasterBank m_MasterBank;
        private AudioParamSet m_MasterParams;

        private LoadQueue m_BankQueue;
        private LoadQueue m_SampleQueue;

        public AudioLoader (AudioMgr inManager, AudioEngineSettings inSettings, MasterBank inMasterBank, AudioParamSet inMasterParams)
        {
            m_Settings = inSettings;
            m_MasterBank = inMasterBank;
            m_MasterParams = inMasterParams;
            // With a concurrency of one, each bank load finishes, including its merge into the
            // master bank, before the next queued load runs its own already-loaded check.
            m_BankQueue = new LoadQueue(inManager, 1);
            // Sample loads may overlap up to the configured limit, and this limit is fixed for the
            // loader's lifetime.
            m_SampleQueue = new LoadQueue(inManager, inSettings.GetMaxConcurrentLoaders());
        }

        #region Queue

        public void EnqueueBank(IEnumerator inLoader)
        {
            m_BankQueue.Enqueue(inLoader);
        }

        public void EnqueueSample(IEnumerator inLoader)
        {
            m_SampleQueue.Enqueue(inLoader);
        }

        /// <summary>
        /// Runs queued coroutines in fixed-size batches on a single Routine hosted by the manager.
        /// The Routine exists only while work remains, so its existence also serves as the loading
        /// flag.
        /// </summary>
        private class LoadQueue
        {
            private AudioMgr m_Host;
            private Routine m_Routine;
            private List<IEnumerator> m_Queue;
            private List<IEnumerator> m_Running;
            private int m_MaxConcurrent;

            public LoadQueue(AudioMgr inHost, int inMaxConcurrent)
            {
                m_Host = inHost;
                m_Queue = new List<IEnumerator>(8);
                m_Running = new List<IEnumerator>(8);
                m_MaxConcurrent = inMaxConcurrent;
            }

            /// <summary>
            /// Starts loading the given load op.
            /// </summary>
            public void Enqueue(IEnumerator inLoader)
            {
                m_Queue.Add(inLoader);
                // A second Routine is not started while one exists, because a running Process
                // picks up late additions when its while condition rechecks the queue after each
                // batch.
                if (!m_Routine)
                {
                    m_Routine = Routine.Start(m_Host, Process());
                }
            }

            /// <summary>
            /// Processes the queue.
            /// </summary>
            private IEnumerator Process()
            {
                while (m_Queue.Count > 0)
                {
                    m_Running.Clear();
                    // Example: with 5 queued and a limit of 2, batches run as 2, 2, then 1. Each
                    // batch must fully finish before the next starts, so one slow loader holds up
                    // everything queued after it.
                    int count = Mathf.Min(m_Queue.Count, m_MaxConcurrent);
                    for (int i = 0; i < count; i++)
                    {
                        m_Running.Add(m_Queue[i]);
                    }
                    m_Queue.RemoveRange(0, count);
                    yield return Routine.Combine(m_Running);
                    m_Running.Clear();
                }
            }

            /// <summary>
            /// Returns if the given load operation is loading.
            /// </summary>
            public bool IsLoading()
            {
                return m_Routine.Exists();
            }

            /// <summary>
            /// Waits for loading to finish.
            /// </summary>
            public IEnumerator WaitToFinishLoading()
            {
                // Waits only on the current Routine. Loaders enqueued after it finishes start a
                // new Routine that this enumerator does not cover.
                return m_Routine.Wait();
            }
        }

        #endregion // Queue

        #region Banks

        /// <summary>
        /// Loads the given bank.
        /// </summary>
        public IEnumerator LoadBank(int inBankID)
        {
            Bank oldBank;
            // Returns at once if a bank with this ID is already merged. Because the bank queue is
            // sequential, a repeated request for the same ID reaches this check only after the
            // earlier load has finished.
            if (m_MasterBank.TryGetBank(inBankID, out oldBank))
            {
                yield break;
            }

            string bankPath = m_Settings.GetBankPath(inBankID);
            BankData bankData = null;
            if (m_Settings.IsStreamingAssets())
            {
                string finalPath = PathUtility.StreamingAssetsPath(bankPath);
                // The StreamingAssets path is adjusted for the JSON format and turned into a URL
                // so UnityWebRequest can fetch it. The using block disposes the request once the
                // data has been read.
                finalPath = PathUtility.CorrectPath(finalPath, Serializer.Format.JSON);
                using (UnityWebRequest www = UnityWebRequest.Get(PathUtility.PathToURL(finalPath)))
                {
                    yield return www.SendWebRequest();
                    // A failed request or unreadable data logs an error and ends the coroutine
                    // before any merge, leaving the master bank unchanged.
                    if (!Serializer.Read<BankData>(ref bankData, www, Serializer.Format.JSON))
                    {
                        Debug.LogError("Unable to load bank with ID " + inBankID);
                        yield break;
                    }
                }
            }
            else
            {
                // Resources paths come straight from the settings without format correction, and
                // the loaded asset is cast to TextAsset before parsing.
                ResourceRequest request = Resources.LoadAsync<TextAsset>(bankPath);
                yield return request;
                if (!Serializer.Read<BankData>(ref bankData, (TextAsset) request.asset, Serializer.Format.JSON))
                {
                    Debug.LogError("Unable to load bank with ID " + inBankID);
                    yield break;
                }
            }

            Bank bank = new Bank(bankData);
            // Merging with the master parameter set is the final step, so a failed read never
            // reaches the master bank.
            m_MasterBank.Merge(bank, m_MasterParams);
            AudioMgr.Get().Log(LogLevel.Debug, "Loaded Bank: {0}", bankData.ID);
        }

        #endregion // Banks

        /// <summary>
        /// True while the bank queue's Routine is still working through queued bank loads.
        /// </summary>
        public bool IsLoadingBank()
        {
            return m_BankQueue.IsLoading();
        }

        public bool IsLoadingSamples()
        {
            return m_SampleQueue.IsLoading();
        }

        public IEnumerator WaitToFinishLoadingBank()
        {
            return m_BankQueue.WaitToFinishLoading();
        }

        public IEnumerator WaitToFinishLoadingSamples()
        {
            return m_SampleQueue.WaitToFinishLoading();
        }
    }
}
