using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using FloormapVS;
using Xunit;

namespace FloormapVS.Tests
{
    // SIMS tank files (.tkf) are a BinaryFormatter image of DataStruct.TankSave; 012's importer reads them back.
    public class TankSaveTests
    {
        [Fact]
        public void TankFileRoundTripsThroughBinaryFormatter()
        {
            var tank = new DataStruct.TankSave
            {
                TankID = "T-1",
                Annular = new DataStruct.Annular
                {
                    NoOfPlates = 2,
                    InnerDiameter = 12000,
                    AnnularDefect = new[] { new DataStruct.Defect { Channel = 3, Distance = 120, Loss = 40, TopOrBottom = 1, Type = "Pit" } }
                },
                shapes = new DataStruct.ShapeList { Shape = new[] { new Shape { Text = "Manway", StartPointX = 5 } } }
            };

            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, tank);
            stream.Position = 0;
            var read = (DataStruct.TankSave)formatter.Deserialize(stream);

            Assert.Equal("T-1", read.TankID);
            Assert.Equal(12000, read.Annular.InnerDiameter);
            Assert.Equal(40, read.Annular.AnnularDefect[0].Loss);
            Assert.Equal("Manway", read.shapes.Shape[0].Text);
        }
    }
}
