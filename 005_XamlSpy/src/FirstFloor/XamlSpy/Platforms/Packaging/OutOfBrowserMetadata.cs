/*
 * Loads a UTF-16 text file of name=value lines into a dictionary for lookup; a missing file leaves
 * the dictionary empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FirstFloor.XamlSpy.Platforms.Packaging {

    public class OutOfBrowserMetadata {
        Dictionary<string, string> store = new Dictionary<string, string>();

        public OutOfBrowserMetadata(string filePath) {
            if (filePath == null)
                throw new ArgumentNullException("filePath");
            if (File.Exists(filePath)) {
                foreach (var text in File.ReadAllLines(filePath, Encoding.Unicode)) {
                    // Splits at the first '=' only: "a=b=c" gives key "a" and value "b=c". Lines
                    // without '=' are skipped, and a repeated key keeps its last value.
                    var pair = text.Split(new[] { '=' }, 2);
                    if (pair.Length == 2)
                        store[pair[0]] = pair[1];
                }
            }
        }

        public bool TryGetValue(string name, out string value) {
            return store.TryGetValue(name, out value);
        }
    }
}
