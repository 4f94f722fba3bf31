/*
 * Saves and loads objects of type T as files or XML strings, using BinaryFormatter or
 * XmlSerializer. Serialize and Deserialize pick a private file-based worker from the SerializeType
 * value, and the workers log failures and return false or default(T) instead of throwing.
 * SerializeToXml(T) and DeserializeWithXML(string) work on strings in memory. When T has a public
 * parameterless constructor, SerializeToXml(T) serializes a property-by-property copy of the
 * object rather than the object itself.
 */
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Cobweb.CommonUtility.Serializers
{
    public class SerializeHelper<T>
    {
        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filename"></param>
        /// <param name="serializeTp"></param>
        /// <returns></returns>
        public static bool Serialize(T obj, string filename, SerializeType serializeTp)
        {
            // Only Binary and Xml are handled, and any other value throws with a message naming T.
            if (serializeTp == SerializeType.Binary)
                return SerializeToBinary(obj, filename);
            else if (serializeTp == SerializeType.Xml)
                return SerializeToXml(obj, filename);
            else
                throw new Exception("The " + typeof(T).Name + " can not be support!");
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="serializeTp"></param>
        /// <returns></returns>
        public static T Deserialize(string filename, SerializeType serializeTp)
        {
            // Mirrors Serialize, so a file must be read with the same format it was written in.
            if (serializeTp == SerializeType.Binary)            
                return DeserializeWithBinary(filename);                           
            else if (serializeTp == SerializeType.Xml)            
                return DeserializeWithXml(filename);            
            else
                throw new Exception("The " + typeof(T).Name + " can not be support!");            
        }

        /// <summary>
        /// 二进制
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static bool SerializeToBinary(T obj, string filename)
        {
            IFormatter formatter = new BinaryFormatter();
            Stream stream = null;
            try
            {                                
                // FileMode.Create overwrites an existing file, and FileShare.None keeps other
                // readers and writers out until the stream is closed in finally.
                stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);                
                // BinaryFormatter needs the object and everything it references to be serializable
                // types. Otherwise Serialize throws, the error is logged, false is returned, and a
                // partly written file may remain.
                formatter.Serialize(stream, obj);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log4netHelper.Error("SerializeToBinary", ex);                
                return false;
            }
            finally
            {
                if(stream!=null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Xml
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static bool SerializeToXml(T obj, string filename)
        {       
            // The writer is opened before the try, so a path that cannot be opened throws to the
            // caller instead of returning false. An existing file is overwritten.
            System.IO.TextWriter writer=  new StreamWriter(filename);     
            try
            {                
                // XmlSerializer writes only public read-write properties and public fields.
                XmlSerializer xs = new XmlSerializer(typeof(T));
                xs.Serialize(writer, obj);                
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log4netHelper.Error("SerializeToXml", ex);                
                return false;
            }
            finally
            {
                if (writer != null) writer.Close();
            }
        }

        /// <summary>
        /// 将对象序列化为 XML
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeToXml(T obj)
        {
            try
            {
                // 获取类型
                Type type = typeof(T);

                // 获取所有 属性
                PropertyInfo[] propertys = type.GetProperties();
                // With a public parameterless constructor, a fresh T is filled from obj and
                // serialized in its place; without one, obj itself is serialized.
                ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
                T t = default(T);
                if (constructor != null) // 反射创建类的实例(在 Iis 部分高版本中由于没有为 绑定对象的构造函数，导致不能序列化需要 反射先把这个对象复制出来)
                {
                    t = (T)constructor.Invoke(null);

                    foreach (PropertyInfo pi in propertys)
                    {
                        // 可读 可写 的 公共 属性 ，但是要 排除 由于设计模式 定义的属性
                        if (!pi.CanRead || !pi.CanWrite || pi.Name == "Instance")
                            continue;

                        // Shallow copy: reference-typed values are shared with obj, not cloned.
                        pi.SetValue(t, pi.GetValue(obj, null), null);
                    }
                    // XmlSerializer也序列化公共字段，一并复制
                    foreach (FieldInfo fi in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        // Readonly public fields cannot be set here, so they keep whatever the new
                        // instance's constructor assigned.
                        if (!fi.IsInitOnly) fi.SetValue(t, fi.GetValue(obj));
                    }
                }
                else
                {
                    t = obj;
                }


                // 创建序列化 对象
                XmlSerializer xs = new XmlSerializer(typeof(T));

                // 创建 字符串流
                StringBuilder sb = new StringBuilder();
                // StringWriter reports UTF-16, so the XML declaration in the returned string names
                // utf-16.
                StringWriter sw = new StringWriter(sb);

                // 序列化 对象
                xs.Serialize(sw, t);
                sw.Close();

                return sb.ToString();
            }
            catch (Exception e)
            {
                Logger.Log4netHelper.Error("SerializeToXml", e);                
                // Any failure, including one while copying properties, is logged and gives an
                // empty string.
                return "";
            }
        }

        /// <summary>
        /// 二进制
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static T DeserializeWithBinary(string filename)
        {
            IFormatter formatter = new BinaryFormatter();
            Stream stream=null;
            try
            {                
                // FileShare.None makes the open fail while another stream holds the file. A
                // missing or unreadable file, or content of another type, is logged and yields
                // default(T).
                stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);
                return (T)formatter.Deserialize(stream);
            }
            catch (Exception ex)
            {                
                Logger.Log4netHelper.Error("DeserializeWithBinary", ex);                
                return default(T);
            }
            finally
            {
                if (stream != null) stream.Close();
            }
        }
        
        /// <summary>
        /// Xml
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static T DeserializeWithXml(string filename)
        {
            TextReader reader = null;
            try
            {
                // File-based counterpart of DeserializeWithXML: failures are logged and give
                // default(T).
                XmlSerializer xs = new XmlSerializer(typeof(T));
                reader = new StreamReader(filename);
                return (T)xs.Deserialize(reader);
            }
            catch (Exception ex)
            {
                Logger.Log4netHelper.Error("DeserializeWithXml", ex);
                return default(T);
            }
            finally
            {
                if (reader != null) reader.Close();
            }
        }
        
        /// <summary>
        /// 将XML 反序列化为 对象，XML应 UTF-8格式
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strXml"></param>
        /// <returns></returns>
        public static T DeserializeWithXML(string strXml)
        {
            try
            {
                // Null or empty input gives default(T) without logging. For invalid XML, both the
                // exception and the raw input are logged.
                if (string.IsNullOrEmpty(strXml))
                    return default(T);

                // 创建序列化 对象
                XmlSerializer xs = new XmlSerializer(typeof(T));


                // 创建 字符串读取流			
                System.IO.StringReader sr = new System.IO.StringReader(strXml);

                // 反序列化 对象
                return (T)xs.Deserialize(sr);
            }
            catch (Exception e)
            {                
                Logger.Log4netHelper.Error("DeserializeWithXML", e);
                Logger.Log4netHelper.Error("DeserializeWithXML-Data:" + strXml);
                return default(T);
            }
        }
    }
}
