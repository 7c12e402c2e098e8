// A plain stand-in for the Unity engine, written for this project: values, math, time, logging
// and the attributes the scripts carry.
using System;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float inX, float inY, float inZ)
        {
            x = inX;
            y = inY;
            z = inZ;
        }

        static public Vector3 operator +(Vector3 inA, Vector3 inB) { return new Vector3(inA.x + inB.x, inA.y + inB.y, inA.z + inB.z); }
        static public Vector3 operator -(Vector3 inA, Vector3 inB) { return new Vector3(inA.x - inB.x, inA.y - inB.y, inA.z - inB.z); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    /// <summary>
    /// Nothing turns here: a rotation is only stored and copied.
    /// </summary>
    public struct Quaternion
    {
        static public Quaternion identity { get { return new Quaternion(); } }
    }

    static public class Mathf
    {
        static public int Min(int inA, int inB) { return Math.Min(inA, inB); }
        static public float Min(float inA, float inB) { return Math.Min(inA, inB); }
        static public float Max(float inA, float inB) { return Math.Max(inA, inB); }
        static public float Clamp(float inValue, float inMin, float inMax) { return inValue < inMin ? inMin : (inValue > inMax ? inMax : inValue); }
        static public float Clamp01(float inValue) { return Clamp(inValue, 0, 1); }
        static public float Log10(float inValue) { return (float) Math.Log10(inValue); }
        static public float Pow(float inValue, float inPower) { return (float) Math.Pow(inValue, inPower); }
        static public float LerpUnclamped(float inA, float inB, float inT) { return inA + (inB - inA) * inT; }
        static public int RoundToInt(float inValue) { return (int) Math.Round(inValue); }
    }

    static public class Random
    {
        static private readonly System.Random s_Random = new System.Random();

        /// <summary>
        /// Max is exclusive; returns min where max is not above it.
        /// </summary>
        static public int Range(int inMin, int inMax)
        {
            return inMax <= inMin ? inMin : s_Random.Next(inMin, inMax);
        }

        /// <summary>
        /// Both ends are inclusive.
        /// </summary>
        static public float Range(float inMin, float inMax)
        {
            return inMin + (inMax - inMin) * (s_Random.Next(0, 0x1000001) / (float) 0x1000000);
        }
    }

    static public class Time
    {
        static public float deltaTime { get; internal set; }
    }

    static public class Debug
    {
        /// <summary>
        /// This is always true in this stub, while Unity gives false in a release player build.
        /// </summary>
        static public bool isDebugBuild { get { return true; } }

        /// <summary>
        /// Messages go to standard output, which EngineTest redirects into its log, unlike Unity,
        /// which writes to its own console and log file.
        /// </summary>
        static public void Log(object inMessage) { Console.WriteLine(inMessage); }
        static public void LogWarning(object inMessage) { Console.WriteLine("Warning: " + inMessage); }
        static public void LogError(object inMessage) { Console.WriteLine("Error: " + inMessage); }
    }

    static public class Application
    {
        static public string dataPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "Assets"); } }
        static public string streamingAssetsPath { get { return System.IO.Path.Combine(dataPath, "StreamingAssets"); } }
    }

    public class Animator
    {
        /// <summary>
        /// 32-bit FNV-1a over the UTF-8 bytes: the same on every run and machine, since bank files
        /// store these ids.
        /// </summary>
        static public int StringToHash(string inName)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(inName))
            {
                hash ^= b;
                hash *= 16777619;
            }
            return (int) hash;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] inKeys)
        {
            m_Keys = (Keyframe[]) inKeys.Clone();
        }

        public Keyframe[] keys { get { return (Keyframe[]) m_Keys.Clone(); } }

        static public AnimationCurve Linear(float inTimeStart, float inValueStart, float inTimeEnd, float inValueEnd)
        {
            float slope = (inValueEnd - inValueStart) / (inTimeEnd - inTimeStart);
            return new AnimationCurve(
                new Keyframe() { time = inTimeStart, value = inValueStart, inTangent = slope, outTangent = slope },
                new Keyframe() { time = inTimeEnd, value = inValueEnd, inTangent = slope, outTangent = slope });
        }

        /// <summary>
        /// Cubic Hermite between neighbouring keys; the end values outside the keys.
        /// </summary>
        public float Evaluate(float inTime)
        {
            if (m_Keys.Length == 0)
                return 0;
            if (inTime <= m_Keys[0].time)
                return m_Keys[0].value;
            if (inTime >= m_Keys[m_Keys.Length - 1].time)
                return m_Keys[m_Keys.Length - 1].value;

            int i = 1;
            while (m_Keys[i].time < inTime)
                ++i;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            float s = (inTime - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string inMenuName) { }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    public sealed class SpaceAttribute : Attribute
    {
        /// <summary>
        /// The height is dropped in this stub, while Unity keeps it for the inspector's spacing.
        /// </summary>
        public SpaceAttribute(float inHeight) { }
    }

    public class Collider { }
    public class Collider2D { }
    public class Collision { }
    public class Collision2D { }
}

namespace UnityEngine.Serialization
{
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped in this stub, whereas in Unity the attribute keeps it and
        /// serialization reads data saved under that name.
        /// </summary>
        public FormerlySerializedAsAttribute(string inOldName) { }
    }
}
