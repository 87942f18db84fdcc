/*
 * Runs WhyAutoReg.exe as a child mono process against registration files and checks what it
 * leaves: the log in the test binary folder, rows in a fresh helper database, the registration
 * file, a restarted helper process and a desktop link. Each test works in its own temporary
 * folder, so files from one test are not seen by another.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace WhyAutoReg.Tests
{
    /// <summary>Runs WhyAutoReg.exe under Mono as a user does, in a working folder of its own.</summary>
    public class RegistrationTests
    {
        /// <summary>
        /// On a Unix-like system backslash is no path separator, so Path.Combine treats these names
        /// as relative. Each one becomes a single file in the working folder, named with the whole
        /// string, which the program then opens relative to its working directory.
        /// </summary>
        private const string RegFile = @"C:\whyreg.txt";
        private const string DefaultDb = @"C:\Program Files\EVMETOR\hbposv10\whyhelper\wxsfcfg.db";
        /// <summary>
        /// All runs append to the day's log file, so Register reads only the part written after the
        /// length it recorded.
        /// </summary>
        private static readonly string LogName = "Log\\Log" + DateTime.Now.ToString("yyyyMMdd") + ".txt";
        private static readonly string LogFile = Path.Combine(TestFiles.BinDir, LogName);

        /// <summary>Writes the registration file, runs the program and gives what it logged.</summary>
        private static string Register(string workDir, string line, string desktop = null)
        {
            File.WriteAllText(Path.Combine(workDir, RegFile), line);
            // The old end of the log, or 0 if there is no log yet, so the text returned holds only
            // this run's lines.
            long start = File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0;
            TestFiles.Run("mono", "\"" + Path.Combine(TestFiles.BinDir, "WhyAutoReg.exe") + "\"", workDir, desktop);
            using (var reader = new StreamReader(File.OpenRead(LogFile), Encoding.UTF8))
            {
                reader.BaseStream.Seek(start, SeekOrigin.Begin);
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, then asserts once more so a
        /// condition that is still false fails the test.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void RegistrationWritesTheRowOnceAndRemovesTheFile()
        {
            string work = TestFiles.NewFolder();
            SqliteHelper db = TestFiles.NewConfigDb(Path.Combine(work, DefaultDb));

            // The spaces around 1433 are expected to be trimmed, as the stored port shows; the
            // last two fields are empty.
            string log = Register(work, "127.0.0.1, 1433 ,hbposv10db,SQL2008,hbposv10,,");
            Assert.Contains("注册信息写入微会员助手成功", log);
            Assert.False(File.Exists(Path.Combine(work, RegFile)));
            DataTable table = db.GetData("select * from wxsfcfg");
            Assert.Equal(1, table.Rows.Count);
            DataRow row = table.Rows[0];
            // db_uid is expected as hbposV10, not as given in the line, while evmetor_prod_type
            // keeps the given hbposv10.
            Assert.Equal(new object[] { "127.0.0.1", "1433", "hbposv10db", "SQL2008", "hbposV10", "hbposv10", "0" },
                new[] { row["db_ip"], row["db_port"], row["db_name"], row["db_inst"], row["db_uid"], row["evmetor_prod_type"], row["active"] });
            // The stored password must equal Common.DESEncrypt of the expected value, so the
            // program uses the same default key.
            Assert.Equal(Common.DESEncrypt("DB_PASSWORD_PLACEHOLDER"), row["db_pwd"]);
            Assert.Matches("^[0-9A-Z]{32}$", (string)row["auth_code"]);

            // A second run with the same line leaves the count at one, so registering again adds
            // no duplicate row.
            Register(work, "127.0.0.1,1433,hbposv10db,SQL2008,hbposv10,,");
            Assert.Equal(1L, db.GetSingle("select count(*) from wxsfcfg"));
        }

        [Fact]
        public void BadRegistrationFilesWriteNoRow()
        {
            string work = TestFiles.NewFolder();
            SqliteHelper db = TestFiles.NewConfigDb(Path.Combine(work, DefaultDb));

            // Only six fields: the run logs a mismatch and leaves the registration file in place.
            Assert.Contains("注册参数不匹配", Register(work, "127.0.0.1,1433,hbposv10db,SQL2008,hbposv10,"));
            Assert.True(File.Exists(Path.Combine(work, RegFile)));
            // Seven fields but an unknown product name, which is logged as having no matching
            // version.
            Assert.Contains("无匹配版本", Register(work, "127.0.0.1,1433,hbposv10db,SQL2008,hbposv11,,"));
            Assert.Equal(0L, db.GetSingle("select count(*) from wxsfcfg"));
        }

        [Fact]
        public void RegistrationIntoTheInstallRestartsTheHelperAndPutsTheShortcut()
        {
            string folder = TestFiles.NewFolder(), work = TestFiles.NewFolder();
            string install = Path.Combine(folder, "hbposv10"), helperDir = Path.Combine(install, "whyhelper");
            string starts = Path.Combine(helperDir, "starts.txt");
            string repo = TestFiles.BinDir;
            while (!File.Exists(Path.Combine(repo, "stubs", "pos-install.sh"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            string script = "\"" + Path.Combine(repo, "stubs", "pos-install.sh") + "\"";
            // The script builds the install tree this test uses under folder; the --remove run in
            // the finally block takes it down.
            TestFiles.Run("bash", script + " \"" + folder + "\"", work);
            try
            {
                // Starts the helper before registering. Each start appends a line to starts.txt,
                // whose second space-separated field is read below as a process id.
                var old = Process.Start(new ProcessStartInfo(Path.Combine(helperDir, "WxShopOfflineServerV3.exe")) { WorkingDirectory = helperDir, UseShellExecute = false });
                WaitFor(() => File.Exists(starts));

                Register(work, "127.0.0.1,1433,hbposv10db,SQL2008,hbposv10,,", Path.Combine(folder, "Desktop"));
                // The old helper must exit within ten seconds and a second start must be recorded,
                // so registration stops the running helper and launches it again.
                Assert.True(old.WaitForExit(10000));
                WaitFor(() => File.ReadAllLines(starts).Length == 2);
                int newer = int.Parse(File.ReadAllLines(starts)[1].Split(' ')[1]);
                Assert.False(Process.GetProcessById(newer).HasExited);

                // The desktop folder reaches the child through XDG_DESKTOP_DIR. The link file's
                // text must equal this target, which joins install and \whyhelper with a
                // backslash.
                Assert.Equal(Path.Combine(install + @"\whyhelper", "WxShopOfflineServerV3.exe"), File.ReadAllText(Path.Combine(folder, "Desktop", "思迅微小店助手.lnk")));
                var db = new SqliteHelper { ConnectString = "Data Source=" + Path.Combine(helperDir, "wxsfcfg.db") };
                Assert.Equal(1L, db.GetSingle("select count(*) from wxsfcfg"));
            }
            finally
            {
                // Kills every recorded helper start and ignores any that have already exited, so
                // no helper outlives the test.
                foreach (string start in File.Exists(starts) ? File.ReadAllLines(starts) : new string[0])
                {
                    try { Process.GetProcessById(int.Parse(start.Split(' ')[1])).Kill(); } catch { }
                }
                TestFiles.Run("bash", script + " --remove", work);
            }
        }

        [Fact]
        public void AnUnhandledErrorIsLogged()
        {
            // A separate app folder holds only the exe and its SQLite files, so its log and its
            // broken ConfigApp.xml do not touch the shared binary folder.
            string app = TestFiles.NewFolder(), work = TestFiles.NewFolder(), log = Path.Combine(app, LogName);
            foreach (string file in new[] { "WhyAutoReg.exe", "System.Data.SQLite.dll", "libe_sqlite3.so" })
                File.Copy(Path.Combine(TestFiles.BinDir, file), Path.Combine(app, file));
            // Truncated XML makes the run fail with an XmlException.
            File.WriteAllText(Path.Combine(app, "ConfigApp.xml"), "<products><product");
            File.WriteAllText(Path.Combine(work, RegFile), "127.0.0.1,1433,hbposv10db,SQL2008,hbposv10,,");

            // Start is used instead of Run because this process does not exit on its own; it is
            // killed once the log shows the exception.
            using (var process = TestFiles.Start("mono", "\"" + Path.Combine(app, "WhyAutoReg.exe") + "\"", work))
            {
                // The error leaves the window open, as it would on Windows.
                try { WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("XmlException")); }
                finally { process.Kill(); }
            }
            // The log also carries the program's message for an unhandled exception.
            Assert.Contains("出现应用程序未处理的异常", File.ReadAllText(log));
        }
    }
}
