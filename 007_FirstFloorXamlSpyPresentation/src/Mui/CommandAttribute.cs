using System;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace FirstFloor.XamlSpy.Presentation.Mui
{
    /// <summary>
    /// Exports a command under its link ("cmd://name"), so that a link with that address runs it
    /// (<see cref="ComposableLinkNavigator"/>).
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class CommandAttribute : ExportAttribute, ICommandMetadata
    {
        public CommandAttribute(string commandUri)
            : base(typeof(ICommand))
        {
            this.CommandUri = commandUri;
        }

        public string CommandUri { get; private set; }
    }
}
