/*
 * Wraps a single NLog logger that is built in code on first use rather than read from a config
 * file. The LogInstance getter sets up a file target that writes one log file per day under the
 * application's LogInfo folder. It routes all loggers there at the minimum level from GetLogLevel,
 * installs this as the global NLog configuration and caches the logger in m_log. Every public
 * method reads LogInstance and falls back to LogHelper only when it yields null. The Error
 * overloads turn exceptions, including the first inner message, into text before logging.
 */
#region Using Directives

using System;
using NLog;

#endregion Using Directives
#region Class Root

namespace Cobweb.CommonUtility.Logger
{
    /// <summary>
    /// NLog基础类，将NLog的核心方法全包出来，以便日后封装起来
    /// </summary>
    public class NLogHelper
    {
        /// <summary>
        /// Cached logger; it stays null until LogInstance finishes building it, after which the
        /// build is skipped.
        /// </summary>
        private static NLog.Logger m_log = null;

        /// <summary>
        /// 全局log实例
        /// </summary>
        private static NLog.Logger LogInstance
        {
            get
            {
                if (m_log == null)
                {
                    try
                    {
                        // Setting LogManager.Configuration below replaces any NLog configuration
                        // the process already had.
                        NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();

                        // Target where to log to: File
                        NLog.Targets.FileTarget fileTarget = new NLog.Targets.FileTarget();
                        // The file name set below puts logs in LogInfo under the application base
                        // directory, one file per calendar day named by its yyyy-MM-dd date.
                        config.AddTarget("file", fileTarget);

                        // File Target
                        fileTarget.FileName = "${basedir}/LogInfo/${date:format=yyyy-MM-dd}.log";

                        // Rules for mapping loggers to targets
                        NLog.Config.LoggingRule rule = new NLog.Config.LoggingRule("*", GetLogLevel(), fileTarget);
                        // The rule matches every logger name and passes entries at GetLogLevel's
                        // level and above to the file target.
                        config.LoggingRules.Add(rule);

                        // Apply config
                        NLog.LogManager.Configuration = config;

                        // The logger is named after the current AppDomain's friendly name. The try
                        // has no catch, so a failure while configuring leaves m_log null and the
                        // exception reaches the caller.
                        m_log = NLog.LogManager.GetLogger(System.AppDomain.CurrentDomain.FriendlyName);
                    }
                    finally
                    {
                    }
                }
                return m_log;
            }
        }

        /// <summary>
        /// 记录调试信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Debug(String logContent)
        {
            // LogInstance is read twice per call; after the first successful build both reads
            // return the cached logger.
            if (LogInstance == null)
            {
                LogHelper.Debug(logContent);
            }
            else
            {
                LogInstance.Debug(logContent);
            }
        }
        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Error(String logContent)
        {
            if (LogInstance == null)
            {
                LogHelper.Error(logContent);
            }
            else
            {

                LogInstance.Error(logContent);
            }
        }
        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="ex"></param>
        public static void Error(Exception ex)
        {
            Error("", ex);
        }

        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="obj"></param>
        public static void Error(object obj)
        {
            Error("", obj);
        }
        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="title"></param>
        /// <param name="obj"></param>
        public static void Error(string title, object obj)
        {
            // An Exception passed as object takes the formatted path; a null obj throws on
            // ToString.
            if (obj is Exception) Error(title, (Exception)obj);
            else Error(obj.ToString());
        }
        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="title"></param>
        /// <param name="ex"></param>
        public static void Error(string title, Exception ex)
        {
            string ErrorFormart = "\r\nMessage: " + "{0}" +
                                  "\r\nSource: " + "{1}" +
                                  "\r\nStack: " + "{2}" +
        "\r\nInnerMessage: " + "{3}" +
                                  "\r\n---------------------------------------------------------";
            // Only the first inner exception's message is included; an exception without one
            // yields an empty InnerMessage line.
            string InnerMessage = ex.InnerException != null ? ex.InnerException.Message : "";
            ErrorFormart = string.Format(ErrorFormart,
                                         ex.Message,
                                         ex.Source,
                                         ex.StackTrace, InnerMessage);
            Error(title + " | " + ErrorFormart);
        }
        /// <summary>
        /// 记录致命性错误信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Fatal(String logContent)
        {
            if (LogInstance == null)
            {
                // With no logger, fatal messages go to LogHelper.Error.
                LogHelper.Error(logContent);
            }
            else
            {

                LogInstance.Fatal(logContent);
            }
        }
        /// <summary>
        /// 记录信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Info(String logContent)
        {
            if (LogInstance == null)
            {
                LogHelper.Info(logContent);
            }
            else
            {
                LogInstance.Info(logContent);
            }
        }
        /// <summary>
        /// 记录警告信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Warn(String logContent)
        {
            if (LogInstance == null)
            {
                // The warning fallback uses LogHelper.WriteLog rather than a level-named method.
                Cobweb.CommonUtility.LogHelper.WriteLog(logContent);
            }
            else
            {
                LogInstance.Warn(logContent);
            }
        }


        /// <summary>
        /// 从配置文件中获取日志级别，默认为debug
        /// </summary>
        /// <returns></returns>
        private static LogLevel GetLogLevel()
        {
            // Matching ignores case and looks for substrings in the order below, so the first
            // keyword found wins. Warn gives Warn, while ErrorInfo contains both error and info
            // and gives Error. Empty, unmatched or unreadable settings give Debug.
            try
            {
                string strLogLevel = CommonMethod.GetAppSettingsValue("LogLevel");

                if (string.IsNullOrEmpty(strLogLevel)) return LogLevel.Debug;

                if (strLogLevel.ToLower().Contains("debug")) return LogLevel.Debug;
                if (strLogLevel.ToLower().Contains("error")) return LogLevel.Error;
                if (strLogLevel.ToLower().Contains("fatal")) return LogLevel.Fatal;
                if (strLogLevel.ToLower().Contains("info")) return LogLevel.Info;
                if (strLogLevel.ToLower().Contains("off")) return LogLevel.Off;
                if (strLogLevel.ToLower().Contains("trace")) return LogLevel.Trace;
                if (strLogLevel.ToLower().Contains("warn")) return LogLevel.Warn;

                return LogLevel.Debug;
            }
            catch (Exception) { return LogLevel.Debug; }
        }
    }
}
#endregion Class Root
