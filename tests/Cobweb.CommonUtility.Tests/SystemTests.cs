/*
 * Tests Windows-only helpers. RuntimeEnvironmentCheck is checked through the current user's
 * ProxyEnable registry value and through free-space lookup by drive name. SystemLogHelper's three
 * entry types are checked by finding them in the event logs under the "Cobweb Log" source.
 */
using System.Diagnostics;
using System.Linq;
using Cobweb.CommonUtility.Common;
using Cobweb.CommonUtility.Logger;
using Microsoft.Win32;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    public class SystemTests
    {
        const string InternetSettings = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings";

        static int ProxyEnable()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(InternetSettings))
            {
                // The value is read as an int. The test expects EnableProxy and DisableProxy to
                // store it as 1 or 0.
                return (int)key.GetValue("ProxyEnable");
            }
        }

        [Fact]
        public void StartCheckTurnsTheProxyOff()
        {
            // Makes sure the key exists so OpenSubKey in ProxyEnable does not return null. Close
            // releases the handle CreateSubKey returns.
            Registry.CurrentUser.CreateSubKey(InternetSettings).Close();
            RuntimeEnvironmentCheck check = new RuntimeEnvironmentCheck();
            check.EnableProxy();
            Assert.Equal(1, ProxyEnable());

            // StartCheck is expected to switch the proxy off as part of its checks.
            check.StartCheck();
            Assert.Equal(0, ProxyEnable());

            check.EnableProxy();
            check.DisableProxy();
            Assert.Equal(0, ProxyEnable());
        }

        [Fact]
        public void GetHardDiskFreeSpaceFindsDrivesByName()
        {
            Assert.True(RuntimeEnvironmentCheck.GetHardDiskFreeSpace("/") > 0);
            // An unknown drive name is expected to give 0, not an exception.
            Assert.Equal(0, RuntimeEnvironmentCheck.GetHardDiskFreeSpace("no-such-drive"));
        }

        [Fact]
        public void SystemLogHelperWritesEachEntryType()
        {
            SystemLogHelper.WriteSystemErrorLog("error entry");
            SystemLogHelper.WriteSystemWarningLog("warning entry");
            SystemLogHelper.WriteSystemInfoLog("information entry");

            // Searches every event log because the test does not fix which log the source writes
            // to. It filters by source and then matches each entry by type and text.
            EventLogEntry[] entries = EventLog.GetEventLogs().SelectMany(log => log.Entries.Cast<EventLogEntry>())
                .Where(entry => entry.Source == "Cobweb Log").ToArray();
            Assert.Contains(entries, entry => entry.EntryType == EventLogEntryType.Error && entry.Message == "error entry");
            Assert.Contains(entries, entry => entry.EntryType == EventLogEntryType.Warning && entry.Message == "warning entry");
            Assert.Contains(entries, entry => entry.EntryType == EventLogEntryType.Information && entry.Message == "information entry");
        }
    }
}
