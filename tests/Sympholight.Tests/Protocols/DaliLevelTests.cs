using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class DaliLevelTests
    {
        [Theory]
        [InlineData(0, 0.0)]
        [InlineData(1, 0.1)]
        [InlineData(85, 0.99)]
        [InlineData(170, 10.09)]
        [InlineData(254, 100.0)]
        public void ArcLevelsFollowTheLogarithmicCurve(byte level, double percent)
        {
            Assert.Equal(percent, DaliGeneric.ConvertArcLogarithmicByteToPercent(level, false), 2);
        }

        [Fact]
        public void EveryArcLevelIsFoundAgainFromItsPercentage()
        {
            for (var level = 0; level <= 254; level++)
            {
                foreach (var curve in new[] { DaliBallastDimmingCurveType.Logarithmic, DaliBallastDimmingCurveType.Linear })
                    Assert.Equal(level, DaliGeneric.ConvertArcPercentToByte(curve, DaliGeneric.ConvertArcByteToPercent(curve, (byte) level, false), false));
            }
        }

        [Fact]
        public void MaskIsNoLevelOnlyWhereTheSettingKnowsOne()
        {
            Assert.Equal(-1, DaliGeneric.ConvertArcLogarithmicByteToPercent(255, true));
            Assert.Equal(100, DaliGeneric.ConvertArcLogarithmicByteToPercent(255, false), 6);
            Assert.Equal(255, DaliGeneric.ConvertArcPercentToByte(DaliBallastDimmingCurveType.Logarithmic, -1, true));
            Assert.Equal(0, DaliGeneric.ConvertArcPercentToByte(DaliBallastDimmingCurveType.Logarithmic, -1, false));
            // the faintest output is level 1, not off
            Assert.Equal(1, DaliGeneric.ConvertArcPercentToByte(DaliBallastDimmingCurveType.Logarithmic, 0.01, false));
            Assert.Equal(127, DaliGeneric.ConvertArcPercentToByte(DaliBallastDimmingCurveType.Linear, 50, false));
            Assert.Equal(50, DaliGeneric.ConvertArcByteToPercent(DaliBallastDimmingCurveType.Linear, 127, false));
            Assert.Equal(370u, DaliGeneric.KelvinToMirek(2700));
            Assert.Equal(2703u, DaliGeneric.MirekToKelvin(370));
        }
    }
}
