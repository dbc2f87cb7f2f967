/*
 * Holds an assembly entry's name and source, taken from two XML attributes or from passed strings,
 * and exposes them read-only.
 */
namespace FirstFloor.XamlSpy.Platforms.Packaging
{
	using System;
	using System.Xml.Linq;
	
	
	
	public class AssemblyPart
	{
		
		private string name;

		private string source;

		internal AssemblyPart(XElement element)
		{
			// Name is read through a namespace-qualified XName and source through a plain one; a
			// missing attribute casts to null instead of throwing.
			SetName((string)element.Attribute(XName.Get(gd.bby(-1998771829), gd.bby(-1998778400))));
			SetSource((string)element.Attribute((XName) gd.bby(-1998778411)));
		}
		
		internal AssemblyPart(string name, string source)
		{
			SetName(name);
			SetSource(source);
		}
		
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		private void SetName(string value)
		{
			this.name = value;
		}
		
		public string Source
		{
			get
			{
				return this.source;
			}
		}

		private void SetSource(string value)
		{
			this.source = value;
		}
	}
}
