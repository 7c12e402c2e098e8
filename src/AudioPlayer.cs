/*
 * Posts a configured event when its trigger fires, optionally stopping the previous instance first
 * and placing the new one at a transform's position.
 */
using BeauRoutine;
using UnityEngine;

namespace Sylenor
{
    /// <summary>
    /// Component for playing sounds.
    /// </summary>
    [AddComponentMenu("Sylenor/Triggers/Play")]
    public class AudioPlayer : AudioTrigger
    {
        public enum PlaybackMode : int
        {
            Interrupt,
            AllowMultiple
        }

        [SerializeField, Space(10)] private AudioEventID m_Event = AudioEventID.Null;
        [SerializeField] private AudioObject m_Object = null;
        [SerializeField] private PlaybackMode m_Limit = PlaybackMode.AllowMultiple;
        [SerializeField] private Transform m_PositionOverride = null;
        private AudioHandle m_CurrentHandle;

        protected override void Execute()
        {
            if (m_Limit == PlaybackMode.Interrupt)
            {
                // Only the most recent handle is kept, so in Interrupt mode each post stops just
                // the one before it; Stop does nothing if that handle no longer resolves.
                m_CurrentHandle.Stop();
            }
            
            m_CurrentHandle = AudioEngine.PostEvent(m_Event, m_Object);

            if (m_PositionOverride != null)
            {
                // The transform's position is read once, at post time.
                m_CurrentHandle.OverridePosition(m_PositionOverride.position);
            }
        }
    }
}
