/*
 * Defines a serializable float range and a per-voice settings struct that layers volume, pitch,
 * pause, mute, spatial blend, low-pass amount and time scale. Combine folds one layer into
 * another: it multiplies the scalar factors, ORs the flags and adds the low-pass amounts. Default
 * and Reset therefore give the neutral layer, which leaves a target unchanged.
 */
using System;
using UnityEngine;
using BeauData;

namespace Sylenor.Internal
{
    [Serializable]
    public struct RangeF : ISerializedObject
    {
        public float Min;
        public float Max;

        public void Serialize(Serializer ioSerializer)
        {
            ioSerializer.Serialize("min", ref Min);
            ioSerializer.Serialize("max", ref Max);
        }
    }

    public struct RuntimeSettings : IAudioVoice
    {
        #region Fields

        public float Volume;
        public float Pitch;
        public bool Pause;
        public bool Mute;
        public float SpatialBlend;
        public float LowPassFilter;
        public float TimeScale;

        #endregion // Fields

        /// <summary>
        /// These are the same values Reset writes; keep the two in step.
        /// </summary>
        static private readonly RuntimeSettings s_Default = new RuntimeSettings()
        {
            Volume = 1,
            Pitch = 1,
            Pause = false,
            Mute = false,
            SpatialBlend = 1,
            LowPassFilter = 0,
            TimeScale = 1
        };

        /// <summary>
        /// RuntimeSettings is a struct, so each caller receives its own copy and cannot alter the
        /// stored default.
        /// </summary>
        static public RuntimeSettings Default {
            get { return s_Default; }
        }

        #region Handling

        public void Reset()
        {
            Volume = Pitch = 1;
            Pause = Mute = false;
            SpatialBlend = 1;
            LowPassFilter = 0;
            TimeScale = 1;
        }

        /// <summary>
        /// Example: a target with Volume 0.5 and LowPassFilter 0.3, combined with a source of
        /// Volume 0.8 and LowPassFilter 0.5, ends with Volume 0.4 and LowPassFilter 0.8; a Pause or
        /// Mute set in either stays set.
        /// </summary>
        static public void Combine(ref RuntimeSettings ioTarget, RuntimeSettings inSource)
        {
            ioTarget.Volume *= inSource.Volume;
            ioTarget.Pitch *= inSource.Pitch;
            ioTarget.Pause |= inSource.Pause;
            ioTarget.Mute |= inSource.Mute;
            ioTarget.SpatialBlend *= inSource.SpatialBlend;
            // The low-pass amount adds rather than multiplies, so its neutral value is 0 and the
            // sum can exceed 1.
            ioTarget.LowPassFilter += inSource.LowPassFilter;
            ioTarget.TimeScale *= inSource.TimeScale;
        }

        #endregion // Handling

        #region Parameters

        /// <summary>
        /// A voice counts as audible only with positive volume and non-zero pitch while neither
        /// muted nor paused; for example, Volume 0 or Pitch 0 alone makes it inaudible.
        /// </summary>
        public bool IsAudible()
        {
            return Volume > 0 && Pitch != 0 && !Mute && !Pause;
        }

        #region Volume

        public float GetVolume()
        {
            return Volume;
        }

        public void SetVolume(float inVolume)
        {
            Volume = inVolume;
        }

        /// <summary>
        /// Each Reset method restores, for its one field, the neutral value that Reset and Default
        /// use.
        /// </summary>
        public void ResetVolume()
        {
            Volume = 1;
        }

        #endregion // Volume

        #region Pitch

        public float GetPitch()
        {
            return Pitch;
        }

        public void SetPitch(float inPitch)
        {
            Pitch = inPitch;
        }

        public void ResetPitch()
        {
            Pitch = 1;
        }

        #endregion // Pitch

        #region Pause

        public bool GetPause()
        {
            return Pause;
        }

        public void SetPause(bool inbPause)
        {
            Pause = inbPause;
        }

        public void ResetPause()
        {
            Pause = false;
        }

        #endregion // Pause

        #region Mute

        public bool GetMute()
        {
            return Mute;
        }

        public void SetMute(bool inbMute)
        {
            Mute = inbMute;
        }

        public void ResetMute()
        {
            Mute = false;
        }

        #endregion // Mute

        #region LowPassFilter

        public float GetLowPassFilter()
        {
            return LowPassFilter;
        }

        public void SetLowPassFilter(float inLowPassFilter)
        {
            LowPassFilter = inLowPassFilter;
        }

        public void ResetLowPassFilter()
        {
            LowPassFilter = 0;
        }

        #endregion // LowPassFilter

        #region Time Scale

        /// <summary>
        /// Gets the current time scale.
        /// </summary>
        public float GetTimeScale()
        {
            return TimeScale;
        }

        /// <summary>
        /// Sets the time scale.
        /// </summary>
        public void SetTimeScale(float inTimeScale)
        {
            TimeScale = inTimeScale;
        }

        /// <summary>
        /// Resets the time scale.
        /// </summary>
        public void ResetTimeScale()
        {
            TimeScale = 1;
        }

        #endregion // Time Scale

        #endregion // Parameters
    }
}
