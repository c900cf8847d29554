namespace VaultService.VaultWeb
{
    /// <summary>
    /// One line of a file the blame view shows (the text of one entry of FileOfLines.m_lines).
    /// </summary>
    public class FileLine
    {
        /// <summary>The line's text, without its line end.</summary>
        public string m_text;

        /// <summary>A line of text.</summary>
        public FileLine(string strText)
        {
            m_text = strText;
        }

        /// <summary>The line a file's text line stands for.</summary>
        public static implicit operator FileLine(string strText)
        {
            return new FileLine(strText);
        }
    }
}
