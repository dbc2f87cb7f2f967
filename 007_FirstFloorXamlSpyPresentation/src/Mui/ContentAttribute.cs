using System;
using System.ComponentModel.Composition;
using FirstFloor.XamlSpy.Windows.Controls;

namespace FirstFloor.XamlSpy.Presentation.Mui
{
    /// <summary>
    /// Exports a content page under its URI (the <see cref="IContentMetadata"/> metadata).
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ContentAttribute : ExportAttribute
    {
        public ContentAttribute(string contentUri)
            : base(typeof(ContentBase))
        {
            this.ContentUri = contentUri;
        }

        public string ContentUri { get; private set; }
    }
}
