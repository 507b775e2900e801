/*
 * Inserts or updates mod entries from a syndication feed and saves them all in one SaveChanges
 * call. Only items whose summary HTML has at least one anchor with the exact text Download Link
 * are stored, and their hrefs are joined with semicolons. Items are matched by title, first among
 * entities already added to this context and then in the database.
 */
using System;
using System.Linq;
using System.ServiceModel.Syndication;
using WotGoxInstaller.Data;

namespace WotGoxInstaller.DAL
{
    public class Repository
    {
        public static void AddSyndicationFeed(SyndicationFeed feed)
        {
            using (var db = new ModContext())
            {
                foreach (var item in feed.Items)
                {
                    var list = LinkFinder.Find(item.Summary.Text);
                    if (list.Any(l => l.Text == "Download Link"))
                    {
                        var downloadLinks = list.Where(l => l.Text == "Download Link");

                        var downloadLink = string.Empty;
                        foreach (var linkItem in downloadLinks)
                        {
                            downloadLink += linkItem.Href + ";";
                        }

                        // TrimEnd drops the trailing separator, so the links a and b become a;b.
                        downloadLink = downloadLink.TrimEnd(';');

                        // Local is checked too because entries added earlier in this loop reach
                        // the database only at SaveChanges. Without it, a feed with two items of
                        // the same title would add a second row against the unique title index
                        // instead of updating the first.
                        if (db.ModEntries.Local.Any(m => m.Title == item.Title.Text) || db.ModEntries.Any(m => m.Title == item.Title.Text))
                        {
                            var entry = db.ModEntries.Local.SingleOrDefault(m => m.Title == item.Title.Text) ?? db.ModEntries.Single(m => m.Title == item.Title.Text);
                            entry.DownloadLink = downloadLink;
                            entry.DetailLink = item.Links.Count > 0 ? item.Links[0].Uri.OriginalString: "";
                            // PublishDate.DateTime keeps the clock time and drops the offset.
                            entry.PubDate = item.PublishDate.DateTime;
                        }
                        else
                        {
                            db.ModEntries.Add(new ModEntry()
                            {
                                Title = item.Title.Text,
                                DownloadLink = downloadLink,
                                DetailLink = item.Links.Count > 0 ? item.Links[0].Uri.OriginalString : "",
                                PubDate = item.PublishDate.DateTime,
                            });
                        }
                    }
                }
                db.SaveChanges();
            }
        }
    }
}
