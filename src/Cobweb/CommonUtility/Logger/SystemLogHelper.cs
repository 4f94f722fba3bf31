/*
 * Writes messages to the Windows event log under the source name Cobweb Log, with one method per
 * entry type. Each call creates an EventLog, writes one entry and closes it, so no state is shared
 * between calls.
 */
using System.Diagnostics;

namespace Cobweb.CommonUtility.Logger
{
    public class SystemLogHelper
    {
        /// <summary>
        /// 将错误日志写到系统的错误日志中
        /// </summary>
        /// <param name="errorMsg">错误信息</param>
        public static void WriteSystemErrorLog(string errorMsg)
        {
            EventLog myEventLog = new EventLog();
            // All three methods use this same source name, so their entries appear together under
            // it.
            myEventLog.Source = "Cobweb Log";
            myEventLog.WriteEntry(errorMsg, EventLogEntryType.Error);
            myEventLog.Close();
        }
        /// <summary>
        /// 将日志写到系统的警告日志中
        /// </summary>
        /// <param name="warningMsg">警告信息</param>
        public static void WriteSystemWarningLog(string warningMsg)
        {
            EventLog myEventLog = new EventLog();
            myEventLog.Source = "Cobweb Log";
            myEventLog.WriteEntry(warningMsg, EventLogEntryType.Warning);
            myEventLog.Close();
        }
        /// <summary>
        /// 将日志写到系统的信息日志中
        /// </summary>
        /// <param name="informationMsg">信息</param>
        public static void WriteSystemInfoLog(string informationMsg)
        {
            EventLog myEventLog = new EventLog();
            myEventLog.Source = "Cobweb Log";
            myEventLog.WriteEntry(informationMsg, EventLogEntryType.Information);
            myEventLog.Close();
        }
    }
}
