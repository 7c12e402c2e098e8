/*
 * Defines parameter kinds and the serialized description of a parameter: type, default value,
 * range, enum names and, for state parameters, a default transition duration plus overrides for
 * specific state pairs. Serialize handles a different set of fields for each type.
 * GetStateTransitionDuration picks the duration for a move between two states.
 */
using System;
using BeauData;

namespace Sylenor.Internal
{
    public enum ParamType
    {
        Int,
        Float,
        Bool,
        Enum,
        Realtime,
        State
    }
}

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class ParamData : ResourceData, IComparable<ParamData>
    {
        public ParamType Type;
        public float DefaultValue;
        public RangeF Range;

        // Enum Params
        public string[] EnumNames;

        // State Params
        public float DefaultTransitionDuration;
        public StateTransition[] StateTransitions;

        /// <summary>
        /// Scans StateTransitions for the first entry whose From and To both match, so direction
        /// matters. With one entry of From 0, To 1, Duration 0.5, asking for (0, 1) gives 0.5,
        /// while (1, 0) falls back to DefaultTransitionDuration. A null array also falls back to
        /// the default.
        /// </summary>
        public float GetStateTransitionDuration(int inFrom, int inTo)
        {
            if (StateTransitions != null)
            {
                for(int i = 0; i < StateTransitions.Length; ++i)
                {
                    if (StateTransitions[i].From == inFrom && StateTransitions[i].To == inTo)
                    {
                        return StateTransitions[i].Duration;
                    }
                }
            }

            return DefaultTransitionDuration;
        }

        /// <summary>
        /// EnumNames and StateTransitions are left untouched, so on a fresh instance they stay
        /// null.
        /// </summary>
        public void CreateDefault()
        {
            Type = ParamType.Bool;
            DefaultValue = 0;
            Range.Min = 0;
            Range.Max = 1;
            DefaultTransitionDuration = 1;
        }

        public void CopyFrom(ParamData inSource)
        {
            base.CopyFrom(inSource);

            Type = inSource.Type;
            DefaultValue = inSource.DefaultValue;
            Range = inSource.Range;
            // Both arrays are cloned so the copy has its own arrays. Strings are immutable and
            // StateTransition is a struct, so the shallow Clone copies the elements by value.
            EnumNames = inSource.EnumNames == null ? null : (string[]) inSource.EnumNames.Clone();

            DefaultTransitionDuration = inSource.DefaultTransitionDuration;
            StateTransitions = inSource.StateTransitions == null ? null : (StateTransition[]) inSource.StateTransitions.Clone();
        }

        public override void Serialize(Serializer ioSerializer)
        {
            base.Serialize(ioSerializer);

            ioSerializer.Enum("type", ref Type);
            switch (Type)
            {
                // Bool params store only a default; on read the range is set to 0 to 1 instead of
                // being loaded.
                case ParamType.Bool:
                    {
                        ioSerializer.Serialize("default", ref DefaultValue);
                        if (ioSerializer.IsReading)
                        {
                            Range.Min = 0;
                            Range.Max = 1;
                        }
                        break;
                    }

                // State params add the default transition time and the per-pair transitions after
                // the default value and range.
                case ParamType.State:
                    {
                        ioSerializer.Serialize("default", ref DefaultValue);
                        ioSerializer.Object("range", ref Range);
                        ioSerializer.Serialize("defaultTransitionTime", ref DefaultTransitionDuration);
                        ioSerializer.ObjectArray("stateTransitions", ref StateTransitions);
                        break;
                    }

                case ParamType.Int:
                case ParamType.Float:
                case ParamType.Enum:
                case ParamType.Realtime:
                    {
                        ioSerializer.Serialize("default", ref DefaultValue);
                        ioSerializer.Object("range", ref Range);
                        break;
                    }
            }
        }

        public int CompareTo(ParamData other)
        {
            return base.CompareTo(other);
        }

        public override ushort Version { get { return 1; } }
        public override ResourceType ResourceType { get { return ResourceType.Param; } }
    
        /// <summary>
        /// One directed override: moving from state From to state To takes Duration instead of the
        /// default.
        /// </summary>
        [Serializable]
        public struct StateTransition : ISerializedObject, ISerializedVersion
        {
            public int From;
            public int To;
            public float Duration;

            public ushort Version
            {
                get { return 1; }
            }

            public void Serialize(Serializer ioSerializer)
            {
                ioSerializer.Serialize("from", ref From);
                ioSerializer.Serialize("to", ref To);
                ioSerializer.Serialize("duration", ref Duration);
            }
        }
    }
}
