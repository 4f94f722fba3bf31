/*
 * Checks that Log4netHelper, NLogHelper and LogHelper all write to today's file under LogInfo.
 * GUID-tagged text keeps lines from other runs from satisfying the asserts.
 */
using System;
using System.IO;
using Cobweb.CommonUtility.Logger;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    public class LoggingTests
    {
        internal static string TodayLog()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogInfo", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            // FileShare.ReadWrite lets the read succeed while a logger still holds the file open
            // for writing.
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void Log4netHelperErrorLandsInTodaysLog()
        {
            string text = "error line " + Guid.NewGuid();
            Log4netHelper.Error(text);
            Assert.Contains(text, TodayLog());
        }

        [Fact]
        public void NLogHelperWritesFromTheLogLevelSettingUp()
        {
            // The test config sets LogLevel to Info.
            string id = Guid.NewGuid().ToString();
            NLogHelper.Debug("debug " + id);
            NLogHelper.Info("info " + id);
            NLogHelper.Error("failed " + id, new Exception("outer message", new Exception("inner message")));
            string log = TodayLog();
            // Debug is below the configured level and must be absent. Info lines carry the |INFO|
            // tag.
            Assert.DoesNotContain("debug " + id, log);
            Assert.Matches(@"\|INFO\|[^\r\n]*info " + id, log);
            // The error text is followed by " | ", a CRLF and the outer message, and the inner
            // exception appears as InnerMessage.
            Assert.Contains("failed " + id + " | \r\nMessage: outer message", log);
            Assert.Contains("InnerMessage: inner message", log);
        }

        [Fact]
        public void LogHelperAppendsATimedLineWithItsLevel()
        {
            string text = "plain " + Guid.NewGuid();
            LogHelper.Info(text);
            // Matches the WriteLog layout: date and time with four fractional digits, level and
            // text, joined by bars.
            Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{4}\|INFO\|" + text, TodayLog());
        }
    }
}
