/*
 * Defines one audio parameter by its ID, type, default, range and state transition times. It does
 * not store the current value. Each accessor takes the value as a Single passed by ref, so the
 * caller owns the storage. Typed setters check the type, clamp to the range where they apply and
 * write through CompareReplace, returning whether the value changed. A type mismatch logs a
 * warning and returns false or 0, leaving the value untouched. Values of every type share one
 * Single slot.
 */
using System;
using UnityEngine;
using Sylenor.Internal.Format;

namespace Sylenor.Internal
{
    public class Param
    {
        #region Variables

        private ParamData m_Data;

        #endregion // Variables

        #region Type Data

        public Int32 ID
        {
            get { return m_Data.ID; }
        }

        public ParamType Type
        {
            get { return m_Data.Type; }
        }

        #endregion // Type Data

        public Param(ParamData inData)
        {
            this.Initialize(inData);
        }

        #region Initialization

        private void Initialize(ParamData inData)
        {
            m_Data = inData;
        }

        #endregion // Initialization

        public Single GetDefault()
        {
            return m_Data.DefaultValue;
        }

        /// <summary>
        /// Resets this parameter to its default value.
        /// </summary>
        public Boolean Reset(ref Single ioParameter)
        {
            // Does no type check, so it works for every parameter type. It returns true only if
            // the value differed from the default.
            return CompareReplace(ref ioParameter, m_Data.DefaultValue);
        }

        #region Bool Stuff

        /// <summary>
        /// Sets the given boolean value.
        /// </summary>
        public Boolean SetBool(ref Single ioParameter, Boolean inbValue)
        {
            if (m_Data.Type != ParamType.Bool)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not a bool");
                return false;
            }

            // A bool is stored as 1 or 0, and GetBool reads any positive value as true.
            return CompareReplace(ref ioParameter, inbValue ? 1 : 0);
        }

        /// <summary>
        /// Gets the given boolean value.
        /// </summary>
        public Boolean GetBool(ref Single ioParameter)
        {
            if (m_Data.Type != ParamType.Bool)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not a bool");
                return false;
            }

            return ioParameter > 0;
        }

        #endregion // Bool Stuff

        #region Int Stuff

        /// <summary>
        /// Sets the current integer value.
        /// Assumes this parameter is clamped.
        /// </summary>
        public Boolean SetInt(ref Single ioParameter, Int32 inValue)
        {
            if (m_Data.Type != ParamType.Int)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not an integer");
                return false;
            }

            // Clamps into the data range before storing. With a range of 0 to 10, a request of 15
            // stores 10 and a request of -3 stores 0.
            return CompareReplace(ref ioParameter,
                Mathf.Clamp(inValue, m_Data.Range.Min, m_Data.Range.Max));
        }

        /// <summary>
        /// Gets the current integer value.
        /// Assumes this parameter is clamped.
        /// </summary>
        public Int32 GetInt(ref Single ioParameter)
        {
            if (m_Data.Type != ParamType.Int)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not an integer");
                return 0;
            }

            // The cast truncates toward zero, so 2.7 reads as 2 and -2.7 as -2.
            return (Int32)ioParameter;
        }

        #endregion // Int Stuff

        #region Float Stuff

        /// <summary>
        /// Sets the current float value.
        /// Assumes this parameter is clamped.
        /// </summary>
        public Boolean SetFloat(ref Single ioParameter, Single inValue)
        {
            if (m_Data.Type != ParamType.Float)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not a float");
                return false;
            }

            // With a range of 0 to 1, a request of 1.5 stores 1.
            return CompareReplace(ref ioParameter,
                Mathf.Clamp(inValue, m_Data.Range.Min, m_Data.Range.Max));
        }

        /// <summary>
        /// Gets the current float value.
        /// Assumes this parameter is clamped.
        /// </summary>
        public Single GetFloat(ref Single ioParameter)
        {
            if (m_Data.Type != ParamType.Float)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not a float");
                return 0;
            }

            return ioParameter;
        }

        #endregion // Float Stuff

        #region Realtime Stuff

        /// <summary>
        /// Sets the current realtime value.
        /// Assumes this parameter is clamped.
        /// </summary>
        public Boolean SetRealtime(ref Single ioParameter, Single inValue)
        {
            if (m_Data.Type != ParamType.Realtime)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not a realtime value");
                return false;
            }

            // Realtime values are clamped and stored exactly like floats; only the required type
            // differs.
            return CompareReplace(ref ioParameter,
                Mathf.Clamp(inValue, m_Data.Range.Min, m_Data.Range.Max));
        }

        /// <summary>
        /// Gets the current realtime value.
        /// Assumes this parameter is clamped.
        /// </summary>
        public Single GetRealtime(ref Single ioParameter)
        {
            if (m_Data.Type != ParamType.Realtime)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not a realtime value");
                return 0;
            }

            return ioParameter;
        }

        #endregion // Realtime Stuff

        #region Enum Stuff

        /// <summary>
        /// Gets the current enum index.
        /// </summary>
        public Int32 GetEnum(ref Single ioParameter)
        {
            if (m_Data.Type != ParamType.Enum)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not an enum");
                return 0;
            }

            // The index is truncated from the stored Single.
            return (Int32)ioParameter;
        }

        /// <summary>
        /// Sets the current enum index.
        /// </summary>
        public Boolean SetEnum(ref Single ioParameter, Int32 inValue)
        {
            if (m_Data.Type != ParamType.Enum)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not an enum");
                return false;
            }

            // The index is clamped into the data range, so an index past Max stores Max.
            return CompareReplace(ref ioParameter,
                Mathf.Clamp(inValue, m_Data.Range.Min, m_Data.Range.Max));
        }

        #endregion // Enum Stuff

        #region State Stuff

        /// <summary>
        /// Gets the current state index.
        /// </summary>
        public Int32 GetState(ref Single ioParameter)
        {
            if (m_Data.Type != ParamType.State)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not a state");
                return 0;
            }

            return (Int32)ioParameter;
        }

        /// <summary>
        /// Sets the current state index.
        /// </summary>
        public Boolean SetState(ref Single ioParameter, Int32 inValue)
        {
            if (m_Data.Type != ParamType.State)
            {
                Debug.LogWarning("AudioParam " + m_Data.ID + " is not a state");
                return false;
            }

            // The state index is clamped the same way as an enum. The transition time between two
            // states comes from GetStateTransitionDuration.
            return CompareReplace(ref ioParameter,
                Mathf.Clamp(inValue, m_Data.Range.Min, m_Data.Range.Max));
        }

        #endregion // State Stuff

        #region Utils

        /// <summary>
        /// Uses exact float equality and writes only on a difference. The true return lets callers
        /// react only to real changes.
        /// </summary>
        private static Boolean CompareReplace(ref Single ioParameter, Single inReplace)
        {
            if (ioParameter != inReplace)
            {
                ioParameter = inReplace;
                return true;
            }
            return false;
        }

        #endregion // Utils

        #region State Stuff

        public Single GetStateTransitionDuration(Int32 inFrom, Int32 inTo)
        {
            // The duration for a given pair of from and to indices is taken from the parameter
            // data.
            return m_Data.GetStateTransitionDuration(inFrom, inTo);
        }

        #endregion // State Stuff
    }
}
