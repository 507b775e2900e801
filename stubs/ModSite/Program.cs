// Stand-in for the outside servers the program talks to: the mod site's RSS feed, the ad shortener,
// the file host and the bypass service, all on 127.0.0.1:8642, serving the mod archives of the
// folder named on the command line. Usage: mono ModSite.exe FOLDER
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel.Syndication;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace ModSite
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8642/");
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Answer(context, args[0]));
            }
        }

        private static void Answer(HttpListenerContext context, string folder)
        {
            var response = context.Response;
            var site = context.Request.Url.GetLeftPart(UriPartial.Authority) + "/";
            var path = context.Request.Url.AbsolutePath.Split('/');
            var name = path.Length > 2 ? Path.GetFileName(Uri.UnescapeDataString(path[2])) : "";
            var file = Path.Combine(folder, name);
            try
            {
                if (path[1] == "feed")
                {
                    var items = new DirectoryInfo(folder).GetFiles().Select(f => new SyndicationItem(
                        Path.GetFileNameWithoutExtension(f.Name), null, new Uri(site + "mods/" + Uri.EscapeDataString(f.Name)))
                    {
                        PublishDate = f.LastWriteTime,
                        Summary = new TextSyndicationContent(
                            "<p>" + f.Name + "</p><a href=\"" + site + "s/" + Uri.EscapeDataString(f.Name) + "\">Download Link</a>")
                    });
                    using (var writer = XmlWriter.Create(response.OutputStream))
                    {
                        new Rss20FeedFormatter(new SyndicationFeed("Mods", "", new Uri(site), items)).WriteTo(writer);
                    }
                }
                else if (path[1] == "get.php")
                {
                    var shortLink = (HttpWebRequest)WebRequest.Create(
                        WebUtility.UrlDecode(new StreamReader(context.Request.InputStream).ReadToEnd().Split('=')[1]));
                    shortLink.AllowAutoRedirect = false;
                    using (var answer = shortLink.GetResponse())
                    {
                        Write(response, answer.Headers["Location"]);
                    }
                }
                else if (!File.Exists(file))
                    response.StatusCode = 404;
                else if (path[1] == "s")
                    response.Redirect(site + "mods/" + Uri.EscapeDataString(name));
                else if (path[1] == "mods")
                    Write(response, "<h1>" + name + "</h1><a href=\"" + site + "files/" + Uri.EscapeDataString(name) + "\">" + name + "</a>");
                else if (path[1] == "files")
                    using (var stream = File.OpenRead(file)) stream.CopyTo(response.OutputStream);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                response.StatusCode = 500;
            }
            response.Close();
        }

        private static void Write(HttpListenerResponse response, string text)
        {
            var body = Encoding.UTF8.GetBytes(text ?? "");
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
