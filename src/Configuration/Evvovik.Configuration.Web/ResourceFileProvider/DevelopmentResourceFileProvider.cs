/*
 * Serves resource files straight from a directory on disk. GetFiles lists every file under the
 * root recursively. GetFile and GetFileByUrl resolve a URL relative to the root, and GetFileStream
 * opens a full path. All three refuse paths outside the root, compared case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;

// ReSharper disable SuggestBaseTypeForParameter

namespace Evvovik.Configuration.Web
{
    /// <summary>
    /// Provides configuration web resource files from a development directory.
    /// This class is safe to use in a multi-threaded environment.
    /// </summary>
    public class DevelopmentResourceFileProvider : ResourceFileProviderBase
    {
        private readonly string _rootPath;

        public DevelopmentResourceFileProvider(ILogger logger, string rootPath, string rootComponentFileName) :
            base(logger, rootComponentFileName)
        {
            if (rootPath == null) throw new ArgumentNullException(nameof(rootPath));

            // The trailing separator keeps the prefix checks from accepting sibling directories
            // whose names start with the root's name.
            _rootPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(rootPath)) + Path.DirectorySeparatorChar;

            Logger.LogInformation("The resources for root component \"{rootComponentFileName}\" are delivered from {Path}", rootComponentFileName, _rootPath);
        }

        public override IReadOnlyCollection<ResourceFile> GetFiles()
        {
            return Directory.EnumerateFiles(_rootPath, "*", SearchOption.AllDirectories).Select(CreateResourceFile).ToList();
        }

        /// <summary>
        /// Expects a full path, such as the ResourcePath of a file from GetFile, and returns null
        /// for anything outside the root.
        /// </summary>
        public override Stream GetFileStream(string filePath)
        {
            return !filePath.StartsWith(_rootPath, StringComparison.OrdinalIgnoreCase) ?
                null :
                File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public override ResourceFile GetFile(string filePath)
        {
            var fullPath = GetResourcePath(filePath);

            // A URL like "../x.js" resolves above the root and gives null, and so does a path
            // inside the root that does not exist.
            return
                !fullPath.StartsWith(_rootPath, StringComparison.OrdinalIgnoreCase) || !File.Exists(fullPath) ?
                    null :
                    CreateResourceFile(fullPath);
        }

        public override ResourceFile GetFileByUrl(string url)
        {
            return GetFile(url);
        }

        public override string GetResourcePath(string url)
        {
            // GetFullPath resolves "." and ".." segments. An absolute URL replaces the root
            // entirely, which the callers' prefix checks then reject.
            return Path.GetFullPath(Path.Combine(_rootPath, url));
        }

        private ResourceFile CreateResourceFile(string filePath)
        {
            return new ResourceFile(_rootPath, filePath, Path.GetFileName(filePath));
        }
    }
}
