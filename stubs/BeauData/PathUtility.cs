// A small replacement, written for this project, for the path helpers of the serialization
// library the code uses.
using System.IO;
using UnityEngine;

namespace BeauData
{
    static public class PathUtility
    {
        static public string StreamingAssetsPath(string inPath)
        {
            return Path.Combine(Application.streamingAssetsPath, inPath);
        }

        /// <summary>
        /// Gives the path the format's extension where it has none: JSON, the only format read here.
        /// </summary>
        static public string CorrectPath(string inPath, Serializer.Format inFormat)
        {
            if (Path.HasExtension(inPath))
                return inPath;
            return Path.ChangeExtension(inPath, "json");
        }

        static public string PathToURL(string inPath)
        {
            return "file://" + Path.GetFullPath(inPath);
        }
    }
}
