using System.Collections;
using Sylenor.Internal;
using UnityEngine;

namespace Sylenor {
    /// <summary>
    /// Static front end over the AudioMgr singleton; every call checks that the manager exists, so
    /// calls made before Initialize or after Shutdown do nothing and return defaults instead of
    /// throwing.
    /// </summary>
    static public class AudioEngine {
        #region Lifecycle

        /// <summary>
        /// Initializes the audio engine.
        /// </summary>
        static public void Initialize(AudioEngineSettings inInitializer) {
            // The manager reads bank paths and pool sizes from the settings asset passed in here.
            AudioMgr.Create(inInitializer);
        }

        /// <summary>
        /// Returns if the audio engine is initialized.
        /// </summary>
        static public bool IsInitialized() {
            return AudioMgr.Exists();
        }

        /// <summary>
        /// Shuts down the audio engine.
        /// </summary>
        static public void Shutdown() {
            AudioMgr.Destroy();
        }

        #endregion // Lifecycle

        #region Banks

        /// <summary>
        /// Loads the given bank by name.
        /// </summary>
        static public void LoadBank(string inBankName) {
            AudioMgr audioMgr = AudioMgr.Get();
            if (audioMgr != null) {
                // Names are hashed with the same StringToID used elsewhere, so loading by name and
                // by ID reach the same bank.
                audioMgr.LoadBank(StringToID(inBankName));
            }
        }

        /// <summary>
        /// Loads the given bank by id.
        /// </summary>
        static public void LoadBank(int inBankID) {
            AudioMgr audioMgr = AudioMgr.Get();
            if (audioMgr != null) {
                audioMgr.LoadBank(inBankID);
            }
        }

        /// <summary>
        /// Unloads the given bank by name.
        /// </summary>
        static public void UnloadBank(string inBankName) {
            AudioMgr audioMgr = AudioMgr.Get();
            if (audioMgr != null) {
                audioMgr.UnloadBank(StringToID(inBankName));
            }
        }

        /// <summary>
        /// Unloads the given bank by id.
        /// </summary>
        static public void UnloadBank(int inBankID) {
            AudioMgr audioMgr = AudioMgr.Get();
            if (audioMgr != null) {
                audioMgr.UnloadBank(inBankID);
            }
        }

        /// <summary>
        /// Returns an enumerator that waits for all bank and sample loading operations to finish.
        /// </summary>
        /// <param name="inbIncludeSamples">Wait on samples as well. Samples that are not preloaded will not be included.</param>
        static public IEnumerator WaitToFinishLoading(bool inbIncludeSamples = false) {
            // With no manager the enumerator ends at once, so a coroutine waiting on it does not
            // hang.
            AudioMgr audioMgr = AudioMgr.Get();
            if (audioMgr != null) {
                if (inbIncludeSamples) {
                    // Banks are awaited before samples, so the samples they contain are already
                    // queued when the sample wait starts.
                    yield return audioMgr.Loader.WaitToFinishLoadingBank();
                    yield return audioMgr.Loader.WaitToFinishLoadingSamples();
                }
                // This bank wait also runs after the sample wait, so banks that finish late are
                // still covered.
                yield return audioMgr.Loader.WaitToFinishLoadingBank();
            }
        }

        /// <summary>
        /// Returns if any bank is still loading.
        /// </summary>
        static public bool IsLoading() {
            AudioMgr audioMgr = AudioMgr.Get();
            // Only bank loading is reported here; sample loading is not checked.
            return audioMgr != null && audioMgr.Loader.IsLoadingBank();
        }

        #endregion // Banks

        /// <summary>
        /// Returns the global audio parameter set.
        /// </summary>
        static public IAudioParamSet Params {
            get {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    // Null is returned when the engine is not running, so callers must check for
                    // it before setting parameters.
                    return audioMgr.MasterParams;
                }
                return null;
            }
        }

        #region Events

