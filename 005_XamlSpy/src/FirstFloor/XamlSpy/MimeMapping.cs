namespace FirstFloor.XamlSpy
{
    using System;
    using System.IO;

    /// <summary>
    /// Content types of files and the search pattern for a search term.
    /// </summary>
    public static class MimeMapping
    {
        /// <summary>
        /// A term without wildcards matches every name that contains it; no term matches all.
        /// </summary>
        public static string GetSearchPattern(string searchTerm)
        {
            if (string.IsNullOrEmpty(searchTerm))
            {
                return "*";
            }
            if (searchTerm.IndexOfAny(new[] { '*', '?' }) != -1)
            {
                return searchTerm;
            }
            return "*" + searchTerm + "*";
        }

        /// <summary>
        /// Known extensions decide by name; other files are told apart by their first bytes: a zip
        /// archive starts with "PK\x03\x04", an assembly with "MZ" and the PE signature at offset 128.
        /// </summary>
        public static string GetMimeType(string fileName, Func<Stream> openStream)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            if (openStream == null)
                throw new ArgumentNullException("openStream");

            switch (Path.GetExtension(fileName).ToUpperInvariant())
            {
                case ".SDF":
                    return ContentTypes.CompactDatabaseFile;
                case ".XAML":
                    return ContentTypes.Xaml;
                case ".BAML":
                    return ContentTypes.Baml;
                case ".XBF":
                    return ContentTypes.Xbf;
                case ".GRID":
                    return ContentTypes.XamlSpyLayoutGrid;
            }

            byte[] code = new byte[4];
            using (Stream s = openStream())
            {
                if (s == null)
                    throw new InvalidOperationException("Could not open stream to determine file type");

                if (s.Read(code, 0, code.Length) == code.Length)
                {
                    if (code[0] == 0x50 && code[1] == 0x4B && code[2] == 0x03 && code[3] == 0x04)
                    {
                        return ContentTypes.Zip;
                    }
                    if (code[0] == 0x4D && code[1] == 0x5A)
                    {
                        code = new byte[128];
                        if (s.Read(code, 0, code.Length) == code.Length && code[124] == 0x50 && code[125] == 0x45 && code[126] == 0x00 && code[127] == 0x00)
                        {
                            return ContentTypes.Assembly;
                        }
                    }
                }
            }
            return ContentTypes.Unknown;
        }
    }
}
