/*
 * Base class for manifest wrappers. It holds a file name and the parsed XDocument, loaded either
 * from a named Package entry or passed in already loaded. ToByteArray saves the document back to
 * bytes.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Platforms.Packaging {

    public abstract class ManifestBase {
        string fileName;
        XDocument document;

		protected ManifestBase(Package package, string fileName) {
			if(package == null)
				throw new ArgumentNullException("package");
			if(fileName == null)
				throw new ArgumentNullException("fileName");
			SetFileName(fileName);
            // The stream is closed once loading ends, so the document stays in memory and the
            // package is not needed afterwards.
            using(var stream = package.OpenRead(fileName))
			    SetDocument(XDocument.Load(stream));
		}

        public ManifestBase(XDocument document, string fileName) {
			SetDocument(document);
            SetFileName(fileName);
        }

		public string FileName {
			get { return fileName; }
		}

		void SetFileName(string value) {
			fileName = value;
		}

        public XDocument Document {
            get { return document; }
        }

        void SetDocument(XDocument value) {
            document = value;
        }

        public byte[] ToByteArray() {
            using(MemoryStream output = new MemoryStream()) {
                // Saves the current in-memory document, so edits such as parts added by
                // AppManifest are included.
                Document.Save(output);
                return output.ToArray();
            }
        }
    }
}
