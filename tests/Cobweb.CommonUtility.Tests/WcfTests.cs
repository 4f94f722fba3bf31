/*
 * Tests WCF hosting with a one-method echo service. The first test writes a ServiceModule.xml list
 * that points at a fresh copy of this assembly. It expects ServiceControl to open one HTTP and one
 * net.tcp host, answer calls, close on StopWCF and reopen one host on request. The other tests
 * cover a missing module file and the direct WCFHelper start methods. ServiceControl keeps its
 * modules and hosts in static members, and each test uses its own ports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Cobweb.CommonUtility.Network;
using Cobweb.CommonUtility.Serializers;
using Cobweb.CommonUtility.WCF;
using Xunit;

namespace Cobweb.CommonUtility.Tests
{
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string Echo(string text);
    }

    public class EchoService : IEchoService
    {
        public string Echo(string text)
        {
            return "echo: " + text;
        }
    }

    /// <summary>
    /// The module type that ServiceControl loads by name from the copied assembly. Its ServcieName
    /// "Echo" becomes the path of the net.tcp URL checked below.
    /// </summary>
    public class EchoModule : IServiceModuleBase
    {
        public string ServcieName { get { return "Echo"; } }
        public string ServiceDescription { get { return "test module"; } }
        public object GetWCFInstance() { return new EchoService(); }
    }

    public class WcfTests
    {
        /// <summary>
        /// Calls Echo("hi") through a fresh channel. Abort in the finally block tears the factory
        /// down at once, whether or not the call succeeded.
        /// </summary>
        static string Call(string url, Binding binding)
        {
            ChannelFactory<IEchoService> factory = new ChannelFactory<IEchoService>(binding, new EndpointAddress(url));
            try
            {
                return factory.CreateChannel().Echo("hi");
            }
            finally
            {
                factory.Abort();
            }
        }

        /// <summary>
        /// A new module folder under the base directory holding this assembly as the module. A new
        /// one each time: a module domain keeps its assemblies mapped, so they are not overwritten.
        /// </summary>
        static string LayOutModuleFolder()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The "N" format gives 32 hex digits without hyphens, so the folder name is unique and
            // contains only path-safe characters.
            string name = "Modules-" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(baseDir, name));
            // Copies the test assembly along with the three libraries listed next to it.
            foreach (string dll in new[] { "Cobweb.CommonUtility.Tests.dll", "Cobweb.CommonUtility.dll", "NLog.dll", "Newtonsoft.Json.dll" })
            {
                File.Copy(Path.Combine(baseDir, dll), Path.Combine(baseDir, name, dll));
            }
            return name;
        }

        [Fact]
        public void ServiceControlHostsTheModulesOfServiceModuleXmlUntilStopWCF()
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The path that ServiceControl reads: the base directory plus the file name.
            string listFile = baseDir + "ServiceModule.xml";
            List<ServiceModule> modules = new List<ServiceModule> { new ServiceModule { ServiceName = "EchoService", ModuleFileName = "Cobweb.CommonUtility.Tests.dll",
                ModuleFullName = typeof(EchoModule).FullName, HttpServicePort = 18731, TcpServicePort = 18732, ModuleDirctoryName = LayOutModuleFolder() } };
            Assert.True(SerializeHelper<List<ServiceModule>>.Serialize(modules, listFile, SerializeType.Xml));
            // Clears the static state so StartWCF reads the list file just written and builds a
            // new Hosts list.
            ServiceControl.ServiceModules = null;
            ServiceControl.Hosts = null;
            try
            {
                Assert.True(ServiceControl.StartWCF());
                Assert.Equal(2, ServiceControl.Hosts.Count);
                Host http = ServiceControl.Hosts[0], tcp = ServiceControl.Hosts[1];
                Assert.True(http.State && tcp.State);
                // The HTTP URL has no path, while the net.tcp URL ends with the module's
                // ServcieName.
                Assert.Equal("http://127.0.0.1:18731", http.ServiceUrl);
                Assert.Equal("net.tcp://127.0.0.1:18732/Echo", tcp.ServiceUrl);
                Assert.Equal("echo: hi", Call(http.ServiceUrl, WCFHelper.GetNormalHttpBinding()));
                Assert.Equal("echo: hi", Call(tcp.ServiceUrl, WCFHelper.GetNormalTcpBinding()));

                Assert.True(ServiceControl.StopWCF());
                Assert.False(http.State || tcp.State);
                // Once the hosts are closed, a call on the same URL is expected to fail.
                Assert.ThrowsAny<Exception>(() => Call(tcp.ServiceUrl, WCFHelper.GetNormalTcpBinding()));

                // OpenService reopens a single host that StopWCF closed.
                Assert.True(ServiceControl.OpenService(tcp));
                Assert.True(tcp.State);
                Assert.Equal("echo: hi", Call(tcp.ServiceUrl, WCFHelper.GetNormalTcpBinding()));
                ServiceControl.CloseService(tcp);
            }
            finally
            {
                // Removes the list file so no later run reads this test's module entry.
                File.Delete(listFile);
            }
        }

        [Fact]
        public void StartWCFFailsForAModuleFileThatDoesNotExist()
        {
            // Fills ServiceModules directly, with a module file that was never copied into the
            // folder.
            ServiceControl.ServiceModules = new List<ServiceModule> { new ServiceModule { ServiceName = "Missing", ModuleFileName = "Missing.dll",
                ModuleFullName = "Missing.Module", HttpServicePort = 18741, ModuleDirctoryName = LayOutModuleFolder() } };
            // The expected result is false, not an exception.
            Assert.False(ServiceControl.StartWCF());
        }

        [Fact]
        public void WCFHelperHostsOverHttpAndNetTcp()
        {
            ServiceHost httpHost, tcpHost;
            // The generic overload and the Type overload are each used once, one per binding.
            Assert.True(WCFHelper.StartWCF<IEchoService, EchoService>("http://127.0.0.1:18751/echo", EServiceType.Http, out httpHost));
            Assert.True(WCFHelper.StartWCF(typeof(IEchoService), typeof(EchoService), "net.tcp://127.0.0.1:18752/echo", EServiceType.NetTCP, out tcpHost));
            try
            {
                Assert.Equal("echo: hi", Call("http://127.0.0.1:18751/echo", WCFHelper.GetNormalHttpBinding()));
                Assert.Equal("echo: hi", Call("net.tcp://127.0.0.1:18752/echo", WCFHelper.GetNormalTcpBinding()));
            }
            finally
            {
                httpHost.Close();
                tcpHost.Close();
            }
            // This overload returns no host, so these services are not closed by the test.
            Assert.True(WCFHelper.StartWCFHttp<IEchoService, EchoService>("http://127.0.0.1:18753/echo"));
            Assert.Equal("echo: hi", Call("http://127.0.0.1:18753/echo", WCFHelper.GetNormalHttpBinding()));
            // Starts a service on a net.tcp address and an HTTP address together, and both
            // addresses are then called.
            Assert.True(WCFHelper.StartWCF<IEchoService, EchoService>(true, "net.tcp://127.0.0.1:18754/echo", "http://127.0.0.1:18755/echo"));
            Assert.Equal("echo: hi", Call("net.tcp://127.0.0.1:18754/echo", WCFHelper.GetNormalTcpBinding()));
            Assert.Equal("echo: hi", Call("http://127.0.0.1:18755/echo", WCFHelper.GetNormalHttpBinding()));
        }
    }
}
