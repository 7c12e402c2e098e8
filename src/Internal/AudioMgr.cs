/*
 * Hosts the audio engine as a single persistent Unity object. Create builds a GameObject that
 * survives scene loads, Awake allocates the master bank and master parameters, and Initialize
 * wires up the pool, loader and listener before queuing the master bank load. Other code reaches
 * the engine through Get and the accessors, which hand out the shared bank, parameter, pool and
 * loader objects. Each frame, LateUpdate moves the owned AudioListener to a registered transform
 * and advances the master bus. Logging is filtered against a runtime log level chosen from the
 * build type.
 */
using System;
using UnityEngine;
using Sylenor.Internal.Format;

namespace Sylenor.Internal
{
    public class AudioMgr : MonoBehaviour
    {
        static private AudioMgr s_Instance;
        static private bool s_AppQuitting = false;

        private AudioEngineSettings m_Settings;

        private MasterBank m_MasterBank;
        private AudioParamSet m_MasterParams;
        private AudioPooling m_Pool;
        private AudioListener m_Listener;
        private Transform m_ListenerTransform;
        private Transform m_ListenerPositionSource;
        private AudioLoader m_Loader;
        private AudioSettingsRuntime m_RuntimeSettings = new AudioSettingsRuntime();

        #region Singleton

        /// <summary>
        /// Initializes audio instance.
        /// </summary>
        public static void Create(AudioEngineSettings inInitializer)
        {
            // Later calls while an instance exists are ignored, including their settings argument.
            if (!s_Instance)
            {
                var go = new GameObject("AudioMgr");
                DontDestroyOnLoad(go);

                // AddComponent runs Awake immediately on this active object, so the master bank
                // and parameters exist before Initialize hands them to the loader.
                s_Instance = go.AddComponent<AudioMgr>();
                s_Instance.Initialize(inInitializer);
            }
        }

        /// <summary>
        /// Destroys audio instance.
        /// </summary>
        static public void Destroy()
        {
            if (s_Instance != null)
            {
                Destroy(s_Instance.gameObject);
                // The reference is cleared here as well as in OnDestroy so that Exists reports
                // false straight away, because Unity destroys the object only at the end of the
                // frame.
                s_Instance = null;
            }
        }

        /// <summary>
        /// Retrieves the instantiated AudioMgr instance.
        /// </summary>
        static public AudioMgr Get()
        {
            // Once the application is quitting, this returns null instead of throwing, so code
            // running during teardown must check the result. At any other time, a missing instance
            // is an error.
            if (s_Instance == null && !s_AppQuitting)
            {
                throw new InvalidOperationException("AudioMgr has been shutdown. Please call Initialize() before anything else.");
            }

            return s_Instance;
        }

        /// <summary>
        /// Returns if the AudioMgr instance has been initialized.
        /// </summary>
        static public bool Exists()
        {
            return s_Instance != null;
        }

        /// <summary>
        /// Returns if the AudioMgr instance is shutting down and shouldn't be accessed.
        /// </summary>
        static public bool IsShuttingDown()
        {
            return s_AppQuitting;
        }

#endregion // Singleton

        #region Accessors

        public MasterBank MasterBank
        {
            get { return m_MasterBank; }
        }

        public AudioParamSet MasterParams
        {
            get { return m_MasterParams; }
        }

        public AudioPooling Pool
        {
            get { return m_Pool; }
        }

        public AudioListener Listener
        {
            get { return m_Listener; }
        }

        public AudioLoader Loader
        {
            get { return m_Loader; }
        }

        public AudioSettingsRuntime RuntimeSettings
        {
            get { return m_RuntimeSettings; }
        }

        public AudioEngineSettings Settings
        {
            get { return m_Settings; }
        }

        #endregion // Accessors

        #region Unity

        private void Awake()
        {
            m_MasterBank = new MasterBank();
            m_MasterParams = new AudioParamSet(this);
        }

