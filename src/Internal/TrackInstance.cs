/*
 * Drives one AudioSource through the playback of one track: loading its sample, waiting out a
 * start delay, then playing, pausing and stopping it. The expected order is Initialize, then
 * Reload or SetSample/SetClip to pick the clip, then Play, then Update every frame until it
 * returns false, and finally Dispose to return to the idle state. Each Update combines the
 * caller's settings with three layers this instance owns (base, curve-driven and state-driven) and
 * pushes the result onto the source. Loading runs as a routine hosted on the manager.
 */
using System;
using System.Collections;
using BeauRoutine;
using UnityEngine;

namespace Sylenor.Internal
{
    public class TrackInstance : IAudioParamListener
    {
        /// <summary>
        /// Update acts only in PlayRequested, Playing, Paused and Stopped; in Loading and Loaded it
        /// just refreshes the combined settings and returns true.
        /// </summary>
        private enum State
        {
            Loading,
            Loaded,
            PlayRequested,
            Playing,
            Paused,
            Stopped,
        }

        #region Inspector

        private AudioMgr m_Manager;
        private AudioSource m_Source;
        private bool m_SupportsEffects;
        private AudioLowPassFilter m_LowPassFilter;
        private Transform m_SourceTransform;

        #endregion // Inspector

        private EventObject m_Event;
        private PlaybackTrack m_Track;

        private Sample m_Sample;
        private bool m_SampleOverride;

        private float m_Delay;
        private float m_PlaybackTime;

        /// <summary>
        /// Base layer, filled from the track's generated playback settings by Reload.
        /// </summary>
        private RuntimeSettings m_Settings;
        private RuntimeSettings m_StateSettings;
        private RuntimeSettings m_CurveSettings;
        /// <summary>
        /// The full result of the latest Update: the caller's settings combined with all three
        /// layers and the sample's volume.
        /// </summary>
        private RuntimeSettings m_LastKnownSettings;
        public RuntimeSettings LastKnownSettings { get { return m_LastKnownSettings; } }

        private RealtimeCurveMonitor m_CurveMonitor = new RealtimeCurveMonitor();
        private StateChangeMonitor[] m_StateMonitors = new StateChangeMonitor[0];

        private State m_CurrentState = State.Loading;
        public float CurrentDelay { get { return m_Delay; } }

        /// <summary>
        /// Clip length in seconds, computed as samples divided by frequency: 88200 samples at 44100
        /// Hz gives 2. It is 0 when there is no sample or asset.
        /// </summary>
        public float Length {
            get { return m_Sample?.Asset != null ? (float) m_Sample.Asset.samples / m_Sample.Asset.frequency : 0; }
        }

        private Routine m_LoadRoutine;
        /// <summary>
        /// Counts consecutive Updates in which a playing track's source reports that it is not
        /// playing.
        /// </summary>
        private byte m_StopCounter;

        public TrackInstance(AudioMgr inManager, AudioSource inSource)
        {
            m_Manager = inManager;
            m_Source = inSource;
            m_SourceTransform = inSource.transform;
            // Read once here; without effect support, the low-pass filter is never looked up or
            // touched.
            m_SupportsEffects = inManager.RuntimeSettings.SupportsEffects;

            if (m_SupportsEffects)
            {
                m_LowPassFilter = inSource.GetComponent<AudioLowPassFilter>();
            }
        }

        public void Initialize(EventObject inEvent, PlaybackTrack inTrack, AudioParamSet inParamSet)
        {
            m_Event = inEvent;
            m_Track = inTrack;

            m_CurrentState = State.Loading;

            // Looping and the event's spatial settings are applied once here; SyncSource later
            // overrides spatialize and spatial blend every frame.
            m_Source.loop = m_Event.Loop;
            m_Source.gameObject.SetActive(true);

            m_Event.Spatial.Apply(m_Source);

            m_Settings.Reset();
            m_StateSettings.Reset();
            m_CurveSettings.Reset();

            m_CurveMonitor.Initialize(m_Track.RealtimeCurves, inParamSet);

            // The monitor array only grows, so monitors are reused across runs; entries past
            // monitorCount are left from earlier runs and are still shut down in Dispose.
            int monitorCount = inTrack.StateChanges.Length;
            if (m_StateMonitors.Length < monitorCount)
            {
                Array.Resize(ref m_StateMonitors, monitorCount);
            }

            for(int i = 0; i < monitorCount; ++i)
            {
                StateChangeMonitor monitor = m_StateMonitors[i];
                if (monitor == null)
                {
                    monitor = m_StateMonitors[i] = new StateChangeMonitor();
                }

                monitor.Initialize(inTrack.StateChanges[i], inParamSet);
            }
        }

