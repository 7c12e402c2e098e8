/*
 * Wraps an integer bus id so it serializes in the Unity inspector, converts implicitly from int
 * and tests as a bool. Zero is the empty id: Null holds it, and the bool conversion returns false
 * for it. Equality, hashing and both operators look only at the stored integer.
 */
using System;
using UnityEngine;

namespace Sylenor {
    /// <summary>
    /// ID of an audio bus.
    /// Can be implicitly compared against integers.
    /// </summary>
    [Serializable]
    public struct AudioBusID : IEquatable<AudioBusID> {
        #region Inspector

        [SerializeField] private int m_ID;

        #endregion // Inspector

        private AudioBusID(int inValue) {
            m_ID = inValue;
        }

        public bool Equals(AudioBusID other) {
            return m_ID.Equals(other.m_ID);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            // A boxed int never matches here, even with the same value, because only a boxed
            // AudioBusID passes the type test.
            return obj is AudioBusID && Equals((AudioBusID)obj);
        }

        public override int GetHashCode() {
            return m_ID.GetHashCode();
        }

        static public readonly AudioBusID Null = new AudioBusID(0);

        static public implicit operator bool(AudioBusID inHandle) {
            return inHandle.m_ID != 0;
        }

        static public explicit operator int(AudioBusID inHandle) {
            return inHandle.m_ID;
        }

        /// <summary>
        /// Because this is implicit, a check such as id == 5 turns 5 into an AudioBusID and then
        /// uses operator==.
        /// </summary>
        static public implicit operator AudioBusID(int inValue) {
            return new AudioBusID(inValue);
        }

        static public bool operator==(AudioBusID first, AudioBusID second) {
            return first.m_ID == second.m_ID;
        }

        static public bool operator!=(AudioBusID first, AudioBusID second) {
            return first.m_ID != second.m_ID;
        }
    }
}
