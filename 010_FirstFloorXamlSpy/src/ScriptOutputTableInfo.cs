/*
 * Describes one script output table under the data contract name "scrot": its name, its column
 * names, and its rows held as a jagged array of strings.
 */
using System;
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Represents script output table details.
    /// </summary>
    [DataContract(Name = "scrot")]
    public class ScriptOutputTableInfo
    {
        [DataMember(Name = "n")]
        public String Name { get; set; }

        [DataMember(Name = "c")]
        public String[] ColumnNames { get; set; }

        [DataMember(Name = "r")]
        public String[][] Rows { get; set; }
    }
}
