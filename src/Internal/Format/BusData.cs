/*
 * Holds one mixer bus as a serializable resource: volume, pitch and spatial blend, a parent bus
 * ID, optional ducking against a source, and arrays of realtime curves and state changes.
 * Serialize reads data up to version 3 and fills the arrays that older versions lack with empty
 * ones. CopyFrom makes a deep copy of both arrays.
 */
using System;
using BeauData;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class BusData : ResourceData, IComparable<BusData>
    {
        public float Volume = 1;
        public float Pitch = 1;
        public float SpatialBlend = 1;
        /// <summary>
        /// Zero means no parent, as the master bus uses; CreateDefault points new buses at the
        /// master bus.
        /// </summary>
        public int ParentID;

        /// <summary>
        /// Zero means no ducking; the other duck fields are only serialized when this is non-zero.
        /// </summary>
        public int DuckSourceID;
        public float DuckVolume = 1;
        public float DuckTransitionDurationAttack;
        public float DuckTransitionDurationDecay;

        public RealtimeCurveData[] RealtimeCurves;
        public StateChangeData[] StateChanges;

        /// <summary>
        /// Empty arrays are set so CopyFrom, which reads their Length, can run on a default bus.
        /// </summary>
        public void CreateDefault()
        {
            Volume = 1;
            Pitch = 1;
            SpatialBlend = 1;
            ParentID = Bus.MASTER_BUS_ID;
            DuckSourceID = 0;
            DuckVolume = 1;
            DuckTransitionDurationAttack = 0;
            DuckTransitionDurationDecay = 0;
            StateChanges = new StateChangeData[0];
            RealtimeCurves = new RealtimeCurveData[0];
        }

        /// <summary>
        /// Copies the given data.
        /// </summary>
        public void CopyFrom(BusData inSource)
        {
            base.CopyFrom(inSource);

            Volume = inSource.Volume;
            Pitch = inSource.Pitch;
            SpatialBlend = inSource.SpatialBlend;
            ParentID = inSource.ParentID;
            DuckSourceID = inSource.DuckSourceID;
            DuckVolume = inSource.DuckVolume;
            DuckTransitionDurationAttack = inSource.DuckTransitionDurationAttack;
            DuckTransitionDurationDecay = inSource.DuckTransitionDurationDecay;

            // A new StateChangeData per entry gives the copy its own elements; the source arrays
            // must be non-null here.
            StateChanges = new StateChangeData[inSource.StateChanges.Length];
            for (int i = 0; i < StateChanges.Length; ++i)
            {
                StateChangeData state = new StateChangeData();
                state.CopyFrom(inSource.StateChanges[i]);
                StateChanges[i] = state;
            }

            RealtimeCurves = new RealtimeCurveData[inSource.RealtimeCurves.Length];
            for (int i = 0; i < RealtimeCurves.Length; ++i)
            {
                RealtimeCurveData curve = new RealtimeCurveData();
                curve.CopyFrom(inSource.RealtimeCurves[i]);
                RealtimeCurves[i] = curve;
            }
        }

        #region ISerializedObject

        public override void Serialize(Serializer ioSerializer)
        {
            base.Serialize(ioSerializer);

            // The third argument is the default value for each key: 1 for the three multipliers.
            ioSerializer.Serialize("volume", ref Volume, 1);
            ioSerializer.Serialize("pitch", ref Pitch, 1);
            ioSerializer.Serialize("spatialBlend", ref SpatialBlend, 1);

            ioSerializer.Serialize("parentID", ref ParentID, Bus.MASTER_BUS_ID);

            ioSerializer.Serialize("duckSrcId", ref DuckSourceID, 0);
            // When DuckSourceID is zero the duck fields are skipped, so on read they keep their
            // current values, for example DuckVolume 1 from the field initializer.
            if (DuckSourceID != 0)
            {
                ioSerializer.Serialize("duckVolume", ref DuckVolume, 1);
                ioSerializer.Serialize("duckTransitionDurationAttack", ref DuckTransitionDurationAttack);
                ioSerializer.Serialize("duckTransitionDurationDecay", ref DuckTransitionDurationDecay);
            }

            // Data older than version 2 has no state changes, and data older than version 3 has no
            // realtime curves. Those fields are then empty.
            if (ioSerializer.ObjectVersion >= 2)
            {
                ioSerializer.ObjectArray("stateChanges", ref StateChanges);
            }
            else
            {
                StateChanges = new StateChangeData[0];
            }

            if (ioSerializer.ObjectVersion >= 3)
            {
                ioSerializer.ObjectArray("realtimeCurves", ref RealtimeCurves);
            }
            else
            {
                RealtimeCurves = new RealtimeCurveData[0];
            }
        }

        #endregion // ISerializedObject

        #region ISerializedVersion

        public override ushort Version
        {
            // Matches the highest ObjectVersion that Serialize checks.
            get { return 3; }
        }

        #endregion // ISerializedVersion

        #region ResourceData

        public override ResourceType ResourceType {
            get { return ResourceType.Bus; }
        }

        #endregion // ResourceData

        /// <summary>
        /// Returns master bus data.
        /// </summary>
        static public BusData CreateMaster()
        {
            // Duck transition durations stay at 0 from the field defaults, so this matches
            // CreateDefault except for the path, the ID and the zero ParentID.
            BusData data = new BusData();
            data.Path = Bus.MASTER_BUS_NAME;
            data.ID = Bus.MASTER_BUS_ID;
            data.ParentID = 0; // NO PARENT
            data.Volume = 1;
            data.Pitch = 1;
            data.SpatialBlend = 1;
            data.DuckSourceID = 0;
            data.DuckVolume = 1;
            data.StateChanges = new StateChangeData[0];
            data.RealtimeCurves = new RealtimeCurveData[0];

            return data;
        }

        #region IComparable

        /// <summary>
        /// Ordering is left entirely to ResourceData.CompareTo.
        /// </summary>
        public int CompareTo(BusData other)
        {
            return base.CompareTo(other);
        }

        #endregion // IComparable
    }
}
