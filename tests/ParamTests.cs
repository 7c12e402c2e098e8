/*
 * Checks how parameters, variants, states, realtime curves and bus settings shape a playing
 * source. Values are read and written through AudioEngine.Params, an AudioObject's Params and
 * AudioEngine.Settings. An object's set falls back to the global set unless it holds its own
 * override. Each test changes a value, then advances time with Frames so the change reaches the
 * AudioSource that SourceOf returns.
 */
using UnityEngine;
using Xunit;

namespace Sylenor.Tests
{
    public class ParamTests : EngineTest
    {
        [Fact]
        public void AnObjectsOverrideWinsAndClearingItFallsBackToTheGlobalValue()
        {
            StartEngine();
            AudioObject audioObject = Make("Speaker").AddComponent<AudioObject>();
            // The object has no override yet, so it reads the global 0.25.
            AudioEngine.Params.SetFloat("param://float", 0.25f);
            Assert.Equal(0.25f, audioObject.Params.GetFloat("param://float"));

            audioObject.Params.SetFloat("param://float", 0.75f);
            Assert.Equal(0.75f, audioObject.Params.GetFloat("param://float"));
            // Setting the value on the object leaves the global value untouched.
            Assert.Equal(0.25f, AudioEngine.Params.GetFloat("param://float"));

            audioObject.Params.ClearOverride("param://float");
            Assert.Equal(0.25f, audioObject.Params.GetFloat("param://float"));
        }

        [Fact]
        public void VariantsAreSelectedByTheirConditions()
        {
            StartEngine();
            AudioEngine.Params.SetInt("param://int", 1);
            // The variant is chosen at post time, so each handle keeps the variant that matched at
            // its own post: 1 selects the variant with 0.5 volume, and 0 falls back to full
            // volume.
            AudioHandle matched = AudioEngine.PostEvent("event://variant");
            AudioEngine.Params.SetInt("param://int", 0);
            AudioHandle fallback = AudioEngine.PostEvent("event://variant");
            Frames(1);
            Assert.Equal(0.5f, SourceOf(matched).volume);
            Assert.Equal(1f, SourceOf(fallback).volume);

            // Play selects again: the matched variant has as many tracks, which take its settings.
            AudioEngine.Params.SetInt("param://int", 1);
            fallback.Play();
            Frames(1);
            Assert.Equal(0.5f, SourceOf(fallback).volume);
        }

        [Fact]
        public void AStateChangeBlendsTheVolumeOverItsTransition()
        {
            StartEngine();
            AudioHandle handle = AudioEngine.PostEvent("event://state");
            Frames(1);
            AudioSource source = SourceOf(handle);
            Assert.Equal(1f, source.volume);

            // The state change blends the volume from 1 toward 0.2. After 15 frames it sits in
            // between, and after 31 it has arrived.
            AudioEngine.Params.SetState("param://state", 1);
            Frames(15);
            Assert.InRange(source.volume, 0.4f, 0.8f);
            Frames(16);
            Assert.Equal(0.2f, source.volume, 3);

            // The transition back has a duration of its own: none.
            AudioEngine.Params.SetState("param://state", 0);
            Frames(1);
            Assert.Equal(1f, source.volume, 3);
        }

        [Fact]
        public void ARealtimeCurveFollowsAParameterFade()
        {
            StartEngine();
            AudioHandle handle = AudioEngine.PostEvent("event://curve");
            Frames(1);
            AudioSource source = SourceOf(handle);
            Assert.Equal(1f, source.volume, 3);
            Assert.Equal(1f, source.spatialBlend, 3);

            // With a third argument, SetRealtime fades the parameter to 0. GetRealtime reads 0 at
            // once, while the source follows the fade over frames.
            AudioEngine.Params.SetRealtime("param://rtpc", 0, 0.5f);
            Assert.Equal(0f, AudioEngine.Params.GetRealtime("param://rtpc"));
            Frames(15);
            Assert.InRange(source.volume, 0.3f, 0.7f);
            Frames(16);
            // At 0 the curve drives volume and spatial blend to 0, and the source ends up muted.
            Assert.Equal(0f, source.volume, 3);
            Assert.Equal(0f, source.spatialBlend, 3);
            Assert.True(source.mute);
        }

