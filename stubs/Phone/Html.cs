// Part of the phone stand-in: what a web view or an HTML label shows, as lines of text and links.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace MimeTor.Phone
{
    static class Html
    {
        public sealed class Page
        {
            public List<string> Lines = new List<string>();
            public List<(string text, string href)> Links = new List<(string, string)>();
        }

        const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        public static Page Read(string html)
        {
            var page = new Page();
            html = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>|<!--.*?-->", "", Options);
            html = Regex.Replace(html, @"<a\b[^>]*?href\s*=\s*([""'])(.*?)\1[^>]*>(.*?)</a\s*>", m =>
            {
                var text = Text(m.Groups[3].Value);
                var href = WebUtility.HtmlDecode(m.Groups[2].Value);
                page.Links.Add((text.Length > 0 ? text : href, href));
                return m.Groups[3].Value;
            }, Options);
            html = Regex.Replace(html, @"<(br|/p|/div|/h\d|/li|/tr|/center|/section|/audio|hr)\b[^>]*>", "\n", Options);
            page.Lines = html.Split('\n').Select(Text).Where(l => l.Length > 0).ToList();
            return page;
        }

        /// <summary>
        /// The text of a piece of HTML on one line; marked words show between asterisks.
        /// </summary>
        public static string Text(string html)
        {
            html = Regex.Replace(html, @"<mark\b[^>]*>(.*?)</mark\s*>", "*$1*", Options);
            html = Regex.Replace(html, "<[^>]*>", " ");
            return Regex.Replace(WebUtility.HtmlDecode(html), @"\s+", " ").Trim();
        }
    }
}
