/*
 * Shared helpers that report failure with empty text or false instead of throwing: file reads and
 * writes, appSettings lookup, path-typed deletion and lenient integer parsing. WriteFile hands its
 * exceptions to Log4netHelper before returning false.
 */
using System;
using System.Configuration;
using System.IO;
using Cobweb.CommonUtility.Logger;

namespace Cobweb.CommonUtility
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class CommonMethod
    {
        /// <summary>
        /// 读取文件全部内容，文件不存在时返回空字符串
        /// </summary>
        public static string ReadFile(string path)
        {
            if (!File.Exists(path)) return "";
            return File.ReadAllText(path);
        }

        /// <summary>
        /// 写文件，append为true时追加，否则覆盖
        /// </summary>
        public static bool WriteFile(string path, string content, bool append)
        {
            try
            {
                if (append)
                    File.AppendAllText(path, content);
                else
                    File.WriteAllText(path, content);
                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("WriteFile", ex);
                return false;
            }
        }

        /// <summary>
        /// 读取当前程序appSettings中的配置项
        /// </summary>
        public static string GetAppSettingsValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public static void DeleteFile(string path, DeleteFilePathType type)
        {
            // NowDirectoryPath prefixes the base directory by plain concatenation, so the path
            // must be relative with no leading separator. DummyPath maps a virtual path through
            // the hosting environment. Any other type, such as PhysicsPath, leaves the path as
            // given.
            switch (type)
            {
                case DeleteFilePathType.NowDirectoryPath:
                    path = AppDomain.CurrentDomain.BaseDirectory + path;
                    break;
                case DeleteFilePathType.DummyPath:
                    path = System.Web.Hosting.HostingEnvironment.MapPath(path);
                    break;
            }
            File.Delete(path);
        }

        /// <summary>
        /// 取对象的整数值，null、DBNull或非整数时返回0
        /// </summary>
        public static int SafeGetIntFromObj(object o)
        {
            int value;
            // Parsing goes through ToString, so a boxed 7L gives 7. "3.5" or a value past
            // int.MaxValue fails TryParse and gives 0.
            if (o == null || o == DBNull.Value || !int.TryParse(o.ToString(), out value)) return 0;
            return value;
        }
    }
}
