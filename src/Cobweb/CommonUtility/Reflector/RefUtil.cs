/*
 * Reflection helpers for calling methods, reading and writing members by name, converting values,
 * and mapping between DataRow columns and object properties. Member lookups try public instance
 * members first, then non-public instance ones, and return null or do nothing when the name is not
 * found. ChangeType is the shared conversion step: SetPropertyValue, Copy and TransformObject all
 * pass values through it, and it logs and returns null when Convert.ChangeType fails.
 * TransformObjectsList applies TransformObject row by row, and TransformDataRow maps an object
 * back into a row.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Data;

namespace Cobweb.CommonUtility.Reflector
{
    //反射工具类
    public class RefUtil
    {
        #region 调用theobj对象funname方法
        /// <summary>
        /// 调用theobj对象funname方法
        /// </summary>
        /// <param name="theobj"></param>
        /// <param name="funname"></param>
        public static void Invoke(object theobj,string funname,object[] para)
        {
            // GetMethod by name alone finds only public methods and throws AmbiguousMatchException
            // when the name is overloaded. If no public method has that name, mi is null and the
            // call throws NullReferenceException.
            Type tp = theobj.GetType();
            MethodInfo mi = tp.GetMethod(funname);
            mi.Invoke(theobj,para);
        }
        #endregion

        #region 调用theobj对象funname方法，并返回方法值

        /// <summary>
        /// 调用theobj对象funname方法，并返回方法值
        /// </summary>
        /// <param name="theobj"></param>
        /// <param name="funname"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public static object InvokeWithReturn(object theobj, string funname, object[] para)
        {
            Type tp = theobj.GetType();
            MethodInfo mi = tp.GetMethod(funname);
            return mi.Invoke(theobj, para);
        }
        #endregion

        public static object InvokeWithReturn(object theobj, string funname, System.Type[] types, object[] para)
        {
            Type tp = theobj.GetType();
            // Passing types selects one overload by exact parameter types. For example,
            // new[]{typeof(string)} picks Foo(string) over Foo(int).
            MethodInfo mi = tp.GetMethod(funname, types);
            return mi.Invoke(theobj, para);
        }

        public static object InvokeWithReturn(object theobj,Type t, string funname, object[] para)
        {
            Type tp = theobj.GetType();
            MethodInfo mi = tp.GetMethod(funname);
            // MakeGenericMethod closes a generic method definition with the single type argument
            // t, so Load<T>() with t = typeof(User) becomes Load<User>(). It throws if the method
            // found is not generic or takes a different number of type arguments.
            MethodInfo mig = mi.MakeGenericMethod(t);
            return mig.Invoke(theobj, para);
        }

        public static object InvokeWithReturn(object theobj,Type t, string funname, System.Type[] types, object[] para)
        {
            Type tp = theobj.GetType();
            MethodInfo mi = tp.GetMethod(funname,types);
            MethodInfo mig = mi.MakeGenericMethod(t);
            return mig.Invoke(theobj, para);
        }

        #region 调用静态方法
        public static void InvokeStatic(Type type, string funname)
        {
            // Called with a null target and no arguments, so only a public static parameterless
            // method can be called this way.
            MethodInfo mi = type.GetMethod(funname);
            mi.Invoke(null, null);
        }
        #endregion

        #region 调用theobj对象funname的方法，没有参数
        /// <summary>
        /// 调用theobj对象funname的方法，没有参数
        /// </summary>
        /// <param name="theobj"></param>
        /// <param name="funname"></param>
        public static void Invoke(object theobj, string funname)
        {
            Type tp = theobj.GetType();
            MethodInfo mi = tp.GetMethod(funname);
            mi.Invoke(theobj, null);
        }
        #endregion

        #region 获取属性值
        public static object GetPropertyValue(object obj, string propname)
        {
            if (obj==null)
                return null;
            Type tp = obj.GetType();
            // Static properties are never found. A missing property and a null obj both give null,
            // which callers cannot tell apart from a property whose value is null.
            PropertyInfo prop = tp.GetProperty(propname,BindingFlags.Instance | BindingFlags.Public);
            if (prop == null)
            {
                prop=tp.GetProperty(propname, BindingFlags.Instance | BindingFlags.NonPublic);
                if (prop==null)
                    return null;
            }
            return prop.GetValue(obj, null);
        }
        #endregion

        #region 是否包括属性
        public static bool IsExistProperty(Type type, string propname)
        {
            // Only public instance properties count here, while GetPropertyValue also finds
            // non-public ones.
            PropertyInfo prop = type.GetProperty(propname, BindingFlags.Instance | BindingFlags.Public);
            return prop != null;
        }
        #endregion
        
        #region 获取属性值
        public static object GetFieldValue(object obj, string propname)
        {
            if (obj == null)
                return null;
            Type tp = obj.GetType();
            // Uses the same public-then-non-public search as GetPropertyValue, but over instance
            // fields.
            FieldInfo field = tp.GetField(propname, BindingFlags.Instance | BindingFlags.Public);
            if (field == null)
            {
                field=tp.GetField(propname, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field==null)
                    return null;
            }
            return field.GetValue(obj);
        }
        #endregion

        public static Type PropertyType(object obj, string propname)
        {
            // obj must not be null. Returns the declared type, so an int? property gives int?
            // rather than int, and a name that matches no instance property gives null.
            PropertyInfo prop = obj.GetType().GetProperty(propname, BindingFlags.Instance | BindingFlags.Public);
            if (prop == null)
            {
                prop=obj.GetType().GetProperty(propname, BindingFlags.Instance | BindingFlags.NonPublic);
                if (prop==null)
                    return null;
            }
            return prop.PropertyType;            
        }

        public static Type FieldType(object obj, string propname)
        {
            FieldInfo field = obj.GetType().GetField(propname, BindingFlags.Instance | BindingFlags.Public);
            if (field == null)
            {
                field=obj.GetType().GetField(propname, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field==null)
                    return null;
            }
            return field.FieldType;
        }

        #region 设置属性的值
        /// <summary>
        /// 设置属性的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propname"></param>
        public static void SetPropertyValue(object obj, string propname, object newvalue)
        {
            if (obj==null)
                return;
            Type tp=obj.GetType();
            PropertyInfo prop = tp.GetProperty(propname,BindingFlags.Instance | BindingFlags.Public);
            if (prop == null)
            {
                prop=tp.GetProperty(propname, BindingFlags.Instance | BindingFlags.NonPublic);
                if (prop==null)
                    return;
            }
            // Read-only properties are skipped silently, and the new value is first converted to
            // the property's type.
            if (prop.CanWrite)
            {
                // ChangeType turns "12" into 12 for an int property. For "abc" it logs and returns
                // null, so the following check keeps the old value, while an explicit null
                // newvalue is still written.
                object value = ChangeType(newvalue, prop.PropertyType);
                //转换失败时保留原值
                if (value != null || newvalue == null) prop.SetValue(obj, value, null);
            }
        }
        #endregion

        public static void SetFieldValue(object obj, string propname, object newvalue)
        {
            // Unlike SetPropertyValue, nothing is converted or null-checked. obj must not be null,
            // newvalue must already fit the field's type, and a name that matches no field throws
            // at SetValue.
            Type tp = obj.GetType();
            FieldInfo field = tp.GetField(propname, BindingFlags.Instance | BindingFlags.Public);
            if (field==null)
            {
                field = tp.GetField(propname, BindingFlags.Instance | BindingFlags.NonPublic);
            }
            field.SetValue(obj, newvalue);
        }

        #region 导入的dll文件，生成对象
        /// <summary>
        /// 导入的dll文件，生成对象
        /// </summary>
        /// <param name="ClassName"></param>
        /// <param name="assemblyfile"></param>
        /// <returns></returns>
        public static object GetObject(string ClassName,string assemblyfile)
        {
            // LoadFrom loads the assembly at the given path. CreateInstance needs the
            // namespace-qualified class name and a public parameterless constructor, and returns
            // null if the assembly has no such type.
            Assembly assembly = Assembly.LoadFrom(assemblyfile);
            return assembly.CreateInstance(ClassName);
        }
        #endregion


        public static object GetObject(string ClassName, Assembly assembly)
        {
            return assembly.CreateInstance(ClassName);
        }

        #region 复制对象
        /// <summary>
        /// 复制对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T Copy<T>(object source) where T : new()
        {
            // Shallow, name-based copy. Each property of T is read from the same-named property of
            // source (public or not) and written through SetPropertyValue, so a source string "5"
            // fills an int target with 5.
            T newobj = new T();
            PropertyInfo[] properties = GetPropertys(newobj);

            for (int i = 0; i < properties.Length; i++)
            {
                object value = GetPropertyValue(source, properties[i].Name);
                // Null values, and properties that source lacks, are skipped, so those target
                // properties keep what T's constructor gave them.
                if (value != null)
                {
                    SetPropertyValue(newobj, properties[i].Name, GetPropertyValue(source, properties[i].Name));
                }
            }

            return newobj;
        }
        #endregion


        #region 获取类对象的属性
        /// <summary>
        /// 获取类对象的属性
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static PropertyInfo[] GetPropertys(object obj)
        {
            
            // GetProperties returns public instance and static properties.
            return obj.GetType().GetProperties();
        }
        #endregion


        #region 获取真实类型
        public static Type GetTrueType(Type t)
        {
            // Unwraps Nullable<T>: int? gives int, and any other type is returned unchanged.
            if (t.IsGenericType && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                //是可空类型
                NullableConverter nullableConverter = new NullableConverter(t);
                return nullableConverter.UnderlyingType;
            }
            else
            {
                return t;
            }
        }
        #endregion


        #region 获得成员方法
        /// <summary>
        /// 获得成员方法
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <param name="field">对象类型中的某个字段名</param>
        /// <param name="customAttribute">自定义属性类型</param>
        /// <returns>属性值</returns>
        public static Object GetCustomAttributes(Type type, String fieldname, Type customAttribute)
        {
            // Only the first member with this name is looked at. Attributes are matched by exact
            // type without inheritance, so an attribute class derived from customAttribute is not
            // returned.
            MemberInfo[] memberInfos = type.GetMember(fieldname);

            if (memberInfos == null || memberInfos.Length == 0)
            {
                return null;
            }

            MemberInfo memberInfo = memberInfos[0];

            Object[] attributes = memberInfo.GetCustomAttributes(false);

            if (attributes == null || attributes.Length == 0)
            {
                return null;
            }

            foreach (Object attrib in attributes)
            {
                if (attrib.GetType() == customAttribute)
                {
                    return attrib;
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// 类型转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="conversionType"></param>
        /// <returns></returns>
        public static object ChangeType(object value, Type conversionType)
        {
            // Null stays null for every target type. Enum targets parse a string by member name
            // and map numbers with Enum.ToObject; that branch has no try, so an unknown name
            // throws to the caller. All other targets go through Convert.ChangeType, which needs
            // an IConvertible value, and its failures are logged and become null.
            if (value == null) return null;
            // For Nullable<T> the value is converted to T. For example, "12" to int? gives a boxed
            // 12 that an int? property accepts.
            if (conversionType.IsGenericType && conversionType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
            {
                NullableConverter nullableConverter = new NullableConverter(conversionType);

                conversionType = nullableConverter.UnderlyingType;
                try
                {
                    return Convert.ChangeType(value, conversionType);
                }
                catch (Exception exp)
                {
                    Logger.NLogHelper.Error("ChangeType1", exp);
                    return null;
                }
            }
            else if (conversionType.IsEnum)
                return value is string ? Enum.Parse(conversionType, (string)value) : Enum.ToObject(conversionType, value);
            else
            {
                try
                {
                    return Convert.ChangeType(value, conversionType);
                }
                catch (Exception exp)
                {
                    Logger.NLogHelper.Error("ChangeType2", exp);
                    return null;
                }
            }
        }


        #region 生成带属性的对象
        /// <summary>
        /// 生成带属性的对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row"></param>
        /// <returns></returns>
        public static T TransformObject<T>(DataRow row)
        {
            try
            {
                // A null row gives default(T), which is null for class types.
                if (row == null)
                {
                    return default(T);
                }

                Type type = typeof(T);
                // T needs a public parameterless constructor, and the type is looked up by its
                // full name in T's own assembly.
                object result = type.Assembly.CreateInstance(type.FullName);
                PropertyInfo[] pInfos = type.GetProperties();
                
                foreach (PropertyInfo oneProp in pInfos)
                {
                    try
                    {
                        // Properties with no same-named column keep their constructed values.
                        if (row.Table.Columns[oneProp.Name] == null)
                        {
                            continue;
                        }
                        // DBNull becomes 0 converted to the property type for the types IsNumeric
                        // lists (bool gets false), and "" for string; other types are left alone.
                        // int? is not in that list, so such a property stays null.
                        if (row[oneProp.Name] == DBNull.Value)
                        {
                            if (IsNumeric(oneProp.PropertyType))
                                oneProp.SetValue(result, ChangeType(0, oneProp.PropertyType), null);
                            else if (oneProp.PropertyType == typeof(string))
                                oneProp.SetValue(result, "", null);
                            else if (row[oneProp.Name].GetType() == typeof(bool))
                                oneProp.SetValue(result, row[oneProp.Name], null);
                        }
                        else
                        {
                            PropertyInfo pInfo = result.GetType().GetProperty(oneProp.Name);
                            object value = row[oneProp.Name];
                            // Values already of the property's type are assigned directly, and all
                            // others go through ChangeType. For example, decimal 3.5 into an int
                            // property becomes 4, and a failed conversion passes null to SetValue.
                            oneProp.SetValue(result, oneProp.PropertyType.IsInstanceOfType(value) ? value : ChangeType(value, oneProp.PropertyType), null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one property is logged with its name, and the remaining
                        // properties are still filled.
                        Logger.NLogHelper.Error("Cobweb.CommonUtility.RefUtil.TransformObject,oneProp.Name=" + oneProp.Name, ex);
                    }
                }
                return (T)result;
            }
            catch (Exception ex)
            {
                // Failures outside the per-property loop, such as creating the instance, are
                // logged and rethrown.
                Logger.NLogHelper.Error("Cobweb.CommonUtility.RefUtil.TransformObject,TypeName=" + typeof(T).FullName,ex);
                throw;
            }
        }
        #endregion

        #region 生成对象集合
        /// <summary>
        /// 生成对象集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row"></param>
        /// <returns></returns>
        public static List<T> TransformObjectsList<T>(DataTable tb)
        {
            // A null table gives an empty list. Otherwise there is one object per row, in row
            // order, and any error rethrown by TransformObject aborts the whole list.
            if (tb == null)
                return new List<T>();
            List<T> result = new List<T>();
            foreach (DataRow oneRow in tb.Rows)
            {
                result.Add(TransformObject<T>(oneRow));
            }
            return result;
        }
        #endregion


        #region 生成带属性的行
        /// <summary>
        /// 生成带属性的行
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row"></param>
        /// <returns></returns>
        public static DataRow TransformDataRow<T>(DataRow row, T obj)
        {
            try
            {
                // A null row or obj returns the row untouched.
                if (row == null || obj==null)
                    return row;
                // Public properties are written first, then public fields, each only into a column
                // with the same name. The row is changed in place and also returned.
                PropertyInfo[] pInfos = obj.GetType().GetProperties();

                foreach (PropertyInfo oneProp in pInfos)
                {
                    try
                    {
                        if (row.Table.Columns[oneProp.Name] == null)
                        {
                            continue;
                        }

                        // The raw property value is stored without conversion. The column decides
                        // whether to accept it, and a value it rejects is logged and skipped.
                        row[oneProp.Name] = oneProp.GetValue(obj, null);                            

                    }
                    catch (Exception ex)
                    {
                        Logger.NLogHelper.Error("Cobweb.CommonUtility.RefUtil,TransformDataRow,PropertyInfo[" + oneProp.Name + "] Error:",ex);                        
                    }
                }


                FieldInfo[] pFields = obj.GetType().GetFields();

                foreach (FieldInfo oneField in pFields)
                {
                    try
                    {
                        if (row.Table.Columns[oneField.Name] == null)
                        {
                            continue;
                        }

                        row[oneField.Name] = oneField.GetValue(obj);

                    }
                    catch (Exception ex)
                    {
                        Logger.NLogHelper.Error("Cobweb.CommonUtility.RefUtil,TransformDataRow,FieldInfo[" + oneField.Name + "] Error:",ex);                        
                    }
                }


                return row;
            }
            catch (Exception ex)
            {
                // Only exceptions that escape the per-member handlers reach here; they are logged
                // and rethrown.
                Logger.NLogHelper.Error("Cobweb.CommonUtility.RefUtil.TransformDataRow,TypeName=" + typeof(T).FullName);
                Logger.NLogHelper.Error(ex);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// 判断对象（或类型）是否数值型
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected static bool IsNumeric(object obj)
        {
            // Accepts either a Type or an instance, so IsNumeric(typeof(int)) and IsNumeric(5) are
            // both true. bool counts as numeric here, byte, unsigned and nullable types do not,
            // and a null argument throws.
            Type tp = obj as Type ?? obj.GetType();
            if (tp == typeof(int) || tp == typeof(float) || tp == typeof(decimal) || tp == typeof(double) || tp == typeof(bool) || tp == typeof(short) || tp==typeof(long))
                return true;
            else
                return false;
        }
    }
}
