using System.IO;
using MilaBex.FileFormats.FMTank;
using Xunit;

namespace MilaBex.Tests
{
    public class InspectionAndUnitTests
    {
        [Fact]
        public void InspectionStatusSavesLoadsAndClones()
        {
            using (var folder = new TempFolder())
            {
                var status = new InspectionStatus { Language = "de", InspectionLocation = "/data/insp", AutoSaveEnabled = false };
                Assert.False(status.Exists(folder.Path));
                status.Save(folder.Path);
                Assert.True(status.Exists(folder.Path));

                var loaded = InspectionStatus.Load(folder.Path);
                Assert.Equal("de", loaded.Language);
                Assert.Equal("/data/insp", loaded.InspectionLocation);
                Assert.False(loaded.AutoSaveEnabled);

                var copy = (InspectionStatus)loaded.Clone();
                Assert.NotSame(loaded, copy);
                Assert.Equal("de", copy.Language);
            }
        }

        [Fact]
        public void InspectionStatusLoadWithoutFileThrows()
        {
            using (var folder = new TempFolder())
                Assert.Throws<FileNotFoundException>(() => InspectionStatus.Load(folder.Path));
        }

        [Fact]
        public void UnitConverterConvertsAndFormats()
        {
            UnitConverter.SetConversationTypes(UnitType.Mm, UnitType.In);
            Assert.Equal(2.0, UnitConverter.ConvertTo(50.8), 6);
            Assert.Equal(50.8, UnitConverter.ConvertFrom(2.0), 6);
            Assert.Equal("1.00 in", UnitConverter.FormatTo(25.4));

            UnitConverter.SetConversationTypes(UnitType.In, UnitType.In);
            Assert.Equal("2' 6\" 500thou", UnitConverter.Fraction(30.5));
            Assert.Equal("250thou", UnitConverter.Fraction(0.25));

            // The program's names for the units convert as the units they stand for.
            UnitConverter.SetConversationTypes(UnitType.MilliMeter, UnitType.Imperial);
            Assert.Equal("in", UnitConverter.TargetUnit);
            Assert.Equal(1.0, UnitConverter.ConvertTo(25.4), 6);
        }

        [Fact]
        public void UnitConverterFractionKeepsFeetWithNoWholeInches()
        {
            UnitConverter.SetConversationTypes(UnitType.In, UnitType.In);
            Assert.Equal("2' 250thou", UnitConverter.Fraction(24.25));
        }
    }
}