        [Fact]
        public void ResetsReturnARealtimeParameterAndItsTargetToTheDefaultOnlyInTheirOwnSet()
        {
            StartEngine();
            int paramID = AudioEngine.StringToID("param://rtpc");
            // The parameter's default is 1: Reset by name or by ID must bring a changed value back
            // to it.
            AudioEngine.Params.SetRealtime("param://rtpc", 0.25f);
            AudioEngine.Params.Reset("param://rtpc");
            Assert.Equal(1f, AudioEngine.Params.GetRealtime("param://rtpc"));
            AudioEngine.Params.SetRealtime(paramID, 0.25f);
            AudioEngine.Params.Reset(paramID);
            Assert.Equal(1f, AudioEngine.Params.GetRealtime(paramID));

            // On an object's set a reset makes its own override and leaves the global value.
            AudioObject audioObject = Make("Speaker").AddComponent<AudioObject>();
            AudioEngine.Params.SetRealtime("param://rtpc", 0.5f);
            // Resetting through the object sets only the object's own value; the global 0.5 stays.
            audioObject.Params.ResetRealtime(paramID, 0.5f);
            Assert.Equal(0.5f, AudioEngine.Params.GetRealtime(paramID));
            audioObject.Params.ClearOverride(paramID);
            // With the override cleared, a reset by name leaves the object reading the default 1
            // while the global stays at 0.5.
            audioObject.Params.ResetRealtime("param://rtpc");
            Assert.Equal(0.5f, AudioEngine.Params.GetRealtime("param://rtpc"));
            Assert.Equal(1f, audioObject.Params.GetRealtime("param://rtpc"));
        }

        [Fact]
        public void AnUnknownParameterWarnsAndChangesNothing()
        {
            StartEngine();
            // An unknown name logs a warning, and reading that name gives 0.
            AudioEngine.Params.SetFloat("param://none", 1);
            Assert.Contains("No parameter with name param://none", Log);
            Assert.Equal(0, AudioEngine.Params.GetFloat("param://none"));
        }

        [Fact]
        public void BusSettingsReachThePlayingSource()
        {
            StartEngine();
            AudioHandle handle = AudioEngine.PostEvent("event://tone");
            // Each bus setting reaches the tone's source within one frame.
            AudioEngine.Settings.SetVolume("bus://sfx", 0.5f);
            AudioEngine.Settings.SetPitch("bus://sfx", 0.5f);
            AudioEngine.Settings.SetLowPass("bus://sfx", 1);
            AudioEngine.Settings.SetSpatial("bus://sfx", 0.25f);
            Frames(1);
            AudioSource source = SourceOf(handle);
            Assert.Equal(0.5f, AudioEngine.Settings.GetVolume("bus://sfx"));
            Assert.Equal(0.5f, source.volume);
            Assert.Equal(0.5f, source.pitch);
            Assert.Equal(17, source.GetComponent<AudioLowPassFilter>().cutoffFrequency, 1);
            Assert.Equal(0.25f, source.spatialBlend);

            AudioEngine.Settings.SetMute("bus://sfx", true);
            Frames(1);
            Assert.True(source.mute);

            // Pausing the bus stops the source but keeps its event alive.
            AudioEngine.Settings.SetPause("bus://sfx", true);
            Frames(1);
            Assert.False(source.isPlaying);
            Assert.True(handle.Exists());
        }

        [Fact]
        public void AnUnknownBusGivesTheNeutralValue()
        {
            StartEngine();
            // A bus that does not exist reads as neutral: 1 for volume, pitch and spatial blend, 0
            // for low pass, and neither muted nor paused.
            Assert.Equal(1, AudioEngine.Settings.GetVolume("bus://none"));
            Assert.Equal(1, AudioEngine.Settings.GetPitch("bus://none"));
            Assert.Equal(1, AudioEngine.Settings.GetSpatial("bus://none"));
            Assert.Equal(0, AudioEngine.Settings.GetLowPass("bus://none"));
            Assert.False(AudioEngine.Settings.GetMute("bus://none"));
            Assert.False(AudioEngine.Settings.GetPause("bus://none"));
        }

        [Fact]
        public void ABusDucksWhileItsSourceBusPlaysAndComesBackAfter()
        {
            StartEngine();
            AudioHandle music = AudioEngine.PostEvent("event://music");
            Frames(2);
            AudioSource source = SourceOf(music);
            Assert.Equal(1f, source.volume);

            // The tone's bus ducks the music: its volume drops over several frames and settles at
            // 0.25 by the tenth.
            AudioEngine.PostEvent("event://tone");
            Frames(3);
            Assert.InRange(source.volume, 0.3f, 0.9f);
            Frames(7);
            Assert.Equal(0.25f, source.volume, 3);

            // The tone ends after 30 frames; the decay takes 6.
            Frames(35);
            // The tone's remaining 20 frames plus the 6-frame decay fit within these 35, so the
            // music is back at full volume.
            Assert.Equal(1f, source.volume, 3);
        }
    }
}
