/*
 * Describes a sample resource: its lookup path, source GUID, base volume, and whether it comes
 * from streaming assets and loads compressed. CopyFrom and Serialize each run the ResourceData
 * step first and then handle the sample's own fields.
 */
using System;
using BeauData;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class SampleData : ResourceData, IComparable<SampleData>
    {
        /// <summary>
        /// Local resource path - used for resource lookup.
        /// </summary>
        public string ResourcePath = string.Empty;
        /// <summary>
        /// This is serialized only when StreamingAssets is set; otherwise a read leaves it at its
        /// current value, which is true for a new instance.
        /// </summary>
        public bool LoadCompressed = true;

        /// <summary>
        /// GUID of source sound data file.
        /// </summary>
        public string ResourceGUID = string.Empty;

        /// <summary>
        /// Base volume offset of the resource.
        /// </summary>
        public float Volume = 1;

        /// <summary>
        /// Stub/use streaming assets data.
        /// </summary>
        public bool StreamingAssets;

        public void CopyFrom(SampleData inSource)
        {
            base.CopyFrom(inSource);

            ResourcePath = inSource.ResourcePath;
            ResourceGUID = inSource.ResourceGUID;
            StreamingAssets = inSource.StreamingAssets;
            LoadCompressed = inSource.LoadCompressed;
            Volume = inSource.Volume;
        }

        public override void Serialize(Serializer ioSerializer)
        {
            base.Serialize(ioSerializer);
            ioSerializer.Serialize("resourcePath", ref ResourcePath);
            // StreamingAssets has to be handled before the loadCompressed check, because on read
            // that branch depends on the value just loaded.
            ioSerializer.Serialize("streamingAssets", ref StreamingAssets, false);
            if (StreamingAssets)
                ioSerializer.Serialize("loadCompressed", ref LoadCompressed, true);
            ioSerializer.Serialize("volume", ref Volume, 1);
        }

        public int CompareTo(SampleData other)
        {
            return base.CompareTo(other);
        }

        public override ushort Version { get { return 1; } }
        public override ResourceType ResourceType { get { return ResourceType.Sample; } }
    }
}
