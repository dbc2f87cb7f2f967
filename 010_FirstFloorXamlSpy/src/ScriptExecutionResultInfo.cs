/*
 * Carries the outcome of a script run under the data contract name "scriptres": result text, an
 * error flag, any output tables and elapsed time, each member serialized under its short name.
 */
using System;
using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Represents the result of script execution.
    /// </summary>
    [DataContract(Name = "scriptres")]
    public class ScriptExecutionResultInfo
    {
        [DataMember(Name = "r")]
        public String Result { get; set; }

        [DataMember(Name = "err")]
        public Boolean ResultIsError { get; set; }

        [DataMember(Name = "t")]
        public ScriptOutputTableInfo[] Tables { get; set; }

        [DataMember(Name = "e")]
        public TimeSpan Elapsed { get; set; }
    }
}
