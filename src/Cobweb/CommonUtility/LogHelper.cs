/*
 * Appends timestamped, level-tagged lines to a daily file under LogInfo in the application base
 * directory. Debug, Error and Info only add their prefix and pass the text to WriteLog.
 */
using System;
using System.IO;

namespace Cobweb.CommonUtility
{
    /// <summary>
    /// 简单文本日志，NLog不可用时使用，写到基目录下LogInfo文件夹
    /// </summary>
    public static class LogHelper
    {
        private static readonly object m_lock = new object();

        public static void Debug(string logContent)
        {
            WriteLog("DEBUG|" + logContent);
        }

        public static void Error(string logContent)
        {
            WriteLog("ERROR|" + logContent);
        }

        public static void Info(string logContent)
        {
            WriteLog("INFO|" + logContent);
        }

        /// <summary>
        /// 追加一行：时间|内容
        /// </summary>
        public static void WriteLog(string logContent)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogInfo");
                DateTime now = DateTime.Now;
                // The static lock keeps writers in this process from interleaving lines.
                // CreateDirectory runs on every call and does nothing when the folder exists.
                lock (m_lock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, now.ToString("yyyy-MM-dd") + ".log"),
                        now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "|" + logContent + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
