/*
 * Wraps Json.NET to turn objects into JSON strings and back. TransportObject pairs a payload with
 * its type's full name so that the name is written next to the data.
 */
using System;
using Newtonsoft.Json;

namespace Cobweb.CommonUtility.Serializers
{
    public class TransportObject
    {
        public string ClassName
        {
            get;
            set;
        }

        public Object Content
        {
            get;
            set;
        }
    }

    public class JsonHelper
    {
        #region 对象封装成json字符串
        /// <summary>  
        /// 对象封装成json字符串  
        /// </summary>  
        /// <param name="obj">对象</param>  
        /// <returns></returns>
        public static string SerializeObject(object obj)
        {
            // Null, DBNull and any object whose ToString() is empty, such as "", give an empty
            // string instead of JSON.
            if (obj == null || obj==DBNull.Value || obj.ToString()=="")
                return "";
            return JsonConvert.SerializeObject(obj);
        }
        #endregion

        #region 支持类的反射序列化
        /// <summary>
        /// 支持类的反射序列化
        /// </summary>
        public static string SerializeObject_ClassReflect(object obj)
        {
            if (obj == null || obj == DBNull.Value || obj.ToString() == "")
                return "";

            TransportObject transOBJ = new TransportObject();

            // The payload's full type name is stored beside it in the same JSON object.
            transOBJ.ClassName = obj.GetType().FullName;
            transOBJ.Content = obj;

            return SerializeObject(transOBJ);
        }
        #endregion


        #region 字符串反序列化
        /// <summary>
        /// 字符串反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="szJson"></param>
        /// <returns></returns>
        public static T DeserializeObject<T>(string szJson)
        {
            // A null or empty string gives a new T built with its public parameterless constructor
            // rather than null. The Type overload below returns null in the same case.
            if (string.IsNullOrEmpty(szJson))
                return System.Activator.CreateInstance<T>();
            return JsonConvert.DeserializeObject<T>(szJson);
        }

        public static object DeserializeObject(Type type, string szJson)
        {
            if (string.IsNullOrEmpty(szJson))
                return null;
            return JsonConvert.DeserializeObject(szJson, type);
        }
        #endregion

    }
}
