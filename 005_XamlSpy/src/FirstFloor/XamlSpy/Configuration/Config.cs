/*
 * Persists application settings as an XML file in the per-user data folder. Load builds a Config
 * and calls Reload, which clears all eight cached section objects and then rebuilds each one whose
 * element exists in the file. TrySave writes every section back. The section properties create
 * default objects lazily, so a missing file, a missing element or a parse failure leaves that
 * section at its constructor defaults. Loaded fires at the end of each Reload and Saved after each
 * successful write, and the service password goes into the file only in encrypted form.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using FirstFloor.XamlSpy.IO;
using NLog;

namespace FirstFloor.XamlSpy.Configuration
{
    public class Config
    {
        /// <summary>
        /// Resolved once, when the class is first used, by combining the folder from
        /// IOUtility.GetAppDataFolder(null) with config.xml.
        /// </summary>
        internal static readonly string ConfigFile = Path.Combine(IOUtility.GetAppDataFolder(null), "config.xml");
        private static Logger _logger = LogManager.GetLogger("Config");
        /// <summary>
        /// Private, so instances come only from Load, which makes sure Reload has run before any
        /// setting is read.
        /// </summary>
        private Config() { }

        public event EventHandler Loaded;
        public event EventHandler Saved;

        /// <summary>
        /// Both helpers pass null through unchanged, so an absent password never reaches Crypto.
        /// Encrypt is called in TrySave and Reload, and Decrypt only in Reload.
        /// </summary>
        private static string Decrypt(string content)
        {
            return content == null ? null : Crypto.Decrypt(content);
        }

        private static string Encrypt(string content)
        {
            return content == null ? null : Crypto.Encrypt(content);
        }

        void OnLoaded()
        {
            if (Loaded != null)
            {
                Loaded(this, EventArgs.Empty);
            }
        }

        void OnSaved()
        {
            if (Saved != null)
            {
                Saved(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The returned object can be used even when the file is missing or cannot be parsed,
        /// because Reload catches load errors and the getters supply defaults.
        /// </summary>
        public static Config Load()
        {
            var config = new Config();
            config.Reload();
            return config;
        }

        /// <summary>
        /// Returns true and raises Saved only after xml.Save succeeds. On failure it logs, hands
        /// the exception back through error and returns false without raising Saved.
        /// </summary>
        public bool TrySave(out Exception error)
        {
            error = null;

            _logger.Debug(CultureInfo.InvariantCulture, @"Saving config file '{0}'", ConfigFile);
            // Encryption runs before the try block, so an exception thrown here reaches the caller
            // rather than being reported through error.
            var encryptedServicePassword = Encrypt(Service.Password);
            try
            {
                // Reading each section getter here creates any section that is still null with its
                // defaults, so the file always contains all eight elements. XElement ignores null
                // content, which is how optional attributes such as the tool paths,
                // preferredNonLocalAddress, targetDevice and password are left out. The unguarded
                // string attributes (homePageUrl, buildConfiguration, address, theme) must be
                // non-null, because XAttribute throws on a null value and the save then fails.
                var xml = new XDocument(
                    new XElement("config",
                        new XElement("browser",
                            new XAttribute("homePageUrl", Browser.HomePageUrl),
                            new XAttribute("rewriteEntrypoint", Browser.RewriteEntrypoint)),
                        new XElement("decompiler",
                            Decompiler.DotPeekPath == null ? null : new XAttribute("dotPeekPath", Decompiler.DotPeekPath),
                            Decompiler.ILSpyPath == null ? null : new XAttribute("ilSpyPath", Decompiler.ILSpyPath),
                            Decompiler.JustDecompilePath == null ? null : new XAttribute("justDecompilePath", Decompiler.JustDecompilePath),
                            Decompiler.ReflectorPath == null ? null : new XAttribute("reflectorPath", Decompiler.ReflectorPath)),
                        new XElement("explorer",
                            new XAttribute("autoCollapseAll", Explorer.AutoCollapseAll.ToXmlString()),
                            new XAttribute("autoGotoSource", Explorer.AutoGotoSource.ToXmlString()),
                            new XAttribute("autoSelectTemplatedParent", Explorer.AutoSelectTemplatedParent.ToXmlString()),
                            new XAttribute("showAllApps", Explorer.ShowAllApps.ToXmlString()),
                            new XAttribute("showNoAppsMessage", Explorer.ShowNoAppsMessage.ToXmlString())),
                        new XElement("general",
                            new XAttribute("checkForUpdates", General.CheckForUpdates.ToXmlString()),
                            new XAttribute("buildConfiguration", General.BuildConfiguration),
                            new XAttribute("generateXamlSourceCodeLineInfo", General.GenerateXamlSourceCodeLineInfo.ToXmlString()),
                            new XAttribute("renderCuesInPopup", General.RenderCuesInPopup.ToXmlString())),
                        new XElement("highlight",
                            new XAttribute("animate", Highlight.Animate.ToXmlString()),
                            new XAttribute("borderThickness", Highlight.BorderThickness.ToXmlString()),
                            new XAttribute("color", Highlight.Color.ToXmlString()),
                            new XAttribute("fill", Highlight.Fill.ToXmlString()),
                            new XAttribute("tooltip", Highlight.Tooltip.ToXmlString())),
                        new XElement("phone", Phone.TargetDevice == null ? null : new XAttribute("targetDevice", Phone.TargetDevice)),
                        new XElement("service",
                            new XAttribute("address", Service.Address),
                            Service.PreferredNonLocalAddress == null ? null : new XAttribute("preferredNonLocalAddress", Service.PreferredNonLocalAddress),
                            new XAttribute("port", Service.Port.ToXmlString()),
                            encryptedServicePassword == null ? null : new XAttribute("password", encryptedServicePassword),
                            new XAttribute("policyServer", Service.EnablePolicyServer.ToXmlString()),
                            new XAttribute("allowRemoteConnections", Service.AllowRemoteConnections.ToXmlString())),
                        new XElement("mui", 
                            new XAttribute("accentColor", Mui.AccentColor.ToXmlString()),
                            new XAttribute("theme", Mui.Theme),
                            new XAttribute("useSmallFont", Mui.UseSmallFont.ToXmlString())))
                );
                // Creates the file, or overwrites an existing one, at ConfigFile.
                xml.Save(ConfigFile);
            }
            catch (Exception e)
            {
                _logger.Error(@"Error saving config file", e);
                error = e;
                return false;
            }

            OnSaved();

            _logger.Debug(@"Config file saved");
            return true;
        }

        public void Reload()
        {
            // Resetting first means a section absent from the file reverts to defaults instead of
            // keeping values from an earlier load on the same instance.
            _general = null;
            _highlight = null;
            _service = null;
            _mui = null;
            _browser = null;
            _phone = null;
            _decompiler = null;
            _explorer = null;

            // When the file is missing, nothing is read and every section stays null until first
            // accessed, so defaults are used.
            if (File.Exists(ConfigFile))
            {
                // Any exception is logged and swallowed. Sections parsed before the failure, in
                // the order below, keep their loaded values and the rest fall back to defaults.
                try
                {
                    // XDocument.Load throws on malformed XML, which the catch below handles.
                    var xml = XDocument.Load(ConfigFile);

                    // Each section is built from a fresh default object whose current values serve
                    // as fallbacks, so an attribute missing from the file keeps that section's
                    // constructor default.
                    var browserElement = xml.Root.Element("browser");
                    if (browserElement != null)
                    {
                        var browser = new BrowserElement();
                        browser.HomePageUrl = browserElement.AttributeValue("homePageUrl", browser.HomePageUrl);
                        browser.RewriteEntrypoint = browserElement.AttributeValue("rewriteEntrypoint", browser.RewriteEntrypoint);

                        // redirect the old start page to the current one
                        if (browser.HomePageUrl == BrowserElement.SilverlightSpyStartPage)
                        {
                            browser.HomePageUrl = BrowserElement.XamlSpyStartPage;
                        }

                        _browser = browser;
                    }

                    var decompilerElement = xml.Root.Element("decompiler");
                    if (decompilerElement != null)
                    {
                        var decompiler = new DecompilerElement();
                        // The path properties have no constructor default, so a null typed as
                        // string is the fallback.
                        decompiler.DotPeekPath = decompilerElement.AttributeValue("dotPeekPath", (string)null);
                        decompiler.ILSpyPath = decompilerElement.AttributeValue("ilSpyPath", (string)null);
                        decompiler.JustDecompilePath = decompilerElement.AttributeValue("justDecompilePath", (string)null);
                        decompiler.ReflectorPath = decompilerElement.AttributeValue("reflectorPath", (string)null);
                        _decompiler = decompiler;
                    }

                    var explorerElement = xml.Root.Element("explorer");
                    if (explorerElement != null)
                    {
                        var explorer = new ExplorerElement();
                        explorer.AutoCollapseAll = explorerElement.AttributeValue("autoCollapseAll", explorer.AutoCollapseAll);
                        explorer.AutoGotoSource = explorerElement.AttributeValue("autoGotoSource", explorer.AutoGotoSource);
                        explorer.AutoSelectTemplatedParent = explorerElement.AttributeValue("autoSelectTemplatedParent", explorer.AutoSelectTemplatedParent);
                        explorer.ShowAllApps = explorerElement.AttributeValue("showAllApps", explorer.ShowAllApps);
                        explorer.ShowNoAppsMessage = explorerElement.AttributeValue("showNoAppsMessage", explorer.ShowNoAppsMessage);
                        _explorer = explorer;
                    }

                    var generalElement = xml.Root.Element("general");
                    if (generalElement != null)
                    {
                        var general = new GeneralElement();
                        general.CheckForUpdates = generalElement.AttributeValue("checkForUpdates", general.CheckForUpdates);
                        general.BuildConfiguration = generalElement.AttributeValue("buildConfiguration", general.BuildConfiguration);
                        general.GenerateXamlSourceCodeLineInfo = generalElement.AttributeValue("generateXamlSourceCodeLineInfo", general.GenerateXamlSourceCodeLineInfo);
                        general.RenderCuesInPopup = generalElement.AttributeValue("renderCuesInPopup", general.RenderCuesInPopup);
                        _general = general;
                    }

                    var highlightElement = xml.Root.Element("highlight");
                    if (highlightElement != null)
                    {
                        var highlight = new HighlightElement();
                        highlight.Animate = highlightElement.AttributeValue("animate", highlight.Animate);
                        // Non-boolean values such as the border thickness and the colour are read
                        // through the same AttributeValue call, and TrySave writes them back with
                        // ToXmlString.
                        highlight.BorderThickness = highlightElement.AttributeValue("borderThickness", highlight.BorderThickness);
                        highlight.Color = highlightElement.AttributeValue("color", highlight.Color);
                        highlight.Fill = highlightElement.AttributeValue("fill", highlight.Fill);
                        highlight.Tooltip = highlightElement.AttributeValue("tooltip", highlight.Tooltip);
                        _highlight = highlight;
                    }

                    var muiElement = xml.Root.Element("mui");
                    if (muiElement != null)
                    {
                        var mui = new MuiElement();
                        mui.AccentColor = muiElement.AttributeValue("accentColor", mui.AccentColor);
                        mui.Theme = muiElement.AttributeValue("theme", mui.Theme);
                        mui.UseSmallFont = muiElement.AttributeValue("useSmallFont", mui.UseSmallFont);
                        _mui = mui;
                    }

                    var phoneElement = xml.Root.Element("phone");
                    if (phoneElement != null)
                    {
                        var phone = new PhoneElement();
                        phone.TargetDevice = phoneElement.AttributeValue("targetDevice", (string)null);
                        _phone = phone;
                    }

                    var serviceElement = xml.Root.Element("service");
                    if (serviceElement != null)
                    {
                        var service = new ServiceElement();
                        service.Address = serviceElement.AttributeValue("address", service.Address);
                        service.PreferredNonLocalAddress = serviceElement.AttributeValue("preferredNonLocalAddress", service.PreferredNonLocalAddress);
                        service.Port = serviceElement.AttributeValue("port", service.Port);
                        // The fallback is the new element's random default password run through
                        // Encrypt, so one Decrypt call handles both a stored value and a missing
                        // attribute.
                        service.Password = Decrypt(serviceElement.AttributeValue("password", Encrypt(service.Password)));
                        service.EnablePolicyServer = serviceElement.AttributeValue("policyServer", service.EnablePolicyServer);
                        service.AllowRemoteConnections = serviceElement.AttributeValue("allowRemoteConnections", service.AllowRemoteConnections);
                        _service = service;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(@"Error loading config file", e);
                }

                _logger.Debug(@"Config file loaded");
            }
            else
            {
                _logger.Info(CultureInfo.InvariantCulture, @"Config file '{0}' not found, default config will be used and saved on exit", ConfigFile);
            }

            // Raised on every path, including a missing file or a load error, after the sections
            // have been reset.
            OnLoaded();
        }

        /// <summary>
        /// Each section property follows the same pattern. The backing field is null after Reload
        /// when the file lacked that element, and the first read creates and caches a default
        /// object. So the properties never return null, and changes are made on the cached instance
        /// that TrySave writes.
        /// </summary>
        BrowserElement _browser;
        public BrowserElement Browser
        {
            get
            {
                if (_browser == null)
                {
                    _browser = new BrowserElement();
                }

                return _browser;
            }
        }

        DecompilerElement _decompiler;
        public DecompilerElement Decompiler
        {
            get
            {
                if (_decompiler == null)
                {
                    _decompiler = new DecompilerElement();
                }

                return _decompiler;
            }
        }

        ExplorerElement _explorer;
        public ExplorerElement Explorer
        {
            get
            {
                if (_explorer == null)
                {
                    _explorer = new ExplorerElement();
                }

                return _explorer;
            }
        }

        GeneralElement _general;
        public GeneralElement General
        {
            get
            {
                if (_general == null)
                {
                    _general = new GeneralElement();
                }

                return _general;
            }
        }

        HighlightElement _highlight;
        public HighlightElement Highlight
        {
            get
            {
                if (_highlight == null)
                {
                    _highlight = new HighlightElement();
                }

                return _highlight;
            }
        }

        MuiElement _mui;
        public MuiElement Mui
        {
            get
            {
                if (_mui == null)
                {
                    _mui = new MuiElement();
                }

                return _mui;
            }
        }

        PhoneElement _phone;
        public PhoneElement Phone
        {
            get
            {
                if (_phone == null)
                {
                    _phone = new PhoneElement();
                }

                return _phone;
            }
        }

        ServiceElement _service;
        public ServiceElement Service
        {
            get
            {
                if (_service == null)
                {
                    _service = new ServiceElement();
                }

                return _service;
            }
        }
    }
}
