/*
 * An MSBuild task that uses the target framework moniker and platform identifier to pick a
 * platform, then prepares XamlSpy output for the build. For four platforms it rewrites each
 * application definition and page into OutputPath with XamlSpy attributes. For the two older
 * Silverlight variants it instead writes an App startup class from a template. Each run that
 * reaches the end also writes a service source file in the project's language. Results go back
 * through the Output properties, and any exception is logged by its root cause and makes Execute
 * return false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FirstFloor.XamlSpy.Services;
using FirstFloor.XamlSpy.Services.Config;
using FirstFloor.XamlSpy.Xaml;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace FirstFloor.XamlSpy{
    /// <summary>
    /// Processes project output assembly by including the XamlSpy service code.
    /// </summary>
    public class IncludeXamlSpy : Task {
        /// <summary>
        /// Set by InitializePlatform before anything else runs. The branch choice, the decorator
        /// settings and the service settings all read it.
        /// </summary>
        Platform platform;
        /// <summary>
        /// Stays null unless the moniker is Silverlight, WindowsPhone or WindowsPhoneApp
        /// (Silverlight) or WindowsPhone81 (WindowsStore). XamlDecorator switches its namespace
        /// prefix to "using:" when this is WindowsStore.
        /// </summary>
        Platform? subplatform;
        /// <summary>
        /// Gets or sets the application definition items.
        /// </summary>
        /// <value>The application definition items.</value>
        [Required]
        public ITaskItem[] ApplicationDefinitions { get; set; }

        /// <summary>
        /// Gets or sets the compile items.
        /// </summary>
        /// <value>The compile items.</value>
        [Required]
        public ITaskItem[] CompileItems { get; set; }

        /// <summary>
        /// Gets or sets the page items.
        /// </summary>
        /// <value>The page items.</value>
        [Required]
        public ITaskItem[] Pages { get; set; }

        /// <summary>
        /// Gets or sets the reference items.
        /// </summary>
        /// <value>The reference items.</value>
        [Required]
        public ITaskItem[] References { get; set; }

        /// <summary>
        /// Gets or sets the source code language.
        /// </summary>
        /// <value>The source code language.</value>
        [Required]
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the language source file extension.
        /// </summary>
        /// <value>The language source file extension.</value>
        [Required]
        public string LanguageSourceExtension { get; set; }

        /// <summary>
        /// Gets or sets the target framework.
        /// </summary>
        /// <value>The target framework.</value>
        [Required]
        public string TargetFrameworkMoniker { get; set; }

        /// <summary>
        /// Gets or sets the target platform.
        /// </summary>
        /// <value>The target platform.</value>
        [Required]
        public string TargetPlatformIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the output path.
        /// </summary>
        /// <value>The output path.</value>
        [Required]
        public string OutputPath { get; set; }

        /// <summary>
        /// Gets or sets the root namespace.
        /// </summary>
        /// <value>The root namespace.</value>
        [Required]
        public string RootNamespace { get; set; }

        /// <summary>
        /// Gets or sets the Startup Object.
        /// </summary>
        /// <value>The Startup Object.</value>
        public string StartupObject { get; set; }

        /// <summary>
        /// Gets or sets the processed application definition items.
        /// </summary>
        /// <value>The processed application definition items.</value>
        [Output]
        public ITaskItem[] ProcessedApplicationDefinitions { get; set; }

        /// <summary>
        /// Gets or sets the processed page items.
        /// </summary>
        /// <value>The processed page items.</value>
        [Output]
        public ITaskItem[] ProcessedPages { get; set; }

        /// <summary>
        /// Gets or sets the generated code files.
        /// </summary>
        /// <value>The generated code files.</value>
        [Output]
        public ITaskItem[] GeneratedCodeFiles { get; set; }

        /// <summary>
        /// Gets or sets the generated files.
        /// </summary>
        /// <value>The generated files.</value>
        [Output]
        public ITaskItem[] GeneratedFiles { get; set; }

        /// <summary>
        /// Gets or sets the startup object.
        /// </summary>
        /// <value>The startup object.</value>
        [Output]
        public string NewStartupObject { get; set; }

        /// <summary>
        /// Executes the task.
        /// </summary>
        /// <returns><value>true</value> if the task executes successfully; otherwise, <value>false</value>.</returns>
        public override bool Execute()
        {
            try {
                this.InitializePlatform();
                // CreateXamlDecoratorSettings reads General.GenerateXamlSourceCodeLineInfo from
                // this service, so it is loaded before any branch runs.
                ServiceProvider.GetService<ConfigService>().Load();
                List<ITaskItem> processedApplicationDefinitions = new List<ITaskItem>();
                List<ITaskItem> processedPages = new List<ITaskItem>();
                List<ITaskItem> generatedCodeFiles = new List<ITaskItem>();
                List<ITaskItem> generatedFiles = new List<ITaskItem>();

                // InitializePlatform can only yield six values, and this chain covers all of them,
                // so exactly one branch runs. Silverlight, WindowsStore, WindowsPhone and Wpf get
                // per-file decoration, while Silverlight5 and Silverlight4 get a generated startup
                // class instead.
                if (this.HasXamlRegisterServiceSupport()) {
                    XamlDecoratorSettings settings = this.CreateXamlDecoratorSettings();

                    // Empty item lists only warn; the task still continues and writes the service
                    // file.
                    if (ApplicationDefinitions.Length == 0 && Pages.Length == 0)
                        Log.LogWarning("No application definition or XAML pages detected.");

                    // Application definitions and pages go to separate output lists but share the
                    // generatedFiles list.
                    foreach (ITaskItem item in ApplicationDefinitions)
                        this.ProcessXamlFile(item, settings, processedApplicationDefinitions, generatedFiles);

                    foreach (ITaskItem item in Pages)
                        this.ProcessXamlFile(item, settings, processedPages, generatedFiles);
                    
                }else if (platform == Platform.Silverlight5){
                    this.ProcessSilverlightStartupObject(generatedCodeFiles, generatedFiles);
                }else if(platform == Platform.Silverlight4) {
                    this.ProcessSilverlight4StartupObject(generatedCodeFiles, generatedFiles);
                }

                // Runs on every platform after the branch, so GeneratedCodeFiles always holds at
                // least the XamlSpyService file when Execute succeeds.
                this.ProcessXamlSpyService(generatedCodeFiles, generatedFiles);

                this.ProcessedApplicationDefinitions = processedApplicationDefinitions.ToArray();
                this.ProcessedPages = processedPages.ToArray();
                this.GeneratedCodeFiles = generatedCodeFiles.ToArray();
                this.GeneratedFiles = generatedFiles.ToArray();
                return true;
            } catch(Exception ex) {
                // The Output properties are not assigned on this path. Returning false lets
                // MSBuild treat the task as failed.
                Log.LogErrorFromException(ex.GetRootCause());
                return false;
            }
        }

        private bool HasXamlRegisterServiceSupport() {
            return
                this.platform == Platform.Silverlight ||
                this.platform == Platform.WindowsStore ||
                this.platform == Platform.WindowsPhone ||
                this.platform == Platform.Wpf;
        }

        /// <summary>
        /// Comparisons are exact and case-sensitive, and the first match wins, so order matters.
        /// For example, ".NETFramework" with identifier ".NETCore" becomes WindowsStore before the
        /// Wpf check is reached. ".NETFramework,Version=v5.0" is not equal to ".NETFramework", so
        /// it falls through to Silverlight5. Any unmatched pair throws NotSupportedException.
        /// </summary>
        private void InitializePlatform() {
            if(this.TargetFrameworkMoniker == ".NETCore") {
                this.platform = Platform.Silverlight;
                return;
            }

            if(this.TargetFrameworkMoniker == "Silverlight" ||
               this.TargetFrameworkMoniker == "WindowsPhone" ||
               this.TargetFrameworkMoniker == "WindowsPhoneApp") {
                this.platform = Platform.WindowsPhone;
                this.subplatform = Platform.Silverlight;
                return;
            }
            if(this.TargetFrameworkMoniker == "WindowsPhone81") {
                this.platform = Platform.WindowsPhone;
                this.subplatform = Platform.WindowsStore;
                return;
            }

            if(this.TargetPlatformIdentifier == ".NETCore"){
                if(this.TargetFrameworkMoniker == ".NETFramework" ||
                    this.TargetFrameworkMoniker == ".NETPortable" ||
                    this.TargetFrameworkMoniker == ".NETPortableApp"){
                    this.platform = Platform.WindowsStore;
                    return;
                }
            }

            // This WindowsStore case leaves subplatform unset, unlike WindowsPhone81.
            if(this.TargetPlatformIdentifier == "WindowsPhoneApp" && this.TargetFrameworkMoniker == "Windows") {
                this.platform = Platform.WindowsStore;
                return;
            }

            if(this.TargetFrameworkMoniker == ".NETFramework" ||
               this.TargetFrameworkMoniker == ".NETStandard" ||
               this.TargetFrameworkMoniker == "UAP" ||
               this.TargetFrameworkMoniker == "UAP10.0" ||
               this.TargetFrameworkMoniker == "UAP10.1" ||
               this.TargetFrameworkMoniker == "MonoAndroid" ||
               this.TargetFrameworkMoniker == "Xamarin.iOS") {
                this.platform = Platform.Wpf;
                return;
            }

            if(this.TargetFrameworkMoniker == ".NETFramework,Version=v5.0") {
                this.platform = Platform.Silverlight5;
                return;
            }

            if(this.TargetFrameworkMoniker == "Mono+Silverlight,v4.0" ||
               this.TargetFrameworkMoniker == "Mono,Version=v2.1" ||
               this.TargetFrameworkMoniker == ".NETStandard4.0") {
                this.platform = Platform.Silverlight4;
                return;
            }

            throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "Target frameworks {0} and {1} are not supported.", this.TargetFrameworkMoniker, this.TargetPlatformIdentifier));
        }

        private XamlDecoratorSettings CreateXamlDecoratorSettings() {
            // The resolver is built from the reference item paths. The decorator's IsUIElement
            // uses it to choose which XAML elements receive attributes.
            XamlTypeResolver xamlResolver = XamlTypeResolver.Create(this.References.Select(r => r.ItemSpec).ToList());

            // SetService is always requested, and SetLineInfo is added only when the config flag
            // is on. In XamlDecorator the service attribute goes on the first UI element only,
            // while line info goes on every UI element.
            XamlMetadataOptions options = XamlMetadataOptions.SetService;
            if(ServiceProvider.GetService<ConfigService>().General.GenerateXamlSourceCodeLineInfo)
                options |= XamlMetadataOptions.SetLineInfo;

            XamlDecoratorSettings settings = new XamlDecoratorSettings {
                XamlSpyServiceSettings = XamlSpyServiceSettings.FromConfig(this.platform),
                XamlMetadataOptions = options,
                Platform = this.platform,
                Subplatform = this.subplatform,
                TypeResolver = xamlResolver,
            };
            return settings;
        }

        private void ProcessSilverlightStartupObject(List<ITaskItem> generatedCodeFiles, List<ITaskItem> generatedFiles) {
            // The match is on the exact ItemSpec "App.cs", so an App.cs inside a folder is not
            // found. A missing file only warns, no App file is generated, and NewStartupObject
            // stays unset.
            ITaskItem applicationCodeFileItem = CompileItems.FirstOrDefault(i => i.ItemSpec == "App.cs");
            if (applicationCodeFileItem == null) {
                Log.LogWarning("Project code file App.cs (Application partial class) not found.");
                return;
            }

            // Parse application code file.
            string applicationCodeSource = File.ReadAllText(applicationCodeFileItem.GetMetadata("FullPath"));
            // The text is parsed as C# whatever Language says.
            SyntaxNode applicationCodeRoot = CSharpSyntaxTree.ParseText(applicationCodeSource).GetRoot();

            // Gets Application.Startup event handler.
            MethodDeclarationSyntax eventHandler = applicationCodeRoot.DescendantNodes().OfType<MethodDeclarationSyntax>()
                .FirstOrDefault(m => m.ParameterList.Parameters.Any(p => p.Type.ToString() == "StartupEventArgs"));
            // The handler is the first method with any parameter whose type is written exactly as
            // "StartupEventArgs". A namespace-qualified type name would not match.
            if (eventHandler == null) {
                Log.LogWarning("Application.Startup event handler method not found.");
                return;
            }

            // Get using directives in application code.
            string usings = String.Join(Environment.NewLine, applicationCodeRoot.DescendantNodes().OfType<UsingDirectiveSyntax>().Select(n => n.ToString()));

            // Get actual code from Application.Startup event handler.
            string startupMethodBody = eventHandler.Body.ToString();

            // Generate a new startup object file.
            string template = StartupObjectCode.Silverlight5;

            XamlSpyServiceSettings settings = XamlSpyServiceSettings.FromConfig(this.platform);
            // The items are filled in this order: {0} usings, {1} root namespace, {2} address, {3}
            // port, {4} password, {5} handler body. Braces inside the copied body are passed as an
            // argument, so they are not read as format items.
            template = String.Format(
                CultureInfo.InvariantCulture,
                template,
                usings,
                this.RootNamespace,
                settings.Address,
                settings.Port,
                settings.Password,
                startupMethodBody);

            // This writes "App" plus the source extension, overwriting any earlier copy. With
            // RootNamespace "MyApp" the new startup object becomes "MyApp.App".
            this.GenerateCodeFile(template, "App", generatedCodeFiles, generatedFiles);

            // Set the new Startup Object.
            this.NewStartupObject = this.RootNamespace + ".App";
        }

        /// <summary>
        /// No application code is read here. Only four values, {0} to {3}, are formatted into the
        /// template, and NewStartupObject is left unset.
        /// </summary>
        private void ProcessSilverlight4StartupObject(List<ITaskItem> generatedCodeFiles, List<ITaskItem> generatedFiles) {
            string template = StartupObjectCode.Silverlight4;
            XamlSpyServiceSettings settings = XamlSpyServiceSettings.FromConfig(this.platform);

            template = String.Format(
                CultureInfo.InvariantCulture,
                template,
                this.RootNamespace,
                settings.Address,
                settings.Port,
                settings.Password);

            this.GenerateCodeFile(template, "App", generatedCodeFiles, generatedFiles);
        }

        private void ProcessXamlSpyService(List<ITaskItem> generatedCodeFiles, List<ITaskItem> generatedFiles) {
            string template;

            // Only the exact strings "C#" and "VB" are accepted; anything else throws, and Execute
            // then fails.
            if(this.Language == "C#") {
                template = ServiceCode.CSharp;
            }else if(this.Language == "VB") {
                template = ServiceCode.VisualBasic;
            }else {
                throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "{0} language is not supported.", this.Language));
            }

            this.GenerateCodeFile(template, "XamlSpyService", generatedCodeFiles, generatedFiles);
        }

        /// <summary>
        /// For example, fileName "App" with extension ".cs" becomes OutputPath\App.cs. The folder
        /// is created if needed and any existing file is overwritten. The same path goes into both
        /// lists, but only the code item carries Link metadata, set to the bare file name.
        /// </summary>
        private void GenerateCodeFile(string template, string fileName, List<ITaskItem> generatedCodeFiles, List<ITaskItem> generatedFiles) {
            string codeFileName = fileName + this.LanguageSourceExtension;
            string codeFilePath = Path.Combine(this.OutputPath, codeFileName);

            Directory.CreateDirectory(this.OutputPath);
            File.WriteAllText(codeFilePath, template);

            TaskItem item = new TaskItem(codeFilePath);
            item.SetMetadata("Link", codeFileName);
            generatedCodeFiles.Add(item);
            generatedFiles.Add(new TaskItem(codeFilePath));
        }

        /// <summary>
        /// The target path prefers the item's Link and falls back to ItemSpec. For example, Link
        /// empty and ItemSpec "Views\Main.xaml" gives OutputPath\Views\Main.xaml, and its subfolder
        /// is created first.
        /// </summary>
        private void ProcessXamlFile(ITaskItem item, XamlDecoratorSettings settings, List<ITaskItem> sourceFileItems, List<ITaskItem> generatedFileItems) {
            string sourcePath = item.GetMetadata("FullPath");
            string linkFilePath = item.GetMetadata("Link");

            if(String.IsNullOrEmpty(linkFilePath))
                linkFilePath = item.ItemSpec;

            string targetPath = Path.Combine(this.OutputPath, linkFilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
            Log.LogMessage(MessageImportance.High, "XamlSpy: Decorating {0}...", linkFilePath);

            // The timing only feeds the low-importance completion message.
            DateTime dt = DateTime.Now;
            try {
                XamlDecorator.DecorateFile(sourcePath, targetPath, settings);
                Log.LogMessage(MessageImportance.Low, "XamlSpy: Decorater completed in {0} ms.", (DateTime.Now - dt).TotalMilliseconds);
            } catch(Exception ex) {
                // A failed decoration is logged as a high-importance message, not a warning or
                // error. The source is then copied unchanged, so the build still gets a file at
                // the target path.
                Log.LogMessage(MessageImportance.High, "XamlSpy: Failed to decorate {0}. {1}", linkFilePath, ex.Message);
                File.Copy(sourcePath, targetPath, true);
            }

            TaskItem sourceItem = new TaskItem(targetPath);
            // All of the original item's metadata is carried over, then Link is overwritten with
            // the path used under OutputPath.
            item.CopyMetadataTo(sourceItem);
            sourceItem.SetMetadata("Link", linkFilePath);
            sourceFileItems.Add(sourceItem);

            // The generated list gets a plain item for the same target path, with no metadata.
            TaskItem generatedItem = new TaskItem(targetPath);
            generatedFileItems.Add(generatedItem);
        }

    }
}
