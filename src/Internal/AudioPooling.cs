/*
 * Pre-allocates event instances and audio tracks, recycles them through free lists, and grows the
 * pool instead of failing when a list runs dry. Each slot index owns one EventInstance for the
 * pool's lifetime. Handles encode that index plus an 8-bit counter, which lets the indexer reject
 * handles to a slot that has since been reused. Tracks are separate TrackInstance objects, each
 * wrapping an inactive AudioSource under the manager; one is created per slot, and they are handed
 * out in groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sylenor.Internal {
    /// <summary>
    /// Internal audio pooling.
    /// </summary>
    public sealed class AudioPooling {
        #region ID Layout

        public const uint INDEX_MASK = 0x00FFFFFF; // bottom 24 bits.
        public const uint COUNTER_MASK = 0xFF000000; // top 8 bits.

        public const byte COUNTER_SHIFT = 24;
        public const byte COUNTER_MAX = 0xFF;

        static public uint GenerateID(uint inIndex, uint inCounter) {
            // & binds tighter than |, so the index and the shifted counter are masked separately.
            // For example, index 5 with counter 3 gives 0x03000005, and counter 0x1FF keeps only
            // 0xFF in the top byte.
            return inIndex & INDEX_MASK | (inCounter << COUNTER_SHIFT) & COUNTER_MASK;
        }
        
        #endregion // ID Layout

        private AudioMgr m_Manager;

        private EventInstance[] m_Players = new EventInstance[0];
        private List<EventInstance> m_FreeInstances = new List<EventInstance>();
        private List<TrackInstance> m_FreeTracks = new List<TrackInstance>();

        public AudioPooling(AudioMgr inManager, int inStartingCapacity) {
            m_Manager = inManager;
            SetCapacity(inStartingCapacity);
        }

        public EventInstance this[AudioHandle inHandle] {
            get {
                uint fullID = (uint) inHandle;
                // A zero handle means no instance and returns null. Otherwise the low 24 bits
                // select the slot, and HasHandle rejects a handle that the slot no longer holds.
                if (fullID == 0) {
                    return null;
                }

                EventInstance player = m_Players[fullID & INDEX_MASK];
                if (!player.HasHandle(inHandle)) {
                    return null;
                }

                return player;
            }
        }

        /// <summary>
        /// Sets the pool capacity.
        /// </summary>
        public void SetCapacity(int inDesiredAmount) {
            int curSize = m_Players.Length;
            // The pool only grows; requests at or below the current size do nothing.
            if (curSize >= inDesiredAmount) {
                return;
            }

            // Every index must fit in the 24-bit field, so at most 16,777,215 slots are allowed.
            if (inDesiredAmount > INDEX_MASK) {
                throw new IndexOutOfRangeException("AudioPlayer limit exceeded.");
            }

            Array.Resize(ref m_Players, inDesiredAmount);
            m_FreeInstances.Capacity = inDesiredAmount;
            m_FreeTracks.Capacity = inDesiredAmount;

            // Each new slot gets its own index-bound instance and one fresh track, which keeps
            // total tracks equal to total slots. Existing free-list entries are kept.
            for (int i = curSize; i < inDesiredAmount; ++i) {
                EventInstance desc = CreateInstance((uint) i);
                m_Players[i] = desc;
                m_FreeInstances.Add(desc);

                m_FreeTracks.Add(CreateTrack());
            }
        }

        #region Instance Creation

        private AudioSource CreateSource() {
            // Sources start inactive, named as unused, parented to the manager and never playing
            // on awake. The low-pass filter is added, disabled, only when effects are supported.
            GameObject sourceObject = new GameObject("[UNUSED]");
            sourceObject.SetActive(false);
            sourceObject.transform.SetParent(m_Manager.gameObject.transform);
            AudioSource source = sourceObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            if (m_Manager.RuntimeSettings.SupportsEffects) {
                sourceObject.AddComponent<AudioLowPassFilter>().enabled = false;
            }
            return source;
        }

        private EventInstance CreateInstance(uint inIndex) {
            return new EventInstance(m_Manager, inIndex);
        }

        private TrackInstance CreateTrack() {
            return new TrackInstance(m_Manager, CreateSource());
        }

        #endregion // Instance Creation

        #region Requests

        /// <summary>
        /// Requests a new event instance.
        /// </summary>
        public EventInstance RequestInstance() {
            if (m_FreeInstances.Count == 0) {
                // An empty free list grows the pool by exactly one slot, which also adds one
                // track.
                SetCapacity(m_Players.Length + 1);
            }

            // Free instances are taken from the end of the list, so the most recently released one
            // is reused first.
            int last = m_FreeInstances.Count - 1;
            var desc = m_FreeInstances[last];
            m_FreeInstances.RemoveAt(last);
            return desc;
        }

        /// <summary>
        /// Releases an EventInstance.
        /// </summary>
        public void ReleaseInstance(EventInstance inPlayer) {
            // No check is made for duplicates or for instances the pool did not create.
            m_FreeInstances.Add(inPlayer);
        }

        /// <summary>
        /// Requests tracks.
        /// </summary>
        public void RequestTracks(ref List<TrackInstance> ioSources, int inCount) {
            if (m_FreeTracks.Count < inCount) {
                // Grows by the shortfall. For example, with 10 slots, 2 free tracks and a request
                // for 5, capacity becomes 13, which adds 3 tracks and 3 event instances.
                SetCapacity(m_Players.Length + inCount - m_FreeTracks.Count);
            }

            int last = m_FreeTracks.Count - 1;
            for (int i = 0; i < inCount; i++) {
                // Tracks are appended to the caller's list without replacing its contents, taken
                // newest-first from the end of the free list, and then that tail is removed.
                ioSources.Add(m_FreeTracks[last - i]);
            }

            m_FreeTracks.RemoveRange(m_FreeTracks.Count - inCount, inCount);
        }

        /// <summary>
        /// Releases tracks.
        /// </summary>
        public void ReleaseTracks(ref List<TrackInstance> ioSources) {
            // All of the caller's tracks return to the free list, and the caller's list is
            // emptied.
            m_FreeTracks.AddRange(ioSources);
            ioSources.Clear();
        }

        #endregion // Requests
    }
}
