/*
 * Markup extension names as they appear after the opening brace. Type keeps its x: prefix, while
 * the resource lookups are unprefixed.
 */
using System;

namespace FirstFloor.XamlSpy.Xaml {
    public static class KnownMarkupExtensionTypes {
        public const string StaticResource = "StaticResource";
        public const string DynamicResource = "DynamicResource";
        public const string ThemeResource = "ThemeResource";
        public const string Type = "x:Type";

    }
}
