/*
 * Bridges member services and their serialized form. GetSerializedMembers lists an object's
 * members and turns each into a _Member, dropping null and default values unless asked for them.
 * SetSerializedValue goes the other way: it finds the member's type, then either applies the text
 * through an ObjectBuilder or converts it and passes it to the service's SetValue. Values that
 * cannot be sent as primitives travel as object references whose identifier carries the member
 * path.
 */
namespace FirstFloor.XamlSpy.Services.Members {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using FirstFloor.XamlSpy.Converters;

  internal static class MemberServiceExtensions {
    public static IEnumerable<_Member> GetSerializedMembers(this IMemberService service, _ObjectIdentifier id, object o, bool includeAttached, bool includeDefault = false) {
      if (service == null) {
        throw new ArgumentNullException("service");
      }
      if (id == null) {
        throw new ArgumentNullException("id");
      }
      if (o == null) {
        throw new ArgumentNullException("o");
      }
      foreach (var member in service.GetMembers(o, includeAttached)) {
        // A null value with no default to compare against has nothing to show, so it is skipped.
        if (!includeDefault && member.Value == null && member.DefaultValueSerialized == null) {
          continue;
        }
        var m = member.Serialize(id);
        // ignore values equal to default value
        if (!includeDefault && member.DefaultValueSerialized != null) {
          var v = m.Value as _PrimitiveValue;
          // Only primitive values are compared, by type id and by == on their values; a
          // default-valued object reference is still sent.
          if (v != null && v.TypeId == member.DefaultValueSerialized.TypeId && v.Value == member.DefaultValueSerialized.Value) {
            continue;
          }
        }
        yield return m;
      }
    }

    public static void SetSerializedValue(this IMemberService service, object o, string memberName, string value) {
      if (service == null) {
        throw new ArgumentNullException("service");
      }
      if (o == null) {
        throw new ArgumentNullException("o");
      }
      if (memberName == null) {
        throw new ArgumentNullException("memberName");
      }
      // try resolve runtime member property type
      var type = GetMemberTypeDef(service, o, memberName);
      // set object member value
      if (service is ObjectMemberService) {
        IConverter converter;
        // For object members, text that is one of the converter's standard values is converted
        // directly; any other text, or a type with no converter or no standard values, goes
        // through the ObjectBuilder.
        if (!ServiceProvider.GetService<ConverterService>().TryGetConverter(type.Type, out converter) || converter.StandardValues == null || !converter.StandardValues.Contains(value)) {
          var object_ = new ObjectBuilder(o.GetType());
          object_.SetValue(memberName, value);
          // The builder applies the text to the live object and the method returns, so the
          // service's SetValue is not called.
          object_.ApplyTo(o);
          return;
        }
      }
      var objectValue = Deserialize(value, type);
      service.SetValue(o, memberName, objectValue);
    }

    /// <summary>
    /// Serializes a member of the object with the given id: a value with a text form travels as
    /// that text, an exception as its root cause, any other object as a reference by member path.
    /// </summary>
    public static _Member Serialize(this LocalMember member, _ObjectIdentifier id) {
      // The member name is appended to the identifier's path, so an object-valued member can later
      // be found again from its parent.
      return new _Member {
        MemberName = member.MemberName,
        Value = SerializeValue(member.Value, id.AddToMemberPath(member.MemberName))
      };
    }

    private static _Value SerializeValue(object value, _ObjectIdentifier id) {
      if (value == null) {
        return null;
      }
      var exception = value as Exception;
      if (exception != null) {
        // Only the innermost exception is sent, so wrapper exceptions such as reflection's
        // invocation wrapper are dropped.
        return exception.GetRootCause().Serialize();
      }
      _PrimitiveValue primitive;
      if (ServiceProvider.GetService<ConverterService>().TryConvertToPrimitiveValue(value, out primitive)) {
        return primitive;
      }
      var typeDef = value.GetTypeDefinition();
      return new _Object { Id = id, TypeId = typeDef.Id, DisplayName = typeDef.Name };
    }

    private static LocalTypeDefinition GetMemberTypeDef(IMemberService service, object o, string memberName) {
      LocalTypeDefinition type = null;
      var typeDef = o.GetTypeDefinition();
      // A bracketed key on a dynamic service has no declared member, so the object's underlying
      // type definition supplies the type; e.g. "[Color]" on a dictionary.
      if (service.IsDynamic && service.IsValidMemberKey(memberName)) {
        // dynamic member, use underlying type
        type = typeDef.UnderlyingTypeDefinition;
      }
      else {
        var member = typeDef.GetDefinedOrAttachedMemberDefinition(memberName, false);
        if (member != null) {
          type = member.MemberTypeDefinition;
        }
      }
      if (type == null) {
        throw new NotSupportedException(TextFormatter.Format("Could not determine type of member {0}", memberName));
      }
      return type;
    }

    private static object Deserialize(string value, LocalTypeDefinition typeDef) {
      if (value == null) {
        // A null text stays null without going through the converter.
        return null;
      }
      return ServiceProvider.GetService<ConverterService>().ConvertFromString(value, typeDef, null);
    }
  }
}
