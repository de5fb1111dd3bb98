// Replacement for Majestic12's HTML parser chunk (Majestic12.HTMLchunk, HTMLchunkType): a small tokenizer of its own, written
// for what NewsPage reads; only the members the game calls.
namespace Majestic12
{
    public enum HTMLchunkType
    {
        Text = 0,
        OpenTag = 1,
        CloseTag = 2,
        // <!-- ... -->, <!DOCTYPE ...> and <? ... ?>
        Comment = 3
    }

    public class HTMLchunk
    {
        public HTMLchunkType oType;

        // The tag's name in lower case; empty for text and comments.
        public string sTag = string.Empty;

        // The number of attributes, their names in lower case and their values (empty for an attribute without a value).
        public int iParams;
        public string[] sParams = new string[0];
        public string[] sValues = new string[0];

        // A text chunk's text (entities decoded when the parser decodes them); a tag's or comment's raw HTML when the
        // parser keeps it (bKeepRawHTML), else empty.
        public string oHTML = string.Empty;
    }
}
