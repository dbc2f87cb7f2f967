/*
 * Holds a source file path and line number, formats them for display, and parses them back from a
 * "path|line" string.
 */
using System;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Represents source info in a debug build
    /// </summary>
    public class SourceInfo
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public SourceInfo(string filePath, int lineNumber)
        {
            this.FilePath = filePath;
            this.LineNumber = lineNumber;
        }

        /// <summary>
        /// File path to the source file
        /// </summary>
        public string FilePath { get; private set; }
        /// <summary>
        /// Line number in the source file
        /// </summary>
        public int LineNumber { get; private set; }

        /// <summary>
        /// Returns just the file name part of FilePath, or null when no path is set.
        /// </summary>
        public string FileName
        {
            get
            {
                if (this.FilePath != null)
                {
                    return System.IO.Path.GetFileName(this.FilePath);
                }

                return null;
            }
        }

        public string DisplayName
        {
            get
            {
                return (this.FileName ?? "-- generated code --") + "  -  " + this.LineNumber;
            }
        }

        public override string ToString()
        {
            // Uses the full path; a null path yields " - 12".
            return this.FilePath + " - " + this.LineNumber;
        }

        /// <summary>
        /// Needs exactly one '|'. "a.xaml|7" succeeds, while "a|b|7" or "a.xaml" fail and set
        /// result to null.
        /// </summary>
        public static bool TryParse(string value, out SourceInfo result)
        {
            if (value != null)
            {
                string[] parts = value.Split('|');
                int lineNumber;
                // Invariant culture makes the parse independent of the current culture.
                if (parts.Length == 2 && Int32.TryParse(parts[1], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out lineNumber))
                {
                    result = new SourceInfo(parts[0], lineNumber);
                    return true;
                }
            }
            
            result = null;
            return false;
        }
    }
}
