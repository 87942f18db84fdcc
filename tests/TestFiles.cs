/*
 * Shared helpers for the tests: unique temporary folders, helper databases built from the shipped
 * wxsfcfg.sql, and child processes started in a chosen working folder with an optional desktop
 * folder. The assembly attribute turns off parallel runs, because tests share static state such as
 * GLog.logDir and the day's log file in BinDir.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WhyAutoReg.Tests
{
    static class TestFiles
    {
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;

        public static string NewFolder()
        {
            // A GUID in N form makes each folder name distinct across tests and runs.
            var folder = Path.Combine(Path.GetTempPath(), "whyautoreg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A helper database made from the shipped schema, as the helper program would have it.</summary>
        public static SqliteHelper NewConfigDb(string path)
        {
            // Deleting first makes each database start empty; a file that is absent is no error.
            File.Delete(path);
            var helper = new SqliteHelper { ConnectString = "Data Source=" + path + ";", LocalDbPath = path };
            helper.ExecuteSql(File.ReadAllText(Path.Combine(BinDir, "wxsfcfg.sql")));
            return helper;
        }

        public static Process Start(string file, string arguments, string workDir, string desktop = null)
        {
            var info = new ProcessStartInfo(file, arguments) { WorkingDirectory = workDir, UseShellExecute = false };
            // XDG_DESKTOP_DIR points the child's desktop folder at the given path.
            if (desktop != null) info.EnvironmentVariables["XDG_DESKTOP_DIR"] = desktop;
            return Process.Start(info);
        }

        public static void Run(string file, string arguments, string workDir, string desktop = null)
        {
            using (var process = Start(file, arguments, workDir, desktop))
            {
                // Waits at most a minute, and the message names the command that hung; a non-zero
                // exit code also fails the test.
                Assert.True(process.WaitForExit(60000), file + " " + arguments);
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
