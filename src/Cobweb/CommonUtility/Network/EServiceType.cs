/*
 * Two service kinds: NetTCP is 0 and Http is 1.
 */
namespace Cobweb.CommonUtility.Network
{
    /// <summary>
    /// 服务类型
    /// </summary>
    public enum EServiceType
    {
        NetTCP = 0,
        Http = 1
    }
}
