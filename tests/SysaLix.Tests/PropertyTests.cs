using System.Collections.Generic;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;
using Xunit;

namespace SysaLix.Tests
{
    public class PropertyTests
    {
        [Fact]
        public void OutputValueIsNgOutsideItsLimitsAndOkInside()
        {
            // Limits as the condition editor stores them: typed by the output's value type.
            var width = new OutputPropertyValue(new OutputProperty { Code = "Width", ValueType = PropertyValueType.Double, IsJudgeCondition = true })
            {
                LowerLimit = 9.5d,
                HighLimit = 10.5d,
            };

            width.Value = 10.2f;
            Assert.False(width.IsNg());
            width.Value = 10.8f;
            Assert.True(width.IsNg());
            width.Value = 9;
            Assert.True(width.IsNg());

            // Without limits an output is never NG.
            width.LowerLimit = null;
            width.HighLimit = null;
            Assert.False(width.IsNg());
        }

        [Fact]
        public void SavedInputValuesReadBackAsTheToolReadsThem()
        {
            // A tool's inputs after the project is saved and loaded again: ints come back as long,
            // floats as double, and a value typed in a text box stays a string.
            var inputs = new Dictionary<string, PropertyValue>
            {
                ["Threshold"] = new PropertyValue(new InputProperty { Code = "Threshold", ValueType = PropertyValueType.Int, DefaultValue = 128 }),
                ["Gamma"] = new PropertyValue(new InputProperty { Code = "Gamma", ValueType = PropertyValueType.Float, DefaultValue = 1.5f }),
                ["Inverse"] = new PropertyValue(new InputProperty { Code = "Inverse", ValueType = PropertyValueType.Bool, DefaultValue = true }),
                ["MinSize"] = new PropertyValue(new InputProperty { Code = "MinSize", ValueType = PropertyValueType.String }) { Value = "25" },
                ["WhiteArea"] = new PropertyValue(new InputProperty { Code = "WhiteArea", ValueType = PropertyValueType.String }) { Value = "1" },
            };

            var loaded = inputs.SerializingClone();

            Assert.IsType<long>(loaded["Threshold"].Value);
            Assert.Equal(128, loaded["Threshold"].Value.ParseInt());
            Assert.Equal(1.5f, loaded["Gamma"].Value.ParseFloat());
            Assert.True(loaded["Inverse"].Value.ParseBool());
            Assert.Equal(25, loaded["MinSize"].Value.ParseInt());
            Assert.True(loaded["WhiteArea"].Value.ParseBool());
            Assert.Equal(PropertyValueType.Int, loaded["Threshold"].Property.ValueType);
        }
    }
}
