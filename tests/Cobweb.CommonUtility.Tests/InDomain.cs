using System;
using System.IO;

namespace Cobweb.CommonUtility.Tests
{
    /// <summary>
    /// Creates a T in an AppDomain of its own whose config file holds one appSettings entry.
    /// </summary>
    public static class InDomain
    {
        public static T Create<T>(string key, string value) where T : MarshalByRefObject
        {
            string config = Path.Combine(Path.GetTempPath(), "cobweb-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"" + key + "\" value=\"" + value + "\" /></appSettings></configuration>");
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
            AppDomain domain = AppDomain.CreateDomain(key, null, setup);
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }
    }
}
