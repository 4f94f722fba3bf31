/*
 * Central controller for WCF modules. The module list is read from ServiceModule.xml in the base
 * directory. StartWCF gives each module its own AppDomain and asks a HostProxy created there to
 * start the module's endpoints. Every host that comes back is kept in the static Hosts list so
 * that StopWCF can close it later. All state is static and shared by the whole process, so StopWCF
 * only has hosts to close after StartWCF has filled Hosts.
 */
using System;
using System.Collections.Generic;
namespace Cobweb.CommonUtility.WCF
{
    /// <summary>
    /// Serializable so that it can be passed by value to HostProxy in the module's AppDomain. It is
    /// also the element type read from ServiceModule.xml.
    /// </summary>
    [Serializable()]
    public class ServiceModule
    {
        public string ServiceName { get; set; }
        public string ServiceDescription { get; set; }
        public string ModuleFileName { get; set; }
        public string ModuleFullName { get; set; }
        public int HttpServicePort { get; set; }
        public int TcpServicePort { get; set; }
        /// <summary>
        /// Subfolder of the base directory that becomes the module domain's ApplicationBase;
        /// ModuleFileName is then resolved inside it.
        /// </summary>
        public string ModuleDirctoryName { get; set; }
    }

    /// <summary>
    /// WCF服务控制台
    /// </summary>
    public class ServiceControl
    {
        private static List<ServiceModule> serviceModules;
        private static List<Host> hosts;

        private static string ModulePath
        {
            get { return System.AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static List<ServiceModule> ServiceModules
        {
            get
            {
                // An empty list counts as not loaded, so when the XML yields no modules the file
                // is read again on every access.
                if (serviceModules == null || serviceModules.Count == 0)
                {
                    string path = System.AppDomain.CurrentDomain.BaseDirectory + "ServiceModule.xml";
                    var tempserviceModule = Serializers.SerializeHelper<List<ServiceModule>>.Deserialize(path, Serializers.SerializeType.Xml);
                    // A null result from the deserializer becomes an empty list, so callers can
                    // enumerate without a null check.
                    if (tempserviceModule == null)
                    {
                        tempserviceModule = new List<ServiceModule>();
                    }
                    serviceModules = tempserviceModule;
                    return tempserviceModule;
                }
                else
                    return serviceModules;
            }
            set { serviceModules = value; }
        }

        /// <summary>
        /// 获取正在运行的宿主ss
        /// </summary>
        public static List<Host> Hosts
        {
            // The list is created on first read. After any read, StopWCF no longer finds it null.
            get { return hosts ?? (hosts = new List<Host>()); }
            set { hosts = value; }
        }

        /// <summary>
        /// 开启服务
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static bool OpenService(Host host)
        {
            host.StarService();
            return true;
        }

        /// <summary>
        /// 关闭服务
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public static bool CloseService(Host host)
        {
            host.StopService();
            return true;
        }

        /// <summary>
        /// 停止WCF服务
        /// </summary>
        /// <returns></returns>
        public static bool StopWCF()
        {
            try
            {
                // Returns false when no host list has ever been created.
                if (hosts == null) return false;

                //关闭子程序集
                foreach (var host in hosts)
                {
                    // An exception from one host ends the loop, so hosts after it stay open and
                    // the method returns false.
                    CloseService(host);
                }
            }
            catch (Exception ex)
            {
                Logger.Log4netHelper.Error("StopWCF()" + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 启动WCF服务
        /// </summary>
        public static bool StartWCF()
        {
            foreach (var module in ServiceModules)
            {
                try
                {
                    /*加载外部动态库适用*/
                    System.AppDomainSetup setup = new System.AppDomainSetup();
                    setup.ApplicationBase = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + module.ModuleDirctoryName + "\\";//设置动态链接库所在文件夹
                    setup.DisallowBindingRedirects = false;
                    setup.DisallowCodeDownload = true;
                    // Each module gets its own domain, named after its ServiceName, so its
                    // assemblies load from its own folder.
                    System.AppDomain ad = System.AppDomain.CreateDomain(module.ServiceName, null, setup);
                    HostProxy proxy = (HostProxy)ad.CreateInstanceAndUnwrap(typeof(HostProxy).Assembly.FullName, typeof(HostProxy).FullName);//内部服务代理类Hostproxy

                    //initializing AppDomain lifetime use Coding method.
                    System.Runtime.Remoting.Lifetime.ILease lt = (System.Runtime.Remoting.Lifetime.ILease)proxy.GetLifetimeService();
                    // Renewing the proxy's remoting lease keeps it from being disconnected when
                    // its default lease runs out. 365 * 100 gives 36,500 days.
                    lt.Renew(TimeSpan.FromDays(365 * 100));//100年无限时间租借时长

                    Host httpHost, tcpHost;

                    // On success either out may still be null, because a module only starts the
                    // endpoints whose ports are positive.
                    if (proxy.StartHost(module, out httpHost, out tcpHost))
                    {
                        if (httpHost != null)
                        {
                            Hosts.Add(httpHost);
                            // Each returned host gets the same long lease as the proxy.
                            System.Runtime.Remoting.Lifetime.ILease httpServiceLease = (System.Runtime.Remoting.Lifetime.ILease)httpHost.GetLifetimeService();
                            httpServiceLease.Renew(TimeSpan.FromDays(365 * 100));
                        }
                        if (tcpHost != null)
                        {
                            Hosts.Add(tcpHost);
                            System.Runtime.Remoting.Lifetime.ILease tcpSerivceLease = (System.Runtime.Remoting.Lifetime.ILease)tcpHost.GetLifetimeService();
                            tcpSerivceLease.Renew(TimeSpan.FromDays(365 * 100));//100年无限时间租借时长
                        }
                    }
                    else
                    {
                        //模块没有启动任何服务，卸载它的AppDomain
                        System.AppDomain.Unload(ad);
                        // Returns at the first failing module. Modules started earlier keep
                        // running and stay in Hosts, and later modules are not tried.
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log4netHelper.Error("Loading module error." + ex.Message);
                    // An exception also ends the whole start with false at this module.
                    return false;
                }
            }
            return true;
        }
    }

}