        /// <summary>
        /// Returns if an event exists.
        /// </summary>
        static public bool HasEvent(string inEventName) {
            AudioMgr audioMgr = AudioMgr.Get();
            // Null or empty names are rejected before lookup, and the call stays false when the
            // engine is not initialized.
            if (audioMgr != null && !string.IsNullOrEmpty(inEventName) && audioMgr.MasterBank.GetEvent(inEventName) != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns if an event exists.
        /// </summary>
        static public bool HasEvent(int inEventID) {
            AudioMgr audioMgr = AudioMgr.Get();
            // ID zero is the null ID and never matches an event.
            if (audioMgr != null && inEventID != 0 && audioMgr.MasterBank.GetEvent(inEventID) != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns if an event exists.
        /// </summary>
        static public bool HasEvent(AudioEventID inEventID) {
            // Checking zero here skips the manager lookup for a null AudioEventID.
            int id = (int) inEventID;
            return id != 0 && HasEvent(id);
        }

        /// <summary>
        /// Posts an event by name.
        /// </summary>
        static public AudioHandle PostEvent(string inEventName, AudioObject inSource = null, AudioEventFlags inFlags = 0) {
            AudioMgr audioMgr = AudioMgr.Get();
            // An unknown or empty name returns AudioHandle.Null instead of throwing, so the result
            // may need checking.
            if (audioMgr != null && !string.IsNullOrEmpty(inEventName)) {
                EventObject eventObject = audioMgr.MasterBank.GetEvent(inEventName);
                if (eventObject != null) {
                    // The event gets the manager and optional source object; a null source is
                    // passed through unchanged.
                    return eventObject.Post(audioMgr, inSource, inFlags);
                }
            }
            return AudioHandle.Null;
        }

        /// <summary>
        /// Posts an event by id.
        /// </summary>
        static public AudioHandle PostEvent(int inEventID, AudioObject inSource = null, AudioEventFlags inFlags = 0) {
            AudioMgr audioMgr = AudioMgr.Get();
            if (audioMgr != null && inEventID != 0) {
                EventObject eventObject = audioMgr.MasterBank.GetEvent(inEventID);
                if (eventObject != null) {
                    return eventObject.Post(audioMgr, inSource, inFlags);
                }
            }
            return AudioHandle.Null;
        }

        /// <summary>
        /// Posts an event by id.
        /// </summary>
        static public AudioHandle PostEvent(AudioEventID inEventID, AudioObject inSource = null, AudioEventFlags inFlags = 0) {
            int id = (int) inEventID;
            // A null AudioEventID returns AudioHandle.Null without calling the int overload.
            if (id != 0) {
                return PostEvent(id, inSource, inFlags);
            }
            return AudioHandle.Null;
        }

        /// <summary>
        /// Stops all events on the given object.
        /// </summary>
        static public void StopAll(AudioObject inAudioObject = null) {
            AudioMgr audioMgr = AudioMgr.Get();
            if (audioMgr != null) {
                // Stopping goes through the master bus, so it reaches every bus under it; a null
                // object is passed on as given.
                audioMgr.MasterBank.MasterBus.StopAll(inAudioObject);
            }
        }

        #endregion // Events

        /// <summary>
        /// Returns the ID of the given string.
        /// </summary>
        static public int StringToID(string inName) {
            // Uses Unity's Animator hash, so a name and its ID match only while both sides use
            // this same function.
            return Animator.StringToHash(inName);
        }

        #region Submodules

        /// <summary>
        /// Runtime settings environment.
        /// </summary>
        static public class Settings {
            #region Params

            /// <summary>
            /// Bus volume.
            /// Corresponds to the 'Volume' parameter.
            /// </summary>
            static public float GetVolume(string inBusName) {
                // Every Settings getter returns a neutral value when the engine or bus is missing:
                // 1 for volume, pitch and spatial, 0 for low pass, false for mute and pause.
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        // Reads the user-set value kept by the bus, not a combined value from
                        // parent buses.
                        return bus.GetUserVolume();
                    }
                }
                return 1;
            }

            /// <summary>
            /// Bus volume.
            /// Corresponds to the 'Volume' parameter.
            /// </summary>
            static public float GetVolume(int inBusID) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        return bus.GetUserVolume();
                    }
                }
                return 1;
            }

