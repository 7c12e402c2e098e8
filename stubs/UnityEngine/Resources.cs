// A plain stand-in for the Unity engine, written for this project: assets read from the folder
// Assets beside the running program.
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Every operation here is done at once.
    /// </summary>
    public class AsyncOperation
    {
        public bool isDone { get { return true; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    static public class Resources
    {
        /// <summary>
        /// Loads a TextAsset from a .json, .txt or .bytes file, or an AudioClip from an .ogg file,
        /// found by its path without extension under Assets/Resources; a null asset where there
        /// is none.
        /// </summary>
        static public ResourceRequest LoadAsync<T>(string inPath) where T : Object
        {
            string basePath = Path.Combine(Application.dataPath, "Resources", inPath);
            ResourceRequest request = new ResourceRequest();
            if (typeof(T) == typeof(AudioClip))
            {
                if (File.Exists(basePath + ".ogg"))
                    request.asset = AudioClip.Decode(basePath + ".ogg");
            }
            else
            {
                foreach (string extension in new[] { ".json", ".txt", ".bytes" })
                {
                    if (File.Exists(basePath + extension))
                    {
                        request.asset = new TextAsset() { text = File.ReadAllText(basePath + extension) };
                        break;
                    }
                }
            }
            return request;
        }

        /// <summary>
        /// Nothing is cached here, so there is nothing to free.
        /// </summary>
        static public void UnloadAsset(Object inAsset) { }
    }
}
