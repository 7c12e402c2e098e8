/*
 * Describes a bank resource made of four arrays: samples, buses, events and parameters, stored in
 * binary form after the shared ResourceData fields. GetChildResources flattens the bank into one
 * list for callers that walk every resource. CreateMaster builds the fixed master bank, which
 * holds only the master bus.
 */
using System;
using System.Collections.Generic;
using BeauData;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class BankData : ResourceData
    {
        #region Format

        public const Serializer.Format FORMAT = Serializer.Format.Binary;

        #endregion // Format

        #region Fields

        public SampleData[] Samples;
        public BusData[] Buses;
        public EventData[] Events;
        public ParamData[] Params;

        #endregion // Fields

        /// <summary>
        /// Empty arrays rather than null, so GetChildResources and its foreach loops can run on a
        /// freshly defaulted bank.
        /// </summary>
        public void CreateDefault()
        {
            Samples = new SampleData[0];
            Buses = new BusData[0];
            Events = new EventData[0];
            Params = new ParamData[0];
        }

        #region ISerializedObject

        public override void Serialize(Serializer ioSerializer)
        {
            // The base ResourceData fields go first, then the four arrays.
            base.Serialize(ioSerializer);

            ioSerializer.ObjectArray<BusData>("buses", ref Buses);
            ioSerializer.ObjectArray<EventData>("events", ref Events);
            ioSerializer.ObjectArray<SampleData>("samples", ref Samples);
            ioSerializer.ObjectArray<ParamData>("params", ref Params);
        }

        #endregion // ISerializedObject

        #region ISerializedVersion

        public override ushort Version
        {
            get { return 1;  }
        }

        #endregion // ISerializedVersion

        #region ResourceData

        public override ResourceType ResourceType
        {
            get { return ResourceType.Bank; }
        }

        /// <summary>
        /// Order in the list: base children, then every sample, then each sample's own children,
        /// then the same for buses, events and parameters; all four arrays must be non-null. For a
        /// bank with 2 samples and 1 bus, both samples come before the bus.
        /// </summary>
        public override void GetChildResources(ref List<ResourceData> ioResources)
        {
            base.GetChildResources(ref ioResources);
            ioResources.AddRange(Samples);
            foreach (var sample in Samples)
            {
                sample.GetChildResources(ref ioResources);
            }
            ioResources.AddRange(Buses);
            foreach (var bus in Buses)
            {
                bus.GetChildResources(ref ioResources);
            }
            ioResources.AddRange(Events);
            foreach (var ev in Events)
            {
                ev.GetChildResources(ref ioResources);
            }
            ioResources.AddRange(Params);
            foreach (var param in Params)
            {
                param.GetChildResources(ref ioResources);
            }
        }

        #endregion // ResourceData

        /// <summary>
        /// Creates the master bank.
        /// </summary>
        static public BankData CreateMaster()
        {
            BankData data = new BankData();

            data.Path = Bank.MASTER_BANK_NAME;
            // The ID comes from StringToID applied to the path, so the master bank's ID follows
            // its name.
            data.ID = AudioEngine.StringToID(data.Path);
            data.Samples = new SampleData[0];
            // The master bank holds exactly one bus, the master bus.
            data.Buses = new BusData[] { BusData.CreateMaster() };
            data.Events = new EventData[0];
            data.Params = new ParamData[0];

            return data;
        }
    }
}
