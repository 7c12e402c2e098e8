/*
 * Drives AudioEngine through whole frames and checks the life of posted events: how they start and
 * play their clip, fade, seek, pause and end, and how a handle maps onto a pooled slot. Each test
 * calls StartEngine first, advances time with Frames, and inspects the AudioSource behind a handle
 * through SourceOf. The timings in these comments use 60 frames per second, since the tone's half
 * second lasts 30 frames, and clips at 8 kHz. A handle packs a slot index and a counter, so the
 * tests compare handles through INDEX_MASK and COUNTER_SHIFT.
 */
using Sylenor.Internal;
using UnityEngine;
using Xunit;

namespace Sylenor.Tests
{
    public class EventTests : EngineTest
    {
        [Fact]
        public void PostedEventsPlayTheirSampleAndEndAtItsEnd()
        {
            StartEngine();
            AudioObject audioObject = Make("Speaker").AddComponent<AudioObject>();
            int eventID = AudioEngine.StringToID("event://tone");
            // Five routes to one event: by name, by int ID, by typed ID, from an AudioObject, and
            // with the ReplayableInstance flag. Each must start and end the same way.
            AudioHandle[] handles = new AudioHandle[]
            {
                AudioEngine.PostEvent("event://tone"),
                AudioEngine.PostEvent(eventID),
                AudioEngine.PostEvent((AudioEventID) eventID),
                audioObject.PostEvent("event://tone"),
                AudioEngine.PostEvent("event://tone", null, AudioEventFlags.ReplayableInstance),
            };
            // A track without samples has no clip to play or seek; its event ends.
            AudioHandle empty = AudioEngine.PostEvent("event://empty");

            // One frame lets every post start its source before the clip is checked.
            Frames(1);
            foreach (AudioHandle handle in handles)
            {
                Assert.True(SourceOf(handle).isPlaying);
                Assert.Equal("tone", SourceOf(handle).clip.name);
            }
            // The tone lasts half a second: 30 frames.
            Frames(27);
            // After 28 frames, two short of the tone's 30, the object-posted instance is still
            // playing.
            Assert.True(handles[3].IsPlaying());
            // 8 more frames make 36, past the 30-frame end, so every handle and the empty event
            // must be gone.
            Frames(8);
            foreach (AudioHandle handle in handles)
                Assert.False(handle.Exists());
            Assert.False(empty.Exists());
        }

        [Fact]
        public void HasEventFindsKnownEventsAndAnUnknownNamePostsNothing()
        {
            StartEngine();
            int eventID = AudioEngine.StringToID("event://tone");
            // The name, the int ID and the typed ID must all find the same event.
            Assert.True(AudioEngine.HasEvent("event://tone"));
            Assert.True(AudioEngine.HasEvent(eventID));
            Assert.True(AudioEngine.HasEvent((AudioEventID) eventID));
            Assert.False(AudioEngine.HasEvent("event://none"));
            // An unknown name gives AudioHandle.Null rather than throwing.
            Assert.Equal(AudioHandle.Null, AudioEngine.PostEvent("event://none"));
        }

        [Fact]
        public void HandlesPauseResumeAndStopWithAFade()
        {
            StartEngine();
            AudioHandle handle = AudioEngine.PostEvent("event://tone");
            Frames(2);
            AudioSource source = SourceOf(handle);

            // Pause takes a frame to reach the source; after that, timeSamples must stay frozen
            // for 5 more frames.
            handle.Pause();
            Frames(1);
            Assert.True(handle.IsPaused());
            Assert.False(source.isPlaying);
            int position = source.timeSamples;
            Frames(5);
            Assert.Equal(position, source.timeSamples);
            // A seek while paused lands at once; 0.25 s is sample 2000.
            handle.SeekPlaybackPosition(0.25f);
            Assert.Equal(2000, source.timeSamples);

            handle.Resume();
            Frames(1);
            Assert.True(source.isPlaying);
            // One frame of play after Resume adds about 1/60 s, so 0.25 becomes about 0.267,
            // inside 0.26 to 0.27.
            Assert.InRange(handle.GetPlaybackPosition(), 0.26f, 0.27f);

            // A 0.1 s fade is 6 frames; after 3 the volume must be partway down, between 0.1 and
            // 0.9.
            handle.Stop(0.1f);
            Frames(3);
            Assert.InRange(source.volume, 0.1f, 0.9f);
            // Play during the fade brings the volume back.
            handle.Play();
            Frames(1);
            Assert.Equal(1, source.volume);

            // 8 frames outlast the 6-frame fade, after which the handle no longer exists.
            handle.Stop(0.1f);
            Frames(8);
            Assert.False(handle.Exists());
        }

