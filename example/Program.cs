// The start: plays the host's (the Unity player's) part on the engine stand-in. It builds a scene
// as the host would, filling serialized fields the way the host's deserialization does, then runs
// frames and quits.
using System;
using System.Collections.Generic;
using Sylenor;
using Sylenor.Internal;
using UnityEngine;

static class Program
{
    static int Main()
    {
        AudioEngineSettings settings = ScriptableObject.CreateInstance<AudioEngineSettings>();
        settings.Create(false, new Dictionary<int, string>() { { Bank.MASTER_BANK_ID, "Banks/master" } }, 4);

        GameObject bootstrap = new GameObject("Bootstrap");
        bootstrap.SetActive(false);
        PlayerLoop.SetSerializedField(bootstrap.AddComponent<AudioBootstrap>(), "m_Settings", settings);
        bootstrap.SetActive(true);

        new GameObject("Listener").AddComponent<AudioObjectListener>();

        GameObject speaker = new GameObject("Speaker");
        speaker.SetActive(false);
        speaker.transform.position = new Vector3(2, 0, 1);
        AudioObject audioObject = speaker.AddComponent<AudioObject>();
        AudioPlayer player = speaker.AddComponent<AudioPlayer>();
        PlayerLoop.SetSerializedField(player, "m_Event", (AudioEventID) AudioEngine.StringToID("event://tone"));
        PlayerLoop.SetSerializedField(player, "m_Object", audioObject);
        PlayerLoop.SetSerializedField(player, "m_EventType", AudioTrigger.EventType.Start);
        speaker.SetActive(true);

        // 60 frames a second, for a second: the tone lasts half of one.
        for (int frame = 0; frame < 60; ++frame)
        {
            PlayerLoop.Frame(1f / 60);
        }
        PlayerLoop.Quit();

        Console.WriteLine("Example done.");
        return 0;
    }
}
