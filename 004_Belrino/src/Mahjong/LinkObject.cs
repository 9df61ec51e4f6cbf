using System.Text.RegularExpressions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Base class for links whose format is checked against a regular expression pattern.
    /// </summary>
    public abstract class LinkObject
    {
        /// <summary>
        /// Regular expression a valid link has to match.
        /// </summary>
        protected abstract string FormatPattern { get; }

        public string Link { get; protected set; }

        /// <summary>
        /// True if the link is set and matches the format pattern.
        /// </summary>
        public bool IsValid
        {
            // Checked on every access and never cached, so changing Link later changes the result.
            get { return !string.IsNullOrEmpty(Link) && Regex.IsMatch(Link, FormatPattern); }
        }

        protected LinkObject(string link)
        {
            Link = link;
        }
    }
}
