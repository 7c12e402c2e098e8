/*
 * Unit checks on the engine's building blocks: handle ID packing, condition comparisons, parameter
 * clamping, the layering of RuntimeSettings, decibel conversion, bank merging, bus copying and
 * reading older serialized bank data. Only the tests that need live parameters call StartEngine;
 * they read AudioMgr.Get().MasterParams.
 */
using System;
using BeauData;
using Sylenor.Internal;
using Sylenor.Internal.Format;
using UnityEngine;
using Xunit;

namespace Sylenor.Tests
{
    public class RulesTests : EngineTest
    {
        [Fact]
        public void GenerateIDPacksTheIndexAndAWrappingCounter()
        {
            // Index 5 fills the low bits and counter 3 fills the top byte, giving 0x03000005.
            Assert.Equal(0x03000005u, AudioPooling.GenerateID(5, 3));
            // A counter of 256 overflows the byte and wraps to 0.
            Assert.Equal(0x00000005u, AudioPooling.GenerateID(5, 256));
            // Bits of the index that fall in the counter's byte are dropped: 0x05000001 keeps only
            // 1, and counter 1 fills the top byte.
            Assert.Equal(0x01000001u, AudioPooling.GenerateID(0x05000001, 1));
        }

        [Fact]
        public void ConditionsCompareTheRawParameterValue()
        {
            StartEngine();
            AudioEngine.Params.SetInt("param://int", 2);
            int paramID = AudioEngine.StringToID("param://int");
            Func<ComparisonType, float, bool> evaluate = (ComparisonType inComparison, float inValue) =>
                new ConditionData() { ParamID = paramID, Comparison = inComparison, Value = inValue }.Evaluate(AudioMgr.Get().MasterParams);

            Assert.True(evaluate(ComparisonType.EqualTo, 2));
            Assert.False(evaluate(ComparisonType.EqualTo, 1));
            Assert.True(evaluate(ComparisonType.NotEqualTo, 1));
            Assert.False(evaluate(ComparisonType.NotEqualTo, 2));
            Assert.True(evaluate(ComparisonType.GreaterThan, 1));
            Assert.False(evaluate(ComparisonType.GreaterThan, 2));
            Assert.True(evaluate(ComparisonType.GreaterThanOrEqualTo, 2));
            Assert.False(evaluate(ComparisonType.GreaterThanOrEqualTo, 3));
            Assert.True(evaluate(ComparisonType.LessThan, 3));
            Assert.False(evaluate(ComparisonType.LessThan, 2));
            Assert.True(evaluate(ComparisonType.LessThanOrEqualTo, 2));
            Assert.False(evaluate(ComparisonType.LessThanOrEqualTo, 1));
            // A comparison outside the enum's values throws.
            Assert.Throws<InvalidOperationException>(() => evaluate((ComparisonType) 99, 0));
            // No parameter means no condition.
            Assert.True(new ConditionData() { ParamID = 0, Value = 5 }.Evaluate(AudioMgr.Get().MasterParams));
        }

        [Fact]
        public void ParamsClampTheirValueAndWarnOnTheWrongType()
        {
            Param param = new Param(new ParamData() { ID = 7, Type = ParamType.Int, Range = new RangeF() { Min = 0, Max = 3 } });
            float value = 0;
            // 7 is above the range 0..3, so it is clamped to 3, and SetInt returns true because
            // the value changed.
            Assert.True(param.SetInt(ref value, 7));
            Assert.Equal(3, param.GetInt(ref value));
            // Setting the value it already holds returns false.
            Assert.False(param.SetInt(ref value, 3));

            // A float setter on an int param refuses: it keeps the value and logs a warning.
            Assert.False(param.SetFloat(ref value, 1));
            Assert.Equal(3, value);
            Assert.Contains("AudioParam 7 is not a float", Log);
        }

