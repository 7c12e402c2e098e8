/*
 * Registers this object's transform with the audio manager as a listener while the component is
 * enabled and removes it when disabled, skipping both steps if no manager exists.
 */
using UnityEngine;

namespace Sylenor
{
    /// <summary>
    /// Component for marking an audio listener.
    /// </summary>
    [DisallowMultipleComponent, AddComponentMenu("Sylenor/Audio Listener")]
    public class AudioObjectListener : MonoBehaviour
    {
        private void OnEnable()
        {
            if (Internal.AudioMgr.Exists())
            {
                Internal.AudioMgr.Get().RegisterListener(transform);
            }
        }

        private void OnDisable()
        {
            if (Internal.AudioMgr.Exists())
            {
                Internal.AudioMgr.Get().DeregisterListener(transform);
            }
        }
    }
}
