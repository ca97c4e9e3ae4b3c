/*
 * Maps a file name to a MIME type by its extension, using ASP.NET Core's table; an unknown
 * extension, or none, gives application/octet-stream.
 */
using Microsoft.AspNetCore.StaticFiles;

namespace Evvovik.Web
{
    public class MimeTypeLookup
    {
        private const string DefaultMimeType = "application/octet-stream";

        private readonly FileExtensionContentTypeProvider _contentTypeProvider = new FileExtensionContentTypeProvider();

        public string GetMimeType(string fileName)
        {
            return _contentTypeProvider.TryGetContentType(fileName, out var mimeType) ? mimeType : DefaultMimeType;
        }
    }
}
