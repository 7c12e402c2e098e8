using UnityEngine;

namespace Sylenor.Internal
{
    /// <summary>
    /// General audio utilities.
    /// </summary>
    public static class AudioUtils
    {
        /// <summary>
        /// Converts linear value to decibel value.
        /// </summary>
        static public float LinearToDecibel(float inLinear)
        {
            // Zero or negative input would make Log10 give -infinity or NaN, so it is clamped to
            // -144 dB. Example: 0.5 gives about -6.02 dB.
            if (inLinear <= 0)
                return -144; // Fmod minimum.

            return 20 * Mathf.Log10(inLinear);
        }

        /// <summary>
        /// Converts decibal value to linear value.
        /// </summary>
        static public float DecibalToLinear(float inDecibel)
        {
            // Inverse of LinearToDecibel. Example: -6.02 dB gives about 0.5, and -144 or below
            // gives exactly 0.
            if (inDecibel <= -144f)
                return 0; // Fmod minimum.

            return Mathf.Pow(10, inDecibel / 20);
        }
    }
}
