/*
 * Lists the properties a parameter can drive and stores one binding of a parameter ID, a target
 * property and an AnimationCurve. The curve always goes through SerializedAudioCurve, both when
 * serializing and when copying.
 */
using System;
using BeauData;

namespace Sylenor.Internal
{
    public enum RealtimeParamTarget
    {
        Volume,
        Pitch,
        Mute,
        Pause,
        LowPassFilter,
        TimeScale,
        Spatial
    }
}

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class RealtimeCurveData : ISerializedObject, ISerializedVersion
    {
        public int ParamID;
        public RealtimeParamTarget Target;
        public UnityEngine.AnimationCurve Curve;

        public void CreateDefault()
        {
            ParamID = 0;
            Target = RealtimeParamTarget.Volume;
            // AnimationCurve.Linear(0, 1, 1, 1) gives a flat curve at value 1 between times 0 and
            // 1.
            Curve = UnityEngine.AnimationCurve.Linear(0, 1, 1, 1);
        }

        public void CopyFrom(RealtimeCurveData inSource)
        {
            ParamID = inSource.ParamID;
            Target = inSource.Target;
            // The copy gets a curve rebuilt by GenerateCurve rather than the source's curve
            // reference.
            Curve = new SerializedAudioCurve(inSource.Curve).GenerateCurve();
        }

        public void Serialize(Serializer ioSerializer)
        {
            ioSerializer.Serialize("paramID", ref ParamID);
            ioSerializer.Enum("target", ref Target);

            // On read, an empty SerializedAudioCurve is filled and then turned into Curve; on
            // write, one is built from Curve first.
            if (ioSerializer.IsReading)
            {
                SerializedAudioCurve serializedCurve = new SerializedAudioCurve();
                ioSerializer.Object("curve", ref serializedCurve);
                Curve = serializedCurve.GenerateCurve();
            }
            else
            {
                SerializedAudioCurve serializedCurve = new SerializedAudioCurve(Curve);
                ioSerializer.Object("curve", ref serializedCurve);
            }
        }

        public ushort Version { get { return 1; } }
    }
}
