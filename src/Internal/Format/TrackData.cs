/*
 * Holds one track's playback settings: base volume, pitch, low-pass filter and delay, random
 * ranges for delay, volume and pitch, the sample IDs it uses, and its realtime curves and state
 * changes. CreateDefault and CopyFrom set every field. Serialize handles the audio values and
 * arrays, and it reads state changes only from data at version 2 or later.
 */
using System;
using BeauData;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class TrackData : ISerializedObject, ISerializedVersion
    {
        /// <summary>
        /// Track name.
        /// </summary>
        public string Name;

        /// <summary>
        /// Base volume multiplier.
        /// </summary>
        public float Volume = 1;

        /// <summary>
        /// Base pitch multiplier.
        /// </summary>
        public float Pitch = 1;

        /// <summary>
        /// Base low-pass filter.
        /// </summary>
        public float LowPassFilter = 0;

        /// <summary>
        /// Base delay.
        /// </summary>
        public float Delay = 0;

        /// <summary>
        /// Delay randomness data.
        /// </summary>
        public RangeF DelayRandom;

        /// <summary>
        /// Volume randomness data.
        /// </summary>
        [FormerlySerializedAs("Volume")]
        public RangeF VolumeRandom;

        /// <summary>
        /// Pitch randomness data.
        /// </summary>
        [FormerlySerializedAs("Volume")]
        public RangeF PitchRandom;
    
        /// <summary>
        /// Sample ids.
        /// </summary>
        public int[] SampleIds;

        /// <summary>
        /// Realtime parameter curve data.
        /// </summary>
        public RealtimeCurveData[] RealtimeCurves;

        /// <summary>
        /// State change data.
        /// </summary>
        public StateChangeData[] StateChanges;

        public void CreateDefault()
        {
            Name = "Main";
            Volume = Pitch = 1;
            LowPassFilter = 0;
            // Setting Min and Max to the same value makes each range a single value: 1 for volume
            // and pitch, and 0 for delay.
            VolumeRandom.Min = VolumeRandom.Max = 1;
            PitchRandom.Min = PitchRandom.Max = 1;
            Delay = 0;
            DelayRandom.Min = DelayRandom.Max = 0;
            // The arrays start empty rather than null, which CopyFrom needs because it reads
            // RealtimeCurves and StateChanges without null checks.
            SampleIds = new int[0];
            RealtimeCurves = new RealtimeCurveData[0];
            StateChanges = new StateChangeData[0];
        }

        public void CopyFrom(TrackData inSource)
        {
            Name = inSource.Name;
            Volume = inSource.Volume;
            Pitch = inSource.Pitch;
            LowPassFilter = inSource.LowPassFilter;
            Delay = inSource.Delay;
            DelayRandom = inSource.DelayRandom;
            VolumeRandom = inSource.VolumeRandom;
            PitchRandom = inSource.PitchRandom;
            
            // A null SampleIds stays null; otherwise the clone gives the copy its own array of
            // ints.
            SampleIds = inSource.SampleIds == null ? null : (int[]) inSource.SampleIds.Clone();

            // RealtimeCurves and StateChanges are read without null checks, so the source must
            // have both arrays set; each element is copied into a new object.
            RealtimeCurves = new RealtimeCurveData[inSource.RealtimeCurves.Length];
            for(int i = 0; i < RealtimeCurves.Length; ++i)
            {
                RealtimeCurveData data = new RealtimeCurveData();
                data.CopyFrom(inSource.RealtimeCurves[i]);
                RealtimeCurves[i] = data;
            }

            StateChanges = new StateChangeData[inSource.StateChanges.Length];
            for(int i = 0; i < StateChanges.Length; ++i)
            {
                StateChangeData data = new StateChangeData();
                data.CopyFrom(inSource.StateChanges[i]);
                StateChanges[i] = data;
            }
        }

        public void Serialize(Serializer ioSerializer)
        {
            // Volume and pitch pass 1 as their default, matching the field initializers; the three
            // ranges go through as objects and the curves as an object array.
            ioSerializer.Serialize("volume", ref Volume, 1);
            ioSerializer.Serialize("pitch", ref Pitch, 1);
            ioSerializer.Serialize("lowPass", ref LowPassFilter);
            ioSerializer.Serialize("delay", ref Delay);
            ioSerializer.Object("delayRandom", ref DelayRandom);
            ioSerializer.Object("volumeRandom", ref VolumeRandom);
            ioSerializer.Object("pitchRandom", ref PitchRandom);
            ioSerializer.Array("sampleIds", ref SampleIds);
            ioSerializer.ObjectArray("realtimeCurves", ref RealtimeCurves);
            // Only read or written from version 2 onward; version 1 data has no state changes.
            if (ioSerializer.ObjectVersion >= 2)
                ioSerializer.ObjectArray("stateChanges", ref StateChanges);
            else
                StateChanges = new StateChangeData[0];
        }

        /// <summary>
        /// This type reports version 2, so data at version 1 takes the branch in Serialize that
        /// leaves StateChanges empty.
        /// </summary>
        public ushort Version { get { return 2; } }
    }
}
