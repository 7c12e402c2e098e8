using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BeauRoutine;
using Sylenor;
using Sylenor.Internal;
using UnityEngine;
using Xunit;

// The engine is a process-wide singleton.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sylenor.Tests
{
    /// <summary>
    /// Plays the host's part for a test: builds objects, runs frames, reads the log, and shuts the
    /// engine down and destroys the test's objects afterwards.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected const float FRAME = 1f / 60;

        private readonly List<GameObject> m_Objects = new List<GameObject>();
        private readonly TextWriter m_Console = Console.Out;
        private readonly StringWriter m_Log = new StringWriter();

        protected EngineTest()
        {
            Console.SetOut(m_Log);
        }

        public void Dispose()
        {
            AudioEngine.Shutdown();
            foreach (GameObject gameObject in m_Objects)
                UnityEngine.Object.Destroy(gameObject);
            Console.SetOut(m_Console);
        }

        protected string Log { get { return m_Log.ToString(); } }

        static protected AudioEngineSettings Settings(bool inbStreaming = false)
        {
            AudioEngineSettings settings = ScriptableObject.CreateInstance<AudioEngineSettings>();
            settings.Create(inbStreaming, new Dictionary<int, string>()
            {
                { Bank.MASTER_BANK_ID, inbStreaming ? "Banks/stream" : "Banks/master" },
                { AudioEngine.StringToID("bank://second"), "Banks/second" },
            }, 4);
            return settings;
        }

        /// <summary>
        /// Initializes the engine and runs frames until the master bank and its samples are in.
        /// </summary>
        protected void StartEngine(bool inbStreaming = false)
        {
            AudioEngine.Initialize(Settings(inbStreaming));
            RunUntilDone(AudioEngine.WaitToFinishLoading(true));
        }

        static protected void Frames(int inCount)
        {
            for (int i = 0; i < inCount; ++i)
                PlayerLoop.Frame(FRAME);
        }

        protected GameObject Make(string inName, bool inbActive = true)
        {
            GameObject gameObject = new GameObject(inName);
            gameObject.SetActive(inbActive);
            m_Objects.Add(gameObject);
            return gameObject;
        }

        /// <summary>
        /// Runs the enumerator as a routine and runs frames until it ends; returns the frame count.
        /// </summary>
        protected int RunUntilDone(IEnumerator inRoutine)
        {
            Routine routine = Routine.Start(Make("Waiter").AddComponent<MonoBehaviour>(), inRoutine);
            int frames = 0;
            while (routine.Exists() && frames < 600)
            {
                PlayerLoop.Frame(FRAME);
                ++frames;
            }
            Assert.False(routine.Exists());
            return frames;
        }

        /// <summary>
        /// The pooled AudioSource playing the handle's first track.
        /// </summary>
        static protected AudioSource SourceOf(AudioHandle inHandle)
        {
            TrackInstance track = AudioMgr.Get().Pool[inHandle].Tracks[0];
            return (AudioSource) typeof(TrackInstance).GetField("m_Source", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(track);
        }
    }
}
