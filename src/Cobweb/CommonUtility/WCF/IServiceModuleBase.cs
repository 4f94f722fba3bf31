/*
 * Contract exposing a service's name, its description and an object from GetWCFInstance.
 */
namespace Cobweb.CommonUtility.WCF
{
    public interface IServiceModuleBase
    {
        string ServcieName { get; }
        string ServiceDescription { get; }
        object GetWCFInstance();
    }
}
