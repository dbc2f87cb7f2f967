/*
 * Gives a service a write-once name: null is rejected and any second assignment throws
 * InvalidOperationException.
 */
using System;

namespace FirstFloor.XamlSpy.Services
{
    public class NamedService : INamedService
    {
        string name;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                if (name != null)
                    throw new InvalidOperationException();

                name = value;
            }
        }
    }
}
