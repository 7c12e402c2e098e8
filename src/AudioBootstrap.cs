using UnityEngine;

namespace Sylenor
{
    /// <summary>
    /// Component for initializing the Audio Engine on awake.
    /// </summary>
    [AddComponentMenu("Sylenor/Bootstrap")]
    public class AudioBootstrap : MonoBehaviour
    {
        [SerializeField] private AudioEngineSettings m_Settings = null;

        /// <summary>
        /// Runs in Awake so the engine starts before other components Start. Triggers that fire
        /// earlier wait through AudioTrigger until initialization is done.
        /// </summary>
        protected virtual void Awake()
        {
            AudioEngine.Initialize(m_Settings);
        }
    }
}
