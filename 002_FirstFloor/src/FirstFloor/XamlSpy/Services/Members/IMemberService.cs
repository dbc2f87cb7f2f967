using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Services.Members
{
    /// <summary>
    /// Reads and writes the members of objects of the types it serves.
    /// </summary>
    public interface IMemberService
    {
        bool IsDynamic { get; }
        bool IsReadOnly { get; }
        IEnumerable<LocalMemberDefinition> GetDeclaredMemberDefinitions(LocalTypeDefinition typeDef);
        bool TryGetValue(object o, string name, out object value);
        void SetValue(object o, string name, object value);
        void ClearValue(object o, string name);
        IEnumerable<LocalMember> GetMembers(object o, bool includeAttached);
        void Remove(object o, string name);
        bool IsValidMemberKey(string value);
    }
}
