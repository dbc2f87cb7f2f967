namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// A value of a remote member that travels in its text form, such as a number or a colour.
    /// </summary>
    public class PrimitiveValue : Value
    {
        private _PrimitiveValue model;

        internal PrimitiveValue(RemoteApp app, _PrimitiveValue model)
            : base(app, model)
        {
            this.model = model;
        }

        /// <summary>
        /// Gets the value in its text form.
        /// </summary>
        public string Value
        {
            get { return this.model.Value; }
        }

        public override string ToString()
        {
            return this.model.Value;
        }
    }
}
