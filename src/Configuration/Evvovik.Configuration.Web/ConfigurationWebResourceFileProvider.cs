using System.Reflection;

namespace Evvovik.Configuration.Web
{
    /// <summary>
    /// Provides configuration web resource files that are embedded into the assembly.
    /// This class is safe to use in a multi-threaded environment.
    /// </summary>
    public class ConfigurationWebResourceFileProvider : ResourceFileProvider, IConfigurationWebResourceFileProvider
    {
        /// <summary>
        /// Resource names are matched under this prefix in this assembly, with "app.js" as the root
        /// component, as in the development provider.
        /// </summary>
        public ConfigurationWebResourceFileProvider() :
            base("Evvovik.Configuration.Web.wwwroot.", typeof(ConfigurationWebResourceFileProvider).GetTypeInfo().Assembly, "app.js")
        {
        }
    }
}
