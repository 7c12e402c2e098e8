/*
 * Represents one playable event built from event data. It owns one EventVariant per data entry and
 * is bound to a target bus. Resolve resolves the variants against the master bank and then looks
 * up the bus, so it must run before Post. Request and Release pass loading to every variant and,
 * through them, to their tracks. Post sends the event to the audio object's bus override if one is
 * set, and otherwise to the event's own bus, which creates and plays the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeauRoutine;
using Sylenor.Internal.Format;

namespace Sylenor.Internal
{
    public class EventObject : IBankResolvable
    {
        private EventData m_Data;
        private EventVariant[] m_Variants;
        private Bus m_Bus;

        public Int32 ID
        {
            get { return m_Data.ID; }
        }

        public EventVariant[] Variants
        {
            get { return m_Variants; }
        }

        public RealtimeCurveData[] RealtimeCurves
        {
            get { return m_Data.RealtimeCurves; }
        }

        public StateChangeData[] StateChanges
        {
            get { return m_Data.StateChanges; }
        }

        /// <summary>
        /// Should this event preload all attached samples?
        /// </summary>
        public Boolean Preload
        {
            get { return m_Data.Preload; }
        }

        /// <summary>
        /// Should this event loop, once set to do so?
        /// </summary>
        public Boolean Loop
        {
            get { return m_Data.Loop; }
        }

        /// <summary>
        /// 3D settings for this event.
        /// </summary>
        public SpatialSettings Spatial
        {
            get { return m_Data.Spatial; }
        }

        /// <summary>
        /// Max voices per event.
        /// </summary>
        public Int32? MaxVoices
        {
            // A stored value of 0 or less means no limit and gives null, which makes Bus skip
            // voice limiting. A value of 4 gives 4.
            get { return m_Data.MaxVoices > 0 ? m_Data.MaxVoices : (Int32?)null; }
        }

        public EventObject(EventData inData)
        {
            this.Initialize(inData);
        }

        #region Initialization

        /// <summary>
        /// Each variant receives its position in the array, which EventVariant.CompareTo uses as a
        /// tie-breaker.
        /// </summary>
        private void Initialize(EventData inData)
        {
            m_Data = inData;
            m_Variants = new EventVariant[m_Data.Variants.Length];
            for(Int32 i = 0; i < m_Variants.Length; ++i)
            {
                m_Variants[i] = new EventVariant(this, m_Data.Variants[i], i);
            }
        }

        /// <summary>
        /// Throws if the event's bus ID is not in the master bank, but only after all variants have
        /// resolved.
        /// </summary>
        public void Resolve(Bank inMasterBank, AudioParamSet inMasterParams)
        {
            for(Int32 i = 0; i < m_Variants.Length; ++i)
            {
                m_Variants[i].Resolve(inMasterBank, inMasterParams);
            }

            if (!inMasterBank.TryGetBus(m_Data.BusId, out m_Bus))
            {
                throw new NullReferenceException("Unable to find bus with ID " + m_Data.BusId);
            }
        }

        public void Clean()
        {
            for (Int32 i = 0; i < m_Variants.Length; ++i)
            {
                m_Variants[i].Clean();
            }
            m_Bus = null;
        }

        #endregion // Initialization

        #region Operations

        /// <summary>
        /// Merges the load routines of every variant, and so of all their tracks and samples, into
        /// one routine through Routine.Combine.
        /// </summary>
        public IEnumerator Request()
        {
            IEnumerator[] routines = new IEnumerator[m_Variants.Length];
            for(Int32 i = routines.Length - 1; i >= 0; --i)
            {
                routines[i] = m_Variants[i].Request();
            }
            return Routine.Combine(routines);
        }

        public void Release()
        {
            for (Int32 i = m_Variants.Length - 1; i >= 0; --i)
            {
                m_Variants[i].Release();
            }
        }

        /// <summary>
        /// Returns the first variant, in array order, whose conditions all pass, or null when none
        /// match. A variant with no conditions always matches, so anything after it is never
        /// reached.
        /// </summary>
        public EventVariant SelectVariant(AudioParamSet inParamSet)
        {
            for(Int32 i = 0; i < m_Variants.Length; ++i)
            {
                if (m_Variants[i].EvaluateConditions(inParamSet))
                {
                    return m_Variants[i];
                }
            }
            return null;
        }

        /// <summary>
        /// A null inObject is allowed and always goes to the event's own bus. An override ID is
        /// cast to an Int32 bus ID and looked up in the master bank.
        /// </summary>
        public AudioHandle Post(AudioMgr inMgr, AudioObject inObject, AudioEventFlags inFlags)
        {
            if (inObject != null && inObject.BusOverride != AudioBusID.Null)
            {
                return inMgr.MasterBank.GetBus((Int32)inObject.BusOverride).PostEvent(this, inObject, inFlags);
            }
            return m_Bus.PostEvent(this, inObject, inFlags);
        }

        #endregion // Operations
    }
}
