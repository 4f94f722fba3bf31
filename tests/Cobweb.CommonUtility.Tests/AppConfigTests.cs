/*
 * Checks AppConfigHelper against a throwaway config holding one app setting, one connection
 * string, a service with TCP and HTTP base addresses, and one client TCP endpoint. Each test
 * writes its own uniquely named copy, so edits never leak between tests. A missing file must give
 * false or empty text rather than an exception.
 */
using System;
using System.IO;
using Cobweb.CommonUtility.AppConfig;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    public class AppConfigTests
    {
        static string WriteConfig()
        {
            // The GUID name keeps each call's file apart from others and from leftovers.
            string file = Path.Combine(Path.GetTempPath(), "cobweb-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(file, @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <appSettings><add key=""A"" value=""1"" /></appSettings>
  <connectionStrings><add name=""Main"" connectionString=""Server=old"" /></connectionStrings>
  <system.serviceModel>
    <services><service name=""S""><host><baseAddresses>
      <add baseAddress=""net.tcp://old:1"" /><add baseAddress=""http://old:2"" />
    </baseAddresses></host></service></services>
    <client><endpoint address=""net.tcp://old:3/net"" binding=""netTcpBinding"" contract=""C"" /></client>
  </system.serviceModel>
</configuration>");
            return file;
        }

        [Fact]
        public void AppSettingsAreWrittenAddedAndRead()
        {
            string file = WriteConfig();
            Assert.True(AppConfigHelper.WriteAppSettings("A", "2", file));
            // B is absent from the file, so WriteAppSettings adds a key as well as updating one.
            Assert.True(AppConfigHelper.WriteAppSettings("B", "3", file));
            Assert.True(AppConfigHelper.AddAppSettings("C", "4", file));
            Assert.Equal("2", AppConfigHelper.ReadAppSettings("A", file));
            Assert.Equal("3", AppConfigHelper.ReadAppSettings("B", file));
            Assert.Equal("4", AppConfigHelper.ReadAppSettings("C", file));
            // A missing key reads as empty text, not null.
            Assert.Equal("", AppConfigHelper.ReadAppSettings("None", file));
            File.Delete(file);
        }

        [Fact]
        public void ConnectionStringsAreWrittenOnlyWhereTheyExist()
        {
            string file = WriteConfig();
            Assert.True(AppConfigHelper.WriteConnString("Main", "Server=new", file));
            // Unlike app settings, WriteConnString refuses an unknown name with false; only
            // AddConnString creates one.
            Assert.False(AppConfigHelper.WriteConnString("Missing", "Server=x", file));
            Assert.True(AppConfigHelper.AddConnString("Second", "Server=two", file));
            Assert.Equal("Server=new", AppConfigHelper.ReadConnString("Main", file));
            Assert.Equal("Server=two", AppConfigHelper.ReadConnString("Second", file));
            Assert.Equal("", AppConfigHelper.ReadConnString("Missing", file));
            File.Delete(file);
        }

        [Fact]
        public void WcfAddressesAreWrittenAndRead()
        {
            string file = WriteConfig();
            // One port sets both base addresses: TCP gets the port and HTTP the port plus one, so
            // 100 gives 100 and 101. Index 0 reads the TCP address and index 1 the HTTP one.
            Assert.True(AppConfigHelper.WriteServerWCFConfig("host", 100, file));
            Assert.Equal("net.tcp://host:100", AppConfigHelper.ReadServerWCFAddress(0, file));
            Assert.Equal("http://host:101", AppConfigHelper.ReadServerWCFAddress(1, file));
            // The TCP-only write leaves the HTTP address at 101 from the earlier call.
            Assert.True(AppConfigHelper.WriteServerWCFConfig_OnlyTcp("other", 200, file));
            Assert.Equal("net.tcp://other:200", AppConfigHelper.ReadServerWCFAddress(0, file));
            Assert.Equal("http://host:101", AppConfigHelper.ReadServerWCFAddress(1, file));
            // The client write swaps host and port but keeps the endpoint's path. Index 1 is empty
            // because the file has a single client endpoint.
            Assert.True(AppConfigHelper.WriteClientWCFConfig("host", 300, file));
            Assert.Equal("net.tcp://host:300/net", AppConfigHelper.ReadClientWCFAddress(0, file));
            Assert.Equal("", AppConfigHelper.ReadClientWCFAddress(1, file));

            // A service with only its TCP base address.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<add baseAddress=\"http://host:101\" />", ""));
            Assert.True(AppConfigHelper.WriteServerWCFConfig_OnlyTcp("single", 400, file));
            Assert.Equal("net.tcp://single:400", AppConfigHelper.ReadServerWCFAddress(0, file));
            File.Delete(file);
        }

        [Fact]
        public void AMissingFileGivesFalseOrEmpty()
        {
            // Nothing writes this file first, so every call sees it missing.
            string file = Path.Combine(Path.GetTempPath(), "cobweb-missing.config");
            Assert.False(AppConfigHelper.WriteAppSettings("A", "1", file));
            Assert.False(AppConfigHelper.AddConnString("A", "1", file));
            Assert.False(AppConfigHelper.WriteServerWCFConfig("a", 1, file));
            Assert.Equal("", AppConfigHelper.ReadAppSettings("A", file));
            Assert.Equal("", AppConfigHelper.ReadClientWCFAddress(0, file));
        }
    }
}
