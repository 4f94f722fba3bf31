/*
 * Reads and edits an XML .config file in place through XmlDocument: appSettings entries by key,
 * connectionStrings entries by name, and the baseAddress and endpoint address attributes of the
 * system.serviceModel section. Every public method takes an optional file name and resolves it
 * through IsConfigFileExist, where an empty name means the running executable's .config file. Each
 * method then loads the whole document, reads or changes one node and, for writes, saves the whole
 * document back. No state is kept between calls, so each call sees what the previous one saved.
 * Failures inside the try blocks are logged through Log4netHelper and reported as false or an
 * empty string rather than thrown.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Cobweb.CommonUtility.Logger;

namespace Cobweb.CommonUtility.AppConfig
{
    /// <summary>
    /// 操作配置文件帮助类
    /// 1、支持操作web.config和app.config
    /// 2、支持操作appsettings和connectionstrings节点
    /// </summary>
    public class AppConfigHelper
    {
        #region 验证配置文件是否存在


        /// <summary>
        /// Resolves the target file and reports whether it exists; the ref parameter lets the
        /// caller keep using the resolved name. A null or empty name becomes the executable path
        /// plus .config, e.g. C:\App\Tool.exe gives C:\App\Tool.exe.config, the file a Windows
        /// Forms app reads its settings from.
        /// </summary>
        private static bool IsConfigFileExist(ref string configFileName)
        {
            if (string.IsNullOrEmpty(configFileName))
            {
                configFileName = Application.ExecutablePath + ".config";
            }

            return File.Exists(configFileName);
        }



        #endregion

        #region 操作appSettings配置参数

        /// <summary>
        /// 修改AppSettings中配置项 
        /// </summary>
        /// <param name="strKey">键</param>
        /// <param name="strValue">值</param>
        public static bool WriteAppSettings(string strKey, string strValue, string configFileName = "")
        {
            try
            {
                // A missing file returns false before any XML is read, so no file is created here.
                if (!IsConfigFileExist(ref configFileName))
                    return false;


                XmlDocument xDoc = new XmlDocument();
                // Clearing XmlResolver stops the load from fetching external DTDs or entities;
                // every method below loads the same way.
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);
                XmlNode xNode;
                XmlElement xElem;


                // Finds the first add element under configuration/appSettings whose key equals
                // strKey; null means the key is not there yet.
                xNode = xDoc.SelectSingleNode("configuration/appSettings/add[@key='" + strKey + "']");

                if (xNode == null)
                {
                    // A new key is appended as an add element with key and value. If the file has
                    // no appSettings element, xNode is null at AppendChild and the exception makes
                    // the method return false.
                    xElem = xDoc.CreateElement("add");
                    xElem.SetAttribute("key", strKey);
                    xElem.SetAttribute("value", strValue);
                    xNode = xDoc.SelectSingleNode("configuration/appSettings");
                    xNode.AppendChild(xElem);
                }
                else
                {
                    // An existing entry has only its value replaced; an entry without a value
                    // attribute makes the indexer null, which throws and returns false.
                    xNode.Attributes["value"].InnerText = strValue;

                }


                configFileName = configFileName.Replace("file:///", "").Replace("/", "\\");
                xDoc.Save(configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("WriteAppSettings", ex);
                return false;
            }


        }

        /// <summary>
        /// 读取AppSettings配置参数
        /// </summary>
        /// <returns></returns>
        public static string ReadAppSettings(string strKey, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return string.Empty;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);
                XmlNode xNode;

                xNode = xDoc.SelectSingleNode("configuration/appSettings/add[@key='" + strKey + "']");

                // A missing key and a failure both give an empty string, so callers cannot tell
                // them apart.
                if (xNode != null)
                {
                    return xNode.Attributes["value"].Value.ToString();
                }
                else
                {
                    return "";
                }



            }
            catch (Exception ex)
            {
                Log4netHelper.Error("ReadAppSettings", ex);
                return "";
            }
        }

        /// <summary>
        /// Appends a new add entry without looking for an existing one, so calling it twice with
        /// one key leaves two entries; WriteAppSettings updates a key in place instead. A file
        /// without an appSettings element makes root null and the call return false.
        /// </summary>
        public static bool AddAppSettings(string strKey, string value, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return false;


                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);
                //添加

                XmlNode root = xDoc.SelectSingleNode("configuration/appSettings");


                XmlNode newNode = xDoc.CreateElement("add");

                XmlNode valueAttribute = xDoc.CreateNode(XmlNodeType.Attribute, "value", "");
                XmlNode keyAttribute = xDoc.CreateNode(XmlNodeType.Attribute, "key", "");
                // SetNamedItem attaches the empty attribute and returns it, so the same statement
                // fills in its text; key is attached before value, which sets their order in the
                // saved element.
                newNode.Attributes.SetNamedItem(keyAttribute).InnerText = strKey;
                newNode.Attributes.SetNamedItem(valueAttribute).InnerText = value;
                root.AppendChild(newNode);
 
                xDoc.Save(configFileName);

                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("AddAppSettings", ex);
                return false;
            }
        }




        #endregion

        #region 操作ConnectionStrings配置参数



        /// <summary>
        /// 修改ConnectionStrings配置项 
        /// 注:连接字符串必须是Name/value对形式，不要出现空格.
        /// </summary>
        /// <param name="strConnName">节点</param>
        /// <param name="strConn">连接字符串 </param>
        public static bool WriteConnString(string strConnName, string strConn, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return false;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);
                XmlNode xNode;

                // Only an existing name is updated: with no matching entry xNode is null, the next
                // line throws and false is returned. AddConnString is the way to create an entry.
                xNode = xDoc.SelectSingleNode("configuration/connectionStrings/add[@name='" + strConnName + "']");            
                xNode.Attributes["connectionString"].InnerText = strConn;

                xDoc.Save(configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("WriteConnString", ex);
                return false;
            }
        }



        /// <summary>
        /// Appends an add element with name, then connectionString, under connectionStrings, with
        /// no check for an existing name; a file without a connectionStrings element makes root
        /// null and the call return false.
        /// </summary>
        public static bool AddConnString(string strConnName, string strConn, string configFileName = "")
        {

            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return false;

                //添加
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);

                XmlNode root = xDoc.SelectSingleNode("configuration/connectionStrings");
     

                XmlNode newNode = xDoc.CreateElement("add");

                XmlNode connectionStringAttribute = xDoc.CreateNode(XmlNodeType.Attribute, "connectionString", "");
                XmlNode nameAttribute = xDoc.CreateNode(XmlNodeType.Attribute, "name", "");
                newNode.Attributes.SetNamedItem(nameAttribute).InnerText = strConnName;
                newNode.Attributes.SetNamedItem(connectionStringAttribute).InnerText = strConn;
                root.AppendChild(newNode);

                xDoc.Save(configFileName);

                return true;

            }
            catch (Exception ex)
            {
                Log4netHelper.Error("AddConnString", ex);
                return false;
            }


        }


        /// <summary>
        /// 读取ConnectionStrings配置参数
        /// </summary>
        /// <returns></returns>
        public static string ReadConnString(string strConnName, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return string.Empty;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);
                XmlNode xNode;

                xNode = xDoc.SelectSingleNode("configuration/connectionStrings/add[@name='" + strConnName + "']");

                // A missing name or a missing connectionString attribute throws here and yields an
                // empty string from the catch.
                return xNode.Attributes["connectionString"].Value.ToString();
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("ReadConnString", ex);
                return "";
            }
        }




        #endregion

        #region 操作WCF配置参数


        /// <summary>
        /// 修改服务端WCF配置项 
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="port">端口</param>
        public static bool WriteServerWCFConfig(string address,int port, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return false;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);
                XmlNodeList xNodeList;

                // Collects the baseAddresses add elements of every service in document order, so
                // entries 0 and 1 may belong to different services when several are declared.
                xNodeList = xDoc.SelectNodes("configuration/system.serviceModel/services/service/host/baseAddresses/add");

                // Two entries are needed because the first receives the TCP address and the second
                // the HTTP one; with fewer, nothing is written and false is returned.
                if (xNodeList == null || xNodeList.Count<2)
                {
                    return false;
                }
                                               
                xNodeList[0].Attributes["baseAddress"].InnerText =string.Format("net.tcp://{0}:{1}",address, port);
                xNodeList[1].Attributes["baseAddress"].InnerText = string.Format("http://{0}:{1}", address, ++port);

                xDoc.Save(configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("WriteServerWCFConfig", ex);
                return false;
            }


        }


        /// <summary>
        /// OnlyTcp
        /// </summary>
        /// <param name="address"></param>
        /// <param name="port"></param>
        /// <param name="configFileName"></param>
        public static bool WriteServerWCFConfig_OnlyTcp(string address, int port, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return false;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);
                XmlNodeList xNodeList;

                xNodeList = xDoc.SelectNodes("configuration/system.serviceModel/services/service/host/baseAddresses/add");

                // Only the first base address, the TCP one, is needed and rewritten.
                if (xNodeList == null || xNodeList.Count < 1)
                {
                    return false;
                }

                xNodeList[0].Attributes["baseAddress"].InnerText = string.Format("net.tcp://{0}:{1}", address, port);
     

                xDoc.Save(configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("WriteServerWCFConfig_OnlyTcp", ex);
                return false;
            }
        }


        /// <summary>
        /// 修改客户端WCF配置项 
        /// </summary>
        /// <param name="address">地址</param>
        /// <param name="port">端口</param>
        public static bool WriteClientWCFConfig(string address, int port, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return false;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);
                XmlNode xNode;

                // Only the first client endpoint is changed, even if several are listed; a file
                // with no endpoint makes xNode null and the call return false.
                xNode = xDoc.SelectSingleNode("configuration/system.serviceModel/client/endpoint");


                var newaddress = string.Format("net.tcp://{0}:{1}/net", address, port);

                xNode.Attributes["address"].InnerText = newaddress;

                xDoc.Save(configFileName);
                return true;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("WriteClientWCFConfig", ex);
                return false;
            }
        }




        /// <summary>
        /// Reads the address of the client endpoint at a zero-based index in document order; an
        /// index with no endpoint ends in the catch and returns an empty string.
        /// </summary>
        public static string ReadClientWCFAddress(int index, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return string.Empty;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);


                XmlNodeList xNodeList;
                xNodeList = xDoc.SelectNodes("configuration/system.serviceModel/client/endpoint"); 


                return xNodeList[index].Attributes["address"].InnerText;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("ReadClientWCFAddress", ex);
                return "";
            }
        }


        /// <summary>
        /// Indexes 0 and 1 are the TCP and HTTP entries that WriteServerWCFConfig writes; an index
        /// past the list ends in the catch and returns an empty string.
        /// </summary>
        public static string ReadServerWCFAddress(int index, string configFileName = "")
        {
            try
            {
                if (!IsConfigFileExist(ref configFileName))
                    return string.Empty;

                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(configFileName);


                XmlNodeList xNodeList;
                xNodeList = xDoc.SelectNodes("configuration/system.serviceModel/services/service/host/baseAddresses/add"); 


                return xNodeList[index].Attributes["baseAddress"].InnerText;
            }
            catch (Exception ex)
            {
                Log4netHelper.Error("ReadServerWCFAddress", ex);
                return "";
            }
        }

        #endregion


    }
}
