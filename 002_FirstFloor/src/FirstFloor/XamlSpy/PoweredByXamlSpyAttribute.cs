using System;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Marks an assembly as powered by the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class PoweredByXamlSpyAttribute : Attribute
    {
    }
}
