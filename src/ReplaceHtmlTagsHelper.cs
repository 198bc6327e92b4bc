/*
 * Turns HTML-flavoured article text into plain text with chained string Replace calls. Each step
 * sees the output of the steps before it, so their order decides the result. replaceHtmlSymbols
 * decodes a fixed set of entities, turns break tags into newlines and strips a few inline tags.
 * removeNewLine flattens text onto one line and decodes a smaller set. Entities not listed pass
 * through unchanged, and a null argument throws on the first Replace.
 */
using System;
namespace TorteTra
{
    public class ReplaceHtmlTagsHelper
    {
        public ReplaceHtmlTagsHelper()
        {
        }

        public static string replaceHtmlSymbols(string bodyText)
        {

            // Decoding &lt; and &gt; first means encoded tags such as &lt;br&gt; become real <br>
            // and are then turned into newlines below.
            bodyText = bodyText.Replace("&lt;", "<");

            bodyText = bodyText.Replace("&gt;", ">");

            bodyText = bodyText.Replace("&le;", "≤");

            bodyText = bodyText.Replace("&ge;", "≥");

            bodyText = bodyText.Replace("&ne;", "≠");

            bodyText = bodyText.Replace("&asymp;", "≈");

            bodyText = bodyText.Replace("&equiv;", "≡");

            // The three break spellings are matched literally; variants such as <BR> are left as
            // they are.
            bodyText = bodyText.Replace("<br />", "\n");

            bodyText = bodyText.Replace("<br>", "\n");

            bodyText = bodyText.Replace("<br/>", "\n");

            bodyText = bodyText.Replace("&nbsp;", " ");

            bodyText = bodyText.Replace("&lsquo;", "'");

            bodyText = bodyText.Replace("&rsquo;", "'");

            bodyText = bodyText.Replace("&ndash;", "-");

            bodyText = bodyText.Replace("&lpar;", "(");

            bodyText = bodyText.Replace("&rpar;", ")");

            bodyText = bodyText.Replace("&ldquo;", "\"");

            bodyText = bodyText.Replace("&rdquo;", "\"");

            bodyText = bodyText.Replace("&dagger;", "†");

            bodyText = bodyText.Replace("&Dagger;", "‡");

            bodyText = bodyText.Replace("&yen;", "¥");

            bodyText = bodyText.Replace("&cent;", "¢");

            bodyText = bodyText.Replace("&pound;", "£");

            bodyText = bodyText.Replace("&euro;", "€");

            bodyText = bodyText.Replace("&sect;", "§");

            bodyText = bodyText.Replace("&copy;", "©");

            bodyText = bodyText.Replace("&reg;", "®");

            bodyText = bodyText.Replace("&trade;", "™");

            bodyText = bodyText.Replace("&quot;", "\"");

            // &amp; is decoded late, so "&amp;lt;" yields a literal "&lt;" instead of "<".
            bodyText = bodyText.Replace("&amp;", "&");

            // Entities decoded after &amp; can be formed by it: "&amp;hellip;" becomes "&hellip;"
            // and then "…", while "&amp;lt;" stays "&lt;".
            bodyText = bodyText.Replace("&uml;", "¨");

            bodyText = bodyText.Replace("&minus;", "−");

            bodyText = bodyText.Replace("&oline;", "‾");

            bodyText = bodyText.Replace("&iquest;", "¿");

            bodyText = bodyText.Replace("&iexcl;", "¡");

            bodyText = bodyText.Replace("&Aring;", "Å");

            bodyText = bodyText.Replace("&hellip;", "…");

            bodyText = bodyText.Replace("&rarr;", "→");

            bodyText = bodyText.Replace("&rArr;", "⇒");

            bodyText = bodyText.Replace("&larr;", "←");

            bodyText = bodyText.Replace("&lArr;", "⇐");

            bodyText = bodyText.Replace("&harr;", "↔");

            bodyText = bodyText.Replace("&hArr;", "⇔");

            // Unlike the others, &zwj; is replaced by a two-character string starting with a
            // space, not removed.
            bodyText = bodyText.Replace("&zwj;", " ्");

            bodyText = bodyText.Replace("&divide;", "/");

            // Tags are stripped after the entity decoding above, so an encoded &lt;strong&gt;
            // first becomes <strong> and is then removed too.
            bodyText = bodyText.Replace("<strong>", "");

            bodyText = bodyText.Replace("</strong>", "");

            bodyText = bodyText.Replace("<em>", "");

            bodyText = bodyText.Replace("</em>", "");

            bodyText = bodyText.Replace("<mark>", "");

            bodyText = bodyText.Replace("</mark>", "");


            return bodyText;

        }
        /// <summary>
        /// Unlike replaceHtmlSymbols, break tags and newlines become spaces and tabs are deleted,
        /// while &amp;lt;, &amp;gt;, &amp;amp; and &amp;quot; stay encoded. Example:
        /// "a&lt;br&gt;b\n\tc&amp;nbsp;d" becomes "a b\n\tc&amp;nbsp;d", then "a b \tc&amp;nbsp;d",
        /// then "a b c&amp;nbsp;d", and finally "a b c d".
        /// </summary>
        public static string removeNewLine(string bodyText)
        {

            bodyText = bodyText.Replace("<br />", " ");

            bodyText = bodyText.Replace("<br>", " ");

            bodyText = bodyText.Replace("<br/>", " ");

            // Only \n is replaced, so text with CRLF line ends keeps a carriage return before each
            // new space.
            bodyText = bodyText.Replace("\n", " ");

            bodyText = bodyText.Replace("\t", "");

            bodyText = bodyText.Replace("&nbsp;", " ");

            bodyText = bodyText.Replace("&lsquo;", "'");

            bodyText = bodyText.Replace("&rsquo;", "'");

            bodyText = bodyText.Replace("&ndash;", "-");

            bodyText = bodyText.Replace("&lpar;", "(");

            bodyText = bodyText.Replace("&rpar;", ")");

            bodyText = bodyText.Replace("&ldquo;", "\"");

            bodyText = bodyText.Replace("&rdquo;", "\"");

            bodyText = bodyText.Replace("&dagger;", "†");

            bodyText = bodyText.Replace("&Dagger;", "‡");

            bodyText = bodyText.Replace("&yen;", "¥");

            bodyText = bodyText.Replace("&cent;", "¢");

            bodyText = bodyText.Replace("&pound;", "£");

            bodyText = bodyText.Replace("&euro;", "€");

            bodyText = bodyText.Replace("&sect;", "§");

            // &OElig; and &oelig; are decoded only here, not in replaceHtmlSymbols.
            bodyText = bodyText.Replace("&OElig;", "Œ");

            bodyText = bodyText.Replace("&oelig;", "œ");


            return bodyText;

        }
    }
}
