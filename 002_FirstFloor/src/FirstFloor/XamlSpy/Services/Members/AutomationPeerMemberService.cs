/*
 * Presents an automation peer's parameterless Get, Has and Is methods as extra read-only members,
 * named without their prefix, after the members the object base service already supplies.
 * GetDeclaredMemberDefinitions and GetMembers use the same name rule in TryGetMemberName, so every
 * listed name can be read back through TryGetValue. TryGetValue maps the name back to a method
 * with TryGetMethodFromMemberName.
 */
namespace FirstFloor.XamlSpy.Services.Members {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Windows.Automation.Peers;

  internal class AutomationPeerMemberService : ObjectMemberService {
    public override bool IsDynamic {
      get { return false; }
    }

    public override bool IsReadOnly {
      get { return true; }
    }

    public override IEnumerable<LocalMemberDefinition> GetDeclaredMemberDefinitions(LocalTypeDefinition typeDef) {
      if (typeDef == null) {
        throw new ArgumentNullException("typeDef");
      }
      // Base definitions come first, so the method-based members follow the ordinary ones.
      foreach (var def in base.GetDeclaredMemberDefinitions(typeDef)) {
        yield return def;
      }
      foreach (var member in typeDef.Type.GetDeclaredPublicInstanceMethods()) {
        string name;
        if (TryGetMemberName(member, out name)) {
          // The member's type is the method's return type, e.g. a bool for an Is method.
          yield return LocalMemberDefinition.CreateMemberDefinition(name, member.ReturnType.GetTypeDefinition(), typeDef);
        }
      }
    }

    public override bool TryGetValue(object o, string name, out object value) {
      if (base.TryGetValue(o, name, out value)) {
        return true;
      }
      MethodInfo method;
      // Reached only when the base service has no member of this name.
      if (TryGetMethodFromMemberName(o.Cast<AutomationPeer>().GetType(), name, out method)) {
        // Unlike GetMembers, an exception thrown by the method is not caught here, and reflection
        // wraps it.
        value = method.Invoke(o, null);
        return true;
      }
      value = null;
      return false;
    }

    public override IEnumerable<LocalMember> GetMembers(object o, bool includeAttached) {
      foreach (var member in base.GetMembers(o, includeAttached)) {
        yield return member;
      }
      var type = o.Cast<AutomationPeer>().GetType();
      foreach (var member in type.GetDeclaredPublicInstanceMethods()) {
        string name;
        if (TryGetMemberName(member, out name)) {
          object memberValue = null;
          try {
            memberValue = member.Invoke(o, null);
          }
          catch (Exception ex) {
            // A failing method still appears, with the exception as its value, so one faulty
            // method does not stop the listing.
            memberValue = ex;
          }
          yield return new LocalMember {
            MemberName = name,
            Value = memberValue
          };
        }
      }
    }

    private static bool TryGetMethodFromMemberName(Type type, string memberName, out MethodInfo method) {
      method = null;
      // Prefixes are tried in this order, and the search stops at the first method found, e.g.
      // "Name" finds GetName before any HasName.
      foreach (var prefix in new[] { "Get", "Has", "Is" }) {
        method = type.GetPublicInstanceMethod(prefix + memberName, false);
        if (method != null) {
          break;
        }
      }
      if (method == null || method.GetParameters().Any()) {
        return false;
      }
      return true;
    }

    private static bool TryGetMemberName(MethodInfo method, out string memberName) {
      memberName = null;
      if (!method.GetParameters().Any()) {
        // "Is" is tested first and strips two characters; Get and Has strip three, e.g. IsEnabled
        // becomes "Enabled" and HasKeyboardFocus becomes "KeyboardFocus".
        if (method.Name.StartsWith("Is")) {
          memberName = method.Name.Substring(2);
        }
        else if (method.Name.StartsWith("Get") || method.Name.StartsWith("Has")) {
          memberName = method.Name.Substring(3);
        }
      }
      return memberName != null;
    }
  }
}
