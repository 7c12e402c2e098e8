/*
 * Covers the engine's lifetime: starting through an AudioBootstrap component, shutting down, and
 * the state once the application quits.
 */
using System;
using Sylenor.Internal;
using UnityEngine;
using Xunit;

namespace Sylenor.Tests
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void BootstrapAwakeInitializesAndShutdownEndsTheEngine()
        {
            // The object starts inactive so the settings field can be set before activation runs
            // AudioBootstrap's Awake.
            GameObject gameObject = Make("Bootstrap", false);
            PlayerLoop.SetSerializedField(gameObject.AddComponent<AudioBootstrap>(), "m_Settings", Settings());
            Assert.False(AudioEngine.IsInitialized());

            gameObject.SetActive(true);
            Assert.True(AudioEngine.IsInitialized());
            // Loading is still under way right after start and finishes within 2 frames.
            Assert.True(AudioEngine.IsLoading());
            Frames(2);
            Assert.False(AudioEngine.IsLoading());
            Bank master;
            Assert.True(AudioMgr.Get().MasterBank.TryGetBank(Bank.MASTER_BANK_ID, out master));
            Assert.True(AudioEngine.HasEvent("event://tone"));

            AudioEngine.Shutdown();
            Assert.False(AudioEngine.IsInitialized());
            // After Shutdown a post throws, whereas after quitting it returns AudioHandle.Null.
            Assert.Throws<InvalidOperationException>(() => AudioEngine.PostEvent("event://tone"));
        }

        [Fact]
        public void AfterTheApplicationQuitsCallsReturnTheirDefaults()
        {
            StartEngine();
            try
            {
                // Once the application quits, calls give defaults: a null handle, no Params, a
                // neutral volume of 1 and no loading.
                PlayerLoop.Quit();
                Assert.True(AudioMgr.IsShuttingDown());
                Assert.False(AudioEngine.IsInitialized());
                Assert.Equal(AudioHandle.Null, AudioEngine.PostEvent("event://tone"));
                Assert.Null(AudioEngine.Params);
                Assert.Equal(1, AudioEngine.Settings.GetVolume("bus://sfx"));
                Assert.False(AudioEngine.IsLoading());
            }
            finally
            {
                // The flag stays set once sent: clear it so that no other test depends on this one.
                typeof(AudioMgr).GetField("s_AppQuitting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            }
        }
    }
}
