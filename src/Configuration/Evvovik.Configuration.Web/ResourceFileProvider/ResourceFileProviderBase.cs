/*
 * Abstract base for resource file providers. Subclasses supply the file listing and the lookups by
 * path and URL. The base class narrows the listing to module files, meaning .js and .css, and
 * finds the root component among them by file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace Evvovik.Configuration.Web
{
    /// <summary>
    /// This class is safe to use in a multi-threaded environment.
    /// </summary>
    public abstract class ResourceFileProviderBase : IResourceFileProvider
    {
        private readonly string _rootComponentFileName;

        protected ResourceFileProviderBase(ILogger logger, string rootComponentFileName)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            if (rootComponentFileName == null) throw new ArgumentNullException(nameof(rootComponentFileName));

            Logger = logger;
            _rootComponentFileName = rootComponentFileName;
        }

        public ResourceFile RootComponent()
        {
            // Only module files are searched, so the root component name must end in .js or .css.
            // The match ignores case, and a missing file throws.
            var file = GetModuleFiles().FirstOrDefault(f => StringComparer.OrdinalIgnoreCase.Equals(f.FileName, _rootComponentFileName));
            if (file == null) throw new Exception($"Configuration web resource file \"{_rootComponentFileName}\" not found.");

            return file;
        }

        public abstract IReadOnlyCollection<ResourceFile> GetFiles();

        public virtual IReadOnlyCollection<ResourceFile> GetModuleFiles()
        {
            return GetFiles()
                .Where(f =>
                {
                    var extension = Path.GetExtension(f.FileName);
                    // The extension check ignores case, so "App.JS" and "site.Css" count as module
                    // files.
                    return StringComparer.OrdinalIgnoreCase.Equals(extension, ".js") || StringComparer.OrdinalIgnoreCase.Equals(extension, ".css");
                })
                .ToList()
                .AsReadOnly();
        }

        public abstract Stream GetFileStream(string resourcePath);

        /// <exception cref="ArgumentNullException">If url is null.</exception>
        public abstract ResourceFile GetFile(string path);

        public abstract ResourceFile GetFileByUrl(string url);

        public abstract string GetResourcePath(string url);

        protected ILogger Logger { get; }
    }
}
