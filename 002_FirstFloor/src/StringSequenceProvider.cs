/*
 * Exports, through MEF, a provider whose Values sequence lazily yields three fixed string-table
 * entries, always in this order.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;

[Export]
public sealed class StringSequenceProvider : ProviderBase
{
    IEnumerable<string> Values
    {
        get
        {
            yield return StringTable.GetString(-281939894);
            yield return StringTable.GetString(-281939915);
            yield return StringTable.GetString(-281939935);
        }
    }
}
