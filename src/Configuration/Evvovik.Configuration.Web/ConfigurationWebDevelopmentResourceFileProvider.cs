/*
 * Serves the configuration web UI from a development directory on disk, with "app.js" as its root
 * component.
 */
using Microsoft.Extensions.Logging;

namespace Evvovik.Configuration.Web
{
    public class ConfigurationWebDevelopmentResourceFileProvider : DevelopmentResourceFileProvider, IConfigurationWebResourceFileProvider
    {
        public ConfigurationWebDevelopmentResourceFileProvider(ILogger logger, string rootPath) :
            base(logger, rootPath, "app.js")
        {
        }
    }
}
