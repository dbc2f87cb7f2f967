using System;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The command sets of the package's command table (XamlSpyPackage.vsct): the commands and the
    /// context menus share one set, the toolbars of the tool windows have their own.
    /// </summary>
    public static class CommandSetIds
    {
        /// <summary>
        /// The set of the context menus (1281 explorer, 1537 properties) and their commands.
        /// </summary>
        public static readonly Guid GuidXamlSpyCmdSet = new Guid("350340f6-f0c3-477c-aa66-f035ee76f536");

        /// <summary>
        /// The set of the package's commands (296 to 326), the one the context menus are in.
        /// </summary>
        public static readonly Guid XamlSpy = GuidXamlSpyCmdSet;

        /// <summary>
        /// The set of the tool windows' toolbars (513 explorer, 1536 properties, 1792 visualizer).
        /// </summary>
        public static readonly Guid guidXamlSpyWindowToolBarCmdSet = new Guid("4a1422c5-afc2-483d-a6e9-14d8adafc9c6");
    }
}
