using System;
using System.Globalization;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The text a property grid's rows are filtered by: a PropertyCollection lists only the rows
    /// whose display name holds it (any case). An empty filter lists all.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PropertyFilterAttribute : Attribute
    {
        public PropertyFilterAttribute(string filter)
        {
            this.Filter = filter;
        }

        public string Filter { get; private set; }

        public bool Matches(string displayName)
        {
            return string.IsNullOrEmpty(this.Filter) || (displayName != null && CultureInfo.InvariantCulture.CompareInfo.IndexOf(displayName, this.Filter, CompareOptions.IgnoreCase) >= 0);
        }
    }
}
