/*
 * Wraps an integer event id so it serializes in the Unity inspector, converts implicitly from int
 * and compares by the stored value alone. Zero is Null and tests false.
 */
using System;
using UnityEngine;

namespace Sylenor {
    /// <summary>
    /// ID of an audio event.
    /// Can be implicitly compared against integers.
    /// </summary>
    [Serializable]
    public struct AudioEventID : IEquatable<AudioEventID> {
        #region Inspector

        [SerializeField] private int m_ID;

        #endregion // Inspector

        private AudioEventID(int inValue) {
            m_ID = inValue;
        }

        public bool Equals(AudioEventID other) {
            return m_ID.Equals(other.m_ID);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            return obj is AudioEventID && Equals((AudioEventID)obj);
        }

        /// <summary>
        /// Hashes the stored integer to match Equals, so ids with equal values land on the same
        /// dictionary key.
        /// </summary>
        public override int GetHashCode() {
            return m_ID.GetHashCode();
        }

        static public readonly AudioEventID Null = new AudioEventID(0);

        static public implicit operator bool(AudioEventID inHandle) {
            return inHandle.m_ID != 0;
        }

        /// <summary>
        /// Explicit, so reading the raw number needs a cast. AudioEngine casts this way and treats
        /// 0 as no event, returning AudioHandle.Null or false without a lookup.
        /// </summary>
        static public explicit operator int(AudioEventID inHandle) {
            return inHandle.m_ID;
        }

        static public implicit operator AudioEventID(int inValue) {
            return new AudioEventID(inValue);
        }

        static public bool operator==(AudioEventID first, AudioEventID second) {
            return first.m_ID == second.m_ID;
        }

        static public bool operator!=(AudioEventID first, AudioEventID second) {
            return first.m_ID != second.m_ID;
        }
    }
}
