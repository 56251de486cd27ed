// Stands in for Android.Text, Android.Text.Style and Android.Text.Util: spanned text, Html.FromHtml
// (tags to plain text with style and link spans, as Android's legacy mode does), Html.ToHtml (paragraphs,
// <br>, <b>/<i>/<u>, <a href> for link spans, escaping) and Linkify (web addresses, e-mail addresses and
// phone numbers made into link spans), plus the text enums TextView takes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Text.Style;
using Java.Lang;

namespace Android.Text
{
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
    }

    public interface ISpanned : ICharSequence
    {
        object[] GetSpans(int start, int end, Type type);
        int GetSpanStart(object tag);
        int GetSpanEnd(object tag);
        int NextSpanTransition(int start, int limit, Type type);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(object what, int start, int end, SpanTypes flags);
        void RemoveSpan(object what);
    }

    public class SpannableString : ISpannable
    {
        readonly string text;
        readonly List<(object What, int Start, int End)> spans = new List<(object, int, int)>();

        public SpannableString(string source)
        {
            text = source ?? "";
        }

        public SpannableString(ICharSequence source) : this(source.ToString())
        {
            if (source is ISpanned spanned)
            {
                foreach (var span in spanned.GetSpans(0, text.Length, typeof(object)))
                    spans.Add((span, spanned.GetSpanStart(span), spanned.GetSpanEnd(span)));
            }
        }

        public char CharAt(int index) => text[index];
        public int Length() => text.Length;
        public override string ToString() => text;

        public void SetSpan(object what, int start, int end, SpanTypes flags)
        {
            // flags are ignored, and start and end are stored unchecked. Android throws
            // IndexOutOfBoundsException when the range is reversed or runs past the text.
            RemoveSpan(what);
            spans.Add((what, start, end));
        }

        public void RemoveSpan(object what) => spans.RemoveAll(s => s.What == what);

        public int GetSpanStart(object tag) => spans.Where(s => s.What == tag).Select(s => s.Start).DefaultIfEmpty(-1).First();
        public int GetSpanEnd(object tag) => spans.Where(s => s.What == tag).Select(s => s.End).DefaultIfEmpty(-1).First();

        /// <summary>
        /// The spans of type that touch [start, end), in the order they were set; a span only
        /// touching an edge counts when it or the range is empty (as Android).
        /// </summary>
        public object[] GetSpans(int start, int end, Type type)
        {
            return spans.Where(s => type.IsInstanceOfType(s.What) && s.Start <= end && s.End >= start
                    && (s.Start == s.End || start == end || (s.Start != end && s.End != start)))
                .Select(s => s.What).ToArray();
        }

        public int NextSpanTransition(int start, int limit, Type type)
        {
            foreach (var s in spans.Where(s => type.IsInstanceOfType(s.What)))
            {
                if (s.Start > start && s.Start < limit)
                    limit = s.Start;
                if (s.End > start && s.End < limit)
                    limit = s.End;
            }
            return limit;
        }
    }

    public static class Html
    {
        static readonly Regex Token = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|[^<]+|<", RegexOptions.Singleline);
        static readonly Regex Href = new Regex(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
        static readonly HashSet<string> Blocks = new HashSet<string> { "p", "div", "ul", "ol", "li", "blockquote", "h1", "h2", "h3", "h4", "h5", "h6" };

        public static ISpanned FromHtml(string source)
        {
            var text = new StringBuilder();
            var result = new List<(object Span, int Start, int End)>();
            var open = new List<(string Tag, int Start, object Span)>();
            foreach (Match m in Token.Matches(source ?? ""))
            {
                if (m.Value.StartsWith("<!--"))
                    continue;
                if (!m.Groups[2].Success)
                {
                    foreach (char c in WebUtility.HtmlDecode(m.Value))
                    {
                        if (c == ' ' || c == '\n' || c == '\r' || c == '\t')
                        {
                            char pred = text.Length == 0 ? '\n' : text[text.Length - 1];
                            if (pred != ' ' && pred != '\n')
                                text.Append(' ');
                        }
                        else
                        {
                            text.Append(c);
                        }
                    }
                    continue;
                }

                string tag = m.Groups[2].Value.ToLowerInvariant();
                if (m.Groups[1].Value == "")
                {
                    if (tag == "br")
                        text.Append('\n');
                    if (Blocks.Contains(tag))
                        AppendNewlines(text, 2);
                    // Only these tags give spans here, and headings are bold with no size change.
                    // Tags such as font, big, small, sup, sub, tt, strike and img are dropped,
                    // though Android turns them into spans or an image character.
                    object span = null;
                    if (tag == "b" || tag == "strong" || tag.Length == 2 && tag[0] == 'h' && char.IsDigit(tag[1]))
                        span = new StyleSpan(TypefaceStyle.Bold);
                    else if (tag == "i" || tag == "em" || tag == "cite" || tag == "dfn")
                        span = new StyleSpan(TypefaceStyle.Italic);
                    else if (tag == "u")
                        span = new UnderlineSpan();
                    else if (tag == "a")
                    {
                        var href = Href.Match(m.Groups[3].Value);
                        if (href.Success)
                            span = new URLSpan(WebUtility.HtmlDecode(href.Groups[1].Value + href.Groups[2].Value + href.Groups[3].Value));
                    }
                    if (span != null)
                        open.Add((tag, text.Length, span));
                }
                else
                {
                    int i = open.FindLastIndex(o => o.Tag == tag);
                    if (i >= 0)
                    {
                        if (open[i].Start != text.Length)
                            result.Add((open[i].Span, open[i].Start, text.Length));
                        open.RemoveAt(i);
                    }
                    if (Blocks.Contains(tag))
                        AppendNewlines(text, 2);
                }
            }
            foreach (var o in open.Where(o => o.Start != text.Length))
                result.Add((o.Span, o.Start, text.Length));

            var spanned = new SpannableString(text.ToString());
            foreach (var r in result)
                spanned.SetSpan(r.Span, r.Start, r.End, SpanTypes.ExclusiveExclusive);
            return spanned;
        }

        static void AppendNewlines(StringBuilder text, int min)
        {
            if (text.Length == 0)
                return;
            int existing = 0;
            for (int i = text.Length - 1; i >= 0 && text[i] == '\n'; i--)
                existing++;
            for (int j = existing; j < min; j++)
                text.Append('\n');
        }

        /// <summary>
        /// Paragraphs (split at blank lines) in &lt;p dir="ltr"&gt;, single newlines as &lt;br&gt;, the
        /// style and link spans as tags, and &lt; &gt; &amp;, runs of spaces and characters outside
        /// printable ASCII escaped.
        /// </summary>
        public static string ToHtml(ISpanned text)
        {
            var o = new StringBuilder();
            int end = text.Length();
            if (end == 0)
                return "";
            // Every paragraph is marked left-to-right here. Android writes dir="rtl" for a
            // paragraph whose text runs right to left.
            o.Append("<p dir=\"ltr\">");
            int next;
            for (int i = 0; i < end; i = next)
            {
                next = text.ToString().IndexOf('\n', i, end - i);
                if (next < 0)
                    next = end;
                int nl = 0;
                while (next < end && text.CharAt(next) == '\n')
                {
                    nl++;
                    next++;
                }
                WithinParagraph(o, text, i, next - nl);
                if (nl == 1)
                {
                    o.Append("<br>\n");
                }
                else
                {
                    for (int j = 2; j < nl; j++)
                        o.Append("<br>");
                    if (next != end)
                        o.Append("</p>\n<p dir=\"ltr\">");
                }
            }
            o.Append("</p>\n");
            return o.ToString();
        }

        static void WithinParagraph(StringBuilder o, ISpanned text, int start, int end)
        {
            int next;
            for (int i = start; i < end; i = next)
            {
                next = text.NextSpanTransition(i, end, typeof(CharacterStyle));
                var styles = text.GetSpans(i, next, typeof(CharacterStyle));
                foreach (var s in styles)
                {
                    if (s is StyleSpan ss && (ss.Style & TypefaceStyle.Bold) != 0)
                        o.Append("<b>");
                    if (s is StyleSpan si && (si.Style & TypefaceStyle.Italic) != 0)
                        o.Append("<i>");
                    if (s is UnderlineSpan)
                        o.Append("<u>");
                    if (s is URLSpan url)
                        o.Append("<a href=\"").Append(url.URL).Append("\">");
                }
                WithinStyle(o, text, i, next);
                foreach (var s in styles.Reverse())
                {
                    if (s is URLSpan)
                        o.Append("</a>");
                    if (s is UnderlineSpan)
                        o.Append("</u>");
                    if (s is StyleSpan ss && (ss.Style & TypefaceStyle.Bold) != 0)
                        o.Append("</b>");
                    if (s is StyleSpan si && (si.Style & TypefaceStyle.Italic) != 0)
                        o.Append("</i>");
                }
            }
        }

        static void WithinStyle(StringBuilder o, ISpanned text, int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                char c = text.CharAt(i);
                if (c == '<')
                    o.Append("&lt;");
                else if (c == '>')
                    o.Append("&gt;");
                else if (c == '&')
                    o.Append("&amp;");
                else if (char.IsHighSurrogate(c) && i + 1 < end && char.IsLowSurrogate(text.CharAt(i + 1)))
                {
                    o.Append("&#").Append(char.ConvertToUtf32(c, text.CharAt(i + 1))).Append(';');
                    i++;
                }
                else if (c > 0x7E || c < ' ')
                    o.Append("&#").Append((int)c).Append(';');
                else if (c == ' ')
                {
                    while (i + 1 < end && text.CharAt(i + 1) == ' ')
                    {
                        o.Append("&nbsp;");
                        i++;
                    }
                    o.Append(' ');
                }
                else
                    o.Append(c);
            }
        }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        TextFlagCapCharacters = 0x1000,
        TextFlagCapWords = 0x2000,
        TextFlagCapSentences = 0x4000,
        TextFlagMultiLine = 0x20000,
    }

    public enum HyphenationFrequency
    {
        None = 0,
        Normal = 1,
        Full = 2,
    }

    public enum BreakStrategy
    {
        Simple = 0,
        HighQuality = 1,
        Balanced = 2,
    }

    public static class TextUtils
    {
        public sealed class TruncateAt
        {
            TruncateAt() { }

            public static readonly TruncateAt Start = new TruncateAt();
            public static readonly TruncateAt Middle = new TruncateAt();
            public static readonly TruncateAt End = new TruncateAt();
            public static readonly TruncateAt Marquee = new TruncateAt();
        }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle
    {
    }

    public class StyleSpan : CharacterStyle
    {
        public StyleSpan(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }
    }

    public class UnderlineSpan : CharacterStyle
    {
    }

    public class URLSpan : CharacterStyle
    {
        public URLSpan(string url)
        {
            URL = url;
        }

        public string URL { get; }
    }
}

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15,
    }

    public static class Linkify
    {
        const string PathChar = @"(?:[a-zA-Z0-9\u00A0-\uFFEF;/?:@&=#~\-.+!*'(),_$]|%[a-fA-F0-9]{2})";
        /// <summary>
        /// Without a scheme, a host is linked only under these top-level domains. Android's web
        /// pattern accepts every registered top-level domain.
        /// </summary>
        const string Tld = @"(?:com|net|org|info|biz|edu|gov|app|dev|io|tv|me|co|eu|it|uk|de|fr|es|ch|at|be|nl|us|ly|gl|to|fm)";

        static readonly Regex WebUrl = new Regex(
            @"(?:\b(?i:https?|rtsp)://(?:[a-zA-Z0-9$\-_.+!*'(),;?&=]+(?::[a-zA-Z0-9$\-_.+!*'(),;?&=]+)?@)?[a-zA-Z0-9\u00A0-\uFFEF\-]+(?:\.[a-zA-Z0-9\u00A0-\uFFEF\-]+)*"
            + @"|(?<![\w.\-/])(?:[a-zA-Z0-9](?:[a-zA-Z0-9\-]*[a-zA-Z0-9])?\.)+" + Tld + @")(?::\d{1,5})?(?:[/?]" + PathChar + @"*)?(?=\b|$)");
        static readonly Regex Email = new Regex(@"(?<![\w+.%\-])[a-zA-Z0-9+._%\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(?:\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+(?=\b|$)");
        /// <summary>
        /// Android finds phone numbers with libphonenumber's rules for the device's country. This
        /// pattern instead takes any run of digits split by single spaces, dashes or slashes, with
        /// an optional + and bracketed prefix, and AddLinks then checks the digit count.
        /// </summary>
        static readonly Regex Phone = new Regex(@"(?<![\w+])\+?(?:\(\d{1,4}\)[ \-]?)?\d(?:[ \-/]?\d){5,14}(?!\w)");

        /// <summary>
        /// Drops the text's link spans and links what mask asks for: web addresses ("http://" put
        /// before one without a scheme; not after '@'), e-mail addresses ("mailto:") and phone numbers
        /// of 7 to 15 digits ("tel:" and the digits). Of overlapping matches the earlier, then the
        /// longer, wins. The stand-in looks for no map addresses. True when a link was made.
        /// </summary>
        public static bool AddLinks(ISpannable text, MatchOptions mask)
        {
            if (mask == 0)
                return false;
            foreach (var old in text.GetSpans(0, text.Length(), typeof(URLSpan)))
                text.RemoveSpan(old);

            string s = text.ToString();
            var links = new List<(string Url, int Start, int End)>();
            if ((mask & MatchOptions.WebUrls) != 0)
            {
                foreach (Match m in WebUrl.Matches(s))
                    if (m.Index == 0 || s[m.Index - 1] != '@')
                        links.Add((MakeUrl(m.Value, "http://", "https://", "rtsp://"), m.Index, m.Index + m.Length));
            }
            if ((mask & MatchOptions.EmailAddresses) != 0)
            {
                foreach (Match m in Email.Matches(s))
                    links.Add((MakeUrl(m.Value, "mailto:"), m.Index, m.Index + m.Length));
            }
            if ((mask & MatchOptions.PhoneNumbers) != 0)
            {
                foreach (Match m in Phone.Matches(s))
                {
                    string number = new string(m.Value.Where(c => char.IsDigit(c) || c == '+').ToArray());
                    int digits = number.Count(char.IsDigit);
                    if (digits >= 7 && digits <= 15)
                        links.Add(("tel:" + number, m.Index, m.Index + m.Length));
                }
            }

            links = links.OrderBy(l => l.Start).ThenByDescending(l => l.End).ToList();
            for (int i = 0; i < links.Count - 1;)
            {
                var a = links[i];
                var b = links[i + 1];
                int remove = -1;
                if (a.Start <= b.Start && a.End > b.Start)
                {
                    if (b.End <= a.End || a.End - a.Start > b.End - b.Start)
                        remove = i + 1;
                    else if (a.End - a.Start < b.End - b.Start)
                        remove = i;
                }
                if (remove != -1)
                    links.RemoveAt(remove);
                else
                    i++;
            }

            foreach (var link in links)
                text.SetSpan(new URLSpan(link.Url), link.Start, link.End, SpanTypes.ExclusiveExclusive);
            return links.Count > 0;
        }

        static string MakeUrl(string url, params string[] prefixes)
        {
            foreach (var prefix in prefixes)
            {
                if (url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return prefix + url.Substring(prefix.Length);
            }
            return prefixes[0] + url;
        }
    }
}
