/*
 * Declares a parameter store that callers address either by name or by integer ID, with every
 * operation offered in both forms. Values are read and written through typed accessor pairs for
 * bool, int, float, enum, state and realtime parameters, and a parameter can have its override
 * cleared or be reset to its default. State and realtime setters add transition control: a state
 * change may skip its transition, and a realtime change takes a duration and a BeauRoutine Curve
 * that default to 0 and Curve.Linear.
 */
using BeauRoutine;
using UnityEngine;

namespace Sylenor
{
    /// <summary>
    /// Settable audio parameters interface.
    /// </summary>
    public interface IAudioParamSet
    {
        #region Transient Parameters

        /// <summary>
        /// Resets any transient value.
        /// </summary>
        void ClearOverride(string inParamName);
        
        /// <summary>
        /// Resets any transient value.
        /// </summary>
        void ClearOverride(int inParamID);

        #endregion // Transient Parameters

        #region Default

        /// <summary>
        /// Resets a parameter to its default value.
        /// </summary>
        void Reset(string inParamName);

        /// <summary>
        /// Resets a parameter to its default value.
        /// </summary>
        void Reset(int inParamID);

        #endregion // Default

        #region Boolean

        void SetBool(string inParamName, bool inbValue);
        void SetBool(int inParamID, bool inbValue);

        bool GetBool(string inParamName);
        bool GetBool(int inParamID);

        #endregion // Boolean

        #region Integer

        void SetInt(string inParamName, int inValue);
        void SetInt(int inParamID, int inValue);
        
        int GetInt(string inParamName);
        int GetInt(int inParamID);

        #endregion // Integer

        #region Float

        void SetFloat(string inParamName, float inValue);
        void SetFloat(int inParamID, float inValue);

        float GetFloat(string inParamName);
        float GetFloat(int inParamID);

        #endregion // Float

        #region Enum
        
        void SetEnum(string inParamName, int inValue);
        void SetEnum(int inParamID, int inValue);
        /// <summary>
        /// Enum values can be passed either as their int value or as a boxed System.Enum; GetEnum
        /// returns the int form either way.
        /// </summary>
        void SetEnum(string inParamName, System.Enum inValue);
        void SetEnum(int inParamID, System.Enum inValue);

        int GetEnum(string inParamName);
        int GetEnum(int inParamID);

        #endregion // Enum

        #region State

        /// <summary>
        /// Passing true for inbSkipTransition asks for the new state without its transition; the
        /// default of false keeps the transition.
        /// </summary>
        void SetState(string inParamName, int inValue, bool inbSkipTransition = false);
        void SetState(int inParamID, int inValue, bool inbSkipTransition = false);
        void SetState(string inParamName, System.Enum inValue, bool inbSkipTransition = false);
        void SetState(int inParamID, System.Enum inValue, bool inbSkipTransition = false);

        int GetState(string inParamName);
        int GetState(int inParamID);

        void ResetState(string inParamName, bool inbSkipTransition = false);
        void ResetState(int inParamID, bool inbSkipTransition = false);
        
        #endregion // State

        #region Realtime

        /// <summary>
        /// With the defaults of a 0 duration and Curve.Linear, a realtime value is requested with
        /// no timed transition.
        /// </summary>
        void SetRealtime(string inParamName, float inValue, float inTransitionDuration = 0, Curve inTransitionCurve = Curve.Linear);
        void SetRealtime(int inParamID, float inValue, float inTransitionDuration = 0, Curve inTransitionCurve = Curve.Linear);

        void ResetRealtime(string inParamName, float inTransitionDuration = 0, Curve inTransitionCurve = Curve.Linear);
        void ResetRealtime(int inParamID, float inTransitionDuration = 0, Curve inTransitionCurve = Curve.Linear);

        float GetRealtime(string inParamName);
        float GetRealtime(int inParamID);
        
        #endregion // Realtime
    }
}