        private void Initialize(AudioEngineSettings inInitializer)
        {
            if (inInitializer == null)
            {
                throw new NullReferenceException("Cannot initialize audio with null AudioInitializer!");
            }

            // Development builds start at the Debug level and release builds at Info. The level
            // can be changed later through RuntimeSettings.
            m_RuntimeSettings.LogLevel = Debug.isDebugBuild ? LogLevel.Debug : LogLevel.Info;
            m_Settings = inInitializer;

            Log(LogLevel.Debug, "Initialize()");

            // Plugin capabilities are recorded before the pool is built, because CreateSource
            // reads SupportsEffects when it makes each AudioSource.
            m_RuntimeSettings.DefaultSampleExtension = AudioPlugins.GetSampleExtension();
            m_RuntimeSettings.SupportsEffects = AudioPlugins.SupportsEffects();
            Log(LogLevel.Verbose, "Default Extension: {0}\nSupports Effects: {1}", m_RuntimeSettings.DefaultSampleExtension, m_RuntimeSettings.SupportsEffects);

            m_Pool = new AudioPooling(this, m_Settings.GetInitialPoolSize());
            // The loader must exist before the LoadBank call at the end of this method, which
            // enqueues through it.
            m_Loader = new AudioLoader(this, m_Settings, m_MasterBank, m_MasterParams);

            // The listener lives on a child of the manager so it persists with it; LateUpdate
            // moves it instead of reparenting it.
            GameObject listenerObj = new GameObject("Listener");
            listenerObj.transform.SetParent(this.transform);
            m_Listener = listenerObj.AddComponent<AudioListener>();
            m_ListenerTransform = listenerObj.transform;

            // The master bank is only queued here and is not yet loaded when Initialize returns;
            // callers can wait on Loader.WaitToFinishLoadingBank.
            LoadBank(Bank.MASTER_BANK_ID);
        }

        private void OnDestroy()
        {
            s_Instance = null;
        }

        private void OnApplicationQuit()
        {
            // The flag is never cleared, so Get stops throwing for the rest of the session.
            s_AppQuitting = true;
        }

        private void LateUpdate()
        {
            // This runs in LateUpdate, so the copied pose includes the source's movement from this
            // frame's Update calls.
            if (m_ListenerPositionSource != null)
            {
                m_ListenerTransform.SetPositionAndRotation(m_ListenerPositionSource.position, m_ListenerPositionSource.rotation);
            }

            // The master bus is updated with the static Default runtime settings, not the
            // m_RuntimeSettings field, plus the frame's scaled delta time.
            m_MasterBank.MasterBus.Update(Sylenor.Internal.RuntimeSettings.Default, Time.deltaTime);
        }

        #endregion // Unity

        #region Banks

        /// <summary>
        /// Loads the given bank.
        /// </summary>
        public void LoadBank(int inBankID)
        {
            Log(LogLevel.Debug, "Loading Bank: {0}", inBankID);
            // The loader's LoadBank only creates the coroutine here; it runs later, when the bank
            // queue reaches it.
            m_Loader.EnqueueBank(m_Loader.LoadBank(inBankID));
        }

        /// <summary>
        /// Unloads the given bank.
        /// </summary>
        public void UnloadBank(int inBankID)
        {
            Log(LogLevel.Debug, "Unloading Bank: {0}", inBankID);
            Bank bank;
            // Unknown IDs are ignored. A load for the same ID still waiting in the bank queue is
            // not cancelled and will merge afterwards.
            m_MasterBank.TryGetBank(inBankID, out bank);
            if (bank != null)
            {
                m_MasterBank.Unmerge(bank, m_MasterParams);
            }
        }

        #endregion // Banks

        #region Listener

        public void RegisterListener(Transform inListener)
        {
            // Replaces any earlier source, so only one transform drives the listener at a time.
            m_ListenerPositionSource = inListener;
        }

        public void DeregisterListener(Transform inListener)
        {
            // Clears only when the caller holds the current source, so a stale deregistration
            // cannot detach a newer registration.
            if (m_ListenerPositionSource == inListener)
            {
                m_ListenerPositionSource = null;
            }
        }

        #endregion // Listener

        #region Logging

        public void Log(LogLevel inLevel, string inMsg)
        {
            // A message passes when the configured level compares greater than or equal to the
            // message's level.
            if (m_RuntimeSettings.LogLevel >= inLevel)
                Debug.Log("[Sylenor] " + inMsg);
        }

        public void Log(LogLevel inLevel, string inMsg, params object[] inArgs)
        {
            // Formatting happens only after the level check, so filtered messages do no string
            // building.
            if (m_RuntimeSettings.LogLevel >= inLevel)
                Debug.Log("[Sylenor] " + string.Format(inMsg, inArgs));
        }

        #endregion // Logging
    }
}
