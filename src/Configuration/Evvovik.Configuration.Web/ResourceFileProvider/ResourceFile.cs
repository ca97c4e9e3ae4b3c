using System;

namespace Evvovik.Configuration.Web
{
    /// <summary>
    /// A resource file with its url, worked out once in the constructor from the root and the full
    /// path.
    /// </summary>
    public class ResourceFile
    {
        #region Fields

        private readonly string _url;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the file name of the resource, including the file extension. E.g. "main.css".
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets the full resource path, including the filename.
        /// </summary>
        /// <example>Url = js/main.js, ResourcePath = Evvovik.Configuration.Web.wwwroot.js.main.js</example>
        public string ResourcePath { get; private set; }

        #endregion

        #region Constructors

        /// <exception cref="ArgumentNullException">If rootPath is null.</exception>
        /// <exception cref="ArgumentNullException">If resourcePath is null.</exception>
        /// <exception cref="ArgumentNullException">If fileName is null.</exception>
        public ResourceFile(string rootPath, string resourcePath, string fileName)
        {
            if (rootPath == null) throw new ArgumentNullException(nameof(rootPath));
            if (resourcePath == null) throw new ArgumentNullException(nameof(resourcePath));
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));
            
            FileName = fileName;
            ResourcePath = resourcePath;
            _url = ConvertResourcePathToUrl(rootPath, resourcePath, fileName);
        }

        #endregion

        #region Private members

        public string GetResourcePathAsUrl()
        {
            return _url;
        }

        /// <summary>
        /// path must start with rootPath and end with fileName, or Substring throws.
        /// </summary>
        private string ConvertResourcePathToUrl(string rootPath, string path, string fileName)
        {
            // http://localhost/css/mystyles.css
            // FROM: "Assembly_Name.wwwroot.css.mystyles.css" TO: "css/mystyles.css"
            // A file system path (from the development directory) keeps the dots of its directory names
            path = path.Substring(rootPath.Length, path.Length - rootPath.Length - fileName.Length);
            // Embedded names have no slashes, so dots become folders. Root "A.wwwroot.", path
            // "A.wwwroot.js.main.js" and file "main.js" leave "js.", which gives "js/main.js".
            if (path.IndexOfAny(new[] { '/', '\\' }) < 0) path = path.Replace('.', '/');
            // E.g. "my.lib\a.js" under the root keeps its dot and gives "my.lib/a.js".
            path = path.Replace("\\", "/");

            if (path.StartsWith("/")) // Remove / from the beginning
                path = path.Substring(1);

            return path + fileName;
        }

        #endregion
    }
}
