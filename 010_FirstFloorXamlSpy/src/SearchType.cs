/*
 * Default combines 0x01, 0x04 and 0x08 into 0x0D and leaves out FullTypeName.
 */
using System;

namespace FirstFloor.XamlSpy
{
    [Flags]
    public enum SearchType
    {
        TypeName = 0x01,
        FullTypeName = 0x02,
        Name = 0x04,
        Automation = 0x08,
        Default = TypeName | Name | Automation
    }
}
