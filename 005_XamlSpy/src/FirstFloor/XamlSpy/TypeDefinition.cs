/*
 * Wraps a type description received from a remote app and fetches related data through the app's
 * ObjectServiceProxy only when first asked. The base type, the declared members and the full
 * member list are each fetched once and then kept in fields, so later reads skip the proxy call.
 * The plain properties read straight from the model.
 */
namespace FirstFloor.XamlSpy
{
    using FirstFloor.XamlSpy.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class TypeDefinition
    {
        /// <summary>
        /// Source of every plain property below; its BaseTypeIds drive the base type lookup.
        /// </summary>
        private _TypeDefinition _model;
        private TypeDefinition _baseTypeDef;
        private MemberDefinitionCollection _membersDef;
        private Dictionary<string, MemberDefinition> _membersDefByName;
        private MemberDefinitionCollection _memberDef;
        private Dictionary<string, MemberDefinition> _memberDefByName;
        private RemoteApp _app;

        internal TypeDefinition(RemoteApp app, _TypeDefinition model)
        {
            this.SetApp(app);
            _model = model;
        }

        public RemoteApp App
        {
            get { return _app; }
        }
        private void SetApp(RemoteApp value)
        {
            _app = value;
        }

        public TypeDefinition BaseTypeDefinition
        {
            get
            {
                // Fetched once: the first entry of BaseTypeIds is taken as the direct base. A type
                // without base ids keeps returning null, and that null ends the walk in
                // GetBaseTypeDefinitions.
                if (_baseTypeDef == null && ArrayHelper.HasItems(_model.BaseTypeIds))
                {
                    var proxy = this.App.GetAppService<ObjectServiceProxy>();
                    _baseTypeDef = proxy.GetTypeDefinition(_model.BaseTypeIds.First());
                }
                return _baseTypeDef;
            }
        }

        public int Id
        {
            get { return _model.Id; }
        }

        public string Name
        {
            get { return _model.Name; }
        }

        public string Namespace
        {
            get { return _model.Namespace; }
        }

        public string FullName
        {
            // Example: Namespace "System.Windows.Controls" and Name "Button" give
            // "System.Windows.Controls:Button", the exact form IsOfType compares against.
            get { return this.Namespace + ":" + this.Name; }
        }

        public string AssemblyFullName
        {
            get { return _model.AssemblyFullName; }
        }

        public bool IsDynamic
        {
            // Each flag test masks Features with one TypeDefinitionFeatures bit, and any nonzero
            // result counts as set.
            get { return (_model.Features & TypeDefinitionFeatures.IsDynamic) > 0; }
        }

        public bool IsNullable
        {
            get { return (_model.Features & TypeDefinitionFeatures.IsNullable) > 0; }
        }

        public bool IsPrimitive
        {
            get { return (_model.Features & TypeDefinitionFeatures.IsPrimitive) > 0; }
        }

        public bool IsVisual
        {
            get { return (_model.Features & TypeDefinitionFeatures.IsVisual) > 0; }
        }

        public string[] StandardValues
        {
            get { return _model.StandardValues; }
        }

        public bool StandardValuesExclusive
        {
            get { return _model.StandardValuesExclusive; }
        }

        /// <summary>
        /// Declared members come from GetTypeMembers and the full list from GetInheritedMembers, so
        /// each is cached in its own pair of fields.
        /// </summary>
        public async Task<MemberDefinitionCollection> GetDeclaredMemberDefinitionsAsync()
        {
            await this.DeclaredMemberDefinitionsCallAsync();
            return _membersDef;
        }

        public async Task<MemberDefinitionCollection> GetMemberDefinitionsAsync()
        {
            await this.MemberDefinitionsCallAsync();
            return _memberDef;
        }

        internal async Task<Dictionary<string, MemberDefinition>> GetMembersByNameAsync()
        {
            await this.MemberDefinitionsCallAsync();
            return _memberDefByName;
        }

        private async Task DeclaredMemberDefinitionsCallAsync()
        {
            if (_membersDef == null)
            {
                var proxy = this.App.GetAppService<ObjectServiceProxy>();
                _membersDef = await proxy.GetTypeMembers(this);
                // ToDictionary throws ArgumentException if two declared members share a
                // MemberName.
                _membersDefByName = _membersDef.ToDictionary(m => m.MemberName);
            }
        }

        private async Task MemberDefinitionsCallAsync()
        {
            if (_memberDef == null)
            {
                var proxy = this.App.GetAppService<ObjectServiceProxy>();
                _memberDef = await proxy.GetInheritedMembers(this);
                _memberDefByName = new Dictionary<string, MemberDefinition>();
                // The full list can repeat a name, so only the first item with each MemberName
                // enters the lookup. If two items are named "Width", GetMembersByNameAsync returns
                // the earlier one, while _memberDef still holds both.
                foreach (var item in _memberDef)
                {
                    if (!_memberDefByName.ContainsKey(item.MemberName))
                    {
                        _memberDefByName[item.MemberName] = item;
                    }
                }
            }
        }

        public override string ToString()
        {
            return _model.ToString();
        }
    }
}
