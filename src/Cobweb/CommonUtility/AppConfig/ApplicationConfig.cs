/*
 * Holds the application's settings as one lazily loaded shared object that round-trips to an XML
 * file. Instance and GetInstance share one cached object: the first call reads and deserializes
 * the file, and if that gives null it creates defaults and writes them out through ApplyConfigs.
 * Later calls return the cached object whatever path is passed, until Reload clears it so the next
 * access reads the file again. DatabaseConfig builds connection strings and HostConfig holds an IP
 * and port, both exposed as properties of the root object.
 */
using Cobweb.CommonUtility.Serializers;
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using Cobweb.CommonUtility;

namespace Cobweb.CommonUtility.AppConfig
{
    [Serializable]
    [XmlRoot("Configuration")]
    public class ApplicationConfig
    {
        /// <summary>
        /// Target path for ApplyConfigs; GetInstance sets it to its configFile argument, otherwise
        /// the constructor's default applies.
        /// </summary>
        private string m_configFile;
        /// <summary>
        /// Shared cache behind Instance and GetInstance; null means the next access reads the file.
        /// </summary>
        private static ApplicationConfig m_instance;

        public ApplicationConfig()
        {
            // Application.xml in the base directory; GetInstance(configFile) points its instance at
            // configFile.
            m_configFile = AppDomain.CurrentDomain.BaseDirectory + "Application.xml";
            this.DbConfig = new DatabaseConfig();
            this.HostConfig = new HostConfig();
            TimerInterval = 0;
        }


        public DatabaseConfig DbConfig { get; set; }

        public HostConfig HostConfig { get; set; }
         
        public bool IsDebugMode { get; set; }
        public bool EnableLogger { get; set; }
    


        public int TimerInterval { get; set; }

        public static ApplicationConfig Instance
        {
            get
            {
                if (m_instance == null)
                {
                    string file = AppDomain.CurrentDomain.BaseDirectory + "Application.xml";
                    string configStr = CommonMethod.ReadFile(file);
                    m_instance = SerializeHelper<ApplicationConfig>.DeserializeWithXML(configStr);
                    // When deserialization gives null, a default object is created and saved so
                    // that the file exists for the next read; the bool result of the save is not
                    // checked.
                    if (m_instance == null)
                    {
                        m_instance = new ApplicationConfig();
                        m_instance.ApplyConfigs();
                    }

                }
                return m_instance;
            }
        }

        /// <summary>
        /// Same lazy load as Instance, but from configFile, which is recorded as the save path in
        /// both branches. If Instance already ran, the cached object is returned and configFile is
        /// ignored.
        /// </summary>
        public static ApplicationConfig GetInstance(string configFile)
        {
            if (m_instance == null)
            {
                string configStr = CommonMethod.ReadFile(configFile);
                m_instance = SerializeHelper<ApplicationConfig>.DeserializeWithXML(configStr);
                if (m_instance == null)
                {
                    m_instance = new ApplicationConfig();
                    m_instance.m_configFile = configFile;
                    m_instance.ApplyConfigs();
                }
                else
                {
                    m_instance.m_configFile = configFile;
                }
            }
            return m_instance;
        }

        /// <summary>
        /// Only drops the cache; nothing is read until the next Instance or GetInstance call.
        /// </summary>
        public static void Reload()
        {
            m_instance = null;
        }


        /// <summary>
        /// Serializes this object to XML and overwrites m_configFile with it; being virtual, it can
        /// be overridden by subclasses.
        /// </summary>
        public virtual bool ApplyConfigs()
        {
            string configStr = SerializeHelper<ApplicationConfig>.SerializeToXml(this);
            // false: WriteFile overwrites the file instead of appending to it.
            return CommonMethod.WriteFile(m_configFile, configStr, false);
        }

    }

    [Serializable]
    public class DatabaseConfig
    {
        public string Address { get; set; }
        /// <summary>
        /// Port and Pool are stored, but ToConnString leaves them out of the string.
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// A value of 1 selects integrated security in ToConnString; any other value selects user
        /// name and password.
        /// </summary>
        public int AuthenticationType { get; set; }   
        public string DBName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }


        public bool Pool { get; set; }    
       

        public DatabaseConfig()
        {
        }

      
        /// <summary>
        /// 使用默认数据库转化连接字符串
        /// </summary>
        /// <returns></returns>
        public string ToConnString()
        {
            return ToConnString(DBName);
        }

        /// <summary>
        /// 指定数据库转化连接字符串
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public string ToConnString(string dbName)
        {
            // An empty name is logged through NLogHelper and returns an empty string instead of a
            // string with no database.
            if (string.IsNullOrEmpty(dbName))
            {
                Logger.NLogHelper.Error("DatabaseConfig: db name is empty.");
                return "";
            }
                    
            if (AuthenticationType == 1)
            {
                // e.g. Address dbhost and dbName Mes give Data
                // Source=dbhost;database=Mes;Integrated security=true.
                return string.Format("Data Source={0};database={1};Integrated security=true", Address, dbName);
            }
            else
            {
                // e.g. dbhost, Mes, user u1 and password pw give
                // Server=dbhost;Database=Mes;UID=u1;Password=pw.
                return string.Format("Server={0};Database={1};UID={2};Password={3}", Address, dbName, UserName, Password);
            }
        
        }


    


    }

   
    [Serializable]
    public class HostConfig
    {
        public string IP { get; set; }
        public int Port { get; set; }

        /// <summary>
        /// The loopback address and port 8888 are the values a new ApplicationConfig starts with.
        /// </summary>
        public HostConfig()
        {
            IP = "127.0.0.1";
            Port = 8888;
        }
    }
  

}
