/*
 * Checks the local environment at startup: it turns off the current user's Internet Explorer proxy
 * setting if it is on, then checks that the drive holding the application has more than 500 MB
 * free. StartCheck runs the two in that order. Their bool results only show up in log entries, and
 * any exception that reaches StartCheck is logged rather than thrown. DisableProxy and EnableProxy
 * write the ProxyEnable value under the current user's Internet Settings key and rethrow after
 * logging.
 */
using Cobweb.CommonUtility;
using Cobweb.CommonUtility.Logger;
using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;

namespace Cobweb.CommonUtility.Common
{
    /// <summary>
    /// 运行环境检查
    /// </summary>
    public class RuntimeEnvironmentCheck
    {


        public void StartCheck()
        {

            try
            {
                IEProxyCheck();//IE代理服务器检查

                FreeSpaceCheck();
            }
            catch (Exception e)
            {
                Log4netHelper.Error("运行环境检查出错" + e.Message);
            }


        }


    


        /// <summary>
        /// 硬盘剩余空间检查
        /// </summary>
        /// <returns></returns>
        private bool FreeSpaceCheck()
        {
            try
            {
                // Takes the text before the first colon of the base directory as the drive letter,
                // e.g. D:\App\ gives D. A path without a colon makes IndexOf return -1, Substring
                // throws and the check returns false.
                int colonIndex = AppDomain.CurrentDomain.BaseDirectory.IndexOf(':');
                string path = AppDomain.CurrentDomain.BaseDirectory.Substring(0, colonIndex);

                long size = GetHardDiskFreeSpace(path);

                // GetHardDiskFreeSpace returns 0 when no drive name matches; 0 passes this test
                // and then fails the 500 MB one below.
                if (size<0)
                {
                    Log4netHelper.Error("磁盘空间不足,当前剩余空间:" + size);
                    return false;
                }

                // Bytes are turned into MB by integer division, e.g. 524,288,000 bytes gives 500,
                // which still fails because the limit is inclusive; 501 MB or more passes.
                size = size / 1024 / 1024;

                if (size <= 500)
                {
                    Log4netHelper.Error("磁盘空间不足,当前剩余空间(M):" + size);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log4netHelper.Error("检查剩余空间出错" + e.Message);
                return false;
            }
        }





        /// <summary>
        /// Is IE proxy server enable?
        /// </summary>
        /// <returns></returns>
        private bool IEProxyCheck()
        {

            RegistryKey currentUserKey = Registry.CurrentUser;

            RegistryKey internetSettingsKey = null;

            try
            {
                // The key is opened with write access; DisableProxy opens a separate handle for
                // its write.
                internetSettingsKey = currentUserKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", true);

                // A missing subkey leaves internetSettingsKey null and the GetValue call throws;
                // the catch then returns false without changing anything.
                int flag = CommonMethod.SafeGetIntFromObj(internetSettingsKey.GetValue("ProxyEnable"));

                // Any value above zero counts as enabled and is reset to 0 by DisableProxy; an
                // exception rethrown by DisableProxy lands in the catch below and returns false.
                if (flag > 0)
                {
                    DisableProxy();

                    Log4netHelper.Info("已经取消IE代理服务器");
                }

            }
            catch (Exception e)
            {
                Log4netHelper.Error("检查IE是否设置代理服务器" + e.Message);

                return false;
            }
            finally
            {
                // Closing in finally releases the subkey whether the read succeeded or threw.
                if (internetSettingsKey != null)
                {
                    internetSettingsKey.Close();
                }
            }

            return true;

        }


        /// <summary>
        /// Returns the TotalFreeSpace in bytes of the first drive whose name contains the given
        /// text, ignoring case, e.g. d matches D:\. It returns 0 when none matches, and an empty
        /// string matches the first drive listed.
        /// </summary>
        public static long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            long freeSpace = 0;
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.Name.ToLower().Contains(str_HardDiskName.ToLower()))
                {
                    freeSpace = drive.TotalFreeSpace;
                    break;
                }
            }
            return freeSpace;
        }




        /// <summary>
        /// Sets ProxyEnable to 0 as a DWORD. A missing Internet Settings key or a failed write is
        /// logged and rethrown to the caller, and the subkey and the CurrentUser handle are closed
        /// either way.
        /// </summary>
        public void DisableProxy()
        {

            RegistryKey currentUserKey = Registry.CurrentUser;

            RegistryKey internetSettingsKey = null;

            try
            {
                internetSettingsKey = currentUserKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", true);

                internetSettingsKey.SetValue("ProxyEnable", 0, RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                Log4netHelper.Error("DisableProxy", e);
                throw e;
            }
            finally
            {
                if (internetSettingsKey != null)
                {
                    internetSettingsKey.Close();
                }
                currentUserKey.Close();
            }

        }

        #region IE设置操作

        /// <summary>
        /// Mirror of DisableProxy that writes 1, with the same logging, rethrow and closing of
        /// handles.
        /// </summary>
        public void EnableProxy()
        {

            RegistryKey currentUserKey = Registry.CurrentUser;

            RegistryKey internetSettingsKey = null;

            try
            {
                internetSettingsKey = currentUserKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", true);

                internetSettingsKey.SetValue("ProxyEnable", 1, RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                Log4netHelper.Error("EnableProxy", e);
                throw e;
            }
            finally
            {
                if (internetSettingsKey != null)
                {
                    internetSettingsKey.Close();
                }
                currentUserKey.Close();
            }

        }



        #endregion





    }
}