            /// <summary>
            /// Sets the bus volume.
            /// Corresponds to the 'Volume' parameter.
            /// </summary>
            static public void SetVolume(string inBusName, float inVolume) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        // Setting a bus that cannot be found does nothing and gives no error.
                        bus.SetUserVolume(inVolume);
                    }
                }
            }

            /// <summary>
            /// Sets the bus volume.
            /// Corresponds to the 'Volume' parameter.
            /// </summary>
            static public void SetVolume(int inBusID, float inVolume) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        bus.SetUserVolume(inVolume);
                    }
                }
            }

            /// <summary>
            /// Bus low pass.
            /// Corresponds to the 'Low Pass' parameter.
            /// </summary>
            static public float GetLowPass(string inBusName) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        return bus.GetUserLowPass();
                    }
                }
                return 0;
            }

            /// <summary>
            /// Bus low pass.
            /// Corresponds to the 'Low Pass' parameter.
            /// </summary>
            static public float GetLowPass(int inBusID) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        return bus.GetUserLowPass();
                    }
                }
                return 0;
            }

            /// <summary>
            /// Sets the bus low pass.
            /// Corresponds to the 'Low Pass' parameter.
            /// </summary>
            static public void SetLowPass(string inBusName, float inLowPass) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        bus.SetUserLowPass(inLowPass);
                    }
                }
            }

            /// <summary>
            /// Sets the bus low pass.
            /// Corresponds to the 'Low Pass' parameter.
            /// </summary>
            static public void SetLowPass(int inBusID, float inLowPass) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        bus.SetUserLowPass(inLowPass);
                    }
                }
            }

            /// <summary>
            /// Bus mute.
            /// </summary>
            static public bool GetMute(string inBusName) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        return bus.GetUserMute();
                    }
                }
                return false;
            }

            /// <summary>
            /// Bus mute.
            /// </summary>
            static public bool GetMute(int inBusID) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        return bus.GetUserMute();
                    }
                }
                return false;
            }

            /// <summary>
            /// Bus mute.
            /// </summary>
            static public void SetMute(string inBusName, bool inbMute) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        bus.SetUserMute(inbMute);
                    }
                }
            }

            /// <summary>
            /// Bus mute.
            /// </summary>
            static public void SetMute(int inBusID, bool inbMute) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        bus.SetUserMute(inbMute);
                    }
                }
            }

            /// <summary>
            /// Bus pause.
            /// </summary>
            static public bool GetPause(string inBusName) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        return bus.GetUserPause();
                    }
                }
                return false;
            }

            /// <summary>
            /// Bus pause.
            /// </summary>
            static public bool GetPause(int inBusID) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        return bus.GetUserPause();
                    }
                }
                return false;
            }

            /// <summary>
            /// Bus pause.
            /// </summary>
            static public void SetPause(string inBusName, bool inbPause) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        bus.SetUserPause(inbPause);
                    }
                }
            }

            /// <summary>
            /// Bus pause.
            /// </summary>
            static public void SetPause(int inBusID, bool inbPause) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        bus.SetUserPause(inbPause);
                    }
                }
            }

            /// <summary>
            /// Bus pitch.
            /// </summary>
            static public float GetPitch(string inBusName) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        return bus.GetUserPitch();
                    }
                }
                return 1;
            }

            /// <summary>
            /// Bus pitch.
            /// </summary>
            static public float GetPitch(int inBusID) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        return bus.GetUserPitch();
                    }
                }
                return 1;
            }

            /// <summary>
            /// Sets the bus pitch.
            /// </summary>
            static public void SetPitch(string inBusName, float inPitch) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        bus.SetUserPitch(inPitch);
                    }
                }
            }

            /// <summary>
            /// Sets the bus pitch.
            /// </summary>
            static public void SetPitch(int inBusID, float inPitch) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        bus.SetUserPitch(inPitch);
                    }
                }
            }

            /// <summary>
            /// Gets the bus spatial blend.
            /// </summary>
            static public float GetSpatial(string inBusName) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        return bus.GetUserSpatial();
                    }
                }
                // Spatial blend defaults to 1 when no bus is found.
                return 1;
            }

            /// <summary>
            /// Gets the bus spatial blend.
            /// </summary>
            static public float GetSpatial(int inBusID) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        return bus.GetUserSpatial();
                    }
                }
                return 1;
            }

            /// <summary>
            /// Sets the bus spatial blend.
            /// </summary>
            static public void SetSpatial(string inBusName, float inSpatialBlend) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusName);
                    if (bus != null) {
                        bus.SetUserSpatial(inSpatialBlend);
                    }
                }
            }

            /// <summary>
            /// Sets the bus spatial blend.
            /// </summary>
            static public void SetSpatial(int inBusID, float inSpatialBlend) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    Bus bus = audioMgr.MasterBank.GetBus(inBusID);
                    if (bus != null) {
                        bus.SetUserSpatial(inSpatialBlend);
                    }
                }
            }
            #endregion // Params
        }

        /// <summary>
        /// Dynamic sample loading environment.
        /// </summary>
        static public class Dynamic {
            /// <summary>
            /// Loads a dynamic sample from the Streaming Assets location.
            /// </summary>
            /// <param name="inbCompressed">Whether the sample is compressed.</param>
            static public int LoadSampleFromStreaming(string inPath, bool inbCompressed = true) {
                // Returns 0 when the engine is not running; 0 is never a valid sample ID.
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    // The second argument picks Streaming Assets over Resources; the third passes
                    // on the compressed flag.
                    return audioMgr.MasterBank.LoadDynamicSample(inPath, true, inbCompressed);
                }
                return 0;
            }

            /// <summary>
            /// Loads a dynamic sample from the Resources location.
            /// </summary>
            static public int LoadSampleFromResources(string inPath) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    // Samples from Resources are always loaded as compressed.
                    return audioMgr.MasterBank.LoadDynamicSample(inPath, false, true);
                }
                return 0;
            }

            /// <summary>
            /// Releases a dynamic sample.
            /// </summary>
            static public bool ReleaseSample(int inID) {
                AudioMgr audioMgr = AudioMgr.Get();
                // Returns false both when the engine is not running and when the release fails.
                return audioMgr != null && audioMgr.MasterBank.ReleaseDynamicSample(inID);
            }

            /// <summary>
            /// Releases a dynamic sample.
            /// </summary>
            static public bool ReleaseSample(string inPath) {
                AudioMgr audioMgr = AudioMgr.Get();
                return audioMgr != null && audioMgr.MasterBank.ReleaseDynamicSample(inPath);
            }

            /// <summary>
            /// Attempts to get the status of a dynamic sample.
            /// </summary>
            static public bool TryGetSampleStatus(int inID, out LoadStatus outStatus) {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    // A sample can be found while still loading or after it fails; Status tells
                    // which.
                    Sample sample = audioMgr.MasterBank.GetSample(inID);
                    if (sample != null) {
                        outStatus = sample.Status;
                        return true;
                    }
                }
                // Out values must be assigned on every path; NotLoaded is reported for unknown IDs
                // or when no engine is running.
                outStatus = LoadStatus.NotLoaded;
                return false;
            }

            /// <summary>
            /// Returns if any samples have failed to load.
            /// </summary>
            static public bool DynamicSamplesFailed() {
                AudioMgr audioMgr = AudioMgr.Get();
                return audioMgr != null && audioMgr.MasterBank.DynamicSamplesFailed();
            }

            /// <summary>
            /// Retries all failed samples.
            /// </summary>
            static public void RetryFailedSamples() {
                AudioMgr audioMgr = AudioMgr.Get();
                if (audioMgr != null) {
                    // Resubmits only samples whose loading failed; loaded or pending samples are
                    // left alone.
                    audioMgr.MasterBank.RetryDynamicSamples();
                }
            }
        }
        #endregion // Submodules
    }
}
