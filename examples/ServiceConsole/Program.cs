/*
 * Starts every hosted service module and prints each host's name, URL and state. It then calls
 * Echo on each host through a client channel whose binding matches that host's type. Finally it
 * stops all hosts and lists them again. Hosts is read after StartWCF and again after StopWCF, so
 * the second listing shows the states the stop left behind.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Cobweb.CommonUtility.Network;
using Cobweb.CommonUtility.WCF;

namespace ServiceConsole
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
    /// The sample module that ServiceModule.xml lists.
    /// </summary>
    public class EchoModule : IServiceModuleBase
    {
        public string ServcieName { get { return "Echo"; } }
        public string ServiceDescription { get { return "Echoes a text"; } }
        public object GetWCFInstance() { return new EchoService(); }
    }

    class Program
    {
        static void Main(string[] args)
        {
            string text = args.Length > 0 ? args[0] : "hello";
            Console.WriteLine("StartWCF: " + ServiceControl.StartWCF());
            foreach (Host host in ServiceControl.Hosts)
            {
                Console.WriteLine("{0} {1} State={2}", host.ServiceName, host.ServiceUrl, host.State);
            }
            foreach (Host host in ServiceControl.Hosts)
            {
                // The cast gives both branches of the conditional the common Binding type. Any
                // host type other than HTTP gets the TCP binding.
                Binding binding = host.ServiceType == (int)EServiceType.Http ? (Binding)WCFHelper.GetNormalHttpBinding() : WCFHelper.GetNormalTcpBinding();
                ChannelFactory<IEchoService> factory = new ChannelFactory<IEchoService>(binding, new EndpointAddress(host.ServiceUrl));
                Console.WriteLine("{0} answered: {1}", host.ServiceUrl, factory.CreateChannel().Echo(text));
                factory.Close();
            }
            Console.WriteLine("StopWCF: " + ServiceControl.StopWCF());
            foreach (Host host in ServiceControl.Hosts)
            {
                Console.WriteLine("{0} {1} State={2}", host.ServiceName, host.ServiceUrl, host.State);
            }
        }
    }
}
