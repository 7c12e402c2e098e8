/*
 * Converts a Unity AnimationCurve into an array of private keyframe records that BeauData can
 * serialize, and rebuilds an AnimationCurve from them. Build one from a Unity curve, or
 * deserialize into a blank one, before calling GenerateCurve, which reads the array.
 */
using System;
using UnityEngine;
using BeauData;

namespace Sylenor.Internal
{
    public class SerializedAudioCurve : ISerializedObject
    {
        /// <summary>
        /// Null after the parameterless constructor until Serialize fills it; GenerateCurve reads
        /// its Length.
        /// </summary>
        private Keyframe[] m_Keyframes;

        /// <summary>
        /// Mirrors the fields of a Unity keyframe under named serialized keys.
        /// </summary>
        private struct Keyframe : ISerializedObject
        {
            public float Time;
            public float Value;
            public float InTangent;
            public float OutTangent;
            public int TangentMode;

            public void CopyFrom(UnityEngine.Keyframe inUnityKeyframe)
            {
                Time = inUnityKeyframe.time;
                Value = inUnityKeyframe.value;
                InTangent = inUnityKeyframe.inTangent;
                OutTangent = inUnityKeyframe.outTangent;
            }

            public void CopyTo(ref UnityEngine.Keyframe ioUnityKeyframe)
            {
                ioUnityKeyframe.time = Time;
                ioUnityKeyframe.value = Value;
                ioUnityKeyframe.inTangent = InTangent;
                ioUnityKeyframe.outTangent = OutTangent;
            }

            public void Serialize(Serializer ioSerializer)
            {
                ioSerializer.Serialize("time", ref Time);
                ioSerializer.Serialize("value", ref Value);
                ioSerializer.Serialize("inTangent", ref InTangent);
                ioSerializer.Serialize("outTangent", ref OutTangent);
                ioSerializer.Serialize("tangentMode", ref TangentMode);
            }
        }

        /// <summary>
        /// Serializes the object.
        /// </summary>
        public void Serialize(Serializer ioSerializer)
        {
            ioSerializer.ObjectArray("keyframes", ref m_Keyframes);
        }

        /// <summary>
        /// Constructs a new blank animation curve.
        /// </summary>
        public SerializedAudioCurve()
        {
            // Left null so that a deserializing read can supply the array.
            m_Keyframes = null;
        }

        /// <summary>
        /// Constructs a new animation curve from the given Unity animation curve object.
        /// </summary>
        public SerializedAudioCurve(UnityEngine.AnimationCurve inUnityCurve)
        {
            var keyframes = inUnityCurve.keys;
            m_Keyframes = new Keyframe[keyframes.Length];
            for(int i = 0; i < m_Keyframes.Length; ++i)
            {
                // Keyframe is a struct, so calling CopyFrom on the array element writes into the
                // array; calling it on a local copy would leave the array unchanged.
                m_Keyframes[i].CopyFrom(keyframes[i]);
            }
        }

        /// <summary>
        /// Generates an AnimationCurve object from this object.
        /// </summary>
        public AnimationCurve GenerateCurve()
        {
            var mappedKeyframes = new UnityEngine.Keyframe[m_Keyframes.Length];
            for(int i = 0; i < mappedKeyframes.Length; ++i)
            {
                // Passing the element by ref writes straight into the new Unity keyframe array.
                m_Keyframes[i].CopyTo(ref mappedKeyframes[i]);
            }

            // An empty keyframe array gives a curve with no keys.
            return new UnityEngine.AnimationCurve(mappedKeyframes);
        }
    }
}
