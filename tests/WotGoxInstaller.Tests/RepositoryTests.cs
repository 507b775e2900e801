/*
 * Tests Repository.AddSyndicationFeed end to end against the database in a fresh DataDirectory.
 * The feeds check which items become entries, how several download links are joined, and that a
 * repeated title updates the existing row, both within one feed and across calls.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using WotGoxInstaller.DAL;
using WotGoxInstaller.Data;
using Xunit;

namespace WotGoxInstaller.Tests
{
    public class RepositoryTests
    {
        private static SyndicationItem Item(string title, string summary)
        {
            return new SyndicationItem(title, null, new Uri("http://mods.test/" + title))
            {
                Summary = new TextSyndicationContent(summary),
                PublishDate = new DateTimeOffset(2014, 11, 2, 10, 30, 0, TimeSpan.Zero)
            };
        }

        private static string DownloadLink(string href) => "<a href=\"" + href + "\">Download Link</a>";

        [Fact]
        public void AddSyndicationFeedAddsModsWithDownloadLinksThenUpdatesThem()
        {
            // Gives this test run its own data folder, so earlier runs' entries don't affect the
            // expected two rows.
            AppDomain.CurrentDomain.SetData("DataDirectory",
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
            const string home = "<a href=\"http://mods.test/\">Home</a>";
            // "None" has only a Home link, so it yields no entry. "Two" keeps its two download
            // links but not the Home link between them. "One" appears twice here and once more in
            // the next call, and must end as a single row with link 1b.
            Repository.AddSyndicationFeed(new SyndicationFeed(new[]
            {
                Item("One", "<p>A mod</p>" + DownloadLink("http://s.test/1")),
                Item("Two", DownloadLink("http://s.test/2a") + home + DownloadLink("http://s.test/2b")),
                Item("None", home),
                Item("One", DownloadLink("http://s.test/1a"))
            }));
            Repository.AddSyndicationFeed(new SyndicationFeed(new[] { Item("One", DownloadLink("http://s.test/1b")) }));

            using (var db = new ModContext())
            {
                var mods = db.ModEntries.OrderBy(m => m.Title).ToList();
                Assert.Equal(new[] { "One", "Two" }, mods.Select(m => m.Title));
                Assert.Equal(new[] { "http://s.test/1b", "http://s.test/2a;http://s.test/2b" }, mods.Select(m => m.DownloadLink));
                Assert.Equal("http://mods.test/Two", mods[1].DetailLink);
                // The 10:30 UTC publish date is stored as 10:30 with no offset.
                Assert.Equal(new DateTime(2014, 11, 2, 10, 30, 0), mods[1].PubDate);
            }
        }
    }
}
