using System.IO;
using Milabex.IO.AScan;
using Xunit;

namespace Milabex.Core.Tests
{
    public class AScanDataHeaderTests
    {
        [Fact]
        public void Header_written_by_an_importer_reads_back_with_its_gates()
        {
            var header = new AScanDataHeader
            {
                DataPointSize = 8,
                DataDimensionCount = 2,
                DataDimensionSizes = new[] { 20, 512 },
                DisplayWindow = 512,
                SampleRateMHz = 50
            };
            header.Gates.Add(new AScanGateInfo { Name = "Gate 1", Color = "#FF00FF00", Type = AScanGateType.Peak, GateStartX = 10, GateEndX = 90, GateStartY = 128, Velocity = 5.92 });
            header.Gates.Add(new AScanGateInfo { Name = "Gate 2", Type = AScanGateType.Flank, IndexOfGateToMeasureFrom = 0, MathOperation = AScanMathOperation.Subtraction, FlankOffset = 1.5, IsTracking = true });

            var stream = new MemoryStream();
            AScanDataHeader.Write(header, stream);
            stream.WriteByte(0x7f); // the stream stays open for what follows the header
            stream.Position = 0;
            var read = AScanDataHeader.Read(stream);

            Assert.Equal(0x7f, stream.ReadByte());
            Assert.Equal(new[] { 20, 512 }, read.DataDimensionSizes);
            Assert.Equal(512, read.DisplayWindow);
            Assert.Equal(50, read.SampleRateMHz);
            Assert.Equal(2, read.Gates.Count);
            Assert.Equal("#FF00FF00", read.Gates[0].Color);
            Assert.Equal(AScanGateType.Peak, read.Gates[0].Type);
            Assert.Equal(90, read.Gates[0].GateEndX);
            Assert.Equal(-1, read.Gates[0].IndexOfGateToMeasureFrom);
            Assert.Equal(5.92, read.Gates[0].Velocity);
            Assert.Equal(AScanMathOperation.Subtract, read.Gates[1].MathOperation);
            Assert.Equal(1.5, read.Gates[1].FlankOffset);
            Assert.True(read.Gates[1].IsTracking);
            Assert.Equal(0, read.Gates[1].IndexOfGateToMeasureFrom);
        }

        [Fact]
        public void Reading_a_file_that_is_no_header_fails()
        {
            Assert.Throws<InvalidDataException>(() => AScanDataHeader.Read(new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })));
        }
    }
}
