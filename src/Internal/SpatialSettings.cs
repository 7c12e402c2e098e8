/*
 * Holds 3D sound settings for an event and copies them onto a Unity AudioSource. When serialized,
 * most fields are stored only if spatial audio is enabled.
 */
using System;
using UnityEngine;
using BeauData;

namespace Sylenor.Internal
{
    [Serializable]
    public struct SpatialSettings : ISerializedObject
    {
        public bool Enabled;
        public RangeF Distance;
        public AudioRolloffMode RolloffMode;
        public bool Spatialize;
        public float DopplerLevel;
        public float Spread;
        public bool FollowObject;

        /// <summary>
        /// Defaults: disabled, distance 1 to 200 with logarithmic rolloff, Doppler level 1, no
        /// spread, and following the object.
        /// </summary>
        public void CreateDefault()
        {
            Enabled = false;
            Distance = new RangeF()
            {
                Min = 1,
                Max = 200
            };
            RolloffMode = AudioRolloffMode.Logarithmic;
            Spatialize = false;
            FollowObject = true;
            DopplerLevel = 1;
            Spread = 0;
        }

        public void Serialize(Serializer ioSerializer)
        {
            ioSerializer.Serialize("enabled", ref Enabled);
            // When Enabled is false, no other field but spatialize is read, so those fields keep
            // whatever values they already held.
            if (Enabled)
            {
                ioSerializer.Object("distance", ref Distance);
                ioSerializer.Enum("rolloffMode", ref RolloffMode);
                ioSerializer.Serialize("spatialize", ref Spatialize, false);
                ioSerializer.Serialize("dopplerLevel", ref DopplerLevel);
                ioSerializer.Serialize("spread", ref Spread);
                // Uses false as the default value, unlike CreateDefault, which sets FollowObject
                // to true.
                ioSerializer.Serialize("followObject", ref FollowObject, false);
            }
            else
            {
                ioSerializer.Serialize("spatialize", ref Spatialize, false);
            }
        }

        /// <summary>
        /// Spatialize is copied in every case; distance, rolloff, Doppler level and spread reach
        /// the source only when Enabled is true, and otherwise the source keeps its earlier values.
        /// </summary>
        public void Apply(AudioSource inSource)
        {
            inSource.spatialize = Spatialize;
            if (Enabled)
            {
                inSource.minDistance = Distance.Min;
                inSource.maxDistance = Distance.Max;
                inSource.rolloffMode = RolloffMode;
                inSource.dopplerLevel = DopplerLevel;
                inSource.spread = Spread;
            }
        }
    }
}
