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
    }
}
