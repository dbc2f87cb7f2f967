/*
 * Makes list members writable by index: a key such as "[2]" replaces that element, a null name
 * appends, and Remove deletes by index.
 */
namespace FirstFloor.XamlSpy.Services.Members {
  using System;
  using System.Collections;
  using System.Linq;

  internal class CollectionMemberService : ReadOnlyCollectionMemberService {
    public override bool IsReadOnly {
      get { return false; }
    }

    public override void SetValue(object o, string name, object value) {
      if (o == null) {
        throw new ArgumentNullException("o");
      }
      var list = o.Cast<IList>();
      // A null name means add at the end, not replace.
      if (name != null) {
        var index = ParseMemberKeyIndex(name);
        list[index] = value;
      }
      else {
        list.Add(value);
      }
    }

    public override void Remove(object o, string name) {
      // A name that is not a bracketed integer throws ArgumentException before the list is
      // touched.
      var index = ParseMemberKeyIndex(name);
      o.Cast<IList>().RemoveAt(index);
    }
  }
}
