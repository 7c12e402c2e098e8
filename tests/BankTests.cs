using Sylenor.Internal;
using Xunit;

namespace Sylenor.Tests
{
    public class BankTests : EngineTest
    {
        [Fact]
        public void ASecondBankLoadsAndUnloadsByNameAndById()
        {
            StartEngine();
            // Loading is not done inside the call: right after it the engine reports loading and
            // the event is still absent, and it only appears after RunUntilDone has stepped
            // frames.
            AudioEngine.LoadBank("bank://second");
            Assert.True(AudioEngine.IsLoading());
            Assert.False(AudioEngine.HasEvent("event://second"));
            RunUntilDone(AudioEngine.WaitToFinishLoading());
            Assert.True(AudioEngine.HasEvent("event://second"));
            // Its bus hangs under bus://sfx, and leaves it with the bank.
            Bus sfx = AudioMgr.Get().MasterBank.GetBus("bus://sfx");
            Assert.Single(sfx.ChildBus);
            // Unloading takes effect inside the call, since the checks that follow run no frames
            // between them.
            AudioEngine.UnloadBank("bank://second");
            Assert.False(AudioEngine.HasEvent("event://second"));
            Assert.Empty(sfx.ChildBus);

            // Settings() keys this bank by the same StringToID value, so loading by id reaches the
            // same entry as loading by name.
            int bankID = AudioEngine.StringToID("bank://second");
            AudioEngine.LoadBank(bankID);
            RunUntilDone(AudioEngine.WaitToFinishLoading());
            Assert.True(AudioEngine.HasEvent("event://second"));
            AudioEngine.UnloadBank(bankID);
            Assert.False(AudioEngine.HasEvent("event://second"));
        }

        [Fact]
        public void ABankTheSettingsDoNotListLogsAnErrorAndLoadsNothing()
        {
            StartEngine();
            int bankID = AudioEngine.StringToID("bank://missing");
            AudioEngine.LoadBank(bankID);
            RunUntilDone(AudioEngine.WaitToFinishLoading());
            // Log holds all console output since the test object was built, which is where the
            // stub's Debug writes go.
            Assert.Contains("No bank with the given id " + bankID, Log);
            Assert.Contains("Unable to load bank with ID " + bankID, Log);
            Bank bank;
            Assert.False(AudioMgr.Get().MasterBank.TryGetBank(bankID, out bank));
        }

        [Fact]
        public void ABankFromStreamingAssetsLoadsAndItsEventPlays()
        {
            // With true, the master entry points at Banks/stream and the streaming flag is passed
            // to the settings.
            StartEngine(true);
            AudioHandle handle = AudioEngine.PostEvent("event://stream");
            Frames(2);
            // SourceOf reads the private source of the handle's first pooled track by reflection.
            Assert.True(SourceOf(handle).isPlaying);
            Assert.Equal("stream", SourceOf(handle).clip.name);
        }
    }
}
