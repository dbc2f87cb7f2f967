/*
 * Describes one element edit, a delete, insert or move at an index, as a serializable data
 * contract with short member names, and formats it as a readable line.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using FirstFloor.XamlSpy.ComponentModel;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// These short contract and member names are what appears in the serialized form, so renaming
    /// one breaks anything reading the same contract.
    /// </summary>
    [DataContract(Name = "xe")]
    public class XElementOperation
    {
        [DataMember(Name = "n")]
        public String Name { get; set; }
        
        [DataMember(Name = "ns")]
        public String Namespace { get; set; }
        
        [DataMember(Name = "t")]
        public XElementOperationType Type { get; set; }
        
        [DataMember(Name = "i")]
        public Int32 Index { get; set; }
        
        /// <summary>
        /// Read only for Move in ToString; delete and insert text uses Index alone.
        /// </summary>
        [DataMember(Name = "o")]
        public Int32 OldIndex { get; set; }
        
        [DataMember(Name = "x")]
        public String Xml { get; set; }

        public override string ToString()
        {
            if (this.Type == XElementOperationType.Delete)
                return String.Format(CultureInfo.InvariantCulture, "delete {0} at {1}", this.Name, this.Index);
            if (this.Type == XElementOperationType.Insert)
                return String.Format(CultureInfo.InvariantCulture, "insert {0} at {1}", this.Name, this.Index);
            if (this.Type == XElementOperationType.Move)
                return String.Format(CultureInfo.InvariantCulture, "move {0} from {1} to {2}", this.Name, this.OldIndex, this.Index);
            // Any other operation type falls back to object.ToString, which gives the type's full
            // name.
            return base.ToString();
        }
    }
}
