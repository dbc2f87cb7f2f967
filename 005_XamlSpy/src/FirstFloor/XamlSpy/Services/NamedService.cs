/*
 * A service whose Name can be set only once. Assigning null throws ArgumentNullException, and any
 * assignment after a name is already set throws InvalidOperationException, so the first name given
 * stays fixed.
 */
using System;
namespace FirstFloor.XamlSpy.Services
{
    public class NamedService : INamedService, IService
    {
        public NamedService()
        {
        }

        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (_name != null)
                {
                    throw new InvalidOperationException();
                }
                _name = value;
            }
        }
    }
}
