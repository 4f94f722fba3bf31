/*
 * Covers the ApplicationConfig instance, database connection strings, and WCF URLs built from the
 * HostIP setting. GetInstance hands back a kept instance, so the tests call Reload wherever a read
 * must come from disk. The IPv6 case runs in a separate AppDomain so it can have its own HostIP.
 */
using System;
using System.IO;
using Cobweb.CommonUtility.AppConfig;
using Cobweb.CommonUtility.Network;
using Xunit;

// The library keeps its state in statics (settings, loggers, hosts): run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cobweb.CommonUtility.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void GetInstanceCreatesMissingFileWithDefaultsAndReloadReadsSavedValues()
        {
            string file = AppDomain.CurrentDomain.BaseDirectory + "Application.xml";
            // Deleting the file and calling Reload make GetInstance start from defaults whatever
            // earlier runs left.
            File.Delete(file);
            ApplicationConfig.Reload();

            ApplicationConfig config = ApplicationConfig.GetInstance(file);
            Assert.True(File.Exists(file));
            Assert.Equal("127.0.0.1", config.HostConfig.IP);
            Assert.Equal(8888, config.HostConfig.Port);

            config.HostConfig.Port = 9999;
            config.DbConfig.DBName = "MES";
            Assert.True(config.ApplyConfigs());
            // After Reload, GetInstance builds a new object from the saved file, hence NotSame and
            // the saved values.
            ApplicationConfig.Reload();

            ApplicationConfig reloaded = ApplicationConfig.GetInstance(file);
            Assert.NotSame(config, reloaded);
            Assert.Equal(9999, reloaded.HostConfig.Port);
            Assert.Equal("MES", reloaded.DbConfig.DBName);

            // A file of another name is created and saved in its own place.
            string custom = Path.Combine(Path.GetTempPath(), "cobweb-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Delete(file);
            ApplicationConfig.Reload();
            // Without Reload, both GetInstance calls on this path share settings, so the port set
            // here is what ApplyConfigs saves.
            ApplicationConfig.GetInstance(custom).HostConfig.Port = 7777;
            Assert.True(ApplicationConfig.GetInstance(custom).ApplyConfigs());
            ApplicationConfig.Reload();
            Assert.Equal(7777, ApplicationConfig.GetInstance(custom).HostConfig.Port);
            // The default file stays absent, so saving wrote only to the custom path.
            Assert.False(File.Exists(file));
            File.Delete(custom);
            ApplicationConfig.Reload();
        }

        [Fact]
        public void ToConnStringFollowsAuthenticationTypeAndRefusesAnEmptyDatabase()
        {
            DatabaseConfig db = new DatabaseConfig { Address = "srv", DBName = "MES", UserName = "sa", Password = "pw", AuthenticationType = 1 };
            // AuthenticationType 1 gives integrated security without user or password. Type 0 uses
            // them, and an argument replaces DBName.
            Assert.Equal("Data Source=srv;database=MES;Integrated security=true", db.ToConnString());
            db.AuthenticationType = 0;
            Assert.Equal("Server=srv;Database=Other;UID=sa;Password=pw", db.ToConnString("Other"));
            Assert.Equal("", db.ToConnString(""));
        }

        [Fact]
        public void HostAddressesComeFromTheHostIPSetting()
        {
            // Under the test config, the first IP is the HostIP setting itself.
            Assert.Equal("127.0.0.1", IPHelper.GetFirstIP());
            Assert.Equal("net.tcp://127.0.0.1:9000", IPHelper.ConcatWCFUrl_Tcp(9000));
            Assert.Equal("http://127.0.0.1:9001", IPHelper.ConcatWCFUrl_Http(9001));
            // An IPv6 address goes into the URLs in brackets.
            Assert.Equal(new[] { "net.tcp://[::1]:9000", "http://[::1]:9000" }, InDomain.Create<AddressesInDomain>("HostIP", "::1").Urls(9000));
        }

        public class AddressesInDomain : MarshalByRefObject
        {
            public string[] Urls(int port)
            {
                // Runs inside the domain whose HostIP is the IPv6 loopback, so both URLs use that
                // setting.
                return new[] { IPHelper.ConcatWCFUrl_Tcp(port), IPHelper.ConcatWCFUrl_Http(port) };
            }
        }
    }
}
