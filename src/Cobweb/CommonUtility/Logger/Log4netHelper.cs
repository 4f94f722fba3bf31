/*
 * Keeps a Log4netHelper call surface while every message is actually written through NLogHelper.
 * The exception overloads flatten an exception into message, source and stack text before
 * forwarding. The object overloads pick between that exception path and plain ToString.
 */
using System;
using NLog;
namespace Cobweb.CommonUtility.Logger
{
    public class Log4netHelper
    {
        private static bool InitializeLogSystem()
        {
            return true;
        }
		private static bool isManuallySpecifyConfig=false;
        public static bool InitializeLogSystem(string configPath)
        {
            return true;
        }
        /// <summary>
        /// 记录调试信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Debug(string logContent)
        {
            NLogHelper.Debug(logContent);
        }
        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Error(string logContent)
        {
            NLogHelper.Error(logContent);
        }
        /// <summary>
        /// 记录错误信息
        /// </summary>
        /// <param name="ex"></param>
        public static void Error(Exception ex)
        {
            // Logs with an empty title, so the text starts with " | ".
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
            // An Exception passed as object still gets the formatted layout, and anything else is
            // logged by ToString; a null obj throws there.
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
            // Unlike NLogHelper's version, this layout carries no inner exception message.
            string ErrorFormart = "\r\nMessage: " + "{0}" +
                                  "\r\nSource: " + "{1}" +
                                  "\r\nStack: " + "{2}" +
                                  "\r\n---------------------------------------------------------";
            ErrorFormart = String.Format(ErrorFormart,
                                         ex.Message,
                                         ex.Source,
                                         ex.StackTrace);
            // Example: a title of ConvertToSwf gives "ConvertToSwf | " followed by the Message,
            // Source and Stack lines and a dashed separator.
            Error(title + " | " + ErrorFormart);
        }
        /// <summary>
        /// 记录致命性错误信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Fatal(string logContent)
        {
            NLogHelper.Fatal(logContent);
        }
        /// <summary>
        /// 记录信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Info(string logContent)
        {
            NLogHelper.Info(logContent);
        }
        /// <summary>
        /// 记录信息
        /// </summary>
        /// <param name="logContent"></param>
        /// <param name="args"></param>
        public static void Info(string logContent, params object[] args)
        {
            // Each argument is appended directly after the text, with a line break after it:
            // Info("A", 1, 2) logs "A1\r\n2\r\n". A null element throws on ToString.
            if (args != null)
            {
                foreach (object s in args)
                {
                    logContent = logContent + s.ToString() + "\r\n";
                }
            }
            NLogHelper.Info(logContent);
        }
        /// <summary>
        /// 记录警告信息
        /// </summary>
        /// <param name="logContent"></param>
        public static void Warn(string logContent)
        {
            NLogHelper.Warn(logContent);
        }

    }
}
