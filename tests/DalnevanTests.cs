using System.Linq;
using Xunit;

namespace Tests
{
    public class DalnevanTests
    {
        static readonly System.Reflection.Assembly Plugin = typeof(DALNEVAN.DALNEVAN).Assembly;

        const string DreiLinien =
            "Line; Handle=A1; StartPoint=0,0,0; EndPoint=10,0,0\n" +
            "Line; Handle=A2; StartPoint=0,0,0; EndPoint=8.660254037844387,5,0\n" +
            "Line; Handle=A3; StartPoint=0,0,0; EndPoint=0,10,0\n" +
            "Polyline2d; Handle=B1; Vertices=0,0,0 5,5,0\n";

        [Fact]
        public void XXX_GibtDieWinkelZurErstenLinieInBeidenRichtungen()
        {
            Acad.Run(DreiLinien, "", Plugin);
            string before = Acad.Drawing();
            string output = Acad.Run(DreiLinien, "XXX\nA1\nA2\nA3\n\n", Plugin);

            Assert.Contains("w1: 30\nw2: 30\n", output);
            Assert.Contains("w1: 90\nw2: 90\n", output);
            Assert.Equal(before, Acad.Drawing());
        }
    }
}
