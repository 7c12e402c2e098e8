/*
 * Holds one serializable action: its type, a delay, and two open-ended parameter arrays of ints
 * and floats, all written and read under fixed keys at version 1.
 */
using System;
using BeauData;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class ActionData : ISerializedObject, ISerializedVersion
    {
        #region Type

        public ActionType Type;
        public float Delay;
        public int[] IntParams;
        public float[] FloatParams;

        #endregion // Type

        public void CopyFrom(ActionData inSource)
        {
            Type = inSource.Type;
            Delay = inSource.Delay;
            // Clone gives the copy its own arrays, so later edits to either object's parameters do
            // not reach the other; both source arrays must be non-null, or Clone cannot be called.
            IntParams = (int[]) inSource.IntParams.Clone();
            FloatParams = (float[]) inSource.FloatParams.Clone();
        }

        #region ISerializedObject

        public void Serialize(Serializer ioSerializer)
        {
            ioSerializer.Enum("type", ref Type);
            ioSerializer.Serialize("delay", ref Delay);
            ioSerializer.Array("ints", ref IntParams);
            ioSerializer.Array("floats", ref FloatParams);
        }

        #endregion // ISerializedObject

        #region ISerializedVersion

        public ushort Version
        {
            get { return 1; }
        }

        #endregion // ISerializedVersion
    }
}
