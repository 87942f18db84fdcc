/*
 * Points GLog at a temporary Log folder and checks that WriteLog appends one line per call to the
 * day's file. Each line is stamped to the millisecond with a tab before the text, and
 * whitespace-only text writes nothing.
 */
using System;
using System.IO;
using Xunit;

namespace WhyAutoReg.Tests
{
    public class GLogTests
    {
        [Fact]
        public void WriteLogAppendsOneStampedLineAndSkipsBlankText()
        {
            string before = GLog.logDir;
            GLog.logDir = Path.Combine(TestFiles.NewFolder(), "Log");
            try
            {
                string file = string.Format("{0}\\Log{1}.txt", GLog.logDir, DateTime.Now.ToString("yyyyMMdd"));
                GLog.WriteLog("启动注册");
                GLog.WriteLog("  ");
                GLog.WriteLog("second");

                var lines = File.ReadAllLines(file);
                Assert.Equal(2, lines.Length);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\t启动注册$", lines[0]);
                Assert.EndsWith("\tsecond", lines[1]);
            }
            finally
            {
                // logDir is static, so it is put back for the tests that run later.
                GLog.logDir = before;
            }
        }
    }
}
