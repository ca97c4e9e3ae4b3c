using System;

namespace Evvovik.Configuration.Web
{
    /// <summary>
    /// Resource file that also carries a normalized resource path, used for matching instead of the
    /// raw path.
    /// </summary>
    public class EmbeddedResourceFile : ResourceFile
    {
        #region Properties

        /// <summary>
        /// Gets a normalized version of ResourcePath.
        /// This is a normalized version where characters that we cannot use in MSBuild property group names (such as "-" instead of "_").
        /// The purpose of this is to be able to embed the unmodified resource path inside the item groups, but using the normalized resource path
        /// for matching. This way the developer can configure the resource path from the fields (because there can be characters that otherwise cannot
        /// be used - such as resource path "js/vendor~librarymodule.js" - if we embedded the path "js/vendor~librarymodule.js")
        /// </summary>
        public string NormalizedResourcePath { get; private set; }

        #endregion

        #region Constructors

        /// <exception cref="ArgumentNullException">If rootPath is null.</exception>
        /// <exception cref="ArgumentNullException">If path is null.</exception>
        /// <exception cref="ArgumentNullException">If fileName is null.</exception>
        public EmbeddedResourceFile(string rootPath, string normalizedResourcePath, string path, string fileName)
            : base(rootPath, path, fileName)
        {
            // Unlike the base arguments, this value is not null-checked and is stored as given.
            NormalizedResourcePath = normalizedResourcePath;
        }

        #endregion
    }
}
