/*
 * Runs the file-restoring service in-process and checks what it does to a guarded folder. The
 * first test writes a list through XmlTools with copies under data/, starts the service and polls
 * the list's Count column until it reacts. It expects the changed and deleted files to be restored
 * from their copies, marked read-only and counted once each. It expects a file whose write time
 * matches its copy to be left alone, and nothing to happen after OnStop. The second test removes
 * the list and checks that failed passes do not spin.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using QuavaRa;
using Xunit;

namespace EvteRa.Tests
{
    [Collection("JalrirexData")]
    public class EvteRaTests
    {
        private readonly string baseDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own empty
        /// temporary folder.
        /// </summary>
        private readonly string guarded = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        // The service host calls the protected OnStart and OnStop by reflection; so does this test.
        private static void Call(EvteRa service, string name, params object[] args)
        {
            // The flags find the protected instance method. An exception thrown inside it reaches
            // the test wrapped by Invoke.
            typeof(EvteRa).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(service, args);
        }

        /// <summary>
        /// Rereads the list from disk on every call. It returns column 2 (Count) of the first row
        /// whose column 1 (Name) matches, or null if there is no such row.
        /// </summary>
        private string Count(string name)
        {
            foreach (DataRow row in XmlTools.Instance.ReadXmlaFile().Tables[0].Rows)
            {
                if (row[1].ToString() == name)
                {
                    return row[2].ToString();
                }
            }
            return null;
        }

        [Fact]
        public void RestoresChangedAndDeletedFilesAndCountsThemUntilStopped()
        {
            // Each guarded file's copy under data/ has a whole-second write time, recorded in the list.
            DateTime copyTime = new DateTime(2026, 1, 2, 3, 4, 5);
            DataSet list = XmlToolsTests.NewList();
            Directory.CreateDirectory(Path.Combine(baseDir, "data"));
            Directory.CreateDirectory(guarded);
            // Listed first, with no copy under data/: its restore fails, and the rows after it are still guarded.
            list.Tables[0].Rows.Add(Path.Combine(guarded, "missing"), "missing", "4", copyTime.ToString("s"));
            foreach (string name in new[] { "changed", "deleted", "same" })
            {
                string copy = Path.Combine(baseDir, "data", name);
                File.WriteAllText(copy, "copy of " + name);
                // The "s" format keeps whole seconds, so this write time equals the recorded Time
                // exactly.
                File.SetLastWriteTime(copy, copyTime);
                list.Tables[0].Rows.Add(Path.Combine(guarded, name), name, "4", copyTime.ToString("s"));
            }
            XmlTools.Instance.WriteXmlFile(list);
            File.WriteAllText(Path.Combine(guarded, "changed"), "changed");
            File.WriteAllText(Path.Combine(guarded, "same"), "kept");
            // Its content differs from the copy but its write time matches, and the test expects
            // it kept with its count still 4.
            File.SetLastWriteTime(Path.Combine(guarded, "same"), copyTime);

            EvteRa service = new EvteRa();
            Call(service, "OnStart", new object[] { new string[0] });
            Stopwatch waited = Stopwatch.StartNew();
            // Polls every 100 ms for at most 20 s. Whichever way it ends, the assertions below
            // decide the result.
            while ((Count("changed") != "5" || Count("deleted") != "5") && waited.Elapsed.TotalSeconds < 20)
            {
                Thread.Sleep(100);
            }
            Call(service, "OnStop");

            Assert.Equal("5", Count("changed"));
            Assert.Equal("copy of changed", File.ReadAllText(Path.Combine(guarded, "changed")));
            Assert.True(File.GetAttributes(Path.Combine(guarded, "changed")).HasFlag(FileAttributes.ReadOnly));
            Assert.Equal("5", Count("deleted"));
            Assert.Equal("copy of deleted", File.ReadAllText(Path.Combine(guarded, "deleted")));
            Assert.Equal("4", Count("same"));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(guarded, "same")));

            // Stopped: a file deleted now stays deleted past the next 5 s poll.
            File.Delete(Path.Combine(guarded, "deleted"));
            Thread.Sleep(6000);
            Assert.False(File.Exists(Path.Combine(guarded, "deleted")));
            Assert.Equal("5", Count("deleted"));
        }

        [Fact]
        public void WaitsBetweenPassesWhenTheListCannotBeRead()
        {
            // With no list file, every pass of the service fails to read it.
            File.Delete(Path.Combine(baseDir, "JalrirexData.xml"));
            EvteRa service = new EvteRa();
            Call(service, "OnStart", new object[] { new string[0] });
            // Measured for the whole process, so this includes the service's threads.
            TimeSpan before = Process.GetCurrentProcess().TotalProcessorTime;
            Thread.Sleep(2000);
            TimeSpan used = Process.GetCurrentProcess().TotalProcessorTime - before;
            Call(service, "OnStop");

            // A failed pass still sleeps 5 s; retrying at once would keep a core busy the whole 2 s.
            Assert.True(used.TotalSeconds < 1, "processor time used: " + used);
        }
    }
}
