/*
 * Streams the body of an HTTP response into a file in the given directory and returns that file's
 * path. The file name is the last segment of the response URI, which can differ from the requested
 * URL after redirects, and an existing file with that name is overwritten.
 */
using System.IO;
using System.Net;

namespace WotGoxInstaller
{
    public class Downloader
    {
        public static string Download(string fileUrl, string destinationDirectory)
        {
            var destFile = string.Empty;
            
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(fileUrl);

            using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
            {                
                byte[] buffer = new byte[1024];

                destFile = Path.Combine(destinationDirectory, Path.GetFileName(response.ResponseUri.LocalPath));
                
                using (FileStream fs = File.Open(destFile, FileMode.Create))
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        // Copying in 1024-byte chunks until Read returns 0 keeps the whole body
                        // out of memory.
                        int numRead = stream.Read(buffer, 0, buffer.Length);
                        while (numRead > 0)
                        {
                            fs.Write(buffer, 0, numRead);
                            numRead = stream.Read(buffer, 0, buffer.Length);
                        }
                    }
                }
            }
            return destFile;
        }
    }
}
