using SysaLix.PluginCore.Json;
using Xunit;

namespace SysaLix.Tests
{
    public class JsonTests
    {
        public interface IShape
        {
            double Area { get; }
        }

        [JsonSerializeFlag("0d6c2f4e-3b1a-4f7e-9c55-6a2d8e1b7f30")]
        public class Square : IShape
        {
            public double Side { get; set; }

            public double Area => Side * Side;
        }

        public class Holder
        {
            public IShape Shape { get; set; }
        }

        [Fact]
        public void InterfaceMemberKeepsItsClassThroughTheGuid()
        {
            string json = new Holder { Shape = new Square { Side = 3 } }.Serialize();

            Assert.Contains("0d6c2f4e-3b1a-4f7e-9c55-6a2d8e1b7f30", json);
            Assert.DoesNotContain(typeof(Square).FullName, json);

            Holder copy = json.Deserialize<Holder>();
            Square square = Assert.IsType<Square>(copy.Shape);
            Assert.Equal(3, square.Side);
        }
    }
}
