/*
 * Builds WCF bindings with maximal quotas and hosts a service type on one or more addresses.
 * GetNormalTcpBinding and GetNormalHttpBinding supply the shared settings. Each StartWCF variant
 * creates a ServiceHost for the implementation type, looks up the contract description and adds a
 * TCP and/or HTTP endpoint. It enables HTTP metadata whenever an HTTP endpoint exists, then opens
 * the host. The overloads differ in how addresses are passed and in whether the opened host is
 * handed back. All of them catch any failure, log only its message and return false.
 */
using System;
using System.ServiceModel;
using Cobweb.CommonUtility.Logger;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace Cobweb.CommonUtility.Network
{
    /// <summary>
    /// WCF服务帮助类
    /// 说明：2011-5-31
    /// </summary>
    public class WCFHelper
    {
        /// <summary>
        /// 获得标准的Tcp binding
        /// </summary>
        /// <returns></returns>
        public static NetTcpBinding GetNormalTcpBinding()
        {
            // Size limits and reader quotas are all int.MaxValue, so no WCF quota rejects a
            // message below that many bytes or characters.
            NetTcpBinding myNetTcpBinding = new NetTcpBinding();
            myNetTcpBinding.Name = "_TCP_BINDING";
            myNetTcpBinding.MaxReceivedMessageSize = int.MaxValue;
            myNetTcpBinding.MaxBufferSize = int.MaxValue;
            myNetTcpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue; //最大数组长度
            myNetTcpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue; //字符串内容的最大长度
            myNetTcpBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            myNetTcpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            // new TimeSpan(10, 10, 10) is 10 hours, 10 minutes and 10 seconds, used for all four
            // timeouts.
            myNetTcpBinding.SendTimeout = new TimeSpan(10, 10, 10); //发送超时
            myNetTcpBinding.CloseTimeout = new TimeSpan(10, 10, 10);
            myNetTcpBinding.ReceiveTimeout = new TimeSpan(10, 10, 10);
            myNetTcpBinding.OpenTimeout = new TimeSpan(10, 10, 10);
            //禁用TCP的安全设置
            myNetTcpBinding.Security.Mode = SecurityMode.None;
            //允许TCP端口共享
            myNetTcpBinding.PortSharingEnabled = true;
            // With security mode None, messages travel without transport or message security; port
            // sharing lets several services listen on one TCP port.
            return myNetTcpBinding;
        }
        /// <summary>
        /// 获得标准的Http binding
        /// </summary>
        /// <returns></returns>
        public static BasicHttpBinding GetNormalHttpBinding()
        {
            // Uses the same quotas and timeouts as the TCP binding and leaves security at the
            // BasicHttpBinding default.
            BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
            basicHttpBinding.Name = "_HTTP_BINDING";
            basicHttpBinding.MaxReceivedMessageSize = int.MaxValue;
            basicHttpBinding.MaxBufferSize = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue; //最大数组长度
            basicHttpBinding.ReaderQuotas.MaxStringContentLength = int.MaxValue; //字符串内容的最大长度
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            basicHttpBinding.SendTimeout = new TimeSpan(10, 10, 10); //发送超时
            basicHttpBinding.CloseTimeout = new TimeSpan(10, 10, 10);
            basicHttpBinding.ReceiveTimeout = new TimeSpan(10, 10, 10);
            basicHttpBinding.OpenTimeout = new TimeSpan(10, 10, 10);
            return basicHttpBinding;
        }

        /// <summary>
        /// 启动WCF服务
        /// </summary>
        /// <typeparam name="IContract">接口类型</typeparam>
        /// <typeparam name="Implement">接口实现类型</typeparam>
        /// <param name="address">服务地址</param>
        /// <returns>启动WCF能否成功</returns>
        public static bool StartWCF<IContract, Implement>(params string[] address)
        {
            // Delegates with HTTP turned off, so only address[0] gets an endpoint, bound with TCP.
            return StartWCF<IContract, Implement>(false, address);
        }
        /// <summary>
        /// 启动WCF服务
        /// </summary>
        /// <typeparam name="IContract">接口类型</typeparam>
        /// <typeparam name="Implement">接口实现类型</typeparam>
        /// <param name="url">服务地址</param>
        /// <param name="serviceType">服务类型</param>
        /// <param name="host">启动后的服务宿主</param>
        /// <returns>启动WCF能否成功</returns>
        public static bool StartWCF<IContract, Implement>(string url, EServiceType serviceType, out ServiceHost host)
        {
            // host stays null unless Open succeeds, so callers can test it as well as the return
            // value.
            host = null;
            try
            {
                // The url serves both as the host's base address and as the endpoint address.
                Uri uri = new Uri(url);
                ServiceHost serviceHost = new ServiceHost(typeof(Implement), new Uri[] { uri });
                // GetContract throws for a type that is not a service contract; that lands in the
                // catch and returns false.
                ContractDescription contr = ContractDescription.GetContract(typeof(IContract));

                // A serviceType with no case here gets no endpoint from this code before Open.
                switch (serviceType)
                {
                    case EServiceType.Http:
                        ServiceEndpoint httpEndPoint = new ServiceEndpoint(contr, GetNormalHttpBinding(), new EndpointAddress(url));
                        serviceHost.Description.Endpoints.Add(httpEndPoint);
                        // HttpGetEnabled publishes service metadata over HTTP GET at the HTTP base
                        // address, which here is the same url.
                        ServiceMetadataBehavior behaivor = new ServiceMetadataBehavior();
                        behaivor.HttpGetEnabled = true;
                        serviceHost.Description.Behaviors.Add(behaivor);
                        break;
                    case EServiceType.NetTCP:
                        ServiceEndpoint tcpEndPoint = new ServiceEndpoint(contr, GetNormalTcpBinding(), new EndpointAddress(url));
                        serviceHost.Description.Endpoints.Add(tcpEndPoint);
                        break;

                }
                serviceHost.Open();
                host = serviceHost;


            }
            catch (Exception ex)
            {
                Log4netHelper.Error("Start Wcf error!" + ex.Message);
                return false;

            }
            return true;
        }

        /// <summary>
        /// 启动WCF服务
        /// </summary>
        /// <typeparam name="IContract">接口类型</typeparam>
        /// <typeparam name="Implement">接口实现类型</typeparam>
        /// <param name="isEnableHttp">是否激活HTTP服务</param>
        /// <param name="address">服务的地址数组,0为TCP地址，1为HTTP地址（如果激活HTTP服务）</param>
        /// <returns>启动WCF能否成功</returns>
        public static bool StartWCF<IContract, Implement>(bool isEnableHttp, params string[] address)
        {
            try
            {
                // Every address becomes a base address of the host; an empty array fails at
                // address[0] below and returns false.
                Uri[] uri = new Uri[address.Length];
                for (int i = 0; i < address.Length; i++)
                {   
                    uri[i] = new Uri(address[i]);
                    
                }

                ServiceHost serviceHost = new ServiceHost(typeof(Implement), uri);
                ContractDescription contr = ContractDescription.GetContract(typeof(IContract));
                // address[0] is always bound with TCP, so it has to be a net.tcp address.
                ServiceEndpoint endPoint = new ServiceEndpoint(contr, GetNormalTcpBinding(), new EndpointAddress(address[0]));
                serviceHost.Description.Endpoints.Add(endPoint);
                if (isEnableHttp)
                {
                    // With HTTP on, address[1] must exist and be an http address; a shorter array
                    // throws IndexOutOfRangeException into the catch.
                    ServiceEndpoint httpEndPoint = new ServiceEndpoint(contr, GetNormalHttpBinding(), new EndpointAddress(address[1]));
                    serviceHost.Description.Endpoints.Add(httpEndPoint);
                    ServiceMetadataBehavior behaivor = new ServiceMetadataBehavior();
                    behaivor.HttpGetEnabled = true;
                    serviceHost.Description.Behaviors.Add(behaivor);
                }
                // This overload returns only a bool, so the caller gets no reference to the opened
                // host.
                serviceHost.Open();

                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("Can not start WCF service." + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 以HTTP方式启动WCF服务
        /// </summary>
        /// <typeparam name="IContract">接口类型</typeparam>
        /// <typeparam name="Implement">接口实现类型</typeparam>
        /// <param name="address">服务的地址数组,0为HTTP地址</param>
        /// <returns>启动WCF能否成功</returns>
        public static bool StartWCFHttp<IContract, Implement>(params string[] address)
        {
            try
            {
                // All addresses become base addresses, but only address[0] gets the HTTP endpoint.
                Uri[] uri = new Uri[address.Length];
                for (int i = 0; i < address.Length; i++)
                {
                    uri[i] = new Uri(address[i]);

                }

                ServiceHost serviceHost = new ServiceHost(typeof(Implement), uri);
                ContractDescription contr = ContractDescription.GetContract(typeof(IContract));
                ServiceEndpoint httpEndPoint = new ServiceEndpoint(contr, GetNormalHttpBinding(), new EndpointAddress(address[0]));
                serviceHost.Description.Endpoints.Add(httpEndPoint);
                // Metadata is always published here because the only endpoint is HTTP.
                ServiceMetadataBehavior behaivor = new ServiceMetadataBehavior();
                behaivor.HttpGetEnabled = true;
                serviceHost.Description.Behaviors.Add(behaivor);

                serviceHost.Open();

                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("Can not start WCF service." + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 启动WCF服务
        /// </summary>
        /// <param name="Contract">接口类型</param>
        /// <param name="Implement">接口实现类型</param>
        /// <param name="url">服务地址</param>
        /// <param name="serviceType">服务类型</param>
        /// <param name="host">启动后的服务宿主</param>
        /// <returns>启动WCF能否成功</returns>
        public static bool StartWCF(Type Contract, Type Implement, string url, EServiceType serviceType, out ServiceHost host)
        {
            // Same flow as the generic url overload, for contract and implementation types known
            // only at run time.
            host = null;
            try
            {
                Uri uri = new Uri(url);
                ServiceHost serviceHost = new ServiceHost(Implement, new Uri[] { uri });
                ContractDescription contr = ContractDescription.GetContract(Contract);

                switch (serviceType)
                {
                    case EServiceType.Http:
                        ServiceEndpoint httpEndPoint = new ServiceEndpoint(contr, GetNormalHttpBinding(), new EndpointAddress(url));
                        serviceHost.Description.Endpoints.Add(httpEndPoint);
                        ServiceMetadataBehavior behaivor = new ServiceMetadataBehavior();
                        behaivor.HttpGetEnabled = true;
                        serviceHost.Description.Behaviors.Add(behaivor);
                        break;
                    case EServiceType.NetTCP:
                        ServiceEndpoint tcpEndPoint = new ServiceEndpoint(contr, GetNormalTcpBinding(), new EndpointAddress(url));
                        serviceHost.Description.Endpoints.Add(tcpEndPoint);
                        break;

                }
                serviceHost.Open();
                host = serviceHost;


            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, so the stack and inner exception details are not
                // recorded.
                Log4netHelper.Error("Start Wcf error!" + ex.Message);
                return false;

            }
            return true;
        }
    }
}
