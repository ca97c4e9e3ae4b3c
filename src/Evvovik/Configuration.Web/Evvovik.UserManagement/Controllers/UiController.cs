/*
 * Serves the configuration UI under "configuration/". The catch-all route gives the requested
 * path, and the service-specific provider, when present, is tried before the configuration web
 * provider. A found file is streamed with a MIME type chosen from its name. Otherwise both
 * candidate paths are logged and the response is 404.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Evvovik.Configuration.Web;
using Evvovik.Web;

// ReSharper disable SuggestBaseTypeForParameter

namespace Evvovik.UserManagement.Controllers
{
    [Route("configuration/")]
    public class UiController : Controller
    {
        private readonly ILogger _logger;
        private readonly IConfigurationWebResourceFileProvider _configWebResourceFileProvider;
        /// <summary>
        /// Optional and not null-checked here. Get skips it when it is null.
        /// </summary>
        private readonly IResourceFileProvider _resourceFileProvider;
        private readonly MimeTypeLookup _mimeTypeLookup;

        public UiController(ILogger logger, IConfigurationWebResourceFileProvider configWebResourceFileProvider, IResourceFileProvider resourceFileProvider, MimeTypeLookup mimeTypeLookup)
        {
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            if (configWebResourceFileProvider == null) throw new ArgumentNullException(nameof(configWebResourceFileProvider));
            if (mimeTypeLookup == null) throw new ArgumentNullException(nameof(mimeTypeLookup));

            _logger = logger;
            _configWebResourceFileProvider = configWebResourceFileProvider;
            _resourceFileProvider = resourceFileProvider;
            _mimeTypeLookup = mimeTypeLookup;
        }

        [HttpGet("{*path}")]
        public IActionResult Get(string path = null)
        {
            // Redirects "configuration" to "configuration/" so relative links in index.html
            // resolve beneath it.
            if (path == null && Request.Path.HasValue && !Request.Path.Value.EndsWith("/")) return Redirect(Request.Path + "/");

            if (path == null) path = "index.html";

            // Because the service-specific provider goes first, its files win over configuration
            // web files with the same URL.
            var f = (_resourceFileProvider == null ? null : TryHandleFileRequest(_resourceFileProvider, path)) ?? TryHandleFileRequest(_configWebResourceFileProvider, path);
            if (f != null) return f;

            _logger.LogWarning("Resource file for path \"{Path}\" not found. Tried paths: Service-specific file provider = {ServiceSpecPath} , Config web file provider = {ConfigWebPath}", path, _resourceFileProvider?.GetResourcePath(path) ?? "NONE", _configWebResourceFileProvider.GetResourcePath(path) ?? "NONE");
            return NotFound();
        }

        private IActionResult TryHandleFileRequest(IResourceFileProvider provider, string path)
        {
            var f = provider.GetFileByUrl(path);
            return f == null ? null: GetFile(provider, f);
        }

        private IActionResult GetFile(IResourceFileProvider provider, ResourceFile resourceFile)
        {
            var stream = provider.GetFileStream(resourceFile.ResourcePath);

            _logger.LogTrace("Delivering resource file \"{name}\" from \"{path}\"", resourceFile.FileName, resourceFile.ResourcePath);

            // FileStreamResult disposes the stream after writing the response.
            return File(stream, _mimeTypeLookup.GetMimeType(resourceFile.FileName));
        }
    }
}
