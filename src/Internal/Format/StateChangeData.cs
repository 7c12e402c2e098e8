/*
 * Maps each state of a parameter, by index, to a float target value for one realtime property such
 * as volume or pitch.
 */
using System;
using BeauData;
using UnityEngine;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class StateChangeData : ISerializedObject, ISerializedVersion
    {
        public int ParamID;
        public RealtimeParamTarget Target;
        public float[] Values;

        public float GetTargetValue(int inState)
        {
            // inState indexes Values directly, so it must lie between 0 and Values.Length - 1; for
            // example, state 2 reads Values[2].
            return Values[inState];
        }

        public void CreateDefault()
        {
            ParamID = 0;
            Target = RealtimeParamTarget.Volume;
            Values = new float[0];
        }

        public void CopyFrom(StateChangeData inSource)
        {
            ParamID = inSource.ParamID;
            Target = inSource.Target;
            // Values is cloned so the copy has its own array; the source array must not be null.
            Values = (float[]) inSource.Values.Clone();
        }

        public void Serialize(Serializer ioSerializer)
        {
            ioSerializer.Serialize("paramID", ref ParamID);
            ioSerializer.Enum("target", ref Target);
            ioSerializer.Array("values", ref Values);
        }

        public ushort Version { get { return 1; } }
    }
}
