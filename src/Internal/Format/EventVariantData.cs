/*
 * Holds one event variant: its name, comments, action list, condition list and tracks. It can
 * build a default, make a deep copy and serialize through BeauData. CreateDefault yields a variant
 * named Default with no actions or conditions and one default track. CopyFrom creates a new object
 * for every element, so the copy shares no element objects with the source.
 */
using System;
using BeauData;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class EventVariantData : ISerializedObject, ISerializedVersion
    {
        public string Name;
        public string Comments;
        
        // Actions
        public ActionData[] Actions;
        
        // Conditional Variant
        public ConditionData[] Conditions;
        
        // Track data
        public TrackData[] Tracks;
        
        public void CreateDefault()
        {
            Name = "Default";
            Actions = new ActionData[0];
            Conditions = new ConditionData[0];
            // The single track is created and then filled by TrackData.CreateDefault, which names
            // it Main.
            Tracks = new TrackData[] { new TrackData() };
            Tracks[0].CreateDefault();
        }

        public void CopyFrom(EventVariantData inSource)
        {
            Name = inSource.Name;
            Comments = inSource.Comments;

            // A null array in the source stays null in the copy rather than becoming empty;
            // Conditions and Tracks follow the same rule.
            if (inSource.Actions != null)
            {
                Actions = new ActionData[inSource.Actions.Length];
                for (int i = 0; i < Actions.Length; ++i)
                {
                    ActionData data = new ActionData();
                    data.CopyFrom(inSource.Actions[i]);
                    Actions[i] = data;
                }
            }
            else
            {
                Actions = null;
            }

            if (inSource.Conditions != null)
            {
                Conditions = new ConditionData[inSource.Conditions.Length];
                for (int i = 0; i < Conditions.Length; ++i)
                {
                    ConditionData data = new ConditionData();
                    data.CopyFrom(inSource.Conditions[i]);
                    Conditions[i] = data;
                }
            }
            else
            {
                Conditions = null;
            }

            if (inSource.Tracks != null)
            {
                Tracks = new TrackData[inSource.Tracks.Length];
                for (int i = 0; i < Tracks.Length; ++i)
                {
                    TrackData data = new TrackData();
                    data.CopyFrom(inSource.Tracks[i]);
                    Tracks[i] = data;
                }
            }
            else
            {
                Tracks = null;
            }
        }

        public void Serialize(Serializer ioSerializer)
        {
            // Only the three arrays pass through the serializer, each as an object array, in the
            // order actions, conditions, tracks.
            ioSerializer.ObjectArray("actions", ref Actions);
            ioSerializer.ObjectArray("conditions", ref Conditions);
            ioSerializer.ObjectArray("tracks", ref Tracks);
        }

        public ushort Version { get { return 1; } }
    }
}
