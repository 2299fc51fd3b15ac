using System;
using Sydevia.ParkMaster.Common.Compat;
using Xunit;

namespace Tests
{
    public class CommonCETests
    {
        [Fact]
        public void BcdRoundTrip()
        {
            byte[] data = new byte[2];
            Converter.ShortToBCD(1234, 0, data);
            Assert.Equal(new byte[] { 0x12, 0x34 }, data);
            Assert.Equal(1234, Converter.BCDToShort(0, data));
        }
    }
}
