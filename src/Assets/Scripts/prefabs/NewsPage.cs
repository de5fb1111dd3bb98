/*
 * Builds the news page from the latest news item's HTML, turning a small set of tags into Unity
 * rich text. OnEnable fetches the news and rebuilds only when its date differs from the last one
 * parsed. CreateNews walks the parser's chunks, gathering converted text until an img chunk, which
 * flushes the gathered text into a text element and then adds an image element. Parse keeps state
 * across chunks in fields: the current link URL, span depth, which depth opened a color or size
 * tag, and the list position, so each chunk's output depends on the chunks before it.
 */
using System;
using drataVio.core.actions;
using drataVio.models;
using scene.ui;
using System.Collections.Generic;
using System.Collections.Specialized;
using Majestic12;
using drataVio.core;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;


namespace prefabs {
  public class NewsPage : Page {

    public Text _txtDate;
    public Text _textHeadline;
    public GameObject contentContainer;

    public Text textElement;
    public NewsImage imageElement;

    int _spanCount;
    /// <summary>
    /// Set by an opening anchor and cleared by its closing tag, so images met in between are made
    /// clickable with this URL.
    /// </summary>
    string _linkUrl = string.Empty;

    /// <summary>
    /// Maps CSS font-size keywords to the pixel sizes put into Unity size tags.
    /// </summary>
    static readonly Dictionary<string, int> FONT_SIZES = new Dictionary<string, int> {
        {"xx-small", 15},
        {"x-small", 20},
        {"small", 25},
        {"medium", 30},
        {"large", 35},
        {"x-large", 40},
        {"xx-large", 45}
      };

    /// <summary>
    /// Span depth at which a color or size tag was opened, or -1 when none is open, so only the
    /// closing tag of that span emits the matching end tag.
    /// </summary>
    int _parsingColored = -1;
    int _parsingSized = -1;
    /// <summary>
    /// -1 outside any list, 0 right after a list opens, then the 1-based number of the current
    /// entry.
    /// </summary>
    int _parsingListEntry = -1;
    bool _parsedListIsNumbered;
    bool _listEntryMarked;

    DateTime? _lastParse;


    void OnEnable() {
      new GetNews()
        .Run((GetNews.Result result) => {
          // The same date as the last build means the content is unchanged, so the page keeps its
          // elements.
          if (_lastParse.HasValue && _lastParse.Value == result.news.dt) {
            return;
          }

          UpdateData(result.news);
        });
    }

    public void UpdateData(GetNews.News news) {
      Clear();

      _txtDate.text = string.Format("{0:g}", news.dt.ToLocalTime());
      _textHeadline.text = news.title;
      CreateNews(news.message);
      // Recorded after the build so OnEnable can skip identical news later.
      _lastParse = news.dt;
    }

    public override string GetTitle() {
      return Models.i18n.Get("news");
    }

    void CreateNews(string html) {
      var parser = new HTMLparser();
      parser.SetChunkHashMode(false);
      parser.bKeepRawHTML = true;
      parser.bDecodeEntities = true;
      parser.bDecodeMiniEntities = true;

      parser.bCompressWhiteSpaceBeforeTag = true;

      parser.Init(html);
      var allText = string.Empty;

      var parseStarted = DateTime.UtcNow;

      HTMLchunk chunk;
      while ((chunk = parser.ParseNext()) != null) {
        // An image splits the text: the text gathered so far becomes its own element first,
        // keeping the page order.
        if (chunk.sTag == "img") {
          if (allText != string.Empty) {
            CreateText(allText);
            allText = string.Empty;
          }

          CreateImageFromChunk(chunk);
          continue;
        }

        // All other chunks, including tags with no output, are converted by Parse and appended.
        allText += Parse(parser, chunk);
      }
      if (allText != string.Empty) {
        CreateText(allText);
      }

      var parseEnded = DateTime.UtcNow;
      Debug.Log("parsing and creation time " + (parseEnded - parseStarted).TotalMilliseconds + " ms");
    }

    void Clear() {
      foreach (Transform child in contentContainer.transform) {
        Destroy(child.gameObject);
      }
    }

    void CreateText(string text) {
      // unity text field not possible
      // -> https://forum.unity3d.com/threads/htmltextgenerator-two-normalized-values-regression-bug.334136/

      // -> SOLUTION: little postprocessing regarding resulting new lines

      // start by chance    
      text = Regex.Replace(text, "^([\n]*)", "\n");
      // 3 or more new lines replaced by 2 new lines
      text = Regex.Replace(text, "([\n]{3,})", "\n\n");

      var contentElement = contentContainer.AddInstance(textElement);
      contentElement.text = text;
    }

    void CreateImage(string imageUrl, float width = -1f, float height = -1f) {
      var contentElement = contentContainer.AddInstance(imageElement);

      contentElement.SetImage(imageUrl, width, height, _linkUrl);
    }

