using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// The definition of a member of a remote type, as the app describes it. The declaring and
    /// member types must have been loaded (ObjectServiceProxy loads them first).
    /// </summary>
    public class RemoteObjectMemberDefinition : MemberDefinition
    {
        internal RemoteObjectMemberDefinition(RemoteApp app, _MemberDefinition definition)
        {
            var proxy = app.GetAppService<ObjectServiceProxy>();
            this.MemberName = definition.MemberName;
            this.DisplayName = definition.DisplayName;
            this.Category = definition.Category;
            this.Description = definition.Description;
            this.IsReadOnly = definition.IsReadOnly;
            this.IsAttached = definition.IsAttached;
            this.DefaultValue = definition.DefaultValue != null ? new PrimitiveValue(app, definition.DefaultValue) : null;
            this.MemberTypeDefinition = proxy.GetTypeDefinition(definition.MemberTypeId);
            this.DeclaringTypeDefinition = proxy.GetTypeDefinition(definition.DeclaringTypeId);
        }

        /// <summary>
        /// Gets a value indicating whether the member is an attached property.
        /// </summary>
        public bool IsAttached { get; private set; }
    }
}
