/*
 * Compares one parameter's raw value from an AudioParamSet against a stored value using one of six
 * comparisons. It also copies and serializes its three fields at version 1.
 */
using System;
using BeauData;

namespace Sylenor.Internal.Format
{
    [Serializable]
    public class ConditionData : ISerializedObject, ISerializedVersion
    {
        public int ParamID;
        public float Value;
        public ComparisonType Comparison;

        /// <summary>
        /// Evaluates this condition against the given parameter set.
        /// </summary>
        public bool Evaluate(AudioParamSet inParamSet)
        {
            // A ParamID of 0 means there is nothing to test, so the condition always passes and
            // the parameter set is not read.
            if (ParamID == 0)
            {
                return true;
            }

            // Example: with Value 0.5 and GreaterThan, a raw value of 0.7 passes and 0.5 fails;
            // GreaterThanOrEqualTo would pass both.
            float cmp = inParamSet.GetRaw(ParamID);
            switch (Comparison)
            {
                case ComparisonType.EqualTo:
                    {
                        // This is exact float equality, with no tolerance.
                        return cmp == Value;
                    }
                case ComparisonType.NotEqualTo:
                    {
                        return cmp != Value;
                    }
                case ComparisonType.GreaterThan:
                    {
                        return cmp > Value;
                    }
                case ComparisonType.GreaterThanOrEqualTo:
                    {
                        return cmp >= Value;
                    }
                case ComparisonType.LessThan:
                    {
                        return cmp < Value;
                    }
                case ComparisonType.LessThanOrEqualTo:
                    {
                        return cmp <= Value;
                    }
                default:
                    {
                        // Reached only for a Comparison value outside the six handled cases, such
                        // as an out-of-range integer cast to the enum.
                        throw new InvalidOperationException("Unknown condition type " + Comparison.ToString());
                    }
            }
        }

        /// <summary>
        /// Copies the entire condition from a template.
        /// </summary>
        public void CopyFrom(ConditionData inSource)
        {
            // A plain field copy; the condition holds no references that could be shared.
            ParamID = inSource.ParamID;
            Value = inSource.Value;
            Comparison = inSource.Comparison;
        }

        #region ISerializedObject

        public void Serialize(Serializer ioSerializer)
        {
            ioSerializer.Serialize("paramId", ref ParamID);
            ioSerializer.Serialize("value", ref Value);
            ioSerializer.Enum("comparison", ref Comparison);
        }

        #endregion // ISerializedObject

        #region ISerializedVersion

        public ushort Version
        {
            get { return 1; }
        }

        #endregion // ISerializedVersion
    }
}
