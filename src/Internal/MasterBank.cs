using Sylenor.Internal.Format;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sylenor.Internal
{
    /// <summary>
    /// Root AudioBank.
    /// </summary>
    public class MasterBank : Bank
    {
        #region Type Data

        private Bus m_MasterBus;

        public Bus MasterBus
        {
            get { return m_MasterBus; }
        }

        /// <summary>
        /// These are the banks merged so far, keyed by bank ID, and they are checked before any
        /// merge or unmerge.
        /// </summary>
        private Dictionary<Int32, Bank> m_Banks = new Dictionary<Int32, Bank>();
        /// <summary>
        /// Samples loaded at runtime through LoadDynamicSample, kept apart from the bank's own
        /// samples.
        /// </summary>
        private Dictionary<Int32, Sample> m_DynamicSamples = new Dictionary<Int32, Sample>();

        #endregion // Type Data

        public MasterBank() : base(BankData.CreateMaster())
        {
            // The master data is expected to contain a bus under MASTER_BUS_ID, and that bus
            // becomes the root of the bus tree.
            m_MasterBus = m_Buses[Bus.MASTER_BUS_ID];
        }

        #region Banks

        /// <summary>
        /// Merges the given bank into this one.
        /// </summary>
        public void Merge(Bank inSource, AudioParamSet inMasterParams)
        {
            if (inSource is MasterBank)
            {
                throw new InvalidOperationException("AudioBank " + inSource.ID + " is the master bank and cannot merge into another AudioBank.");
            }

            Bank otherBank;
            if (m_Banks.TryGetValue(inSource.ID, out otherBank))
            {
                if (!object.ReferenceEquals(otherBank, inSource))
                {
                    throw new InvalidOperationException("A different AudioBank with ID " + inSource.ID + " has already been merged.");
                }
                return;
            }

            m_Banks.Add(inSource.ID, inSource);
            Merge(inSource, this, m_MasterBus, inMasterParams);
        }

        /// <summary>
        /// Unmerges the given bank from this one.
        /// </summary>
        public void Unmerge(Bank inSource, AudioParamSet inMasterParams)
        {
            if (inSource is MasterBank)
            {
                throw new InvalidOperationException("AudioBank " + inSource.ID + " is the master bank and cannot unmerge from another AudioBank.");
            }

            Bank otherBank;
            if (m_Banks.TryGetValue(inSource.ID, out otherBank))
            {
                if (!object.ReferenceEquals(otherBank, inSource))
                {
                    throw new InvalidOperationException("A different AudioBank with ID " + inSource.ID + " has already been merged.");
                }
            }
            else
            {
                return;
            }

            m_Banks.Remove(inSource.ID);
            Unmerge(inSource, this, m_MasterBus, inMasterParams);
        }

        #endregion // Banks

        #region Events

        /// <summary>
        /// Gets the AudioBank with the given ID.
        /// </summary>
        public Bank GetBank(Int32 inID)
        {
            Bank val;
            if (!m_Banks.TryGetValue(inID, out val))
            {
                Debug.LogWarning("Unable to find bank with ID " + inID);
            }
            return val;
        }

        /// <summary>
        /// Gets the AudioBank with the given path.
        /// </summary>
        public Bank GetBank(String inPath)
        {
            Bank val;
            if (!m_Banks.TryGetValue(AudioEngine.StringToID(inPath), out val))
            {
                Debug.LogWarning("Unable to find bank with path " + inPath);
            }
            return val;
        }

        /// <summary>
        /// Gets the AudioBank with the given ID.
        /// </summary>
        public Boolean TryGetBank(Int32 inID, out Bank outBank)
        {
            return m_Banks.TryGetValue(inID, out outBank);
        }

        #endregion // Events

        #region Samples

        /// <summary>
        /// Gets the Sample with the given ID.
        /// </summary>
        public override Sample GetSample(Int32 inID)
        {
            Sample val;
            if (!m_Samples.TryGetValue(inID, out val) && !m_DynamicSamples.TryGetValue(inID, out val))
            {
                Debug.LogWarning("Unable to find sample with ID " + inID);
            }
            return val;
        }

        /// <summary>
        /// Gets the Sample with the given path.
        /// </summary>
        public override Sample GetSample(String inPath)
        {
            Sample val;
            Int32 id = AudioEngine.StringToID(inPath);
            if (!m_Samples.TryGetValue(id, out val) && !m_DynamicSamples.TryGetValue(id, out val))
            {
                Debug.LogWarning("Unable to find sample with path " + inPath);
            }
            return val;
        }

        /// <summary>
        /// Gets the Sample with the given ID, if present.
        /// </summary>
        public override Boolean TryGetSample(Int32 inID, out Sample outSample)
        {
            return m_Samples.TryGetValue(inID, out outSample) || m_DynamicSamples.TryGetValue(inID, out outSample);
        }

        /// <summary>
        /// Releases a dynamically loaded sample.
        /// </summary>
        public Boolean ReleaseDynamicSample(String inSamplePath)
        {
            return ReleaseDynamicSample(AudioEngine.StringToID("sample/dynamic://" + inSamplePath));
        }

        /// <summary>
        /// Releases a dynamically loaded sample.
        /// </summary>
        public Boolean ReleaseDynamicSample(Int32 inSampleID)
        {
            Sample sample;
            if (m_DynamicSamples.TryGetValue(inSampleID, out sample))
            {
                sample.Release(true);
                if (!sample.Loaded)
                {
                    m_DynamicSamples.Remove(inSampleID);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Loads a dynamic sample.
        /// </summary>
        public Int32 LoadDynamicSample(String inSamplePath, Boolean inbStreamingAssets, Boolean inbCompressed = true)
        {
            String path = "sample/dynamic://" + inSamplePath;
            Int32 id = AudioEngine.StringToID(path);
            Sample sample;
            if (!m_DynamicSamples.TryGetValue(id, out sample))
            {
                SampleData data = new SampleData();
                data.ID = id;
                data.Path = path;
                data.ResourcePath = inSamplePath;
                data.StreamingAssets = inbStreamingAssets;
                data.LoadCompressed = inbCompressed;
                sample = new Sample(data);
                m_DynamicSamples.Add(id, sample);
            }
            sample.Request();
            return id;
        }

        /// <summary>
        /// Returns if any dynamic sample failed to load.
        /// </summary>
        public Boolean DynamicSamplesFailed()
        {
            foreach(var sample in m_DynamicSamples.Values)
            {
                if (sample.Status == LoadStatus.Error)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Retries dynamic sample loading
        /// </summary>
        public void RetryDynamicSamples()
        {
            foreach (var sample in m_DynamicSamples.Values)
            {
                sample.Retry();
            }
        }

        #endregion // Samples
    }
}
