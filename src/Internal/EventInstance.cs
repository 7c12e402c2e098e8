/*
 * Runs one pooled playback of an audio event: it selects a variant, drives that variant's pooled
 * tracks, and moves through loading, playing, stopped and disposing states. The owning manager
 * calls Initialize, then Play, then Update once per frame until Update returns false, then
 * Dispose, which hands the instance back to the pool. Each Update builds the final settings from
 * the incoming settings, this instance's own Settings, the stop fade, the attached object's voice,
 * and the curve and state-change monitors. These settings are pushed to every track. Volume,
 * pitch, low-pass and stop fades run as routines on the manager, and those routines write into
 * Settings or the stop fade multiplier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sylenor;
using BeauRoutine;
using UnityEngine;

namespace Sylenor.Internal
{
    /// <summary>
    /// Slot in the manager's pool; the slot index and a reuse counter together form the handle that
    /// callers use to find it.
    /// </summary>
    public class EventInstance
    {
        #region State

        /// <summary>
        /// IsPlaying counts both Loading and Playing, so an event that is waiting on its content
        /// still counts as live.
        /// </summary>
        private enum State
        {
            Loading,
            Playing,

            Stopped,
            Disposing
        }

        #endregion // State

        public RuntimeSettings Settings;

        private AudioMgr m_Manager;
        private uint m_Index;
        /// <summary>
        /// Reuse counter for this pool slot; after Initialize it is always between 1 and 255 and is
        /// never 0.
        /// </summary>
        private byte m_Counter;
        private AudioHandle m_Handle;
        
        private State m_CurrentState;
        private AudioEventFlags m_Flags;

        private double m_StartTime;
        /// <summary>
        /// Multiplier that the stop fade drives from 1 down to 0; Update multiplies it into the
        /// combined volume.
        /// </summary>
        private float m_StopFadeVolume = 1.0f;

        private Routine m_FadeStopRoutine;
        private Routine m_FadeVolumeRoutine;
        private Routine m_FadePitchRoutine;
        private Routine m_FadeLowPassRoutine;
        
        private EventObject m_Event;
        private EventVariant m_Variant;

        /// <summary>
        /// Track instances come from the manager's pool and go back to it on Dispose or when the
        /// variant changes.
        /// </summary>
        private List<TrackInstance> m_Tracks;
        
        /// <summary>
        /// Settings combined during the last Update and passed to the tracks; they are read back
        /// through LastKnownSettings.
        /// </summary>
        private RuntimeSettings m_LastKnownSettings;
        
        private RealtimeCurveMonitor m_CurveMonitor = new RealtimeCurveMonitor();
        /// <summary>
        /// Grows but never shrinks across reuses; only the first StateChanges.Length entries of the
        /// current event are in use.
        /// </summary>
        private StateChangeMonitor[] m_StateChanges = new StateChangeMonitor[0];

        /// <summary>
        /// Parameters come from the attached object when there is one, otherwise from the manager's
        /// master set.
        /// </summary>
        private AudioParamSet m_Params;
        private AudioObject m_Object;
        private bool m_IsAttachedToObject;
        /// <summary>
        /// While this is set, it replaces the attached object's position for spatial tracks and
        /// turns off per-frame following.
        /// </summary>
        private Vector3? m_OverridePosition;

        /// <summary>
        /// Position waiting for Play: a seek made while not playing is stored here, the next Play
        /// starts the tracks from it, and then it is reset to 0.
        /// </summary>
        private float m_PlaybackTime;

        #region Properties

        public RuntimeSettings LastKnownSettings {
            get { return m_LastKnownSettings; }
        }

        public List<TrackInstance> Tracks {
            get { return m_Tracks; }
        }

        #endregion // Properties

        public EventInstance(AudioMgr inMgr, uint inIndex)
        {
            m_Manager = inMgr;
            m_Tracks = new List<TrackInstance>(2);

            m_Handle = AudioHandle.Null;
            Settings = RuntimeSettings.Default;
            m_Event = null;

            m_Index = inIndex;
            m_Counter = 0;
        }
        
        /// <summary>
        /// Binds the instance to an event and returns its new handle; the state is left at Stopped,
        /// so nothing plays until Play is called.
        /// </summary>
        public AudioHandle Initialize(EventObject inEvent, AudioObject inObject, AudioEventFlags inFlags)
        {
            // A new instance waits, silent, until Play sets its state.
            m_CurrentState = State.Stopped;
            m_Flags = inFlags;

            m_Event = inEvent;
            m_Event.Request();
            // Wraps 255 to 1, which skips 0, so a handle from an earlier use of this slot no
            // longer matches after reuse.
            if (m_Counter == byte.MaxValue)
            {
                m_Counter = 1;
            }
            else
            {
                m_Counter++;
            }

            m_Object = inObject;
            m_IsAttachedToObject = m_Object != null;
            m_Params = m_IsAttachedToObject ? (AudioParamSet) m_Object.Params : m_Manager.MasterParams;

            m_StopFadeVolume = 1.0f;

            // sync realtime curves
            m_CurveMonitor.Initialize(m_Event.RealtimeCurves, m_Params);

            // sync state changes
            int stateChangeLength = m_Event.StateChanges.Length;
            // Arrays are reused between events: they only grow, and existing monitors are
            // initialized again instead of being allocated.
            if (m_StateChanges.Length < stateChangeLength)
            {
                Array.Resize(ref m_StateChanges, stateChangeLength);
            }
            for(int i = 0; i < stateChangeLength; ++i)
            {
                StateChangeMonitor monitor = m_StateChanges[i];
                if (monitor == null)
                {
                    monitor = m_StateChanges[i] = new StateChangeMonitor();
                }

                monitor.Initialize(m_Event.StateChanges[i], m_Params);
            }

            m_OverridePosition = null;

            // generate handle
            m_Handle = (AudioHandle) AudioPooling.GenerateID(m_Index, m_Counter);
            // HasHandle and WaitEnumerator compare against this value, so callers must keep the
            // returned handle to address this playback.
            return m_Handle;
        }

        /// <summary>
        /// Does nothing when the variant is unchanged; a null variant counts as zero tracks, so all
        /// tracks are released.
        /// </summary>
        public void SetVariant(EventVariant inVariant)
        {
            if (m_Variant != inVariant)
            {
                int trackCount = inVariant == null ? 0 : inVariant.Tracks.Length;

                // Tracks are only swapped when the count differs; with the same count the existing
                // tracks are kept and re-initialized for the new variant.
                if (m_Tracks.Count != trackCount)
                {
                    for (int i = 0; i < m_Tracks.Count; ++i)
                        m_Tracks[i].Dispose();

                    // Pooled tracks are disposed before they are returned, and a fresh set of the
                    // right size is requested.
                    m_Manager.Pool.ReleaseTracks(ref m_Tracks);

                    if (trackCount > 0)
                    {
                        m_Manager.Pool.RequestTracks(ref m_Tracks, trackCount);

                        for (int i = 0; i < m_Tracks.Count; ++i)
                        {
                            m_Tracks[i].Initialize(m_Event, inVariant.Tracks[i], m_Params);
                        }
                    }
                }
                else
                {
                    // Same count: each track is disposed and then initialized for the new variant,
                    // and no pool traffic takes place.
                    for (int i = 0; i < m_Tracks.Count; ++i)
                    {
                        m_Tracks[i].Dispose();
                        m_Tracks[i].Initialize(m_Event, inVariant.Tracks[i], m_Params);
                    }
                }

                m_Variant = inVariant;
            }
        }

        #region Events

        /// <summary>
        /// Returns everything to the pool: it stops the routines, resets the state, releases tracks
        /// and the event reference, and releases the instance last.
        /// </summary>
        public void Dispose()
        {
            // A cleared handle means this has already been disposed, so repeated calls return at
            // this point.
            if ((uint) m_Handle == 0)
                return;
            
            m_Handle = AudioHandle.Null;

            m_FadeStopRoutine.Stop();
            m_FadeVolumeRoutine.Stop();
            m_FadePitchRoutine.Stop();
            m_FadeLowPassRoutine.Stop();

            m_OverridePosition = null;

            // A pooled instance rests in Loading; Initialize sets Stopped before the instance is
            // next used.
            m_CurrentState = State.Loading;
            m_Flags = 0;
            Settings.Reset();
            m_StopFadeVolume = 1.0f;
            m_PlaybackTime = 0;

            for (int i = 0; i < m_Tracks.Count; ++i)
                m_Tracks[i].Dispose();
            m_Manager.Pool.ReleaseTracks(ref m_Tracks);

            m_CurveMonitor.Shutdown();

            for (int i = 0; i < m_StateChanges.Length; ++i)
            {
                m_StateChanges[i].Shutdown();
            }

            m_Variant = null;

            if (m_Event != null)
            {
                m_Event.Release();
                m_Event = null;
            }

            m_Manager.Pool.ReleaseInstance(this);
        }

        #endregion // Events

        #region Matching

        /// <summary>
        /// Returns the event object of this player.
        /// </summary>
        public EventObject GetEvent()
        {
            return m_Event;
        }

        /// <summary>
        /// Returns if this player uses the given handle.
        /// </summary>
        public bool HasHandle(AudioHandle inHandle)
        {
            return m_Handle == inHandle;
        }

        /// <summary>
        /// Returns if this player uses the given object.
        /// </summary>
        public bool HasObject(AudioObject inObject)
        {
            // A null object acts as a wildcard that matches every instance.
            return ReferenceEquals(inObject, null) || m_Object == inObject;
        }

        #endregion // Matching

        #region Queries

        /// <summary>
        /// Returns if this is still playing.
        /// </summary>
        public bool IsPlaying()
        {
            return m_CurrentState == State.Loading || m_CurrentState == State.Playing;
        }

        /// <summary>
        /// Returns if this event is still loading playable content.
        /// </summary>
        public bool IsLoading()
        {
            return m_CurrentState == State.Loading;
        }

        /// <summary>
        /// Returns how long this instance has been playing for, in seconds.
        /// </summary>
        public double GetAge()
        {
            // Measured on the audio DSP clock from the moment the tracks started; it is 0 while
            // loading, stopped or disposing.
            return m_CurrentState == State.Playing ? AudioSettings.dspTime - m_StartTime : 0;
        }

        /// <summary>
        /// Returns if this event can be considered transient.
        /// </summary>
        public bool IsTransient()
        {
            // Without the Preserve flag, a finished playback goes to Disposing rather than Stopped
            // (see StopImmediate).
            return (m_Flags & AudioEventFlags.Preserve) == 0;
        }

        #endregion // Queries

        #region Overrides

        /// <summary>
        /// Overrides the sample for the given event.
        /// </summary>
        public void OverrideSample(int inTrackIndex, Sample inSample)
        {
            // Before Play has created any tracks, the variant is selected here so that the track
            // index exists; the index is not bounds-checked.
            if (m_Tracks.Count == 0)
            {
                SetVariant(m_Event.SelectVariant(m_Params));
            }

            m_Tracks[inTrackIndex].SetSample(inSample, true);
        }

        /// <summary>
        /// Overrides the clip for the given event.
        /// </summary>
        public void OverrideClip(int inTrackIndex, AudioClip inClip)
        {
            if (m_Tracks.Count == 0)
            {
                SetVariant(m_Event.SelectVariant(m_Params));
            }

            m_Tracks[inTrackIndex].SetClip(inClip);
        }

        /// <summary>
        /// Overrides the position of all tracks.
        /// </summary>
        public void OverridePosition(Vector3 inPosition)
        {
            m_OverridePosition = inPosition;
            SyncPosition();
        }

        #endregion // Overrides

        #region Update

        /// <summary>
        /// Updates all tracks.
        /// Returns if this event should still be playing.
        /// </summary>
        public bool Update(RuntimeSettings inSettings, float inDeltaTime)
        {
            // Per-frame tick. It returns false once the instance should be disposed, which is when
            // the attached object is gone, the state is Disposing, or playback ended with no
            // Preserve flag.
            bool bActive = true;
            if (m_IsAttachedToObject)
            {
                // The attached object has been destroyed, so the playback ends at once and the
                // tracks are not updated.
                if (!m_Object)
                {
                    m_CurrentState = State.Disposing;
                    return false;
                }
                bActive = m_Object.isActiveAndEnabled;
            }

            if (m_CurrentState == State.Disposing)
            {
                return false;
            }

            // Order of combination: incoming settings, then own Settings, the stop fade, the
            // object's voice, curves and state changes, and finally pause when the object is
            // inactive.
            m_LastKnownSettings = inSettings;

            RuntimeSettings.Combine(ref m_LastKnownSettings, Settings);
            // For example, a volume of 0.8 halfway through a fade stop (multiplier 0.5) gives 0.4.
            m_LastKnownSettings.Volume *= m_StopFadeVolume;

            if (m_Object != null)
            {
                RuntimeSettings.Combine(ref m_LastKnownSettings, (RuntimeSettings) m_Object.Voice);
            }

            m_CurveMonitor.Evaluate(m_Params, ref m_LastKnownSettings); 
            for(int i = 0; i < m_Event.StateChanges.Length; ++i)
            {
                m_StateChanges[i].Evaluate(m_Params, ref m_LastKnownSettings);
            }

            // An inactive or disabled attached object pauses the playback without ending it.
            m_LastKnownSettings.Pause |= !bActive;

            bool trackActive = false;
            bool bLoading = false;
            bool bFollowObject = false;
            Vector3 followPosition = default(Vector3);
            // Time scale can come from curves or state changes; for example, a delta of 0.016 with
            // a time scale of 0.5 advances the tracks by 0.008.
            float updateTime = inDeltaTime * m_LastKnownSettings.TimeScale;

            // Tracks follow the object every frame only when spatial is on, following is enabled,
            // an object is attached and no override position is set.
            if (m_Event.Spatial.Enabled && !m_OverridePosition.HasValue && m_IsAttachedToObject && m_Event.Spatial.FollowObject)
            {
                bFollowObject = true;
                followPosition = m_Object.CachedTransform.position;
            }
			
            for (int i = 0; i < m_Tracks.Count; ++i)
            {
                if (bFollowObject)
                {
                    m_Tracks[i].SetPosition(followPosition);
                }

                m_Tracks[i].EvaluateCurves(m_Params);
                m_Tracks[i].EvaluateStates(m_Params);
				
                // The event stays active while at least one track reports that it is active, and
                // it stays loading while any track is loading.
                trackActive |= m_Tracks[i].Update(m_LastKnownSettings, updateTime);
                bLoading |= m_Tracks[i].IsLoading;
            }

            switch (m_CurrentState)
            {
                // Deferred start from Play: it waits until no track is loading and the playback is
                // not paused, and then does the same steps Play does.
                case State.Loading:
                    {
                        if (!bLoading && !m_LastKnownSettings.Pause)
                        {
                            SyncPosition();
                            SyncParameters();
                            // Tracks start in reverse index order, the same order Play uses.
                            for (int i = m_Tracks.Count - 1; i >= 0; --i)
                            {
                                m_Tracks[i].Play(m_PlaybackTime);
                            }
                            m_CurrentState = State.Playing;
                            m_StartTime = AudioSettings.dspTime;
                            m_PlaybackTime = 0;
                        }
                        break;
                    }

                // Once every track has finished, the playback stops and becomes Stopped or
                // Disposing depending on the Preserve flag.
                case State.Playing:
                    {
                        if (!trackActive)
                        {
                            StopImmediate(true);
                        }
                        break;
                    }
            }

            return m_CurrentState != State.Disposing;
        }

        /// <summary>
        /// Pushes the override position, or else the object's position, to every track; nothing
        /// happens when spatial is off or when neither source exists.
        /// </summary>
        private void SyncPosition()
        {
            if (m_Event.Spatial.Enabled)
            {
                if (m_OverridePosition.HasValue || m_IsAttachedToObject)
                {
                    Vector3 pos = m_OverridePosition.HasValue ? m_OverridePosition.Value : m_Object.CachedTransform.position;
                    for (int i = 0; i < m_Tracks.Count; ++i)
                        m_Tracks[i].SetPosition(pos);
                }
            }
        }

        /// <summary>
        /// Evaluates the track curves and states once before starting, so the first output uses the
        /// current parameter values.
        /// </summary>
        private void SyncParameters()
        {
            for (int i = 0; i < m_Tracks.Count; ++i)
            {
                m_Tracks[i].EvaluateCurves(m_Params);
                m_Tracks[i].EvaluateStates(m_Params);
            }
        }

        #endregion // Update

        #region Control

        /// <summary>
        /// Resumes playing the audio.
        /// </summary>
        public void Play()
        {
            // A new Play cancels a pending fade stop, so the fade's StopImmediate never runs.
            m_FadeStopRoutine.Stop();
            SetVariant(m_Event.SelectVariant(m_Params));

            // reload any preload tracks
            bool bLoading = false;
            // Every track is reloaded; the OR collects whether any of them is still loading.
            for (int i = m_Tracks.Count - 1; i >= 0; --i)
            {
                bLoading |= m_Tracks[i].Reload();
            }
            // if we need to reload, then update state so we start playing next frame
            if (bLoading)
            {
                m_CurrentState = State.Loading;
                return;
            }

            SyncPosition();
            SyncParameters();
            for (int i = m_Tracks.Count - 1; i >= 0; --i)
            {
                // Starts from the pending seek position, if there is one, and the reset below
                // clears it.
                m_Tracks[i].Play(m_PlaybackTime);
            }
            m_CurrentState = State.Playing;
            m_StartTime = AudioSettings.dspTime;
            m_PlaybackTime = 0;
        }

        /// <summary>
        /// Stops playing the audio, optionally applying a fade transition.
        /// </summary>
        public void Stop(float inTransition, Curve inCurve)
        {
            // A positive transition fades out through a routine and stops at its end; zero or a
            // negative value stops at once.
            if (inTransition > 0)
            {
                // Replace cancels any earlier fade stop; the fade runs in the realtime phase, so
                // it does not depend on scaled game time.
                m_FadeStopRoutine.Replace(m_Manager, FadeOut(inTransition, inCurve))
                    .SetPhase(RoutinePhase.RealtimeUpdate);

                return;
            }

            StopImmediate(true);
        }

        /// <summary>
        /// Sets the volume of this event.
        /// </summary>
        public void SetVolume(float inVolume, float inTransition, Curve inCurve)
        {
            // A positive transition tweens Settings.Volume from its value at tween start;
            // otherwise the value is set at once and any running volume tween is cancelled.
            if (inTransition > 0)
            {
                m_FadeVolumeRoutine.Replace(m_Manager, Tween.Create(new FadeVolumeTween(this, inVolume), inTransition).Ease(inCurve))
                    .SetPhase(RoutinePhase.RealtimeUpdate);

                return;
            }

            Settings.Volume = inVolume;
            m_FadeVolumeRoutine.Stop();
        }

        /// <summary>
        /// Sets the pitch of this event.
        /// </summary>
        public void SetPitch(float inPitch, float inTransition, Curve inCurve)
        {
            if (inTransition > 0)
            {
                m_FadePitchRoutine.Replace(m_Manager, Tween.Create(new FadePitchTween(this, inPitch), inTransition).Ease(inCurve))
                    .SetPhase(RoutinePhase.RealtimeUpdate);

                return;
            }

            Settings.Pitch = inPitch;
            m_FadePitchRoutine.Stop();
        }

        /// <summary>
        /// Sets the low-pass filter of this event.
        /// </summary>
        public void SetLowPass(float inLowPass, float inTransition, Curve inCurve)
        {
            if (inTransition > 0)
            {
                m_FadeLowPassRoutine.Replace(m_Manager, Tween.Create(new FadeLowPassTween(this, inLowPass), inTransition).Ease(inCurve))
                    .SetPhase(RoutinePhase.RealtimeUpdate);

                return;
            }

            Settings.LowPassFilter = inLowPass;
            m_FadeLowPassRoutine.Stop();
        }

        /// <summary>
        /// Retrieves a chunk of output data.
        /// </summary>
        public bool GetOutputData(float[] outSamples, int inTrack, int inChannel)
        {
            // Returns false for an out-of-range track index instead of throwing.
            return inTrack >= 0 && inTrack < m_Tracks.Count && m_Tracks[inTrack].GetOuputData(outSamples, inChannel);
        }

        /// <summary>
        /// Gets the playback position.
        /// </summary>
        public float GetPlaybackPosition()
        {
            // A pending seek value takes priority; otherwise the position comes from the first
            // track, and it is 0 when there are no tracks.
            float time = 0;
            if (m_PlaybackTime != 0)
            {
                time = m_PlaybackTime;
            }
            else if (m_Tracks.Count > 0)
            {
                float max = 0;
                for (int i = 0; i < m_Tracks.Count; ++i)
                {
                    float trackLength = m_Tracks[i].Length;
                    if (trackLength > max)
                    {
                        max = trackLength;
                    }
                }
                time = m_Tracks[0].GetPlaybackPosition();
            }
            return time;
        }

        /// <summary>
        /// Seeks the playback position to the given point in time.
        /// </summary>
        public void SeekPlaybackPosition(float inPosition)
        {
            // While playing, every track seeks at once; in any other state the position is stored
            // for the next start.
            if (m_CurrentState == State.Playing)
            {
                for (int i = 0; i < m_Tracks.Count; ++i)
                {
                    m_Tracks[i].SeekPlaybackPosition(inPosition);
                }
            }
            else
            {
                m_PlaybackTime = inPosition;
            }
        }

        /// <summary>
        /// Immediately stops the event.
        /// </summary>
        public void StopImmediate(bool inbStateChange)
        {
            // The flag false stops the tracks but leaves the state as it is, for callers that
            // manage the state themselves.
            for (int i = m_Tracks.Count - 1; i >= 0; --i)
            {
                m_Tracks[i].Stop();
            }

            if (inbStateChange)
            {
                // Preserved events stay as Stopped and can be played again; the rest are marked
                // for disposal on the next Update.
                m_CurrentState = (m_Flags & AudioEventFlags.Preserve) != 0 ? State.Stopped : State.Disposing;
            }
        }

        /// <summary>
        /// Releases tracking on this event.
        /// </summary>
        public void Release()
        {
            for (int i = m_Tracks.Count - 1; i >= 0; --i)
            {
                m_Tracks[i].Stop();
            }
            m_CurrentState = State.Disposing;
        }

        /// <summary>
        /// RevertOnCancel lets a cancelled fade (for example one cancelled by Play) put the stop
        /// multiplier back; StopImmediate runs only when the tween completes.
        /// </summary>
        private IEnumerator FadeOut(float inTransition, Curve inCurve)
        {
            yield return Tween.Create(new FadeStopTween(this), inTransition)
                .Ease(inCurve)
                .RevertOnCancel(true);
            StopImmediate(true);
        }

        private IEnumerator FadeVolume(float inTransition, Curve inCurve)
        {
            yield return Tween.Create(new FadeStopTween(this), inTransition)
                .Ease(inCurve)
                .RevertOnCancel(true);
            StopImmediate(true);
        }

        /// <summary>
        /// Waits for the event to stop playing.
        /// </summary>
        public IEnumerator Wait()
        {
            // Yields once per frame until the playback ends or the handle changes.
            return new WaitEnumerator(this);
        }

        /// <summary>
        /// Captures the handle at creation, so reuse of the pooled instance for another event ends
        /// the wait.
        /// </summary>
        private sealed class WaitEnumerator : IEnumerator, IDisposable
        {
            private EventInstance m_Instance;
            private uint m_Current;

            public WaitEnumerator(EventInstance inPlayer)
            {
                m_Instance = inPlayer;
                m_Current = (uint) m_Instance.m_Handle;
            }

            public void Dispose()
            {
                m_Current = 0;
            }

            public object Current
            {
                get { return null; }
            }

            public bool MoveNext()
            {
                // Keeps waiting only while the handle is unchanged and the instance is loading or
                // playing; after Dispose the captured 0 ends the wait at once.
                return m_Current > 0 && (uint) m_Instance.m_Handle == m_Current && m_Instance.IsPlaying();
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public override string ToString()
            {
                return "AudioPlayer::Wait()";
            }
        }

        #endregion // Control

        #region Events

        private class FadeStopTween : ITweenData
        {
            private EventInstance m_Instance;

            public FadeStopTween(EventInstance inEventInstance)
            {
                m_Instance = inEventInstance;
            }

            public void ApplyTween(float inPercent)
            {
                // Inverts the tween progress; for example, 25% progress gives a multiplier of
                // 0.75.
                m_Instance.m_StopFadeVolume = 1 - inPercent;
            }

            public void OnTweenEnd()
            {
                return;
            }

            public void OnTweenStart()
            {
                return;
            }
        }

        private class FadeVolumeTween : ITweenData
        {
            private EventInstance m_Instance;
            private float m_OriginalVolume;

            private float m_TargetVolume;

            public FadeVolumeTween(EventInstance inEventInstance, float inTargetVolume)
            {
                m_Instance = inEventInstance;
                m_TargetVolume = inTargetVolume;
            }

            public void ApplyTween(float inPercent)
            {
                // Unclamped, so easing curves that overshoot can go past the target volume.
                m_Instance.Settings.Volume = Mathf.LerpUnclamped(m_OriginalVolume, m_TargetVolume, inPercent);
            }

            public void OnTweenEnd()
            {
                return;
            }

            public void OnTweenStart()
            {
                // The start value is read when the tween starts, not when it is created, so it
                // picks up any change made in between.
                m_OriginalVolume = m_Instance.Settings.Volume;
            }
        }

        private class FadePitchTween : ITweenData
        {
            private EventInstance m_Instance;
            private float m_OriginalPitch;

            private float m_TargetPitch;

            public FadePitchTween(EventInstance inEventInstance, float inTargetPitch)
            {
                m_Instance = inEventInstance;
                m_TargetPitch = inTargetPitch;
            }

            public void ApplyTween(float inPercent)
            {
                m_Instance.Settings.Pitch = Mathf.LerpUnclamped(m_OriginalPitch, m_TargetPitch, inPercent);
            }

            public void OnTweenEnd()
            {
                return;
            }

            public void OnTweenStart()
            {
                m_OriginalPitch = m_Instance.Settings.Pitch;
            }
        }

        private class FadeLowPassTween : ITweenData
        {
            private EventInstance m_Instance;
            private float m_OriginalLowPass;
            private float m_TargetLowPass;

            public FadeLowPassTween(EventInstance inEventInstance, float inTargetLowPass)
            {
                m_Instance = inEventInstance;
                m_TargetLowPass = inTargetLowPass;
            }

            public void ApplyTween(float inPercent)
            {
                m_Instance.Settings.LowPassFilter = Mathf.LerpUnclamped(m_OriginalLowPass, m_TargetLowPass, inPercent);
            }

            public void OnTweenEnd()
            {
                return;
            }

            public void OnTweenStart()
            {
                m_OriginalLowPass = m_Instance.Settings.LowPassFilter;
            }
        }

        #endregion // Events

        #region Ducking

        /// <summary>
        /// Only a playing event whose tracks were audible in their last update asks for ducking;
        /// loading or stopped events never do.
        /// </summary>
        public bool ShouldDuckBus()
        {
            if (m_CurrentState != State.Playing)
                return false;

            for (int i = 0; i < m_Tracks.Count; ++i)
            {
                if (m_Tracks[i].LastKnownSettings.IsAudible())
                    return true;
            }
            return false;
        }

        #endregion // Ducking
    }
}
