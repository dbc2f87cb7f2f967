namespace FirstFloor.XamlSpy.Services.Members {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Windows;
  using FirstFloor.XamlSpy.Converters;

  /// <summary>
  /// Dictionary members are keyed "[key]" with the key as text; a ResourceDictionary also exposes
  /// MergedDictionaries.
  /// </summary>
  internal class DictionaryMemberService : MemberService {
    public const string MergedDictionariesMember = "MergedDictionaries";

    public override bool IsDynamic {
      get { return true; }
    }

    public override bool IsReadOnly {
      get { return false; }
    }

    public override bool TryGetValue(object o, string name, out object value) {
      value = null;
      // try resource dictionary merged dictionaries
      if (name == MergedDictionariesMember) {
        var rd = o as ResourceDictionary;
        if (rd != null) {
          value = rd.MergedDictionaries;
          return true;
        }
      }
      // try name value
      string key;
      if (!TryParseMemberKey(name, out key)) {
        return false;
      }
      // Generic dictionaries are read through their indexer with the key in their key type; a
      // missing or unconvertible key throws and is reported as not found.
      var type = o.GetType().GetGenericInterfaceType(typeof(IDictionary<,>));
      if (type != null) {
        var item = type.GetPublicInstanceProperty("Item", true);
        try {
          value = item.GetValue(o, new object[] { ParseKey(o, key) });
          return true;
        }
        catch (Exception) {
          return false;
        }
      }
      else {
        // Non-generic dictionaries are checked with Contains because their indexer may return null
        // for missing keys.
        var dictionary = o.Cast<IDictionary>();
        if (dictionary.Contains(key)) {
          value = dictionary[key];
          return true;
        }
        return false;
      }
    }

    public override IEnumerable<LocalMember> GetMembers(object o, bool includeAttached) {
      // synthesize members
      var rd = o as ResourceDictionary;
      if (rd != null) {
        yield return new LocalMember {
          MemberName = MergedDictionariesMember,
          Value = rd.MergedDictionaries
        };
      }
      // return dictionary members
      var converter = ServiceProvider.GetService<ConverterService>();
      var enumerable = o.Cast<IEnumerable>();
      var count = 0;
      PropertyInfo key = null;
      PropertyInfo value = null;
      foreach (var item in enumerable) {
        object itemKey;
        object itemValue;
        // Non-generic dictionaries enumerate DictionaryEntry values; generic ones yield pairs read
        // through Key and Value properties.
        if (item is DictionaryEntry?) {
          // dictionary key value pair
          var entry = (DictionaryEntry)item;
          itemKey = entry.Key;
          itemValue = entry.Value;
        }
        else {
          // Key and Value properties are looked up once from the first item and reused for all
          // later items.
          if (key == null) {
            key = item.GetType().GetPublicInstanceProperty("Key", true);
            value = item.GetType().GetPublicInstanceProperty("Value", true);
          }
          itemKey = key.GetValue(item, null);
          itemValue = value.GetValue(item, null);
        }
        string memberName;
        // Falls back to ToString when the converter cannot format the key, so every entry still
        // gets a member name.
        if (!converter.TryConvertToString(itemKey, out memberName)) {
          memberName = itemKey.ToString();
        }
        yield return new LocalMember {
          MemberName = CreateMemberKey(memberName),
          Value = itemValue
        };
        // Caps the listing; with a maximum of 100 only the first 100 entries are returned.
        if (++count == Settings.Current.MaxDynamicMemberCount) {
          break;
        }
      }
    }

    public override void SetValue(object o, string name, object value) {
      if (o == null) {
        throw new ArgumentNullException("o");
      }
      var dictionary = o.Cast<IDictionary>();
      // The text inside the brackets is converted to a generic dictionary's key type.
      var key = ParseKey(o, ParseMemberKey(name));
      dictionary[key] = value;
    }

    public override void Remove(object o, string name) {
      if (o == null) {
        throw new ArgumentNullException("o");
      }
      var dictionary = o.Cast<IDictionary>();
      var key = ParseKey(o, ParseMemberKey(name));
      dictionary.Remove(key);
    }

    /// <summary>
    /// Converts the key text of a member to the key type of a generic dictionary, as GetMembers
    /// formatted it; a key that has no converter, or of another dictionary, stays text.
    /// </summary>
    private static object ParseKey(object o, string key) {
      var type = o.GetType().GetGenericInterfaceType(typeof(IDictionary<,>));
      object result;
      if (type != null && ServiceProvider.GetService<ConverterService>().TryConvertFromString(key, type.GetGenericArguments()[0].GetTypeDefinition(), out result)) {
        return result;
      }
      return key;
    }
  }
}
