/*
 * Defines resource types and the abstract base for resources that carry a path, an integer ID and
 * comments. Subclasses supply Version and ResourceType, run the base ID step first in Serialize,
 * and sort by Path through CompareTo.
 */
using System;
using System.Collections.Generic;
using BeauData;

namespace Sylenor.Internal
{
    /// <summary>
    /// Resource type.
    /// </summary>
    public enum ResourceType
    {
        Bank,

        // Child Resources
        Bus,
        Sample,

        // Master Resources
        Event,
        Param,
    }
}

namespace Sylenor.Internal.Format
{
    /// <summary>
    /// Resource that is referenced by other resources.
    /// </summary>
    public abstract class ResourceData : ISerializedObject, ISerializedVersion, IComparable<ResourceData>
    {
        public string Path;
        public int ID;
        public string Comments;
        
        #region ISerializedVersion

        public abstract ushort Version
        {
            get;
        }

        #endregion // ISerializedVersion

        /// <summary>
        /// Reads/Writes data.
        /// </summary>
        public virtual void Serialize(Serializer ioSerializer)
        {
            // Only the ID is written here; subclasses call this first and then add their own
            // fields.
            ioSerializer.Serialize("id", ref ID);
        }

        /// <summary>
        /// Copies data from a source.
        /// </summary>
        public void CopyFrom(ResourceData inSource)
        {
            Path = inSource.Path;
            ID = inSource.ID;
            Comments = inSource.Comments;
        }

        public virtual void GetChildResources(ref List<ResourceData> ioResources) { }

        #region IComparable<T>

        public int CompareTo(ResourceData other)
        {
            // Ordering uses culture-sensitive string.CompareTo on Path, so neither this Path nor
            // other may be null.
            return Path.CompareTo(other.Path);
        }

        #endregion // IComparable<T>

        #region Types

        public abstract ResourceType ResourceType
        {
            get;
        }

        #endregion // Types
    }
}
