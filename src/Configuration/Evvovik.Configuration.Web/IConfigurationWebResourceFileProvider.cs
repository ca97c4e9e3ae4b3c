namespace Evvovik.Configuration.Web
{
    /// <summary>
    /// Provides the resource files of the configuration web itself.
    /// </summary>
    public interface IConfigurationWebResourceFileProvider : IResourceFileProvider
    {
    }
}
