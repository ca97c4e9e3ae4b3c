/*
 * Lists resource and module files, finds one by path or URL, maps a URL to a resource path, and
 * opens a resource as a stream.
 */
#region
using System.Collections.Generic;
using System.IO;
#endregion


namespace Evvovik.Configuration.Web
{
    public interface IResourceFileProvider
    {
        IReadOnlyCollection<ResourceFile> GetFiles();
        IReadOnlyCollection<ResourceFile> GetModuleFiles();

        ResourceFile RootComponent();

        Stream GetFileStream(string resourcePath);

        ResourceFile GetFile(string path);
        ResourceFile GetFileByUrl(string url);
        string GetResourcePath(string url);
    }
}
