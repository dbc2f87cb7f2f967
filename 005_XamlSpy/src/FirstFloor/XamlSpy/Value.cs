/*
 * Base for remote values: it keeps a model and its app, looks up the type from the model's TypeId
 * on first request, and takes equality from the model.
 */
namespace FirstFloor.XamlSpy
{
    using FirstFloor.XamlSpy.Services;
    using System;

    public abstract class Value
    {
        private _Value _model;
        private TypeDefinition _typeDef;
        private RemoteApp _app;

        internal Value(RemoteApp app, _Value model)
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

        public virtual TypeDefinition TypeDefinition
        {
            get
            {
                // Cached after the first lookup; subclasses may override this getter.
                if (_typeDef == null)
                {
                    var proxy = this.App.GetAppService<ObjectServiceProxy>();
                    _typeDef = proxy.GetTypeDefinition(_model.TypeId);
                }
                return _typeDef;
            }
        }

        public override bool Equals(object obj)
        {
            var val = obj as Value;
            // Two Value objects, even of different subclasses, are equal when their models are
            // equal. GetHashCode uses the same model, so hashing agrees with Equals.
            return val != null && _model.Equals(val._model);
        }

        public override int GetHashCode()
        {
            return _model.GetHashCode();
        }
    }
}
