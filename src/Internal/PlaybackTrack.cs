/*
 * Represents one track of an event variant: a set of sample IDs plus volume, pitch, low-pass
 * filter and delay settings with random ranges. Resolve turns the IDs into Sample objects through
 * the master bank and must run before Request, Release or GeneratePlaybackSettings. Request and
 * Release pass to every sample, and Clean forces each one to unload. GeneratePlaybackSettings
 * picks a random sample, avoiding an immediate repeat when there is more than one, and writes
 * randomized volume, pitch and delay.
 */
using BeauRoutine;
using Sylenor.Internal.Format;
using System;
using System.Collections;
using UnityEngine;

namespace Sylenor.Internal
{
    public class PlaybackTrack : IBankResolvable
    {
        #region Variables

        private TrackData m_Data;
        private Sample[] m_Samples;

        /// <summary>
        /// Index of the sample picked last, or -1 before any pick, so the first draw is never
        /// rejected.
        /// </summary>
        private Int32 m_LastSampleIndex = -1;

        #endregion // Variables

        public String Name
        {
            get { return m_Data.Name; }
        }

        public RealtimeCurveData[] RealtimeCurves
        {
            get { return m_Data.RealtimeCurves; }
        }

        public StateChangeData[] StateChanges
        {
            get { return m_Data.StateChanges; }
        }

        public PlaybackTrack(TrackData inData)
        {
            this.Initialize(inData);
        }

        #region Initialization

        private void Initialize(TrackData inData)
        {
            // Throws if data is already set. The constructor is the only caller and runs this
            // once.
            if (m_Data != null)
            {
                throw new InvalidOperationException("AudioTrack " + m_Data.Name + " initialized multiple times");
            }

            m_Data = inData;
        }

        public void Resolve(Bank inMasterBank, AudioParamSet inMasterParams)
        {
            // The array is allocated once and refilled on every Resolve. Clean nulls its entries
            // but keeps the array.
            if (m_Samples == null)
            {
                m_Samples = new Sample[m_Data.SampleIds.Length];
            }

            for(Int32 i = 0; i < m_Samples.Length; ++i)
            {
                Sample sample;
                // Throws on the first sample ID that the master bank cannot find, which leaves the
                // later slots unresolved.
                if (!inMasterBank.TryGetSample(m_Data.SampleIds[i], out sample))
                {
                    throw new NullReferenceException("Unable to find sample with ID " + m_Data.SampleIds[i]);
                }
                m_Samples[i] = sample;
            }
        }

        public void Clean()
        {
            if (m_Samples != null)
            {
                for (Int32 i = 0; i < m_Samples.Length; ++i)
                {
                    // Forces each sample to unload, whatever the outstanding requests, and clears
                    // the slot.
                    m_Samples[i].ForceUnload();
                    m_Samples[i] = null;
                }
            }
        }

        #endregion // Initialization

        public IEnumerator Request()
        {
            IEnumerator[] routines = new IEnumerator[m_Samples.Length];
            for(Int32 i = routines.Length - 1; i >= 0; --i)
            {
                routines[i] = m_Samples[i].Request();
            }
            return Routine.Combine(routines);
        }

        public void Release()
        {
            for(Int32 i = m_Samples.Length - 1; i >= 0; --i)
            {
                m_Samples[i].Release(false);
            }
        }

        /// <summary>
        /// Generates this track's settings.
        /// </summary>
        public void GeneratePlaybackSettings(out Sample outSample, ref RuntimeSettings ioSettings, out Single outDelay)
        {
            // The int overload of Random.Range excludes the maximum, so it picks from 0 to Length
            // - 1. With no samples it returns 0 and outSample becomes null.
            Int32 sampleIdx = UnityEngine.Random.Range(0, m_Samples.Length);
            if (m_Samples.Length > 1)
            {
                // Rerolls until the pick differs from the last one. With three samples and a last
                // pick of 1, the result is 0 or 2. With one sample this step is skipped.
                while(sampleIdx == m_LastSampleIndex)
                {
                    sampleIdx = UnityEngine.Random.Range(0, m_Samples.Length);
                }
            }
            m_LastSampleIndex = sampleIdx;
            outSample = m_Samples.Length > 0 ? m_Samples[sampleIdx] : null;
            // Overwrites the incoming volume, pitch and low-pass values rather than combining with
            // them. For example, volume 0.8 with a random range of 0.9 to 1.1 gives a value
            // between 0.72 and 0.88.
            ioSettings.Volume = m_Data.Volume * UnityEngine.Random.Range(m_Data.VolumeRandom.Min, m_Data.VolumeRandom.Max);
            ioSettings.Pitch = m_Data.Pitch * UnityEngine.Random.Range(m_Data.PitchRandom.Min, m_Data.PitchRandom.Max);
            ioSettings.LowPassFilter = m_Data.LowPassFilter;
            // The delay is the base delay plus an offset drawn from the random range, so a range
            // of 0 to 0.2 adds up to 0.2.
            outDelay = m_Data.Delay + UnityEngine.Random.Range(m_Data.DelayRandom.Min, m_Data.DelayRandom.Max);
        }
    }
}
