// A plain stand-in for the Unity engine, written for this project: the player loop. This class
// is not a Unity API; the host program (the example, the tests) calls it where the Unity player
// would run a frame or quit.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static public class PlayerLoop
    {
        static private readonly List<GameObject> s_Objects = new List<GameObject>();
        static private readonly Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();

        internal static void Register(GameObject inObject) { s_Objects.Add(inObject); }
        internal static void Unregister(GameObject inObject) { s_Objects.Remove(inObject); }

        /// <summary>
        /// Finds a message by name on the type and its base classes, private ones included.
        /// </summary>
        internal static MethodInfo FindMessage(Type inType, string inName)
        {
            string key = inType.FullName + "::" + inName;
            MethodInfo method;
            if (!s_Messages.TryGetValue(key, out method))
            {
                for (Type type = inType; type != null && method == null; type = type.BaseType)
                {
                    foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == inName && candidate.GetParameters().Length <= 1)
                        {
                            method = candidate;
                            break;
                        }
                    }
                }
                s_Messages[key] = method;
            }
            return method;
        }

        /// <summary>
        /// Fills a serialized field, on the type or its base classes, as the host's scene loading
        /// does.
        /// </summary>
        static public void SetSerializedField(object inTarget, string inName, object inValue)
        {
            for (Type type = inTarget.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(inTarget, inValue);
                    return;
                }
            }
            throw new MissingFieldException(inTarget.GetType().Name, inName);
        }

        static private List<T> Snapshot<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject gameObject in s_Objects.ToArray())
            {
                foreach (Component component in gameObject.Components)
                {
                    if (component is T)
                        list.Add((T) component);
                }
            }
            return list;
        }

        /// <summary>
        /// Runs one frame: Start, Update and LateUpdate on active and enabled behaviours, then
        /// advances the playing audio sources and the audio clock by the given time.
        /// </summary>
        static public void Frame(float inDeltaTime)
        {
            Time.deltaTime = inDeltaTime;

            List<MonoBehaviour> behaviours = Snapshot<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour && behaviour.isActiveAndEnabled)
                    behaviour.TryStart();
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour && behaviour.isActiveAndEnabled)
                    behaviour.Send("Update");
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour && behaviour.isActiveAndEnabled)
                    behaviour.Send("LateUpdate");
            }

            foreach (AudioSource source in Snapshot<AudioSource>())
            {
                if (source.isActiveAndEnabled)
                    source.Advance(inDeltaTime);
            }
            AudioSettings.dspTime += inDeltaTime;
        }

        /// <summary>
        /// Quits the application: OnApplicationQuit on every behaviour, then every object is
        /// destroyed.
        /// </summary>
        static public void Quit()
        {
            foreach (MonoBehaviour behaviour in Snapshot<MonoBehaviour>())
                behaviour.Send("OnApplicationQuit");

            foreach (GameObject gameObject in s_Objects.ToArray())
                Object.Destroy(gameObject);
        }
    }
}
