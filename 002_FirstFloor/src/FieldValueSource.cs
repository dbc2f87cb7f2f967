/*
 * Exposes the values of this class's own public instance fields as a SettingItem sequence, read
 * through reflection each time it is enumerated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

internal sealed class FieldValueSource
{
    IEnumerable<SettingItem> Items
    {
        get
        {
            FieldInfo[] fields = typeof(FieldValueSource).GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            foreach (FieldInfo field in fields)
            {
                // Each such field must hold a SettingItem or null, or this cast throws
                // mid-enumeration.
                yield return (SettingItem)field.GetValue(this);
            }
        }
    }
}