        public void Dispose()
        {
            // Returning to Loading and clearing every layer, the clip and the routine leaves the
            // instance ready for the next Initialize.
            m_CurrentState = State.Loading;

            m_Settings.Reset();
            m_StateSettings.Reset();
            m_CurveSettings.Reset();

            m_Source.Stop();

            m_PlaybackTime = 0;
            m_Delay = 0;
            m_Source.clip = null;
            m_Source.gameObject.SetActive(false);

            m_Event = null;
            m_Track = null;

            m_CurveMonitor.Shutdown();

            for(int i = 0; i < m_StateMonitors.Length; ++i)
            {
                m_StateMonitors[i].Shutdown();
            }

            if (m_Sample != null)
            {
                m_Sample.Release();
                m_Sample = null;
            }
            m_SampleOverride = false;

            m_LoadRoutine.Stop();
            m_StopCounter = 0;
        }

        public bool IsLoading { get { return m_CurrentState == State.Loading; } }

        public void EvaluateCurves(AudioParamSet inParamSet)
        {
            // The layer is reset before evaluation so that curve effects from the previous call do
            // not pile up through Combine.
            m_CurveSettings.Reset();
            m_CurveMonitor.Evaluate(inParamSet, ref m_CurveSettings);
        }

        public void EvaluateStates(AudioParamSet inParamSet)
        {
            m_StateSettings.Reset();
            // Loops over the track's count, not the array length, because the array may hold extra
            // monitors from earlier runs.
            for (int i = 0; i < m_Track.StateChanges.Length; ++i)
            {
                m_StateMonitors[i].Evaluate(inParamSet, ref m_StateSettings);
            }
        }

        public bool Update(RuntimeSettings inSettings, float inDeltaTime)
        {
            m_LastKnownSettings = inSettings;
            // Layer order does not change the result, since every Combine step multiplies, ORs or
            // adds.
            RuntimeSettings.Combine(ref m_LastKnownSettings, m_Settings);
            RuntimeSettings.Combine(ref m_LastKnownSettings, m_CurveSettings);
            RuntimeSettings.Combine(ref m_LastKnownSettings, m_StateSettings);

            if (m_Sample != null)
            {
                // Example: a combined volume of 0.5 and a sample volume of 0.8 gives 0.4 on the
                // source.
                m_LastKnownSettings.Volume *= m_Sample.Volume;
            }

            switch (m_CurrentState)
            {
                case State.PlayRequested:
                    {
                        // While paused, the delay does not count down, so pausing holds back the
                        // start.
                        if (!m_LastKnownSettings.Pause)
                        {
                            m_Delay -= inDeltaTime;
                            if (m_Delay <= 0)
                            {
                                // Settings and the seek position are applied before Play so that
                                // the first audible frame already uses them.
                                SyncSource();
                                SyncSourcePlaybackTime();
                                m_Source.Play();
                                m_CurrentState = State.Playing;
                            }
                        }
                        break;
                    }

                case State.Playing:
                    {
                        SyncSource();
                        if (m_LastKnownSettings.Pause)
                        {
                            m_CurrentState = State.Paused;
                            m_Source.Pause();
                            m_StopCounter = 0;
                        }
                        else if (!m_Source.isPlaying)
                        {
                            // Example: the counter reaches 1, 2 and then 3 over three non-playing
                            // Updates, and only the third stops the track; any playing Update or a
                            // pause resets it to 0.
                            if (++m_StopCounter > 2)
                            {
                                m_Source.Stop();
                                m_CurrentState = State.Stopped;
                                return false;
                            }
                        }
                        else
                        {
                            m_StopCounter = 0;
                        }
                        break;
                    }

                case State.Paused:
                    {
                        if (!m_LastKnownSettings.Pause)
                        {
                            m_CurrentState = State.Playing;
                            m_Source.UnPause();
                        }
                        break;
                    }
                case State.Stopped:
                    {
                        return false;
                    }
            }

            return true;
        }

        /// <summary>
        /// Unless a sample or clip was forced with an override, regenerates the base settings,
        /// delay and sample from the track; returns true while the new sample is still loading.
        /// </summary>
        public bool Reload()
        {
            if (!m_SampleOverride)
            {
                m_Track.GeneratePlaybackSettings(out Sample sample, ref m_Settings, out m_Delay);
                SetSample(sample, false);
            }
            return m_CurrentState == State.Loading;
        }

        public void Play(float inPlaybackTime)
        {
            // A repeated Play while still waiting leaves the source untouched and only replaces
            // the seek time; otherwise the source is stopped first.
            if (m_CurrentState != State.PlayRequested)
            {
                m_Source.Stop();
            }

            // Stored, not applied: SyncSourcePlaybackTime uses it once the delay runs out.
            m_PlaybackTime = inPlaybackTime;
            m_CurrentState = State.PlayRequested;
        }

        public void Stop()
        {
            m_Source.Stop();
            m_CurrentState = State.Stopped;
        }

