/*
 * Fetches what a URI names through WebRequest and copies the response body into the caller's
 * stream, turning web, I/O and malformed-URI failures into a false return instead of an exception.
 */
using System;
using System.IO;
using System.Net;

namespace FileDownload
{
    public partial class Downloader
    {
        /// <summary>Copies what uri names into dest; false when it can't be had.</summary>
        static public bool DownloadFile(string uri, Stream dest, ICredentials credentials)
        {
            try
            {
                WebRequest request = WebRequest.Create(uri);
                request.Credentials = credentials;
                using (WebResponse response = request.GetResponse())
                using (Stream src = response.GetResponseStream())
                {
                    // Bytes copied before a failure stay in dest, so a false return can leave a
                    // partial download there.
                    src.CopyTo(dest);
                }
                return true;
            }
            catch (WebException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UriFormatException)
            {
                return false;
            }
        }
    }
}
