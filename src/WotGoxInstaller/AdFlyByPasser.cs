/*
 * Resolves a link in two network steps. GetRealLink posts the link as the url form field to the
 * endpoint set in the BypassUrl app setting and takes the response body as the resolved address.
 * GetFileUrl then downloads that page and returns its href only when the page has exactly one
 * anchor. GetFileLink chains the two, and WebClient errors pass up to the caller.
 */
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace WotGoxInstaller
{
    public class AdFlyByPasser
    {
        private static string GetRealLink(string link)
        {
            using (WebClient wc = new WebClient())
            {
                var values = new NameValueCollection();
                values["url"] = link;

                var response = wc.UploadValues(System.Configuration.ConfigurationManager.AppSettings["BypassUrl"], values);

                // The body is decoded with the system default code page, not with the charset the
                // response declares.
                var responseInString = Encoding.Default.GetString(response);

                return responseInString;
            }
        }

        private static string GetFileUrl(string link)
        {
            using (WebClient wc = new WebClient())
            {
                string strSource = wc.DownloadString(link);

                var list = LinkFinder.Find(strSource);
                if (list.Count == 1)
                {
                    return list[0].Href;
                }

                return string.Empty;
            }
        }

        public static string GetFileLink(string link)
        {
            var url = GetRealLink(link);

            return GetFileUrl(url);
        }
    }
}