        [Fact]
        public void HandlesTransitionVolumePitchAndLowPassAndMuteSeekAndPlace()
        {
            StartEngine();
            int eventID = AudioEngine.StringToID("event://tone");
            AudioHandle handle = AudioEngine.PostEvent(eventID);
            Frames(1);
            AudioSource source = SourceOf(handle);
            // GetEventID gives back the typed form of the int the event was posted with.
            Assert.Equal((AudioEventID) eventID, handle.GetEventID());

            // The setters chain on the handle. The three 0.1 s transitions take 6 frames, while
            // mute applies with no transition.
            handle.SetVolume(0.5f, 0.1f).SetPitch(0.5f, 0.1f).SetLowPass(1, 0.1f).SetMute(true);
            Frames(3);
            // Halfway through, the volume lies between its start of 1 and its target of 0.5.
            Assert.InRange(source.volume, 0.6f, 0.9f);
            Assert.True(source.mute);
            // 7 frames in all, past the 6-frame transitions, so each value has reached its target.
            Frames(4);
            Assert.Equal(0.5f, source.volume, 3);
            Assert.Equal(0.5f, source.pitch, 3);
            Assert.True(source.GetComponent<AudioLowPassFilter>().enabled);
            Assert.Equal(17, source.GetComponent<AudioLowPassFilter>().cutoffFrequency, 1);

            handle.SetMute(false).SeekPlaybackPosition(0.25f);
            // A seek shows in GetPlaybackPosition before any frame runs.
            Assert.Equal(0.25f, handle.GetPlaybackPosition(), 3);
            Frames(1);
            float[] output = new float[64];
            // After unmuting and one frame, GetOutputData must report success and fill the buffer
            // with at least one non-zero sample.
            Assert.True(handle.GetOutputData(output, 0, 0));
            Assert.Contains(output, sample => sample != 0);

            handle.OverridePosition(new Vector3(3, 0, 4));
            // OverridePosition moves the source's transform straight away, with no frame in
            // between.
            Assert.Equal(new Vector3(3, 0, 4), source.transform.position);
        }

        [Fact]
        public void WaitEndsWithTheEventReleaseEndsItAndAStaleHandleControlsNothing()
        {
            StartEngine();
            AudioHandle waited = AudioEngine.PostEvent("event://tone");
            // The count RunUntilDone returns for the wait must fall between 30 and 36, near the
            // tone's 30 frames, and the handle must be gone afterwards.
            Assert.InRange(RunUntilDone(waited.Wait()), 30, 36);
            Assert.False(waited.Exists());

            AudioHandle stale = AudioEngine.PostEvent("event://tone");
            // Release ends the instance after a frame, which frees its slot.
            stale.Release();
            Frames(1);
            Assert.False(stale.Exists());

            AudioHandle current = AudioEngine.PostEvent("event://tone");
            // The next post takes the freed slot, so the two handles share an index and differ
            // only in their counter.
            Assert.Equal((uint) stale & AudioPooling.INDEX_MASK, (uint) current & AudioPooling.INDEX_MASK);
            // Calls through the stale handle must reach nothing: the current instance keeps
            // playing at volume 1.
            stale.SetVolume(0).Stop();
            Frames(1);
            Assert.True(current.IsPlaying());
            Assert.Equal(1, SourceOf(current).volume);
        }

        [Fact]
        public void AnOverriddenSampleOrClipPlaysOncePlayIsCalled()
        {
            StartEngine();
            // PlayManually holds each instance until Play. OverrideSample swaps its sample first,
            // by sample ID here and by clip below.
            AudioHandle byID = AudioEngine.PostEvent("event://tone", null, AudioEventFlags.PlayManually)
                .OverrideSample(AudioEngine.StringToID("sample://high"));
            AudioClip clip = (AudioClip) Resources.LoadAsync<AudioClip>("Audio/high").asset;
            AudioHandle byClip = AudioEngine.PostEvent("event://tone", null, AudioEventFlags.PlayManually).OverrideSample(clip);
            AudioHandle plain = AudioEngine.PostEvent("event://tone", null, AudioEventFlags.PlayManually);
            // A manual event stays silent and alive until Play.
            Frames(5);
            Assert.True(byID.Exists() && plain.Exists());
            Assert.False(byID.IsPlaying() || plain.IsPlaying());
            Assert.False(SourceOf(byID).isPlaying);
            byID.Play();
            byClip.Play();
            plain.Play();
            // Two frames after Play, each source must hold its chosen clip and be playing.
            Frames(2);
            Assert.Equal("tone", SourceOf(plain).clip.name);
            Assert.True(SourceOf(plain).isPlaying);
            Assert.Equal("high", SourceOf(byID).clip.name);
            Assert.True(SourceOf(byID).isPlaying);
            Assert.Same(clip, SourceOf(byClip).clip);
            Assert.True(SourceOf(byClip).isPlaying);
            // The high tone lasts a quarter of a second: 15 frames.
            Frames(20);
            // 22 frames after Play outlast the 15-frame high tone, so both overridden instances
            // have ended.
            Assert.False(byID.Exists());
            Assert.False(byClip.Exists());
        }

