/*
 * Base component that maps one Unity lifecycle or physics callback, chosen in the inspector, to a
 * single Execute call in a subclass. Every callback goes to TryTrigger, which ignores events other
 * than the configured one. Trigger then enforces play-once mode. If the engine is not initialized
 * or is still loading, it defers Execute to a coroutine that waits for both.
 */
using System.Collections;
using BeauRoutine;
using UnityEngine;

namespace Sylenor
{
    /// <summary>
    /// Base class for playing audio.
    /// </summary>
    public abstract class AudioTrigger : MonoBehaviour
    {
        public enum EventType
        {
            Awake,
            Start,
            OnEnable,
            TriggerEnter,
            TriggerEnter2D,
            TriggerExit,
            TriggerExit2D,
            CollisionEnter,
            CollisionEnter2D,
            CollisionExit,
            CollisionExit2D
        }

        public enum EventMode
        {
            PlayOnce,
            PlayMultiple
        }

        [SerializeField] protected EventType m_EventType = EventType.Awake;
        [SerializeField] protected EventMode m_Mode;

        /// <summary>
        /// Not serialized, so each instance starts able to play; PlayOnce clears it for good on
        /// that instance.
        /// </summary>
        [System.NonSerialized] private bool m_CanPlay = true;
        private Routine m_PlayRoutine;

        #region Events

        private void Awake()
        {
            TryTrigger(EventType.Awake);
        }

        private void Start()
        {
            TryTrigger(EventType.Start);
        }

        private void OnEnable()
        {
            TryTrigger(EventType.OnEnable);
        }

        #region Callbacks

        private void OnTriggerEnter(Collider other)
        {
            TryTrigger(EventType.TriggerEnter);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            TryTrigger(EventType.TriggerEnter2D);
        }

        private void OnTriggerExit(Collider other)
        {
            TryTrigger(EventType.TriggerExit);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            TryTrigger(EventType.TriggerExit2D);
        }

        private void OnCollisionEnter(Collision other)
        {
            TryTrigger(EventType.CollisionEnter);
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            TryTrigger(EventType.CollisionEnter2D);
        }

        private void OnCollisionExit(Collision other)
        {
            TryTrigger(EventType.CollisionExit);
        }

        private void OnCollisionExit2D(Collision2D other)
        {
            TryTrigger(EventType.CollisionExit2D);
        }

        #endregion // Callbacks

        #endregion // Events

        #region Triggers

        // plays the sound if the trigger matches
        private void TryTrigger(EventType inEvent)
        {
            if (inEvent != m_EventType)
                return;

            Trigger();
        }

        private IEnumerator WaitToTrigger()
        {
            // Yielding null waits one frame between checks.
            while (!AudioEngine.IsInitialized())
            {
                yield return null;
            }

            yield return AudioEngine.WaitToFinishLoading(false);

            Execute();
        }

        // calls the play trigger
        public void Trigger()
        {
            if (!m_CanPlay)
                return;

            // Cleared before any deferral, so a PlayOnce trigger that fires again while waiting
            // for the engine is already blocked and cannot queue a second play.
            if (m_Mode == EventMode.PlayOnce)
                m_CanPlay = false;

            if (!AudioEngine.IsInitialized() || AudioEngine.IsLoading())
            {
                // Replace stops any routine already held in this slot before starting the new one,
                // so repeated triggers during loading in PlayMultiple mode collapse into a single
                // deferred Execute.
                m_PlayRoutine.Replace(this, WaitToTrigger());
                return;
            }

            Execute();
        }

        #endregion // Triggers

        // Executes the trigger.
        abstract protected void Execute();
    }
}
