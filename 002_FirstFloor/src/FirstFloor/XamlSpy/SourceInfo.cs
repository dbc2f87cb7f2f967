using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Provides information about the source code location for an object.
    /// </summary>
    public class SourceInfo
    {
        public SourceInfo(string filePath, int lineNumber)
        {
            this.FilePath = filePath;
            this.LineNumber = lineNumber;
        }

        /// <summary>
        /// Gets the file path to the source code.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Gets the line number.
        /// </summary>
        public int LineNumber { get; private set; }

        /// <summary>
        /// Gets the file name of the source code file.
        /// </summary>
        public string FileName
        {
            // Null only when FilePath is null; otherwise just the file name part of the path.
            get { return FilePath != null ? Path.GetFileName(FilePath) : null; }
        }
        
        /// <summary>
        /// Gets whether the source file is on this computer.
        /// </summary>
        public bool IsFilePathValid
        {
            get { return !string.IsNullOrEmpty(FilePath) && File.Exists(FilePath); }
        }

        /// <summary>
        /// Gets the solution the source file belongs to: the first one found in its folder or
        /// above, or null.
        /// </summary>
        public string SolutionPath
        {
            get
            {
                if (!IsFilePathValid)
                {
                    return null;
                }
                for (var folder = new FileInfo(FilePath).Directory; folder != null; folder = folder.Parent)
                {
                    var solution = folder.GetFiles("*.sln").FirstOrDefault();
                    if (solution != null)
                    {
                        return solution.FullName;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a a display friendly string for the source code, e.g. MainPage.xaml:45
        /// </summary>
        public string DisplayName
        {
            get
            {
                return (FileName ?? "?") + ":" + LineNumber;
            }
        }

        public override string ToString()
        {
            // A null path is written as "|45" and parses back as an empty path, so DisplayName
            // then shows ":45" rather than "?:45".
            return FilePath + "|" + LineNumber;
        }

        /// <summary>
        /// Attempts to parse the specified value as a source info object.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <param name="result">If parsing succeeded the value will contain the result.</param>
        /// <returns>Returns true if the value was parsed successfully.</returns>
        public static bool TryParse(string value, out SourceInfo result)
        {
            if (value != null)
            {
                var parts = value.Split('|');
                // Exactly two parts are required, so a '|' in the file path makes parsing fail.
                if (parts.Length == 2)
                {
                    int line;
                    if (Int32.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out line))
                    {
                        result = new SourceInfo(parts[0], line);
                        return true;
                    }
                }
            }
            // parse failed
            result = null;
            return false;
        }
    }
}
