// A small replacement, written for this project, for the tween part of the routine library the
// code uses.
using System;
using System.Collections;
using UnityEngine;

namespace BeauRoutine
{
    public enum Curve
    {
        Linear,
        QuadOut
    }

    static public class TweenUtil
    {
        static public float Evaluate(Curve inCurve, float inPercent)
        {
            if (inCurve == Curve.QuadOut)
                return 1 - (1 - inPercent) * (1 - inPercent);
            return inPercent;
        }
    }

    public interface ITweenData
    {
        void OnTweenStart();
        void ApplyTween(float inPercent);
        void OnTweenEnd();
    }

    /// <summary>
    /// Applies eased progress to its data each frame, growing by the frame's delta over the
    /// duration; at 1 it applies 1, ends the data and ends.
    /// </summary>
    public sealed class Tween : IEnumerator, IDisposable
    {
        private ITweenData m_Data;
        private float m_Duration;
        private Curve m_Curve = Curve.Linear;
        private bool m_RevertOnCancel;
        private float m_Progress;
        private bool m_Started;
        private bool m_Ended;

        static public Tween Create(ITweenData inData, float inDuration)
        {
            return new Tween() { m_Data = inData, m_Duration = inDuration };
        }

        public Tween Ease(Curve inCurve)
        {
            m_Curve = inCurve;
            return this;
        }

        public Tween RevertOnCancel(bool inbRevert)
        {
            m_RevertOnCancel = inbRevert;
            return this;
        }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            if (m_Ended)
                return false;

            if (!m_Started)
            {
                m_Started = true;
                m_Data.OnTweenStart();
            }

            m_Progress = m_Duration > 0 ? m_Progress + Time.deltaTime / m_Duration : 1;
            if (m_Progress >= 1)
            {
                m_Ended = true;
                m_Data.ApplyTween(1);
                m_Data.OnTweenEnd();
                return false;
            }

            m_Data.ApplyTween(TweenUtil.Evaluate(m_Curve, m_Progress));
            return true;
        }

        /// <summary>
        /// Stopped before its end with RevertOnCancel set, it goes back to the start.
        /// </summary>
        public void Dispose()
        {
            if (m_Started && !m_Ended && m_RevertOnCancel)
                m_Data.ApplyTween(0);
            m_Ended = true;
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }
    }
}
