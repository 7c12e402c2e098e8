/*
 * Mixes settings for the event instances posted to one node of a bus tree and passes the result
 * down to child buses. Each Update starts from the parent's settings, layers in this bus's system
 * settings, user settings, realtime curves and state changes, and scales volume by an optional
 * ducking multiplier. It then updates its instances, disposing those that finish, and updates each
 * child with the combined result. Resolve links the duck source and shared parameter set and must
 * run before Update. Clean disposes instances and unlinks them. PostEvent enforces the event's
 * voice limit on this bus before taking a pooled instance.
 */
using BeauRoutine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sylenor.Internal
{
    public class Bus : IBankResolvable
    {
        /// <summary>
        /// Path of the root bus; its hashed form below is the key MasterBank uses to find the
        /// master bus among its buses.
        /// </summary>
        public static readonly String MASTER_BUS_NAME = "bus://";
        public static readonly Int32 MASTER_BUS_ID = AudioEngine.StringToID(MASTER_BUS_NAME);

        #region Type Data

        /// <summary>
        /// System-level layer, seeded from bus data in Initialize and changed through the Get/Set
        /// methods in the System Settings region.
        /// </summary>
        private RuntimeSettings m_Settings;
        /// <summary>
        /// Game-level layer, combined after m_Settings on every Update.
        /// </summary>
        private RuntimeSettings m_UserSettings;
        /// <summary>
        /// Result of the latest Update, which ShouldDuckOtherBuses reads when another bus uses this
        /// one as its duck source.
        /// </summary>
        private RuntimeSettings m_LastKnownSettings;

        /// <summary>
        /// Set to null by Shutdown, after which ID, ParentID and Update can no longer read it.
        /// </summary>
        private Format.BusData m_Data;
        private List<Bus> m_ChildBus = new List<Bus>();
        private List<EventInstance> m_ActiveInstances = new List<EventInstance>();
        /// <summary>
        /// Bus whose activity lowers this bus's volume. It stays null when the data gives duck
        /// source ID 0.
        /// </summary>
        private Bus m_DuckSource;
        /// <summary>
        /// Current duck multiplier, between the data's DuckVolume and 1. It starts at 1, which
        /// means no ducking.
        /// </summary>
        private Single m_DuckVolume;
        /// <summary>
        /// Attack and decay rates per second, computed as 1 / duration in Resolve. A value of 0
        /// means the change happens instantly.
        /// </summary>
        private Single m_DuckIncrementAttack;
        private Single m_DuckIncrementDecay;

        private AudioParamSet m_Params;
        private RealtimeCurveMonitor m_CurveMonitor;
        private StateChangeMonitor[] m_StateMonitors;

        public Int32 ID
        {
            get { return m_Data.ID; }
        }

        public Int32 ParentID
        {
            get { return m_Data.ParentID; }
        }

        public RuntimeSettings LastKnownSettings
        {
            get { return m_LastKnownSettings; }
        }

        public List<Bus> ChildBus
        {
            get { return m_ChildBus; }
        }

        public List<EventInstance> Events
        {
            get { return m_ActiveInstances; }
        }

        #endregion // Type Data

        /// <summary>
        /// Only copies data and builds monitors. Nothing can play until Resolve has linked the
        /// parameters.
        /// </summary>
        public Bus(Format.BusData inData)
        {
            this.Initialize(inData);
        }

        #region Initialization

        private void Initialize(Format.BusData inData)
        {
            m_Data = inData;

            // Reset first, so any settings field not taken from bus data starts from
            // RuntimeSettings' own reset state.
            m_Settings.Reset();
            m_Settings.Volume = m_Data.Volume;
            m_Settings.Pitch = m_Data.Pitch;
            m_Settings.SpatialBlend = m_Data.SpatialBlend;

            m_UserSettings.Reset();

            m_DuckVolume = 1;
            m_DuckIncrementAttack = 0;
            m_DuckIncrementDecay = 0;

            // One monitor is built per state-change entry, but each is bound to its data and the
            // parameter set only in Resolve.
            m_StateMonitors = new StateChangeMonitor[inData.StateChanges.Length];
            for (Int32 i = 0; i < m_StateMonitors.Length; ++i)
            {
                m_StateMonitors[i] = new StateChangeMonitor();
            }
            m_CurveMonitor = new RealtimeCurveMonitor();
        }

        /// <summary>
        /// Links this bus to the other objects in the master bank. It throws if the named duck
        /// source bus is missing. Durations become rates here. For example, an attack duration of
        /// 0.5 gives a rate of 2, so a 0.016 s frame lowers the multiplier by 0.032.
        /// </summary>
        public void Resolve(Bank inMasterBank, AudioParamSet inMasterParams)
        {
            if (m_Data.DuckSourceID != 0)
            {
                if (!inMasterBank.TryGetBus(m_Data.DuckSourceID, out m_DuckSource))
                {
                    throw new NullReferenceException("Unable to locate AudioBus with ID " + m_Data.DuckSourceID);
                }
                m_DuckIncrementAttack = m_Data.DuckTransitionDurationAttack;
                if (m_DuckIncrementAttack != 0)
                {
                    m_DuckIncrementAttack = 1 / m_DuckIncrementAttack;
                }
                m_DuckIncrementDecay = m_Data.DuckTransitionDurationDecay;
                if (m_DuckIncrementDecay != 0)
                {
                    m_DuckIncrementDecay = 1 / m_DuckIncrementDecay;
                }
            }
            else
            {
                m_DuckSource = null;
            }
            // The shared master parameter set is stored for the curve and state monitors, which
            // evaluate against it during Update.
            m_Params = inMasterParams;
            for (Int32 i = 0; i < m_StateMonitors.Length; ++i)
                m_StateMonitors[i].Initialize(m_Data.StateChanges[i], m_Params);
            m_CurveMonitor.Initialize(m_Data.RealtimeCurves, m_Params);
        }

        /// <summary>
        /// Undoes Resolve and disposes every active instance immediately. Resolve must run again
        /// before the next Update.
        /// </summary>
        public void Clean()
        {
            m_DuckSource = null;
            for(Int32 i = 0; i < m_ActiveInstances.Count; ++i)
            {
                m_ActiveInstances[i].Dispose();
            }
            m_ActiveInstances.Clear();
            for (Int32 i = 0; i < m_StateMonitors.Length; ++i)
                m_StateMonitors[i].Shutdown();
            m_Params = null;
        }

        /// <summary>
        /// Drops the bus data. Properties and Update that read m_Data must not run afterwards.
        /// </summary>
        public void Shutdown()
        {
            if (m_Data != null)
            {
                m_Data = null;
            }
        }

        #endregion // Initialization

        #region System Settings

        /// <summary>
        /// Changes to the system settings take effect on the next Update, when m_Settings is
        /// combined into m_LastKnownSettings.
        /// </summary>
        public Single GetVolume()
        {
            return m_Settings.Volume;
        }

        public void SetVolume(Single inVolume)
        {
            m_Settings.Volume = inVolume;
        }

        public Boolean GetMute()
        {
            return m_Settings.Mute;
        }

        public void SetMute(Boolean inbMute)
        {
            m_Settings.Mute = inbMute;
        }

        public Boolean GetPaused()
        {
            return m_Settings.Pause;
        }

        public void SetPaused(Boolean inbPaused)
        {
            m_Settings.Pause = inbPaused;
        }

        public Single GetPitch()
        {
            return m_Settings.Pitch;
        }

        public void SetPitch(Single inPitch)
        {
            m_Settings.Pitch = inPitch;
        }

        #endregion // System Settings

        #region Game Settings

        /// <summary>
        /// User settings form a second layer, combined after the system layer each Update. Like the
        /// system setters, they only store values.
        /// </summary>
        public Single GetUserVolume()
        {
            return m_UserSettings.Volume;
        }

        public void SetUserVolume(Single inVolume)
        {
            m_UserSettings.Volume = inVolume;
        }

        public Single GetUserPitch()
        {
            return m_UserSettings.Pitch;
        }

        public void SetUserPitch(Single inPitch)
        {
            m_UserSettings.Pitch = inPitch;
        }

        public Single GetUserLowPass()
        {
            return m_UserSettings.LowPassFilter;
        }

        public void SetUserLowPass(Single inLowPass)
        {
            m_UserSettings.LowPassFilter = inLowPass;
        }

        public Boolean GetUserMute()
        {
            return m_UserSettings.Mute;
        }

        public void SetUserMute(Boolean inbMute)
        {
            m_UserSettings.Mute = inbMute;
        }

        public Boolean GetUserPause()
        {
            return m_UserSettings.Pause;
        }

        public void SetUserPause(Boolean inbPause)
        {
            m_UserSettings.Pause = inbPause;
        }

        public Single GetUserSpatial()
        {
            return m_UserSettings.SpatialBlend;
        }

        public void SetUserSpatial(Single inSpatialBlend)
        {
            m_UserSettings.SpatialBlend = inSpatialBlend;
        }

        #endregion // Game Settings

        #region Child Connections

        /// <summary>
        /// There is no duplicate check. Connecting the same child twice makes Update and StopAll
        /// visit it twice.
        /// </summary>
        public void Connect(Bus inBus)
        {
            m_ChildBus.Add(inBus);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing if the child is absent.
        /// </summary>
        public void Disconnect(Bus inBus)
        {
            m_ChildBus.Remove(inBus);
        }

        #endregion // Child Connections

        #region Events

        /// <summary>
        /// Voice limiting runs first, so an instance may be evicted before the new one joins the
        /// list. The instance is added to m_ActiveInstances before Initialize. It starts playing at
        /// once unless PlayManually is set, in which case the caller starts it through the returned
        /// handle.
        /// </summary>
        public AudioHandle PostEvent(EventObject inEvent, AudioObject inObject, AudioEventFlags inFlags)
        {
            TryAccomodateEventVoiceLimit(inEvent);
            EventInstance instance = AudioMgr.Get().Pool.RequestInstance();
            m_ActiveInstances.Add(instance);
            AudioHandle handle = instance.Initialize(inEvent, inObject, inFlags);
            if ((inFlags & AudioEventFlags.PlayManually) == 0)
            {
                instance.Play();
            }
            return handle;
        }

        /// <summary>
        /// Stops every instance on this bus and its descendants that references inObject. Instances
        /// are not removed here; they are left for Update to collect.
        /// </summary>
        public void StopAll(AudioObject inObject)
        {
            for(Int32 i = m_ActiveInstances.Count - 1; i >= 0; i--)
            {
                if (m_ActiveInstances[i].HasObject(inObject))
                {
                    m_ActiveInstances[i].StopImmediate(true);
                }
            }

            for(Int32 i = m_ChildBus.Count - 1; i >= 0; i--)
            {
                m_ChildBus[i].StopAll(inObject);
            }
        }

        #endregion // Events

        #region Operations

        /// <summary>
        /// The order of steps matters. Parent settings come first, then system, user, curves,
        /// states and ducking, so ducking scales the fully combined volume. Children receive this
        /// bus's final settings, so everything upstream also reaches them.
        /// </summary>
        public void Update(RuntimeSettings inSettings, Single inDeltaTime)
        {
            m_LastKnownSettings = inSettings;
            RuntimeSettings.Combine(ref m_LastKnownSettings, m_Settings);
            RuntimeSettings.Combine(ref m_LastKnownSettings, m_UserSettings);
            m_CurveMonitor.Evaluate(m_Params, ref m_LastKnownSettings);
            for (Int32 i = 0; i < m_StateMonitors.Length; ++i)
                m_StateMonitors[i].Evaluate(m_Params, ref m_LastKnownSettings);

            if (m_DuckSource != null)
            {
                // Reads the source's m_LastKnownSettings, so whether the source has already
                // updated this frame depends on where it sits in the tree.
                if (m_DuckSource.ShouldDuckOtherBuses())
                {
                    // Attack ramps down toward DuckVolume. For example, with DuckVolume 0.3, rate
                    // 2 and a 0.1 s frame, the multiplier goes from 1 to 0.8, and Max stops it at
                    // 0.3.
                    if (m_DuckVolume > m_Data.DuckVolume)
                    {
                        if (m_DuckIncrementAttack <= 0)
                        {
                            m_DuckVolume = m_Data.DuckVolume;
                        }
                        else
                        {
                            m_DuckVolume = Mathf.Max(m_Data.DuckVolume, m_DuckVolume - Time.deltaTime * m_DuckIncrementAttack);
                        }
                    }
                }
                else if (m_DuckVolume < 1)
                {
                    if (m_DuckIncrementDecay <= 0)
                    {
                        m_DuckVolume = 1;
                    }
                    else
                    {
                        m_DuckVolume = Mathf.Min(1, m_DuckVolume + Time.deltaTime * m_DuckIncrementDecay);
                    }
                }
                // This runs only when a duck source exists. A multiplier of 0.3 turns a combined
                // volume of 0.5 into 0.15.
                m_LastKnownSettings.Volume *= m_DuckVolume;
            }

            EventInstance instance;
            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (Int32 i = m_ActiveInstances.Count - 1; i >= 0; --i)
            {
                instance = m_ActiveInstances[i];
                if (!instance.Update(m_LastKnownSettings, inDeltaTime))
                {
                    instance.Dispose();
                    m_ActiveInstances.RemoveAt(i);
                }
            }

            for (Int32 i = m_ChildBus.Count - 1; i >= 0; --i)
            {
                m_ChildBus[i].Update(m_LastKnownSettings, inDeltaTime);
            }
        }

        /// <summary>
        /// Unlike StopAll(AudioObject), this disposes every instance in this subtree and empties
        /// the lists at once, without waiting for Update.
        /// </summary>
        public void StopAll()
        {
            for (Int32 i = 0; i < m_ActiveInstances.Count; ++i)
            {
                m_ActiveInstances[i].Dispose();
            }
            m_ActiveInstances.Clear();

            for (Int32 i = m_ChildBus.Count - 1; i >= 0; i--)
            {
                m_ChildBus[i].StopAll();
            }
        }

        /// <summary>
        /// Counts the instances of this same EventObject that are playing on this bus only, not on
        /// its children. When the count has reached MaxVoices, it evicts exactly one. The oldest
        /// transient instance goes first; otherwise the oldest non-transient instance goes. For
        /// example, with MaxVoices 3 and three playing, one is disposed and the new post brings the
        /// count back to 3.
        /// </summary>
        private void TryAccomodateEventVoiceLimit(EventObject inEvent)
        {
            Int32? maxVoices = inEvent.MaxVoices;
            if (maxVoices != null)
            {
                Int32 count = 0;
                // The ages start at 0, and the null checks let the first match always be recorded.
                Double oldestTransientAge = 0;
                EventInstance oldestTransient = null;
                Double oldestAge = 0;
                EventInstance oldest = null;
                EventInstance instance;
                for (Int32 i = m_ActiveInstances.Count - 1; i >= 0; --i)
                {
                    instance = m_ActiveInstances[i];
                    if (ReferenceEquals(instance.GetEvent(), inEvent) && instance.IsPlaying())
                    {
                        ++count;
                        Double age = instance.GetAge();
                        if (instance.IsTransient())
                        {
                            if (oldestTransient == null || age > oldestTransientAge)
                            {
                                oldestTransient = instance;
                                oldestTransientAge = age;
                            }
                        }
                        else if (oldestTransient == null)
                        {
                            if (oldest == null || age > oldestAge)
                            {
                                oldest = instance;
                                oldestAge = age;
                            }
                        }
                    }
                }

                if (count >= maxVoices.Value)
                {
                    if (oldestTransient != null)
                    {
                        m_ActiveInstances.Remove(oldestTransient);
                        oldestTransient.Dispose();
                    }
                    else
                    {
                        if (oldest != null)
                        {
                            m_ActiveInstances.Remove(oldest);
                            oldest.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Private, but the duck target calls it on its source bus, which C# permits within the
        /// same class. It returns false whenever the last combined settings are inaudible.
        /// Otherwise it returns true if any instance here or in any descendant asks for ducking.
        /// </summary>
        private Boolean ShouldDuckOtherBuses()
        {
            if (!m_LastKnownSettings.IsAudible())
            {
                return false;
            }

            EventInstance instance;
            for (Int32 i = m_ActiveInstances.Count - 1; i >= 0; --i)
            {
                instance = m_ActiveInstances[i];
                if (instance.ShouldDuckBus())
                {
                    return true;
                }
            }

            for (Int32 i = m_ChildBus.Count - 1; i >= 0; --i)
            {
                if (m_ChildBus[i].ShouldDuckOtherBuses())
                {
                    return true;
                }
            }

            return false;
        }

        #endregion // Operations
    }
}
