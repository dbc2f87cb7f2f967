using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Windows.UI.Xaml;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Represents a set of operations which can be applied to an element.
    /// </summary>
    [DataContract(Name = "xs")]
    public class XOperationSet
    {
        /// <summary>
        /// Gets or sets the path of the target element in the visual tree.
        /// </summary>
        [DataMember(Name = "p")]
        public String ElementPath { get; set; }

        /// <summary>
        /// Gets or sets a collection of property setters.
        /// </summary>
        [DataMember(Name = "po")]
        public XPropertySetter[] PropertySetters { get; set; }

        /// <summary>
		/// Gets or sets a collection of element operations.
        /// </summary>
        [DataMember(Name = "eo")]
        public XElementOperation[] ElementOperations { get; set; }
    }
}
