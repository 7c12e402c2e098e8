// A small replacement, written for this project, for the serialization library the code uses:
// it reads objects from JSON, each object a JSON object keyed by the names its Serialize method
// passes, its stored version under "_version".
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace BeauData
{
    public interface ISerializedObject
    {
        void Serialize(Serializer ioSerializer);
    }

    public interface ISerializedVersion
    {
        ushort Version { get; }
    }

    public sealed class Serializer
    {
        public enum Format
        {
            JSON,
            Binary
        }

        private const string VERSION_KEY = "_version";

        private JsonElement m_Current;

        private Serializer() { }

        /// <summary>
        /// Only reading is done here.
        /// </summary>
        public bool IsReading { get { return true; } }

        /// <summary>
        /// The version stored with the object being read, or its type's current version.
        /// </summary>
        public ushort ObjectVersion { get; private set; }

        #region Read

        static public bool Read<T>(ref T ioObject, TextAsset inAsset, Format inFormat) where T : ISerializedObject, new()
        {
            return Read(ref ioObject, inAsset == null ? null : inAsset.text, inFormat);
        }

        static public bool Read<T>(ref T ioObject, UnityWebRequest inRequest, Format inFormat) where T : ISerializedObject, new()
        {
            bool bHasText = string.IsNullOrEmpty(inRequest.error) && inRequest.downloadHandler != null;
            return Read(ref ioObject, bHasText ? inRequest.downloadHandler.text : null, inFormat);
        }

        /// <summary>
        /// Makes the object where it is null and fills it; false, filling nothing, where there is
        /// no text, the JSON is malformed or the format is not JSON.
        /// </summary>
        static private bool Read<T>(ref T ioObject, string inText, Format inFormat) where T : ISerializedObject, new()
        {
            // A Binary format always gives false here, filling nothing, while BeauData's own
            // serializer also reads its binary format.
            if (string.IsNullOrEmpty(inText) || inFormat != Format.JSON)
                return false;

            try
            {
                using (JsonDocument document = JsonDocument.Parse(inText))
                {
                    T obj = ioObject;
                    new Serializer().ReadObject(document.RootElement, ref obj);
                    ioObject = obj;
                    return true;
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is ArgumentException)
            {
                return false;
            }
        }

        private void ReadObject<T>(JsonElement inElement, ref T ioObject) where T : ISerializedObject, new()
        {
            if (ioObject == null)
                ioObject = new T();

            JsonElement parent = m_Current;
            ushort parentVersion = ObjectVersion;
            JsonElement version;
            m_Current = inElement;
            if (inElement.TryGetProperty(VERSION_KEY, out version))
                ObjectVersion = version.GetUInt16();
            else
                ObjectVersion = ioObject is ISerializedVersion ? ((ISerializedVersion) ioObject).Version : (ushort) 1;

            ioObject.Serialize(this);

            m_Current = parent;
            ObjectVersion = parentVersion;
        }

        /// <summary>
        /// False where the key is absent, so the field keeps its value.
        /// </summary>
        private bool TryGet(string inKey, out JsonElement outElement)
        {
            return m_Current.TryGetProperty(inKey, out outElement);
        }

        private void ReadValue<T>(string inKey, ref T ioValue, Func<JsonElement, T> inRead)
        {
            JsonElement element;
            if (TryGet(inKey, out element))
                ioValue = inRead(element);
        }

        #endregion // Read

        #region Values

        public void Serialize(string inKey, ref int ioValue)
        {
            ReadValue(inKey, ref ioValue, (JsonElement element) => element.GetInt32());
        }

        public void Serialize(string inKey, ref int ioValue, int inDefault)
        {
            ioValue = inDefault;
            Serialize(inKey, ref ioValue);
        }

        public void Serialize(string inKey, ref float ioValue)
        {
            ReadValue(inKey, ref ioValue, (JsonElement element) => element.GetSingle());
        }

        public void Serialize(string inKey, ref float ioValue, float inDefault)
        {
            ioValue = inDefault;
            Serialize(inKey, ref ioValue);
        }

        public void Serialize(string inKey, ref bool ioValue)
        {
            ReadValue(inKey, ref ioValue, (JsonElement element) => element.GetBoolean());
        }

        public void Serialize(string inKey, ref bool ioValue, bool inDefault)
        {
            ioValue = inDefault;
            Serialize(inKey, ref ioValue);
        }

        public void Serialize(string inKey, ref string ioValue)
        {
            ReadValue(inKey, ref ioValue, (JsonElement element) => element.GetString());
        }

        public void Serialize(string inKey, ref string ioValue, string inDefault)
        {
            ioValue = inDefault;
            Serialize(inKey, ref ioValue);
        }

        /// <summary>
        /// An enum is stored as its member's name.
        /// </summary>
        public void Enum<TEnum>(string inKey, ref TEnum ioValue) where TEnum : struct, System.Enum
        {
            ReadValue(inKey, ref ioValue, (JsonElement element) => System.Enum.Parse<TEnum>(element.GetString()));
        }

        public void Array(string inKey, ref int[] ioArray)
        {
            ioArray = ReadArray(inKey, ioArray, (JsonElement element) => element.GetInt32());
        }

        public void Array(string inKey, ref float[] ioArray)
        {
            ioArray = ReadArray(inKey, ioArray, (JsonElement element) => element.GetSingle());
        }

        #endregion // Values

        #region Objects

        public void Object<T>(string inKey, ref T ioObject) where T : ISerializedObject, new()
        {
            JsonElement element;
            if (TryGet(inKey, out element))
                ReadObject(element, ref ioObject);
        }

        public void ObjectArray<T>(string inKey, ref T[] ioArray) where T : ISerializedObject, new()
        {
            ioArray = ReadArray(inKey, ioArray, (JsonElement element) =>
            {
                T obj = new T();
                ReadObject(element, ref obj);
                return obj;
            });
        }

        private T[] ReadArray<T>(string inKey, T[] inArray, Func<JsonElement, T> inRead)
        {
            JsonElement element;
            if (!TryGet(inKey, out element))
                return inArray;

            List<T> list = new List<T>();
            foreach (JsonElement item in element.EnumerateArray())
                list.Add(inRead(item));
            return list.ToArray();
        }

        #endregion // Objects
    }
}
