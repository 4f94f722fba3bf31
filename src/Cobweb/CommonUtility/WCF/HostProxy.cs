/*
 * Runs inside a module's own AppDomain. It loads the module assembly from that domain's base
 * directory, creates the module's IServiceModuleBase entry type and takes the WCF service object
 * from it. It then starts up to two Host endpoints, HTTP and TCP, according to the ports in the
 * ServiceModule. Deriving from MarshalByRefObject lets ServiceControl call it across the domain
 * boundary. Failures are logged and reported as false rather than thrown.
 */
using System;

namespace Cobweb.CommonUtility.WCF
{

    /// <summary>
    /// 宿主代理
    /// </summary>
    [Serializable()]
    public class HostProxy : MarshalByRefObject
    {
        public bool StartHost(ServiceModule module, out Host httpHost, out Host tcpHost)
        {
            // Both outs are assigned first so that every return path, the catch included, leaves
            // them defined. A null out means that endpoint was not started.
            httpHost = null;
            tcpHost = null;
            try
            {
                // In the child domain, BaseDirectory is the ApplicationBase that ServiceControl
                // set, which is the module's own folder.
                string modulePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\" + module.ModuleFileName;

                if (!System.IO.File.Exists(modulePath))
                {
                    Logger.Log4netHelper.Error(module.ModuleFileName + "the module is not exist.");
                    return false;
                }

                System.Reflection.Assembly moduleAssembly = System.Reflection.Assembly.LoadFile(modulePath);
                // CreateInstance returns null when the type name is not found, hence the check
                // below. A type that exists but does not implement IServiceModuleBase throws on
                // the cast and ends up in the catch.
                IServiceModuleBase serviceModule = (IServiceModuleBase)moduleAssembly.CreateInstance(module.ModuleFullName);
                if (serviceModule == null) return false;
                object service = serviceModule.GetWCFInstance();

                // A port of zero or less means this endpoint is not created.
                if (module.HttpServicePort > 0)
                {
                    httpHost = new Host
                    {
                        ServiceUrl = Network.IPHelper.ConcatWCFUrl_Http(module.HttpServicePort),
                        State = true,
                        StartDateTime = DateTime.Now,
                        ServiceType = (int)Network.EServiceType.Http,
                        ServiceName = module.ServiceName,
                        ServiceDescription = module.ServiceDescription,
                        ServicePort = module.HttpServicePort,
                        TypeImplement = service.GetType()
                    };

                    if (0 < httpHost.TypeImplement.GetInterfaces().Length)
                    {
                        // The first interface reported by the implementation type becomes the
                        // contract. If the type has no interfaces, TypeContract is left unset.
                        httpHost.TypeContract = httpHost.TypeImplement.GetInterfaces()[0];
                    }

                    httpHost.StarService();
                }

                if (module.TcpServicePort > 0)
                {
                    tcpHost = new Host
                    {
                        ServiceUrl = Network.IPHelper.ConcatWCFUrl_Tcp(module.TcpServicePort) + "/" + serviceModule.ServcieName,
                        State = true,
                        StartDateTime = DateTime.Now,
                        ServiceType = (int)Network.EServiceType.NetTCP,
                        ServiceName = module.ServiceName,
                        ServiceDescription = module.ServiceDescription,
                        ServicePort = module.TcpServicePort,
                        TypeImplement = service.GetType()
                    };

                    if (0 < tcpHost.TypeImplement.GetInterfaces().Length)
                    {
                        tcpHost.TypeContract = tcpHost.TypeImplement.GetInterfaces()[0];
                    }

                    tcpHost.StarService();
                }
                return true;
            }
            catch (System.Exception ex)
            {
                Logger.NLogHelper.Error("HostProxy.StartHost error." + ex);
                //已启动的HTTP服务随失败一起停止，调用方不会记录它
                if (httpHost != null) httpHost.StopService();
                return false;
            }
        }
    }
}
