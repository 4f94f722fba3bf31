/*
 * Generic XML envelope that carries one record in Response and a result set in ResponseCollection.
 * ToString serializes the whole envelope and ToObject rebuilds it, both through SerializeHelper.
 * The constructor starts the collection empty, so it is null only if a caller sets it that way.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Cobweb.CommonUtility.Serializers;

namespace Cobweb.CommonUtility.Network
{
    [Serializable, XmlRoot("WSResponse")]
    public class WSResponse<T>
    {
        private T _response;
        private List<T> _responseColl;

        public WSResponse()
        {
            _responseColl = new List<T>();
        }

        /// <summary>
        /// 当前操作针对的记录
        /// </summary>
        public T Response
        {
            get { return _response; }
            set { _response = value; }
        }

        /// <summary>
        /// 查询结果集
        /// </summary>
        public List<T> ResponseCollection
        {
            get { return _responseColl; }
            set { _responseColl = value; }
        }

        /// <summary>
        /// Returns the XML form rather than a readable summary, so logging or concatenating an
        /// instance produces the full XML.
        /// </summary>
        public override string ToString()
        {
            return SerializeHelper<WSResponse<T>>.SerializeToXml(this);
        }

        public static WSResponse<T> ToObject(string xml)
        {
            return SerializeHelper<WSResponse<T>>.DeserializeWithXML(xml);
        }
    }
}
