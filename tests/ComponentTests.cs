using System;
using System.Linq;
using Sylenor.Internal;
using UnityEngine;
using Xunit;

namespace Sylenor.Tests
{
    public class ComponentTests : EngineTest
    {
        /// <summary>
        /// This counts over the whole test's log, so every play since the test began adds one.
        /// </summary>
        private int PlayLines { get { return Log.Split('\n').Count(line => line.StartsWith("[AudioSource] play")); } }

        static private int EventsOnSfx { get { return AudioMgr.Get().MasterBank.GetBus("bus://sfx").Events.Count; } }

        /// <summary>
        /// An AudioPlayer of the tone on an object of its own, its serialized fields filled as the
        /// host's deserialization does before Awake.
        /// </summary>
        private AudioPlayer MakePlayer(AudioTrigger.EventType inType, AudioTrigger.EventMode inMode = AudioTrigger.EventMode.PlayOnce,
            AudioPlayer.PlaybackMode inLimit = AudioPlayer.PlaybackMode.AllowMultiple)
        {
            // The object starts inactive, and SetActive(true) at the end comes only after all four
            // fields hold their values.
            GameObject gameObject = Make(inType.ToString(), false);
            AudioPlayer player = gameObject.AddComponent<AudioPlayer>();
            // The int id is cast so that the boxed value has the field's own type.
            PlayerLoop.SetSerializedField(player, "m_Event", (AudioEventID) AudioEngine.StringToID("event://tone"));
            PlayerLoop.SetSerializedField(player, "m_EventType", inType);
            PlayerLoop.SetSerializedField(player, "m_Mode", inMode);
            PlayerLoop.SetSerializedField(player, "m_Limit", inLimit);
            gameObject.SetActive(true);
            return player;
        }

        [Fact]
        public void AudioPlayersPlayOnEachKindOfTrigger()
        {
            StartEngine();
            // Builds one player for every trigger kind the enum defines.
            AudioTrigger.EventType[] types = Enum.GetValues<AudioTrigger.EventType>();
            AudioPlayer[] players = types.Select(type => MakePlayer(type)).ToArray();
            // Before any message, two of the kinds have already posted, just from their objects
            // being made and activated.
            Assert.Equal(2, EventsOnSfx);

            // Physics reaches the players through messages; each answers only its own kind.
            foreach (AudioPlayer player in players)
            {
                // Every object gets all eight messages, yet each player answers only the kind it
                // was set to. After one frame the event count therefore equals the number of
                // kinds: the two from creation plus one for each message kind.
                player.gameObject.SendMessage("OnTriggerEnter", new Collider());
                player.gameObject.SendMessage("OnTriggerEnter2D", new Collider2D());
                player.gameObject.SendMessage("OnTriggerExit", new Collider());
                player.gameObject.SendMessage("OnTriggerExit2D", new Collider2D());
                player.gameObject.SendMessage("OnCollisionEnter", new Collision());
                player.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D());
                player.gameObject.SendMessage("OnCollisionExit", new Collision());
                player.gameObject.SendMessage("OnCollisionExit2D", new Collision2D());
            }
            Frames(1);
            Assert.Equal(types.Length, EventsOnSfx);
            Assert.Equal(types.Length, PlayLines);
        }

        [Fact]
        public void PlayOnceAgainstPlayMultipleAndInterruptStoppingTheLastSound()
        {
            StartEngine();
            AudioPlayer once = MakePlayer(AudioTrigger.EventType.TriggerEnter);
            // With PlayOnce the second Trigger adds nothing: 0 becomes 1.
            once.Trigger();
            once.Trigger();
            Frames(1);
            Assert.Equal(1, EventsOnSfx);

            AudioPlayer multiple = MakePlayer(AudioTrigger.EventType.TriggerEnter, AudioTrigger.EventMode.PlayMultiple);
            // PlayMultiple posts on each Trigger, 1 + 2 = 3.
            multiple.Trigger();
            multiple.Trigger();
            Frames(1);
            Assert.Equal(3, EventsOnSfx);

            AudioPlayer interrupt = MakePlayer(AudioTrigger.EventType.TriggerEnter, AudioTrigger.EventMode.PlayMultiple, AudioPlayer.PlaybackMode.Interrupt);
            // With Interrupt the second Trigger stops the first sound, so two triggers leave only
            // one more event: 3 becomes 4.
            interrupt.Trigger();
            interrupt.Trigger();
            Frames(1);
            Assert.Equal(4, EventsOnSfx);
        }

        [Fact]
        public void ATriggerFiredBeforeTheEngineIsReadyPlaysOnceItIs()
        {
            // The engine is not initialized here, so the Awake trigger has nothing to play on and
            // no play line appears.
            MakePlayer(AudioTrigger.EventType.Awake);
            Frames(2);
            Assert.Equal(0, PlayLines);

            StartEngine();
            // Once the engine is up, the trigger held from before plays, exactly once.
            Frames(2);
            Assert.Equal(1, PlayLines);
        }

        [Fact]
        public void TheListenerFollowsAnEnabledAudioObjectListener()
        {
            StartEngine();
            GameObject camera = Make("Camera");
            camera.AddComponent<AudioObjectListener>();
            camera.transform.position = new Vector3(4, 5, 6);
            Frames(1);
            // Vector3 uses default struct equality here, so the coordinates must match exactly.
            Assert.Equal(new Vector3(4, 5, 6), AudioMgr.Get().Listener.transform.position);

            // Once the listener's object is inactive, moving it no longer moves the engine's
            // listener.
            camera.SetActive(false);
            camera.transform.position = new Vector3(1, 1, 1);
            Frames(1);
            Assert.Equal(new Vector3(4, 5, 6), AudioMgr.Get().Listener.transform.position);
        }

        [Fact]
        public void RequireAddsAnAudioObjectOnce()
        {
            // Require needs no running engine.
            GameObject gameObject = Make("Speaker");
            AudioObject audioObject = AudioObject.Require(gameObject);
            Assert.Same(audioObject, AudioObject.Require(gameObject));
            // Require also takes the component itself and returns that same component.
            Assert.Same(audioObject, AudioObject.Require(audioObject));
            Assert.Same(audioObject, AudioObject.Find(gameObject));
        }

        [Fact]
        public void AnimationPostsAnEventOnTheAudioObject()
        {
            StartEngine();
            GameObject gameObject = Make("Animated");
            AudioObject audioObject = gameObject.AddComponent<AudioObject>();
            // The event is checked with no frame between, so posting from the animator message
            // reaches the bus at once. It is tied to this object's AudioObject.
            gameObject.SendMessage("PostEventFromAnimator", "event://tone");
            Assert.Equal(1, EventsOnSfx);
            Assert.True(AudioMgr.Get().MasterBank.GetBus("bus://sfx").Events[0].HasObject(audioObject));
        }
    }
}