        [Fact]
        public void ASeekPastTheEndWrapsALoopAndStopsAtTheLastSampleOtherwise()
        {
            StartEngine();
            AudioHandle loop = AudioEngine.PostEvent("event://music");
            AudioHandle once = AudioEngine.PostEvent("event://tone");
            Frames(1);
            // The tone has 4000 samples at 8 kHz: 1.3 s is sample 10400.
            loop.SeekPlaybackPosition(1.3f);
            once.SeekPlaybackPosition(1.3f);
            // The loop wraps back by whole clip lengths to 2400, while the one-shot stops at 3999,
            // its last sample index.
            Assert.Equal(2400, SourceOf(loop).timeSamples);
            Assert.Equal(3999, SourceOf(once).timeSamples);
        }

        [Fact]
        public void AReusedSlotKeepsNoDelayOrSeekFromItsLastUse()
        {
            StartEngine();
            // The delayed tone waits a quarter of a second: 15 frames.
            AudioHandle delayed = AudioEngine.PostEvent("event://delayed");
            // 3 of the 15 delay frames pass before the stop, leaving 12 unused.
            Frames(3);
            delayed.Stop(0);
            Frames(1);
            // If this post is handed the delayed event's freed slot, it must still start with no
            // delay.
            AudioHandle overridden = AudioEngine.PostEvent("event://tone", null, AudioEventFlags.PlayManually)
                .OverrideSample(AudioEngine.StringToID("sample://high")).Play();
            // The left-over 0.2 s of delay would hold it back for 12 more frames.
            Frames(2);
            Assert.True(SourceOf(overridden).isPlaying);

            overridden.Stop(0);
            Frames(1);
            // This instance seeks to 0.3 s, sample 2400, but is released without playing, so its
            // seek must not carry over to the next post.
            AudioEngine.PostEvent("event://tone", null, AudioEventFlags.PlayManually).SeekPlaybackPosition(0.3f).Release();
            Frames(1);
            AudioHandle next = AudioEngine.PostEvent("event://tone");
            Frames(1);
            // One frame at 8 kHz is about 133 samples.
            Assert.InRange(SourceOf(next).timeSamples, 1, 200);
        }

        [Fact]
        public void StopAllStopsOneObjectsEventsThenAll()
        {
            StartEngine();
            AudioObject first = Make("First").AddComponent<AudioObject>();
            AudioObject second = Make("Second").AddComponent<AudioObject>();
            AudioHandle firstHandle = first.PostEvent("event://tone");
            AudioHandle secondHandle = second.PostEvent("event://tone");
            AudioHandle music = AudioEngine.PostEvent("event://music");
            Frames(1);

            // StopAll on one AudioObject must stop only the events posted through it; the other
            // object's events and the engine's own events stay.
            first.StopAll();
            Frames(1);
            Assert.False(firstHandle.Exists());
            Assert.True(secondHandle.Exists());
            Assert.True(music.Exists());

            // The engine-wide StopAll then reaches every remaining instance.
            AudioEngine.StopAll();
            Frames(1);
            Assert.False(secondHandle.Exists());
            Assert.False(music.Exists());
        }

        [Fact]
        public void MaxVoicesEvictsTheOldestTransientInstanceBeforeAPreservedOne()
        {
            StartEngine();
            AudioHandle preserved = AudioEngine.PostEvent("event://limited", null, AudioEventFlags.Preserve);
            Frames(1);
            AudioHandle older = AudioEngine.PostEvent("event://limited");
            Frames(1);
            // Posting newer evicts older at once, not the earlier preserved instance.
            AudioHandle newer = AudioEngine.PostEvent("event://limited");
            Assert.True(preserved.Exists());
            Assert.False(older.Exists());
            Assert.True(newer.Exists());

            Frames(1);
            // The next post evicts newer, which is now the oldest transient instance, and
            // preserved still survives.
            AudioEngine.PostEvent("event://limited");
            Assert.False(newer.Exists());
            Assert.True(preserved.Exists());
        }

        [Fact]
        public void AReusedSlotsCounterSkipsZeroWhenItWraps()
        {
            StartEngine();
            // The low bits of the released handle give the slot that every following post must
            // reuse.
            uint slot = (uint) AudioEngine.PostEvent("event://tone", null, AudioEventFlags.PlayManually).Release() & AudioPooling.INDEX_MASK;
            Frames(1);
            // 256 reuses drive the counter through its full byte, so it wraps at least once, yet
            // its shifted value must never be zero.
            for (int i = 0; i < 256; ++i)
            {
                uint handle = (uint) AudioEngine.PostEvent("event://tone", null, AudioEventFlags.PlayManually).Release();
                Assert.Equal(slot, handle & AudioPooling.INDEX_MASK);
                Assert.NotEqual(0u, handle >> AudioPooling.COUNTER_SHIFT);
                // A frame lets each release finish before the next post takes the slot.
                Frames(1);
            }
        }
    }
}
