/*
 * Tests samples loaded on demand through AudioEngine.Dynamic, from Resources and from
 * StreamingAssets, stepping frames with RunUntilDone. The tests check each sample's status,
 * release by id or by path, the failed flag, and a retry that succeeds once a file copied in
 * during the test is present.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Sylenor.Tests
{
    public class DynamicSampleTests : EngineTest
    {
        /// <summary>
        /// This also asserts that the id is still known, and a released id no longer is.
        /// </summary>
        static private LoadStatus StatusOf(int inSampleID)
        {
            LoadStatus status;
            Assert.True(AudioEngine.Dynamic.TryGetSampleStatus(inSampleID, out status));
            return status;
        }

        [Fact]
        public void DynamicSamplesLoadFromResourcesAndStreamingAndRelease()
        {
            StartEngine();
            int fromResources = AudioEngine.Dynamic.LoadSampleFromResources("Audio/high");
            // The default .ogg extension is added.
            int fromStreaming = AudioEngine.Dynamic.LoadSampleFromStreaming("Audio/stream");
            // Right after the request nothing is in yet, because loads only progress while frames
            // run.
            Assert.Equal(LoadStatus.NotLoaded, StatusOf(fromResources));
            RunUntilDone(AudioEngine.WaitToFinishLoading(true));
            Assert.Equal(LoadStatus.Loaded, StatusOf(fromResources));
            Assert.Equal(LoadStatus.Loaded, StatusOf(fromStreaming));
            Assert.False(AudioEngine.Dynamic.DynamicSamplesFailed());

            LoadStatus status;
            Assert.True(AudioEngine.Dynamic.ReleaseSample(fromResources));
            Assert.False(AudioEngine.Dynamic.TryGetSampleStatus(fromResources, out status));
            // Release also accepts the same path string the load was given.
            Assert.True(AudioEngine.Dynamic.ReleaseSample("Audio/stream"));
            Assert.False(AudioEngine.Dynamic.TryGetSampleStatus(fromStreaming, out status));
        }

        [Fact]
        public void AMissingSampleFailsAndARetryLoadsItOnceTheFileIsThere()
        {
            StartEngine();
            // later.ogg does not exist yet, so this load is bound to fail.
            int sampleID = AudioEngine.Dynamic.LoadSampleFromStreaming("Audio/later");
            // A sample still loading is not queued again.
            AudioEngine.Dynamic.RetryFailedSamples();
            RunUntilDone(AudioEngine.WaitToFinishLoading(true));
            // Splitting into exactly two parts means the error text appears once, so the early
            // retry did not start a second load.
            Assert.Equal(2, Log.Split("Error loading audio").Length);
            Assert.True(AudioEngine.Dynamic.DynamicSamplesFailed());
            Assert.Equal(LoadStatus.Error, StatusOf(sampleID));

            string folder = Path.Combine(Application.streamingAssetsPath, "Audio");
            // A copy of an existing sample serves as the missing file; true lets it overwrite a
            // leftover copy.
            File.Copy(Path.Combine(folder, "stream.ogg"), Path.Combine(folder, "later.ogg"), true);
            try
            {
                AudioEngine.Dynamic.RetryFailedSamples();
                RunUntilDone(AudioEngine.WaitToFinishLoading(true));
                Assert.False(AudioEngine.Dynamic.DynamicSamplesFailed());
                Assert.Equal(LoadStatus.Loaded, StatusOf(sampleID));
            }
            finally
            {
                // Deleting the copy keeps the first failure reproducible on the next run.
                File.Delete(Path.Combine(folder, "later.ogg"));
            }
        }
    }
}
