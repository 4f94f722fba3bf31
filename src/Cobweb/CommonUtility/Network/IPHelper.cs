/*
 * Resolves the local host address used to build WCF endpoint URLs. GetFirstIP takes the HostIP app
 * setting first, then the configured host IP, and then the first DNS address of the machine. Both
 * URL builders wrap an IPv6 literal in brackets before appending the port.
 */
using System.Web;
using Cobweb.CommonUtility.AppConfig;

namespace Cobweb.CommonUtility.Network
{
    /// <summary>
    /// 网络配置配置帮助类，限制网络中间件使用域名
    /// </summary>
    public class IPHelper
    {       
        /// <summary>
        /// 获取本机第一个IP
        /// </summary>
        /// <returns></returns>
        public static string GetFirstIP()
        {                        
            string appIp = CommonMethod.GetAppSettingsValue("HostIP");
            if (!string.IsNullOrEmpty(appIp)) return appIp;

            string ip = ApplicationConfig.Instance.HostConfig.IP;
            if (!string.IsNullOrEmpty(ip)) return ip;

            // Reached only when both configured values are null or empty. The order of AddressList
            // comes from DNS, so the result may be either IPv6 or IPv4.
            System.Net.IPHostEntry localhost = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            return localhost.AddressList[0].ToString();
        }

        /// <summary>
        /// 拼接tcp协议的WCF连接字符串
        /// </summary>
        /// <param name="portNum"></param>
        /// <returns></returns>
        public static string ConcatWCFUrl_Tcp(int portNum)
        {
            string ip = GetFirstIP();
            //IPv6地址在URL中要加方括号
            if (ip.Contains(":") && !ip.StartsWith("[")) ip = "[" + ip + "]";
            return "net.tcp://" + ip + ":"+ portNum;
        }

        /// <summary>
        /// 拼接http协议的WCF连接字符串
        /// </summary>
        /// <param name="portNum"></param>
        /// <returns></returns>
        public static string ConcatWCFUrl_Http(int portNum)
        {
            string ip = GetFirstIP();
            //IPv6地址在URL中要加方括号
            if (ip.Contains(":") && !ip.StartsWith("[")) ip = "[" + ip + "]";
            return "http://" + ip + ":" + portNum;
        }
    }
}
