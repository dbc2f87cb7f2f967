/*
 * Serializes a tree of objects as XAML through an XmlWriter, using a tree service for element
 * names, x:Name values and children. Each object becomes an element in its type's XML namespace.
 * Its writable members become string attributes, and its children become nested elements, written
 * depth-first by recursion.
 */
using System;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Tree;
using System.Xml;

namespace FirstFloor.XamlSpy
{
    public class XamlWriter<T> where T : class
    {
        private ITreeService<T> service;
        private XmlWriter writer;

        internal XamlWriter(ITreeService<T> service, XmlWriter writer)
        {
            this.service = service;
            this.writer = writer;
        }

        private void WriteStartObject(T o)
        {
            string name = service.GetDisplayName(o);
            string xmlns = o.GetTypeDefinition().GetXmlns();
            writer.WriteStartElement(name, xmlns);
        }
        
        private void WriteEndObject()
        {
            writer.WriteEndElement();
        }

        private void WriteAttributeString(string localName, string value)
        {
            writer.WriteAttributeString(localName, value);
        }

        private void WriteAttributeString(string prefix, string localName, string ns, string value)
        {
            writer.WriteAttributeString(prefix, localName, ns, value);
        }

        public void WriteObject(T o)
        {
            if (o == null)
                throw new ArgumentNullException("o");
            bool isRootObject = writer.WriteState == WriteState.Start;
            this.WriteStartObject(o);
            string name = service.GetName(o);
            if (!String.IsNullOrEmpty(name))
            {
                // The x prefix is bound to the XAML language namespace, and the writer declares it
                // where it is first needed.
                WriteAttributeString("x", "Name", "http://schemas.microsoft.com/winfx/2006/xaml", name);
            }
            foreach (LocalMember metadata in o.GetMemberService().GetMembers(o, true))
            {
                var member = metadata.GetTypeDefinition();
                // Read-only members are skipped, and the rest are turned into text by the
                // converter service.
                if (member.IsReadOnly)
                    continue;
                // A value with no text form is written empty.
                string value;
                ServiceProvider.GetService<ConverterService>().TryConvertToString(metadata.Value, out value);
                this.WriteAttributeString(metadata.MemberName, value);
            }
            // Children are written after every attribute because XmlWriter rejects attributes once
            // element content has started; each child call opens and closes its own nested
            // element.
            foreach (var child in service.GetChildren(o))
            {
                this.WriteObject(child);
            }
            WriteEndObject();
        }
    }
}
