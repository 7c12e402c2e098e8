/*
 * Represents one alternative of an event: a list of conditions that must all hold for it to be
 * chosen, and the tracks it plays. Resolve, Clean, Request and Release each pass straight through
 * to every PlaybackTrack. EvaluateConditions decides whether this variant applies for a given
 * parameter set. CompareTo defines an ordering that puts more specific variants first.
 */
using BeauRoutine;
using Sylenor.Internal.Format;
using System;
using System.Collections;

namespace Sylenor.Internal
{
    public class EventVariant : IBankResolvable, IComparable<EventVariant>
    {
        #region Variables

        private EventVariantData m_Data;

        private PlaybackTrack[] m_Tracks;

        /// <summary>
        /// This is the variant's position in the owning event's array, used only to break ties in
        /// CompareTo.
        /// </summary>
        private Int32 m_Index;

        #endregion // Variables

        #region Type Data

        public ConditionData[] Conditions
        {
            get { return m_Data.Conditions; }
        }

        public PlaybackTrack[] Tracks
        {
            get { return m_Tracks; }
        }

        #endregion // Type Data

        public EventVariant(EventObject inEvent, EventVariantData inData, Int32 inIndex)
        {
            this.Initialize(inEvent, inData);
            m_Index = inIndex;
        }

        #region Initialization

        private void Initialize(EventObject inEvent, EventVariantData inData)
        {
            m_Data = inData;
            // There is one PlaybackTrack per track entry in the data. The tracks have no samples
            // until Resolve runs.
            m_Tracks = new PlaybackTrack[m_Data.Tracks.Length];
            for(Int32 i = 0; i < m_Tracks.Length; ++i)
            {
                m_Tracks[i] = new PlaybackTrack(m_Data.Tracks[i]);
            }
        }

        public void Resolve(Bank inMasterBank, AudioParamSet inMasterParams)
        {
            for(Int32 i = 0; i < m_Tracks.Length; ++i)
            {
                m_Tracks[i].Resolve(inMasterBank, inMasterParams);
            }
        }

        public void Clean()
        {
            for(Int32 i = 0; i < m_Tracks.Length; ++i)
            {
                m_Tracks[i].Clean();
            }
        }

        #endregion // Initialization

        #region Operations

        /// <summary>
        /// Combines each track's load routine into one, so the result finishes only when every
        /// track's samples have loaded.
        /// </summary>
        public IEnumerator Request()
        {
            IEnumerator[] routines = new IEnumerator[m_Tracks.Length];
            for(Int32 i = routines.Length - 1; i >= 0; --i)
            {
                routines[i] = m_Tracks[i].Request();
            }
            return Routine.Combine(routines);
        }

        public void Release()
        {
            for(Int32 i = m_Tracks.Length - 1; i >= 0; --i)
            {
                m_Tracks[i].Release();
            }
        }

        /// <summary>
        /// Evaluates if this variant should be played based on its conditions.
        /// </summary>
        public Boolean EvaluateConditions(AudioParamSet inParamSet)
        {
            // Stops at the first failing condition. An empty condition list returns true.
            for(Int32 i = 0; i < m_Data.Conditions.Length; ++i)
            {
                if (!m_Data.Conditions[i].Evaluate(inParamSet))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Comparer. Ensures that variants with more conditions are evaluated first.
        /// </summary>
        public Int32 CompareTo(EventVariant other)
        {
            // The count comparison is negated so that more conditions sort first. For 3 conditions
            // against 1, the comparison gives 1, and negating it gives -1, so this variant comes
            // first. Equal counts fall back to ascending index, which keeps the data order.
            Int32 result = -m_Data.Conditions.Length.CompareTo(other.m_Data.Conditions.Length);
            if (result == 0)
            {
                result = m_Index.CompareTo(other.m_Index);
            }
            return result;
        }

        #endregion // Operations
    }
}