        public void SetSample(Sample inSample, bool inbOverride)
        {
            m_SampleOverride = inbOverride;
            // Passing the current sample again changes only the override flag, and marks the track
            // Loaded only when both samples are null.
            if (inSample != m_Sample)
            {
                m_Source.clip = null;
                if (m_Sample != null)
                {
                    m_Sample.Release();
                }

                m_Sample = inSample;
                m_LoadRoutine.Stop();

                // A sample with Error status is kept, but it gets no clip and the state is left as
                // it was.
                if (m_Sample != null && m_Sample.Status != LoadStatus.Error)
                {
                    IEnumerator loader = m_Sample.Request();

                    // A null loader means the asset is already available, so the clip is set at
                    // once.
                    if (loader != null)
                    {
                        m_LoadRoutine.Replace(m_Manager, LoadRoutine(loader));
                        m_CurrentState = State.Loading;
                    }
                    else
                    {
                        m_Source.clip = m_Sample.Asset;
                        m_CurrentState = State.Loaded;
                    }
                }
                else if (m_Sample == null)
                {
                    m_CurrentState = State.Loaded;
                }
            }
            else if (m_Sample == null)
            {
                m_CurrentState = State.Loaded;
            }
        }

        public void SetClip(AudioClip inClip)
        {
            // A clip set directly counts as an override, so Reload will not replace it with the
            // track's sample.
            m_SampleOverride = true;
            if (m_Sample != null)
            {
                m_Sample.Release();
                m_Sample = null;
            }
            m_LoadRoutine.Stop();

            m_Source.clip = inClip;
            m_CurrentState = State.Loaded;
        }

        public void SetPosition(Vector3 inPosition)
        {
            m_SourceTransform.localPosition = inPosition;
        }

        public bool GetOuputData(float[] outSamples, int inChannel)
        {
            if (m_CurrentState == State.Playing)
            {
                m_Source.GetOutputData(outSamples, inChannel);
                return true;
            }
            return false;
        }

        public float GetPlaybackPosition()
        {
            // A pending seek time is returned as is. At 0 there is no pending seek, so the
            // source's own position is read; for example, timeSamples 66150 at 44100 Hz gives 1.5
            // s.
            if (m_PlaybackTime != 0 || m_Sample?.Asset == null)
            {
                return m_PlaybackTime;
            }
            else
            {
                return (float) m_Source.timeSamples / m_Sample.Asset.frequency;
            }
        }

        public void SeekPlaybackPosition(float inPosition)
        {
            m_PlaybackTime = inPosition;
            // In other states, the time stays pending until playback starts.
            if (m_CurrentState == State.Playing || m_CurrentState == State.Paused)
            {
                SyncSourcePlaybackTime();
            }
        }

        private IEnumerator LoadRoutine(IEnumerator inLoader)
        {
            yield return inLoader;
            m_Source.clip = m_Sample.Asset;
            m_CurrentState = State.Loaded;
        }

        private void SyncSource()
        {
            m_Source.volume = m_LastKnownSettings.Volume;
            m_Source.pitch = m_LastKnownSettings.Pitch;
            // A volume at or below 0, or a pitch of 0, mutes the source outright.
            m_Source.mute = m_LastKnownSettings.Mute || m_Source.volume <= 0 || m_Source.pitch == 0;
            m_Source.spatialBlend = m_LastKnownSettings.SpatialBlend;
            // Spatialization needs both a blend above 0 and the event's Spatialize flag.
            m_Source.spatialize = m_LastKnownSettings.SpatialBlend > 0 && m_Event.Spatial.Spatialize;

            if (m_SupportsEffects)
            {
                if (m_LastKnownSettings.LowPassFilter > 0)
                {
                    m_LowPassFilter.enabled = true;
                    // The low-pass amount is clamped to 0..1 and shaped by the QuadOut curve; the
                    // cutoff falls from 20000 Hz at curve value 0 to 17 Hz at curve value 1.
                    m_LowPassFilter.cutoffFrequency = 20000 - 19983 * TweenUtil.Evaluate(Curve.QuadOut, Mathf.Clamp01(m_LastKnownSettings.LowPassFilter));
                }
                else
                {
                    m_LowPassFilter.enabled = false;
                }
            }
        }

        private void SyncSourcePlaybackTime()
        {
            // A track without a clip (no samples) has nothing to seek.
            if (m_Source.clip == null)
            {
                m_PlaybackTime = 0;
                return;
            }

            // A seek past the end wraps on a looping event; on a non-looping event the offset is
            // capped at the last sample. For example, 3 s at 44100 Hz gives sample 132300.
            int sampleOffset = Mathf.RoundToInt(m_PlaybackTime * m_Source.clip.frequency);
            if (m_Event.Loop)
            {
                // Example: 5 s on a looping 3 s clip at 44100 Hz gives 220500 % 132300 = 88200,
                // the 2 s mark.
                sampleOffset %= m_Source.clip.samples;
            }
            else
            {
                // The last valid index is samples - 1, for example 132299 for a 132300-sample
                // clip.
                sampleOffset = Mathf.Min(sampleOffset, m_Source.clip.samples - 1);
            }

            m_Source.timeSamples = sampleOffset;
            // Cleared so that GetPlaybackPosition reads the source position from now on.
            m_PlaybackTime = 0;
        }

        public void OnParamChanged(int inParamID, float inNewValue)
        {
            // do nothing
        }
    }
}
