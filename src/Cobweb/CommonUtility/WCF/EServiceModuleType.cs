/*
 * Http is 1 and Tcp 2, unlike EServiceType's 0 and 1.
 */
namespace Cobweb.CommonUtility.WCF
{
    public enum EServiceModuleType
    {
        Http = 1,
        Tcp = 2
    }
}
