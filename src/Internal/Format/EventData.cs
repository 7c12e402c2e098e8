/*
 * Holds one playable event as a serializable resource: its bus, looping and preload flags, spatial
 * settings, a voice limit, a list of variants, and optional state changes and realtime curves. Two
 * CreateDefault overloads build either an editable default event or a system event bound to a bus.
 * CopyFrom deep-copies every array, and Serialize reads data up to version 3.
 */
using System;
using BeauData;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class EventData : ResourceData, IComparable<EventData>
    {
        #region Fields

        public int BusId;
        public bool Loop;
        public bool Preload = true;
        /// <summary>
        /// A struct, so assignment copies all its values, including its Distance range.
        /// </summary>
        public SpatialSettings Spatial;

        /// <summary>
        /// Starts at -1 for a new event; neither CreateDefault overload changes it.
        /// </summary>
        public int MaxVoices = -1;

        public EventVariantData[] Variants;

        public RealtimeCurveData[] RealtimeCurves;
        public StateChangeData[] StateChanges;

        #endregion // Fields

        /// <summary>
        /// Every default event gets one default variant, so Variants is never empty after this
        /// call.
        /// </summary>
        public void CreateDefault()
        {
            BusId = Bus.MASTER_BUS_ID;
            Loop = false;
            Preload = true;

            EventVariantData variant = new EventVariantData();
            variant.CreateDefault();
            Variants = new EventVariantData[] { variant };

            RealtimeCurves = new RealtimeCurveData[0];
            StateChanges = new StateChangeData[0];

            // Spatial is a field of struct type, so this call updates it in place.
            Spatial.CreateDefault();
        }

        /// <summary>
        /// Generates a systemic action callback for the given bus.
        /// </summary>
        public void CreateDefault(BusData inBusData, bool inbLooping)
        {
            Path = "evt-sys://" + inBusData.ID.ToString();
            if (inbLooping)
            {
                Path += "-Loop";
            }
            ID = AudioEngine.StringToID(Path);
            BusId = inBusData.ID;
            Loop = inbLooping;
            // Unlike the other overload, this event is not preloaded.
            Preload = false;

            EventVariantData variant = new EventVariantData();
            variant.CreateDefault();
            Variants = new EventVariantData[] { variant };

            RealtimeCurves = new RealtimeCurveData[0];
            StateChanges = new StateChangeData[0];

            Spatial.CreateDefault();
        }

        /// <summary>
        /// Copies the given data.
        /// </summary>
        public void CopyFrom(EventData inSource)
        {
            base.CopyFrom(inSource);

            BusId = inSource.BusId;
            Loop = inSource.Loop;
            Spatial = inSource.Spatial;
            Preload = inSource.Preload;
            MaxVoices = inSource.MaxVoices;

            // Variants must be non-null in the source; each one is copied into a fresh object.
            Variants = new EventVariantData[inSource.Variants.Length];
            for (int i = 0; i < Variants.Length; ++i)
            {
                EventVariantData variant = new EventVariantData();
                variant.CopyFrom(inSource.Variants[i]);
                Variants[i] = variant;
            }

            // Unlike BusData.CopyFrom, a null array in the source stays null in the copy instead
            // of being read.
            if (inSource.StateChanges != null)
            {
                StateChanges = new StateChangeData[inSource.StateChanges.Length];
                for (int i = 0; i < StateChanges.Length; ++i)
                {
                    StateChangeData state = new StateChangeData();
                    state.CopyFrom(inSource.StateChanges[i]);
                    StateChanges[i] = state;
                }
            }
            else
            {
                StateChanges = null;
            }

            if (inSource.RealtimeCurves != null)
            {
                RealtimeCurves = new RealtimeCurveData[inSource.RealtimeCurves.Length];
                for (int i = 0; i < RealtimeCurves.Length; ++i)
                {
                    RealtimeCurveData state = new RealtimeCurveData();
                    state.CopyFrom(inSource.RealtimeCurves[i]);
                    RealtimeCurves[i] = state;
                }
            }
            else
            {
                RealtimeCurves = null;
            }
        }

        #region ISerializedObject

        public override void Serialize(Serializer ioSerializer)
        {
            base.Serialize(ioSerializer);

            ioSerializer.Serialize("busId", ref BusId);
            ioSerializer.Serialize("loop", ref Loop, false);
            ioSerializer.Object("spatial", ref Spatial);
            ioSerializer.Serialize("preload", ref Preload, true);
            ioSerializer.ObjectArray("variants", ref Variants);
            ioSerializer.Serialize("maxVoices", ref MaxVoices);

            // Data older than version 2 or 3 skips these keys, so on read the arrays keep what
            // they held before, which is null on a freshly constructed object.
            if (ioSerializer.ObjectVersion >= 2)
            {
                ioSerializer.ObjectArray("stateChanges", ref StateChanges);
            }

            if (ioSerializer.ObjectVersion >= 3)
            {
                ioSerializer.ObjectArray("realtimeCurves", ref RealtimeCurves);
            }
        }

        #endregion // ISerializedObject


        #region IComparable

        public int CompareTo(EventData other)
        {
            return base.CompareTo(other);
        }

        #endregion // IComparable

        #region ISerializedVersion

        public override ushort Version
        {
            get { return 3; }
        }

        #endregion // ISerializedVersion

        #region ResourceData

        public override ResourceType ResourceType
        {
            get { return ResourceType.Event; }
        }

        #endregion // ResourceData
    }
}
