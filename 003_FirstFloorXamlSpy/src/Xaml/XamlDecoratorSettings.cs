using FirstFloor.XamlSpy.Services.Config;

namespace FirstFloor.XamlSpy.Xaml {
    /// <summary>
    /// Xaml Decorator settings.
    /// </summary>
    public class XamlDecoratorSettings {

        /// <summary>
        /// Gets or sets the XamlSpy service settings.
        /// </summary>
        /// <value>The XamlSpy service settings.</value>
        public XamlSpyServiceSettings XamlSpyServiceSettings { get; set; }

        /// <summary>
        /// Gets or sets the XAML decorator metadata options.
        /// </summary>
        /// <value>The xaml metadata options.</value>
        public XamlMetadataOptions XamlMetadataOptions { get; set; }

        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        /// <value>The platform.</value>
        public Platform Platform { get; set; }

        /// <summary>
        /// Gets or sets the subplatform.
        /// </summary>
        /// <value>The subplatform.</value>
        public Platform? Subplatform { get; set; }

        /// <summary>
        /// Gets or sets the type information resolver.
        /// </summary>
        /// <value>The xaml resolver to use.</value>
        public XamlTypeResolver TypeResolver { get; set; }

        /// <summary>
        /// Gets or sets the settings that the four-argument Decorate takes its options from.
        /// </summary>
        public ConfigService Config { get; set; }

        /// <summary>
        /// Gets or sets the project's target platform identifier.
        /// </summary>
        public string PlatformIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the solution path.
        /// </summary>
        public string SolutionPath { get; set; }
    }
}