        [Fact]
        public void CombineMultipliesOrsAndAddsAndAnyMutingLayerMakesItInaudible()
        {
            RuntimeSettings target = RuntimeSettings.Default;
            target.Volume = 0.5f;
            target.LowPassFilter = 0.3f;
            target.TimeScale = 2;
            RuntimeSettings source = RuntimeSettings.Default;
            source.Volume = 0.5f;
            source.Pitch = 2;
            source.SpatialBlend = 0.5f;
            source.LowPassFilter = 0.5f;
            source.Mute = true;

            // Combine layers source onto target. Volume 0.5 × 0.5 gives 0.25, low pass 0.3 + 0.5
            // gives 0.8, and the source's mute carries over.
            RuntimeSettings.Combine(ref target, source);
            Assert.Equal(0.25f, target.Volume);
            Assert.Equal(2, target.Pitch);
            Assert.Equal(0.5f, target.SpatialBlend);
            Assert.Equal(0.8f, target.LowPassFilter, 5);
            Assert.Equal(2, target.TimeScale);
            Assert.True(target.Mute);
            Assert.False(target.Pause);
            Assert.False(target.IsAudible());

            RuntimeSettings settings = RuntimeSettings.Default;
            // Zero pitch, zero volume or pause each make the default settings inaudible.
            Assert.True(settings.IsAudible());
            settings.Pitch = 0;
            Assert.False(settings.IsAudible());
            settings = RuntimeSettings.Default;
            settings.Volume = 0;
            Assert.False(settings.IsAudible());
            settings = RuntimeSettings.Default;
            settings.Pause = true;
            Assert.False(settings.IsAudible());
        }

        [Fact]
        public void DecibelConversionsMeetAtTheFloor()
        {
            // 20·log10(0.5) is about -6.0206, and zero maps to the -144 floor and back again.
            Assert.Equal(-6.0206f, AudioUtils.LinearToDecibel(0.5f), 3);
            Assert.Equal(-144, AudioUtils.LinearToDecibel(0));
            Assert.Equal(0.5f, AudioUtils.DecibalToLinear(-6.0206f), 3);
            Assert.Equal(0, AudioUtils.DecibalToLinear(-144));
        }

        static private Bank MakeBank(int inBankID, int inSampleID)
        {
            return new Bank(new BankData()
            {
                ID = inBankID,
                Samples = new SampleData[] { new SampleData() { ID = inSampleID } },
                Buses = new BusData[0],
                Events = new EventData[0],
                Params = new ParamData[0],
            });
        }

        [Fact]
        public void MergeRefusesADuplicateIdAndADifferentBankWithTheSameId()
        {
            // Merging the same bank twice is accepted. A new bank reusing sample 5 throws
            // ArgumentException; a different bank with ID 1 throws InvalidOperationException, as
            // does merging a new MasterBank.
            MasterBank master = new MasterBank();
            Bank bank = MakeBank(1, 5);
            master.Merge(bank, null);
            master.Merge(bank, null);
            Assert.Throws<ArgumentException>(() => master.Merge(MakeBank(2, 5), null));
            Assert.Throws<InvalidOperationException>(() => master.Merge(MakeBank(1, 6), null));
            Assert.Throws<InvalidOperationException>(() => master.Merge(new MasterBank(), null));
        }

        [Fact]
        public void ACopiedBusKeepsItsSourcesParent()
        {
            BusData source = new BusData();
            source.CreateDefault();
            source.ID = 5;
            BusData copy = new BusData();
            // CopyFrom keeps the source's parent, which for a default bus is MASTER_BUS_ID.
            copy.CopyFrom(source);
            Assert.Equal(Bus.MASTER_BUS_ID, copy.ParentID);
        }

        [Fact]
        public void OlderDataSkipsWhatItsVersionLacksAndBoolParamsReadARangeOfZeroToOne()
        {
            BankData data = null;
            // Per the asserts, lists that an entry's data lacks read as empty, except event 0's
            // realtime curves, which stay null.
            Assert.True(Serializer.Read(ref data, (TextAsset) Resources.LoadAsync<TextAsset>("Data/versions").asset, Serializer.Format.JSON));

            Assert.Empty(data.Buses[0].StateChanges);
            Assert.Empty(data.Buses[0].RealtimeCurves);
            Assert.Single(data.Buses[1].StateChanges);
            Assert.Empty(data.Buses[1].RealtimeCurves);
            Assert.Single(data.Events[0].StateChanges);
            Assert.Null(data.Events[0].RealtimeCurves);
            Assert.Empty(data.Events[0].Variants[0].Tracks[0].StateChanges);

            // The bool param reads a range of 0 to 1 and a default of 1.
            ParamData param = data.Params[0];
            Assert.Equal(1, param.DefaultValue);
            Assert.Equal(0, param.Range.Min);
            Assert.Equal(1, param.Range.Max);
        }
    }
}
