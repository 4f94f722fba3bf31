/*
 * Holds one service's settings and its running ServiceHost. Being a MarshalByRefObject, it is used
 * from other AppDomains through a proxy. StarService asks WCFHelper to open a host for the
 * contract and implementation at ServiceUrl and keeps the success flag in State. StopService
 * closes that host.
 */
using System;
using System.ServiceModel;
using Cobweb.CommonUtility.Network;

namespace Cobweb.CommonUtility.WCF
{
    /// <summary>
    /// 运行中的WCF服务宿主，在模块的AppDomain中创建，跨域访问
    /// </summary>
    public class Host : MarshalByRefObject
    {
        private ServiceHost m_serviceHost;

        public string ServiceUrl { get; set; }
        public bool State { get; set; }
        public DateTime StartDateTime { get; set; }
        /// <summary>
        /// EServiceType的值：0为TCP，1为HTTP
        /// </summary>
        public int ServiceType { get; set; }
        public string ServiceName { get; set; }
        public string ServiceDescription { get; set; }
        public int ServicePort { get; set; }
        public Type TypeImplement { get; set; }
        public Type TypeContract { get; set; }

        /// <summary>
        /// 启动服务
        /// </summary>
        public void StarService()
        {
            State = WCFHelper.StartWCF(TypeContract, TypeImplement, ServiceUrl, (EServiceType)ServiceType, out m_serviceHost);
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        public void StopService()
        {
            // The null check covers a host that never started, and State becomes false even then.
            if (m_serviceHost != null) m_serviceHost.Close();
            State = false;
        }
    }
}
