/*
 * Two serialization formats: Binary is 0 and Xml is 1.
 */
namespace Cobweb.CommonUtility.Serializers
{
    public enum SerializeType
    {
        Binary = 0,

        Xml = 1,
    }
}
