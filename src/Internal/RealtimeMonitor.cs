/*
 * Turns runtime parameters into changes to playback settings, for use in each event Update.
 * RealtimeCurveMonitor maps continuous parameter values through curves and caches each result
 * until the value changes. StateChangeMonitor maps a discrete parameter state to a target value
 * and blends toward it by the parameter's transition amount. Both multiply into volume, pitch,
 * spatial blend and time scale, add into the low-pass filter, and OR into mute and pause.
 */
using System;
using Sylenor;

namespace Sylenor.Internal
{
    public class RealtimeCurveMonitor
    {
        private Format.RealtimeCurveData[] m_Data;
        /// <summary>
        /// These buffers only grow and are indexed in parallel with the curve data; entries beyond
        /// the current length are left unused.
        /// </summary>
        private float[] m_LastKnownParamValues = new float[2];
        private float[] m_LastParamCurveValues = new float[2];

        public void Initialize(Format.RealtimeCurveData[] inData, AudioParamSet inParam)
        {
            m_Data = inData;

            int dataLength = m_Data.Length;
            if (m_LastKnownParamValues.Length < dataLength)
            {
                Array.Resize(ref m_LastKnownParamValues, dataLength);
            }
            if (m_LastParamCurveValues.Length < dataLength)
            {
                Array.Resize(ref m_LastParamCurveValues, dataLength);
            }
            for(int i = 0; i < dataLength; ++i)
            {
                // NaN never compares equal, so the first Evaluate always computes each curve
                // value.
                m_LastKnownParamValues[i] = float.NaN;
                m_LastParamCurveValues[i] = 1.0f;
            }
        }

        public void Evaluate(AudioParamSet inParams, ref RuntimeSettings ioSettings)
        {
            if (m_Data == null)
                return;

            for(int i = 0; i < m_Data.Length; ++i)
            {
                Format.RealtimeCurveData curveData = m_Data[i];
                float paramValue = inParams.GetRaw(curveData.ParamID);
                // The curve is evaluated again only when the raw parameter value has changed since
                // the last call.
                if (paramValue != m_LastKnownParamValues[i])
                {
                    m_LastKnownParamValues[i] = paramValue;
                    m_LastParamCurveValues[i] = curveData.Curve.Evaluate(paramValue);
                }

                switch (curveData.Target)
                {
                    case RealtimeParamTarget.Volume:
                        {
                            ioSettings.Volume *= m_LastParamCurveValues[i];
                            break;
                        }
                    case RealtimeParamTarget.Pitch:
                        {
                            ioSettings.Pitch *= m_LastParamCurveValues[i];
                            break;
                        }
                    case RealtimeParamTarget.Spatial:
                        {
                            ioSettings.SpatialBlend *= m_LastParamCurveValues[i];
                            break;
                        }
                    case RealtimeParamTarget.Mute:
                        {
                            // Mute and pause test the raw parameter value, which must be at least
                            // 1, and not the curve output.
                            ioSettings.Mute |= m_LastKnownParamValues[i] >= 1;
                            break;
                        }
                    case RealtimeParamTarget.Pause:
                        {
                            ioSettings.Pause |= m_LastKnownParamValues[i] >= 1;
                            break;
                        }
                    case RealtimeParamTarget.LowPassFilter:
                        {
                            // The low-pass value is added rather than multiplied, so contributions
                            // from several curves add up.
                            ioSettings.LowPassFilter += m_LastParamCurveValues[i];
                            break;
                        }
                    case RealtimeParamTarget.TimeScale:
                        {
                            ioSettings.TimeScale *= m_LastParamCurveValues[i];
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Clearing the data makes Evaluate do nothing until the next Initialize.
        /// </summary>
        public void Shutdown()
        {
            m_Data = null;
        }
    }

    /// <summary>
    /// Tracks a single state-driven parameter and eases its value toward the target for the current
    /// state.
    /// </summary>
    public class StateChangeMonitor
    {
        private Format.StateChangeData m_Data;

        private int m_TargetState;
        private float m_StartingValue;
        private float m_CurrentValue;
        private float m_TargetValue;
        
        public void Initialize(Format.StateChangeData inData, AudioParamSet inParam)
        {
            m_Data = inData;

            m_TargetState = inParam.GetState(m_Data.ParamID);
            // At start the value snaps to the current state's target, so no blend occurs on the
            // first frame.
            m_StartingValue = m_CurrentValue = m_TargetValue = m_Data.GetTargetValue(m_TargetState);
        }

        public void Evaluate(AudioParamSet inParams, ref RuntimeSettings ioSettings)
        {
            int state = inParams.GetState(m_Data.ParamID);
            if (state != m_TargetState)
            {
                m_TargetState = state;
                m_TargetValue = m_Data.GetTargetValue(state);
                // Mute and pause are on/off values, so they jump to the new target; other targets
                // blend from wherever the current value is.
                switch(m_Data.Target)
                {
                    case RealtimeParamTarget.Mute:
                    case RealtimeParamTarget.Pause:
                        {
                            m_StartingValue = m_CurrentValue = m_TargetValue;
                            break;
                        }

                    default:
                        {
                            m_StartingValue = m_CurrentValue;
                            break;
                        }
                }
            }
            
            if (m_CurrentValue != m_TargetValue)
            {
                // Blends from the starting value by the parameter's transition amount; for
                // example, a start of 1, a target of 0 and a transition of 0.25 give 0.75.
                m_CurrentValue = (m_TargetValue - m_StartingValue) * inParams.GetTransition(m_Data.ParamID) + m_StartingValue;
            }

            switch (m_Data.Target)
            {
                case RealtimeParamTarget.Volume:
                    {
                        ioSettings.Volume *= m_CurrentValue;
                        break;
                    }
                case RealtimeParamTarget.Pitch:
                    {
                        ioSettings.Pitch *= m_CurrentValue;
                        break;
                    }
                case RealtimeParamTarget.Spatial:
                    {
                        ioSettings.SpatialBlend *= m_CurrentValue;
                        break;
                    }
                case RealtimeParamTarget.Mute:
                    {
                        ioSettings.Mute |= m_CurrentValue >= 1;
                        break;
                    }
                case RealtimeParamTarget.Pause:
                    {
                        ioSettings.Pause |= m_CurrentValue >= 1;
                        break;
                    }
                case RealtimeParamTarget.LowPassFilter:
                    {
                        ioSettings.LowPassFilter += m_CurrentValue;
                        break;
                    }
                case RealtimeParamTarget.TimeScale:
                    {
                        ioSettings.TimeScale *= m_CurrentValue;
                        break;
                    }
            }
        }

        /// <summary>
        /// Clears the data reference and the values so that the pooled monitor holds nothing
        /// between events.
        /// </summary>
        public void Shutdown()
        {
            m_Data = null;
            m_TargetState = 0;
            m_StartingValue = m_CurrentValue = m_TargetValue = 0;
        }
    }
}
