/*
 * Bit flags combined with OR; each value is a distinct power of two, and None is zero.
 */
using System;

namespace FirstFloor.XamlSpy {
    [Flags]
    public enum ClientCapabilities {
        None = 0,
        Package = 1,
        Storage = 2,
        Resources = 4,
        Performance = 8,
        Sensors = 16,
        Automation = 32,
        UserInterface = 64,
    }
}
