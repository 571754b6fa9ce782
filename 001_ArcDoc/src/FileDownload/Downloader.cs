/*
 * Downloads a URI into a stream, using the current user's default network credentials.
 */
using System.IO;
using System.Net;
namespace FileDownload
{
    public partial class Downloader
    {
        static public bool DownloadFile(string uri, Stream dest)
        {
            return DownloadFile(uri, dest, CredentialCache.DefaultCredentials);
        }
    }
}
