/*
 * Wraps a raw unsigned integer as a lightweight handle to a pooled event instance, and looks the
 * instance up again on every call rather than holding it. Each method gets the audio manager,
 * indexes its pool with the handle, and acts only if both are present. Otherwise queries return a
 * fixed default and commands do nothing. Setters return the handle so calls can be chained, for
 * example handle.SetVolume(0.5f).Play(). All state lives in the pool, so every copy of the same
 * value reaches the same instance.
 */
using System;
using System.Collections;
using Sylenor.Internal;
using BeauRoutine;
using UnityEngine;

namespace Sylenor
{
    /// <summary>
    /// Describes a weak reference to an event instance.
    /// </summary>
    public struct AudioHandle : 
        IEquatable<AudioHandle>,
        IDisposable
    {
        #region Singletons

        /// <summary>
        /// Never assigned, so it keeps the default value of zero; Null is that zero-valued handle.
        /// </summary>
        static private AudioHandle s_Null;

        static public AudioHandle Null
        {
            get { return s_Null; }
        }

        #endregion // Singletons

        /// <summary>
        /// The only state is the pool key. Equality, hashing and the explicit conversions read it
        /// directly, while the engine-facing methods pass the whole handle to the pool indexer.
        /// </summary>
        private uint m_Value;
        /// <summary>
        /// Private, so outside code builds a handle only through the explicit cast from uint.
        /// </summary>
        private AudioHandle(uint inValue)
        {
            m_Value = inValue;
        }

        #region Event Instance

        // retrieve the event id associated with this instance.
        public AudioEventID GetEventID()
        {
            // The manager lookup runs on every call; if no manager is available the event is
            // treated as absent and AudioEventID.Null is returned.
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                // A null result from the pool indexer is treated as a stale handle; each method
                // below repeats this check before touching the instance.
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    return target.GetEvent().ID;
                }
            }
            return AudioEventID.Null;
        }

        // Override a specific sample with an override sample
        public AudioHandle OverrideSample(int inSampleID)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    // Only slot 0 of the instance is overridden, and the ID is resolved through
                    // the manager's master bank.
                    target.OverrideSample(0, mgr.MasterBank.GetSample(inSampleID));
                }
            }
            return this;
        }

        // Override a specific sample with an override sample
        public AudioHandle OverrideSample(AudioClip inClip)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    // Same as the ID overload, but the clip is supplied directly, again into slot
                    // 0.
                    target.OverrideClip(0, inClip);
                }
            }
            return this;
        }

        // Returns an enumerator which can wait for the event to complete.
        public IEnumerator Wait()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    return target.Wait();
                }
            }
            // With no manager or no instance there is nothing to wait on, so callers receive null
            // rather than an enumerator.
            return null;
        }

        #endregion // Event Instance

        #region Parameters

        // Returns if the event instance exists.
        public bool Exists()
        {
            AudioMgr mgr = AudioMgr.Get();
            // Short-circuits so the pool is not indexed when the manager is missing; this is also
            // what the implicit bool conversion reports.
            return mgr != null && mgr.Pool[this] != null;
        }

        // Returns the playback position of the current event instance.
        public float GetPlaybackPosition()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    // Returns 0 when the handle does not resolve, so a dead handle cannot be told
                    // apart from one at the start by position alone.
                    return target.GetPlaybackPosition();
                }
            }
            return 0;
        }

        // Sets the playback position of the current event instance.
        public AudioHandle SeekPlaybackPosition(float inPosition)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    target.SeekPlaybackPosition(inPosition);
                }
            }
            return this;
        }

        // Returns if the event instance is playing.
        public bool IsPlaying()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    return target.IsPlaying();
                }
            }
            return false;
        }

        // Returns if the event instance is paused.
        public bool IsPaused()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    // Reads the same settings flag that Pause and Resume write.
                    return target.Settings.Pause;
                }
            }
            return false;
        }

        // Fill an array with sample data from the current event instance.
        public bool GetOutputData(float[] outSamples, int inTrack, int inChannel)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    // Returns false both when the handle is dead and when the instance itself
                    // returns false, so the result alone does not tell these cases apart.
                    return target.GetOutputData(outSamples, inTrack, inChannel);
                }
            }
            return false;
        }

        // Starts event playback.
        public AudioHandle Play()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    target.Play();
                }
            }
            return this;
        }

        // Pauses event playback.
        public AudioHandle Pause()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    // Pausing only sets the settings flag, with no fade; Resume clears the same
                    // flag.
                    target.Settings.Pause = true;
                }
            }
            return this;
        }

        // Resumes event playback.
        public AudioHandle Resume()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    target.Settings.Pause = false;
                }
            }
            return this;
        }

        // Stops event playback.
        public AudioHandle Stop(float inDuration = 0, Curve inCurve = Curve.Linear)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    // Duration and curve are forwarded unchanged; AudioPlayer's interrupt path
                    // calls this with the defaults 0 and Curve.Linear.
                    target.Stop(inDuration, inCurve);
                }
            }
            return this;
        }

        // Releases the event instance from memory.
        public AudioHandle Release()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    // Release acts on the shared pooled instance, so every copy of this handle is
                    // affected, not just this one.
                    target.Release();
                }
            }
            return this;
        }

        // Overrides the position of the audio source.
        public AudioHandle OverridePosition(Vector3 inPosition)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    target.OverridePosition(inPosition);
                }
            }
            return this;
        }

        // Returns the event instance volume.
        public float GetVolume()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    return target.Settings.Volume;
                }
            }
            // A missing instance reports 1.0, the same neutral value GetPitch uses, not 0.
            return 1.0f;
        }

        // Sets the event instance volume.
        public AudioHandle SetVolume(float inVolume, float inTransition = 0, Curve inCurve = Curve.Linear)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    target.SetVolume(inVolume, inTransition, inCurve);
                }
            }
            return this;
        }

        // Returns the event instance pitch.
        public float GetPitch()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    return target.Settings.Pitch;
                }
            }
            return 1.0f;
        }

        // Sets the event instance pitch.
        public AudioHandle SetPitch(float inPitch, float inTransition = 0, Curve inCurve = Curve.Linear)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    target.SetPitch(inPitch, inTransition, inCurve);
                }
            }
            return this;
        }

        // Returns if the event instance is muted.
        public bool GetMute()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    return target.Settings.Mute;
                }
            }
            return false;
        }

        // Sets the event instance mute state.
        public AudioHandle SetMute(bool inbMute)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    target.Settings.Mute = inbMute;
                }
            }
            return this;
        }

        // Returns the low pass filter.
        public float GetLowPass()
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    return target.Settings.LowPassFilter;
                }
            }
            return 0;
        }

        // Sets the event instance low pass filter.
        public AudioHandle SetLowPass(float inLowPass, float inTransition = 0, Curve inCurve = Curve.Linear)
        {
            AudioMgr mgr = AudioMgr.Get();
            if (mgr != null) {
                EventInstance target = mgr.Pool[this];
                if (target != null) {
                    target.SetLowPass(inLowPass, inTransition, inCurve);
                }
            }
            return this;
        }

        #endregion // Parameters

        #region Operators

        // Disposes of the event instance.
        public void Dispose()
        {
            // Lets the handle be used in a using block; leaving the block releases the instance
            // rather than only stopping it.
            Release();
        }

        public bool Equals(AudioHandle other)
        {
            // Compares raw values only, so two handles stay equal even after their instance has
            // gone; whether the instance still exists is a separate question answered by Exists.
            return m_Value == other.m_Value;
        }

        public override bool Equals(object obj)
        {
            return obj is AudioHandle && Equals((AudioHandle) obj);
        }

        public override int GetHashCode()
        {
            // In the default unchecked context, values above int.MaxValue wrap to negative
            // numbers, e.g. 4294967295 becomes -1. Hashing only needs to agree with Equals, which
            // this does.
            return (int) m_Value;
        }

        static public implicit operator bool(AudioHandle inHandle)
        {
            // Makes if (handle) a liveness test that consults the manager and pool, unlike ==
            // which only compares values.
            return inHandle.Exists();
        }

        static public explicit operator uint(AudioHandle inHandle)
        {
            return inHandle.m_Value;
        }

        /// <summary>
        /// The only route from a raw value to a handle; nothing checks that the value names an
        /// instance, so the result may not resolve.
        /// </summary>
        static public explicit operator AudioHandle(uint inValue)
        {
            return new AudioHandle(inValue);
        }

        static public bool operator==(AudioHandle first, AudioHandle second)
        {
            return first.m_Value == second.m_Value;
        }

        static public bool operator!=(AudioHandle first, AudioHandle second)
        {
            return !(first.m_Value == second.m_Value);
        }

        #endregion // Operators
    }
}
