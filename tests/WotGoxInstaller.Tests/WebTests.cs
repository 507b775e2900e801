using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace WotGoxInstaller.Tests
{
    public class WebTests
    {
        [Fact]
        public void ShortLinkIsResolvedToTheFileThatIsDownloaded()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var download = Directory.CreateDirectory(Path.Combine(folder, "download")).FullName;
            // The content is only compared byte for byte after download, never opened as an
            // archive.
            var bytes = new byte[] { 80, 75, 5, 6, 0, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(folder, "My Mod.zip"), bytes);
            // A background thread keeps the endless listener loop from holding the test process
            // open.
            new Thread(() => ModSite.Program.Main(new[] { folder })) { IsBackground = true }.Start();
            // SpinUntil returns false after 10000 ms instead of failing, so an unstarted server
            // shows up as a failed assertion below.
            SpinWait.SpinUntil(() =>
            {
                try { new TcpClient("127.0.0.1", 8642).Close(); return true; }
                catch (SocketException) { return false; }
            }, 10000);

            var fileLink = AdFlyByPasser.GetFileLink("http://127.0.0.1:8642/s/My%20Mod.zip");
            Assert.Equal("http://127.0.0.1:8642/files/My%20Mod.zip", fileLink);
            var file = Downloader.Download(fileLink, download);
            Assert.Equal(Path.Combine(download, "My Mod.zip"), file);
            Assert.Equal(bytes, File.ReadAllBytes(file));
        }

        [Fact]
        public void LinkFinderFindsEachLinkWithItsText()
        {
            // The second anchor puts an attribute before href and wraps its text in newlines, a
            // span and an img. The expected "Mod page" shows tags are stripped and whitespace
            // trimmed.
            var links = LinkFinder.Find("<p>Mod <b>v2</b></p><a href=\"http://a.test/1\">Download Link</a>, see\n" +
                "<a class=\"big\" href=\"http://a.test/2\">\n<span><img src=\"i.png\"/>Mod page</span>\n</a>");
            Assert.Equal(new[] { "http://a.test/1", "http://a.test/2" }, links.Select(l => l.Href));
            Assert.Equal(new[] { "Download Link", "Mod page" }, links.Select(l => l.Text));
        }
    }
}
