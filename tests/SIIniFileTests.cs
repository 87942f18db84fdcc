/*
 * Writes four keys into a new ini file, writing one key twice, and reads them back. The same key
 * in two sections keeps separate values, a second write replaces the first, and a missing key or
 * section returns the default passed in.
 */
using System.IO;
using Xunit;

namespace WhyAutoReg.Tests
{
    public class SIIniFileTests
    {
        [Fact]
        public void ParametersAreWrittenReplacedAndReadPerSection()
        {
            string file = Path.Combine(TestFiles.NewFolder(), "local.ini");
            SIIniFile.SetLocalSysParam("sys", "shop", "一号店", file);
            SIIniFile.SetLocalSysParam("db", "port", "1433", file);
            SIIniFile.SetLocalSysParam("sys", "port", "80", file);
            SIIniFile.SetLocalSysParam("db", "port", "2433", file);

            Assert.Equal("一号店", SIIniFile.GetLocalSysParam("sys", "shop", "", file));
            Assert.Equal("80", SIIniFile.GetLocalSysParam("sys", "port", "", file));
            Assert.Equal("2433", SIIniFile.GetLocalSysParam("db", "port", "", file));
            // shop exists only under sys, so reading it from db returns the default.
            Assert.Equal("none", SIIniFile.GetLocalSysParam("db", "shop", "none", file));
            Assert.Equal("none", SIIniFile.GetLocalSysParam("other", "port", "none", file));
        }
    }
}
