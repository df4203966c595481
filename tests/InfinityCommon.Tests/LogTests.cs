/*
 * Writes real log files named by fresh GUIDs, then reads and deletes them to check level
 * filtering, the default log, trimming at the size limit and refusal of oversized lines. Each file
 * is read only after its using block has disposed the log.
 */
using System;
using System.IO;
using Xunit;

namespace InfinityCommon.Tests
{
    public class LogTests
    {
        [Fact]
        public void OnlyTheTypesTheLevelIncludesAreWritten()
        {
            string fileName;
            // At LogLevel.Exception, system messages and errors are written, while Critical, Info
            // and Debug entries are dropped.
            using (var log = new Log(Guid.NewGuid() + ".log", Log.MinLogSize, LogLevel.Exception))
            {
                fileName = log.FileName;
                log.LogMessage("system message", LogTypes.SystemMessage);
                log.LogMessage("plug-in failed", LogTypes.Error);
                log.LogMessage("critical", LogTypes.Critical);
                log.LogMessage("loaded", LogTypes.Info);
                log.LogMessage("debugging", LogTypes.Debug);
            }

            var text = File.ReadAllText(fileName);
            File.Delete(fileName);
            Assert.Contains("system message", text);
            Assert.Contains("plug-in failed", text);
            Assert.DoesNotContain("critical", text);
            Assert.DoesNotContain("loaded", text);
            Assert.DoesNotContain("debugging", text);
        }

        [Fact]
        public void TheDefaultLogWritesUnexpectedMessages()
        {
            string fileName;
            using (var log = new Log())
            {
                fileName = log.FileName;
                log.LogMessage("unexpected", LogTypes.Unexpected);
            }

            var text = File.ReadAllText(fileName);
            File.Delete(fileName);
            Assert.Contains("unexpected", text);
        }

        [Fact]
        public void OldestLinesAreTrimmedOncePastTheMaximumSize()
        {
            string fileName;
            using (var log = new Log(Guid.NewGuid() + ".log", 1000, LogLevel.AllMessages))
            {
                fileName = log.FileName;
                for (var line = 0; line < 100; line++)
                {
                    log.LogMessage("line " + line.ToString("D3"), LogTypes.Message);
                }
            }

            var text = File.ReadAllText(fileName);
            File.Delete(fileName);
            // One hundred "line NNN" texts with their prefixes exceed 1000 characters, so the
            // oldest are removed until the file fits.
            Assert.InRange(text.Length, 1, 1000);
            Assert.StartsWith("[", text);
            Assert.DoesNotContain("line 000", text);
            Assert.EndsWith("line 099", text);
        }

        [Fact]
        public void ALineLargerThanTheLogIsRefused()
        {
            string fileName;
            using (var log = new Log(Guid.NewGuid() + ".log", 100, LogLevel.AllMessages))
            {
                fileName = log.FileName;
                // A 200-character line cannot fit a 100-character limit, so LogMessage throws
                // instead of trimming.
                Assert.Throws<SierraException>(() => log.LogMessage(new string('x', 200), LogTypes.Message));
            }

            File.Delete(fileName);
        }
    }
}
