/*
 * Base for the member services, with read-only defaults: SetValue, ClearValue and Remove throw
 * NotSupportedException unless a subclass overrides them. Keyed members such as list indexes and
 * dictionary keys are written as the key text inside square brackets, and the helpers here build
 * and parse that form. CreateMemberKey and the parse methods are inverses, so "[3]" round-trips to
 * 3 and back.
 */
namespace FirstFloor.XamlSpy.Services.Members {
  using System;
  using System.Collections.Generic;
  using System.Globalization;

  public abstract class MemberService : IMemberService, IService {
    protected MemberService() {
    }

    public abstract bool IsDynamic { get; }

    public abstract bool IsReadOnly { get; }

    public virtual IEnumerable<LocalMemberDefinition> GetDeclaredMemberDefinitions(LocalTypeDefinition typeDef) {
      if (typeDef == null) {
        throw new ArgumentNullException("typeDef");
      }
      yield break;
    }

    public abstract bool TryGetValue(object o, string name, out object value);

    public virtual void SetValue(object o, string name, object value) {
      throw new NotSupportedException();
    }

    public virtual void ClearValue(object o, string name) {
      throw new NotSupportedException();
    }

    public abstract IEnumerable<LocalMember> GetMembers(object o, bool includeAttached);

    public virtual void Remove(object o, string name) {
      throw new NotSupportedException();
    }

    public bool IsValidMemberKey(string value) {
      // Length must exceed one, so "[]" is accepted and yields an empty key.
      return value != null && value.Length > 1 && value[0] == '[' && value[value.Length - 1] == ']';
    }

    protected string CreateMemberKey(string value) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      return "[" + value + "]";
    }

    protected string CreateMemberKey(int value) {
      // The number is formatted through the converter service, so it matches how other values are
      // shown as text.
      var formattedValue = converterService.ConvertToString(value, null);
      return CreateMemberKey(formattedValue);
    }

    protected string ParseMemberKey(string value) {
      string key;
      if (!TryParseMemberKey(value, out key)) {
        throw new ArgumentException(TextFormatter.Format("Value {0} is not a valid member key value", value));
      }
      return key;
    }

    protected int ParseMemberKeyIndex(string value) {
      int index;
      if (!TryParseMemberKeyIndex(value, out index)) {
        throw new ArgumentException(TextFormatter.Format("Value {0} is not a valid member key value", value));
      }
      return index;
    }

    protected bool TryParseMemberKey(string value, out string key) {
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      if (IsValidMemberKey(value)) {
        // Strips only the outer brackets; inner brackets stay in the key, e.g. "[[a]]" gives
        // "[a]".
        key = value.Substring(1, value.Length - 2);
        return true;
      }
      key = null;
      return false;
    }

    protected bool TryParseMemberKeyIndex(string value, out int index) {
      index = 0;
      string str;
      // Uses invariant culture with NumberStyles.Integer, so "[-1]" and "[ 4 ]" parse and "[x]"
      // fails with index 0.
      return TryParseMemberKey(value, out str) && int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
    }

    /// <summary>
    /// Resolved when each service is constructed, so the converter service must already be
    /// registered.
    /// </summary>
    private ConverterService converterService = ServiceProvider.GetService<ConverterService>();
  }
}
