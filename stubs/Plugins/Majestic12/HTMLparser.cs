// Replacement for Majestic12's HTML parser (Majestic12.HTMLparser): a small tokenizer of its own, written for what NewsPage
// reads; only the members the game calls. ParseNext() gives the document chunk by chunk: open tags with their attributes, close
// tags, text and comments.
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Majestic12
{
    public class HTMLparser
    {
        // Decode every HTML entity (named and numeric) in text and attribute values.
        public bool bDecodeEntities;

        // Decode only &amp; &lt; &gt; &quot; &apos; &nbsp; and numeric entities.
        public bool bDecodeMiniEntities;

        // Keep a tag's raw HTML in the chunk's oHTML.
        public bool bKeepRawHTML;

        // Compress the whitespace that ends a text right before a tag to one space (a text of only whitespace becomes " ").
        public bool bCompressWhiteSpaceBeforeTag = true;

        private static readonly Regex MiniEntity = new Regex("&(amp|lt|gt|quot|apos|nbsp|#[0-9]+|#[xX][0-9a-fA-F]+);");

        private string _html = string.Empty;
        private int _pos;

        public void Init(string html)
        {
            _html = html ?? string.Empty;
            _pos = 0;
        }

        public void Init(byte[] html)
        {
            Init(html == null ? string.Empty : Encoding.UTF8.GetString(html));
        }

        // Majestic12 can give attributes in a hash table instead; this parser always gives them in sParams/sValues, as the
        // game reads them (with hash mode off).
        public void SetChunkHashMode(bool hashMode)
        {
        }

        // The next chunk, or null at the end of the document.
        public HTMLchunk ParseNext()
        {
            if (_pos >= _html.Length)
            {
                return null;
            }
            if (_html[_pos] == '<')
            {
                var tag = ParseMarkup();
                if (tag != null)
                {
                    return tag;
                }
            }
            return ParseText();
        }

        private bool StartsMarkup(int i)
        {
            if (i + 1 >= _html.Length || _html[i] != '<')
            {
                return false;
            }
            var next = _html[i + 1];
            return char.IsLetter(next) || next == '!' || next == '?'
                || (next == '/' && i + 2 < _html.Length && char.IsLetter(_html[i + 2]));
        }

        private HTMLchunk ParseText()
        {
            var start = _pos;
            var end = _pos + 1;
            while (end < _html.Length && !StartsMarkup(end))
            {
                end++;
            }
            _pos = end;
            var text = _html.Substring(start, end - start);
            if (bCompressWhiteSpaceBeforeTag && end < _html.Length)
            {
                var trimmed = text.TrimEnd();
                if (trimmed.Length < text.Length)
                {
                    text = trimmed + " ";
                }
            }
            return new HTMLchunk { oType = HTMLchunkType.Text, oHTML = Decode(text) };
        }

        // A tag or comment at _pos, or null when the '<' there starts none (it is then text).
        private HTMLchunk ParseMarkup()
        {
            if (!StartsMarkup(_pos))
            {
                return null;
            }
            var start = _pos;
            var next = _html[start + 1];

            if (next == '!' || next == '?')
            {
                var isComment = string.CompareOrdinal(_html, start, "<!--", 0, 4) == 0;
                var close = isComment ? "-->" : ">";
                var end = _html.IndexOf(close, start + (isComment ? 4 : 2), System.StringComparison.Ordinal);
                _pos = end < 0 ? _html.Length : end + close.Length;
                return new HTMLchunk { oType = HTMLchunkType.Comment, oHTML = bKeepRawHTML ? Raw(start) : string.Empty };
            }

            var isClose = next == '/';
            var i = start + (isClose ? 2 : 1);
            var nameStart = i;
            while (i < _html.Length && IsNameChar(_html[i]))
            {
                i++;
            }
            var chunk = new HTMLchunk
            {
                oType = isClose ? HTMLchunkType.CloseTag : HTMLchunkType.OpenTag,
                sTag = _html.Substring(nameStart, i - nameStart).ToLowerInvariant()
            };

            var names = new List<string>();
            var values = new List<string>();
            while (i < _html.Length && _html[i] != '>')
            {
                var c = _html[i];
                if (char.IsWhiteSpace(c) || c == '/')
                {
                    i++;
                    continue;
                }
                var attrStart = i;
                while (i < _html.Length && !char.IsWhiteSpace(_html[i]) && _html[i] != '=' && _html[i] != '>'
                    && !(_html[i] == '/' && i + 1 < _html.Length && _html[i + 1] == '>'))
                {
                    i++;
                }
                var name = _html.Substring(attrStart, i - attrStart).ToLowerInvariant();
                var value = string.Empty;
                var j = SkipWhiteSpace(i);
                if (j < _html.Length && _html[j] == '=')
                {
                    i = SkipWhiteSpace(j + 1);
                    if (i < _html.Length && (_html[i] == '"' || _html[i] == '\''))
                    {
                        var quote = _html[i];
                        var valueEnd = _html.IndexOf(quote, i + 1);
                        if (valueEnd < 0)
                        {
                            valueEnd = _html.Length;
                        }
                        value = _html.Substring(i + 1, valueEnd - i - 1);
                        i = valueEnd + 1;
                    }
                    else
                    {
                        var valueStart = i;
                        while (i < _html.Length && !char.IsWhiteSpace(_html[i]) && _html[i] != '>')
                        {
                            i++;
                        }
                        value = _html.Substring(valueStart, i - valueStart);
                    }
                }
                if (!isClose && name.Length > 0)
                {
                    names.Add(name);
                    values.Add(Decode(value));
                }
            }
            _pos = i < _html.Length ? i + 1 : _html.Length;

            chunk.iParams = names.Count;
            chunk.sParams = names.ToArray();
            chunk.sValues = values.ToArray();
            chunk.oHTML = bKeepRawHTML ? Raw(start) : string.Empty;
            return chunk;
        }

        private string Raw(int start)
        {
            return _html.Substring(start, _pos - start);
        }

        private int SkipWhiteSpace(int i)
        {
            while (i < _html.Length && char.IsWhiteSpace(_html[i]))
            {
                i++;
            }
            return i;
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == ':';
        }

        private string Decode(string text)
        {
            if (text.IndexOf('&') < 0)
            {
                return text;
            }
            if (bDecodeEntities)
            {
                return WebUtility.HtmlDecode(text);
            }
            if (bDecodeMiniEntities)
            {
                return MiniEntity.Replace(text, m => WebUtility.HtmlDecode(m.Value));
            }
            return text;
        }
    }
}