    void CreateImageFromChunk(HTMLchunk chunk) {
      var attributes = GetAttributes(chunk);

      // StringDictionary returns null for a missing key, so a missing src also throws here, which
      // stops the rest of the news from being built.
      if (string.IsNullOrEmpty(attributes["src"])) {
        throw new ArgumentException("img src must not be empty");
      }

      var url = attributes["src"];
      // A value such as "300px" parses to 300; a missing or non-numeric value gives -1, meaning no
      // requested size.
      var width = attributes.ContainsKey("width") && int.TryParse(attributes["width"].Replace("px", string.Empty), out var w) ? w : -1;
      var height = attributes.ContainsKey("height") && int.TryParse(attributes["height"].Replace("px", string.Empty), out var h) ? h : -1;

      CreateImage(url, width, height);
    }

    string Parse(HTMLparser parser, HTMLchunk chunk) {
      var result = string.Empty;

      var tag = chunk.sTag;
      switch (chunk.oType) {
        case HTMLchunkType.OpenTag:
          if (tag == "br") {
            result += "\n";
          } else if (tag == "a") {
            var attributes = GetAttributes(chunk);
            if (attributes.ContainsKey("href")) {
              // The URL stays set until the anchor closes and is applied to images created
              // meanwhile.
              _linkUrl = attributes["href"];
            }
          } else if (tag == "strong") {
            result += "<b>";
          } else if (tag == "em") {
            result += "<i>";
          } else if (tag == "ol" || tag == "ul") {
            // Starting at 0 means text before the first li gets no entry prefix.
            _parsingListEntry = 0;
            _parsedListIsNumbered = tag == "ol";
          } else if (tag == "li") {
            // Clearing the marked flag lets the next non-blank text of this entry get its prefix.
            _parsingListEntry++;
            _listEntryMarked = false;
          } else if (tag == "span") {
            _spanCount++;
            var attributes = GetAttributes(chunk);

            if (attributes.ContainsKey("style")) {
              var style = attributes["style"];

              // texts are colored inside <color=name> tags in unity
              var color = Regex.Match(style, @"(^|;)\s*color\s*:\s*([^;]*)");
              if (color.Success) {
                result += "<color=" + color.Groups[2].Value.Trim() + ">";

                _parsingColored = _spanCount;
              }

              // font sizes exist but with specific sizes
              // --> size="<RENDER_PIXELS>
              if (style.Contains("font-size")) {
                string size = Regex.Match(style, @"font-size\s*:\s*([^;]*)").Groups[1].Value.Trim();
                int pixels;
                // Keywords are looked up first, so "small" gives 25 and "18px" gives 18; any other
                // value adds no size tag.
                if (FONT_SIZES.TryGetValue(size, out pixels) || int.TryParse(size.Replace("px", string.Empty), out pixels)) {
                  result += "<size=" + pixels + ">";
                  _parsingSized = _spanCount;
                }
              }
            }
          }
          break;

        case HTMLchunkType.CloseTag:
          if (tag == "p") {
            result += "\n";
          } else if (tag == "a") {
            _linkUrl = string.Empty;
          } else if (tag == "strong") {
            result += "</b>";
          } else if (tag == "em") {
            result += "</i>";
          } else if (tag == "ul" || tag == "ol") {
            _parsingListEntry = -1;
          } else if (tag == "li") {
            result += "\n";
          } else if (tag == "span") {
            // With <span style="color:red"><span>x</span></span> the color is recorded at depth 1,
            // the inner close at depth 2 emits nothing, and the outer close emits </color>.
            if (_parsingColored == _spanCount) {
              result += "</color>";
              _parsingColored = -1;
            }
            if (_parsingSized == _spanCount) {
              result += "</size>";
              _parsingSized = -1;
            }
            _spanCount--;
          }
          break;

        case HTMLchunkType.Text:
          // Whitespace-only text between tags is dropped, since the parser is set to compress it.
          if (parser.bCompressWhiteSpaceBeforeTag && chunk.oHTML.Trim().Length == 0) {
            break;
          }
          if (_parsingListEntry > 0 && !_listEntryMarked) {
            // The prefix goes before the first non-blank text of an entry, e.g. "  2. " for the
            // second item of a numbered list or "  - " for a bulleted one.
            result += "  " + (_parsedListIsNumbered ? _parsingListEntry + ". " : "- ");
            _listEntryMarked = true;
          }
          result += chunk.oHTML;
          break;
      }

      return result;
    }

    /// <summary>
    /// Copies the chunk's parallel name and value arrays into a StringDictionary, whose keys are
    /// case-insensitive, so lookups such as "src" match any casing.
    /// </summary>
    static StringDictionary GetAttributes(HTMLchunk chunk) {
      var result = new StringDictionary();
      if (chunk.iParams == 0) {
        return result;
      }

      for (var i = 0; i < chunk.iParams; ++i) {
        result.Add(chunk.sParams[i], chunk.sValues[i]);
      }

      return result;
    }

  }
}
