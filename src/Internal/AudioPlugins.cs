/*
 * Reports the fixed audio capabilities the engine assumes: OGG as the sample format, effect
 * support enabled, and a mapping from file extensions to Unity AudioType values.
 */
using UnityEngine;

namespace Sylenor.Internal {
    /// <summary>
    /// Audio plugin loader.
    /// </summary>
    static public class AudioPlugins {
        #region Plugin Init

        // Returns supported format.
        private static string Sylenor_GetSupportedFormat() {
            return "ogg";
        }

        #endregion // Plugin Init

        static public string GetSampleExtension() {
            return Sylenor_GetSupportedFormat();
        }

        static public bool SupportsEffects() {
            return true;
        }

        static public AudioType AudioTypeForExtension(string inExt) {
            // Matching is exact and case-sensitive with no leading dot; anything other than "ogg"
            // or "mp3" yields UNKNOWN.
            switch(inExt) {
                case "ogg": return AudioType.OGGVORBIS;
                case "mp3": return AudioType.MPEG;
            }

            return AudioType.UNKNOWN;
        }
    }
}
