/*
 * Pulls anchor elements out of an HTML string with regular expressions and returns each one as a
 * LinkItem that holds its href value and its text with the tags stripped. Matching is lazy and
 * Singleline, so an anchor may span several lines, and each match ends at the first closing a tag
 * after its start.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;

public struct LinkItem
{
    public string Href;
    public string Text;

    public override string ToString()
    {
        return Href + "\n\t" + Text;
    }
}

static class LinkFinder
{
    public static List<LinkItem> Find(string file)
    {
        List<LinkItem> list = new List<LinkItem>();

        // 1.
        // Find all matches in file.
        MatchCollection m1 = Regex.Matches(file, @"(<a.*?>.*?</a>)",
            RegexOptions.Singleline);

        // 2.
        // Loop over each match.
        foreach (Match m in m1)
        {
            string value = m.Groups[1].Value;
            LinkItem i = new LinkItem();

            // 3.
            // Get href attribute.
            Match m2 = Regex.Match(value, @"href=\""(.*?)\""",
            RegexOptions.Singleline);
            // Href stays null when the anchor has no double-quoted href attribute.
            if (m2.Success)
            {
                i.Href = m2.Groups[1].Value;
            }

            // 4.
            // Remove inner tags from text.
            string t = Regex.Replace(value, @"\s*<.*?>\s*", "",
            RegexOptions.Singleline);
            // Text is the whole anchor with every tag, and the whitespace around it, removed: <a
            // href="x"> <b>Go</b> </a> gives Go.
            i.Text = t;

            list.Add(i);
        }
        return list;
    }
}
