using UnityEngine;

namespace Sylenor
{
    /// <summary>
    /// Component which can post events.
    /// </summary>
    [DisallowMultipleComponent, AddComponentMenu("Sylenor/Audio Object")]
    public class AudioObject : MonoBehaviour
    {
        [SerializeField] private AudioBusID m_BusOverride = AudioBusID.Null;

        /// <summary>
        /// Each instance boxes its own copy of RuntimeSettings.Default, a struct, so a change to one
        /// object's voice stays with that object.
        /// </summary>
        public readonly IAudioVoice Voice = Internal.RuntimeSettings.Default;

        [System.NonSerialized]
        private Transform m_CachedTransform;
        private IAudioParamSet m_Params;

        public Transform CachedTransform
        {
            get
            {
                // A Unity null check, so it also re-caches after the cached transform is
                // destroyed. It covers access before Awake.
                if (m_CachedTransform == null)
                    m_CachedTransform = transform;

                return m_CachedTransform;
            }
        }

        public IAudioParamSet Params
        {
            get
            {
                if (m_Params == null)
                {
                    // Created lazily with whatever manager exists at first access. Later changes
                    // of manager do not rebind it.
                    m_Params = new Sylenor.Internal.AudioParamSet(Sylenor.Internal.AudioMgr.Get(), this);
                }
                return m_Params;
            }
        }

        // change the bus override
        public AudioBusID BusOverride
        {
            get { return m_BusOverride; }
            set { m_BusOverride = value; }
        }

        private void Awake()
        {
            m_CachedTransform = transform;
        }

        // Posts an event to the internal pool.
        public AudioHandle PostEvent(string inEventName)
        {
            return AudioEngine.PostEvent(inEventName, this);
        }

        // Posts an event to the internal pool.
        public AudioHandle PostEvent(int inEventID)
        {
            return AudioEngine.PostEvent(inEventID, this);
        }

        // Posts an event to the internal pool.
        public AudioHandle PostEvent(AudioEventID inEventID)
        {
            return AudioEngine.PostEvent(inEventID, this);
        }

        // Triggered via animator.
        private void PostEventFromAnimator(string inEventName)
        {
            AudioEngine.PostEvent(inEventName, this);
        }

        // Stops all events associated with this object.
        public void StopAll()
        {
            AudioEngine.StopAll(this);
        }

        #region Search

        static public AudioObject Find(GameObject inGameObject)
        {
            return inGameObject.GetComponent<AudioObject>();
        }

        static public AudioObject Find(MonoBehaviour inBehaviour)
        {
            return inBehaviour.GetComponent<AudioObject>();
        }

        static public AudioObject Require(GameObject inGameObject)
        {
            // A Unity null check. It adds the component only when none exists, which
            // DisallowMultipleComponent also requires.
            AudioObject obj = inGameObject.GetComponent<AudioObject>();
            if (obj == null)
                obj = inGameObject.AddComponent<AudioObject>();
            return obj;
        }

        static public AudioObject Require(MonoBehaviour inBehaviour)
        {
            AudioObject obj = inBehaviour.GetComponent<AudioObject>();
            if (obj == null)
                obj = inBehaviour.gameObject.AddComponent<AudioObject>();
            return obj;
        }

        #endregion // Search
    }
}
