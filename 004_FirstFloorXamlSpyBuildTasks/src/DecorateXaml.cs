/*
 * An MSBuild task that writes each XAML application definition and page into the output folder
 * after passing it through XamlDecorator, and also writes one generated type-resolver source file.
 * Execute parses the platform, builds a type resolver from the reference assemblies and loads the
 * config. It then decorates application definitions, then pages, and finally writes the code file.
 * Every written file keeps its input metadata and gets a relative Link. Any exception that escapes
 * is logged as a build error and makes the task return false.
 */
using FirstFloor.XamlSpy.Services.Config;
using FirstFloor.XamlSpy.Text;
using FirstFloor.XamlSpy.Xaml;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FirstFloor.XamlSpy.Build.Tasks {
    public class DecorateXaml : Task {
        [Required]
        public ITaskItem[] ApplicationDefinitions { get; set; }

        [Required]
        public ITaskItem[] Pages { get; set; }

        [Required]
        public ITaskItem[] References { get; set; }

        [Required]
        public string Language {
            get; set;
        }

        [Required]
        public string LanguageSourceExtension {
            get; set;
        }

        [Required]
        public string Platform {
            get; set;
        }

        public string PlatformIdentifier {
            get; set;
        }

        [Required]
        public string SolutionPath {
            get; set;
        }

        [Required]
        public string OutputPath {
            get; set;
        }

        [Output]
        public ITaskItem[] DecoratedApplicationDefinitions {
            get; set;
        }

        [Output]
        public ITaskItem[] DecoratedPages {
            get; set;
        }

        [Output]
        public ITaskItem[] GeneratedCodeFiles {
            get; set;
        }

        [Output]
        public ITaskItem[] GeneratedFiles {
            get; set;
        }

        public override bool Execute() {            
            try {
                // The platform is parsed first, so an invalid value fails before the slower type
                // loading starts.
                var platform = GetPlatform();                

                // load types
                var inputTypes = References.Select(t => t.ItemSpec).ToArray();
                Log.LogMessage(MessageImportance.Low, "Loading types...");
                var t1 = DateTime.Now;
                var typeResolver = XamlTypeResolver.Create(inputTypes);
                Log.LogMessage(MessageImportance.Low, "Types loaded, elapsed {0:N0}ms", (DateTime.Now - t1).TotalMilliseconds);

                // The settings come through ConfigService: Configuration.Config holds WPF colors,
                // which an MSBuild on .NET Core can't load; both read the same config.xml.
                var config = new ConfigService();
                config.Load();
                var settings = new XamlDecoratorSettings() {
                    Config = config,
                    Platform = platform,
                    PlatformIdentifier = PlatformIdentifier,
                    SolutionPath = SolutionPath,
                    TypeResolver = typeResolver
                };                

                // This is only a warning: execution continues and the XamlInformation code file is
                // still written.
                if(ApplicationDefinitions.Length == 0 && Pages.Length == 0) {
                    Log.LogWarning("Nothing to do, no XAML markup in Content.");                   
                }

                var outputApplicationDefinitions = new List<ITaskItem>();
                var outputPages = new List<ITaskItem>();
                var outputCodeFiles = new List<ITaskItem>();

                // Collects every file the task writes, both decorated XAML and the generated code
                // file, for GeneratedFiles. Each of these files also goes into one of the category
                // lists.
                var newFiles = new List<ITaskItem>();

                foreach (var input in ApplicationDefinitions) {
                    Decorate(input, settings, outputApplicationDefinitions, newFiles);
                }
                foreach (var input in Pages) {
                    Decorate(input, settings, outputPages, newFiles);
                }
                Decorate(outputCodeFiles, newFiles);
                // The outputs are assigned only after every item has been processed, so a thrown
                // exception leaves them unassigned.
                DecoratedApplicationDefinitions = outputApplicationDefinitions.ToArray();
                DecoratedPages = outputPages.ToArray();
                GeneratedCodeFiles = outputCodeFiles.ToArray();
                GeneratedFiles = newFiles.ToArray();
                return true;
            } catch (Exception ex) {
                Log.LogErrorFromException(ex);
                return false;
            }
        }

        private void Decorate(List<ITaskItem> outputCodeFiles, List<ITaskItem> newFiles) {
            // The comparison is case-sensitive, so only "CS" or "VBNET" match exactly; any other
            // value, such as "cs", leads to the exception below.
            var code = (Language == "CS")
                ? TypeResolverGenerator.GenerateCsharp()
                : Language == "VBNET" ? TypeResolverGenerator.GenerateVB() : null;
            if (code == null)
                throw new ExecuteTaskException("Unknown language {0}.", Language);
            // For example, LanguageSourceExtension "vb" gives OutputPath\XamlInformation.vb.
            string fileName = string.Format(CultureInfo.InvariantCulture, "XamlInformation.{0}", LanguageSourceExtension);
            string dest = Path.Combine(OutputPath, fileName);
            Directory.CreateDirectory(OutputPath);
            File.WriteAllText(dest, code);
            var item = new TaskItem(dest);
            // Only the item reported in GeneratedCodeFiles gets the bare file name as Link; the
            // GeneratedFiles entry carries no metadata.
            item.SetMetadata("Link", fileName);
            outputCodeFiles.Add(item);
            newFiles.Add(new TaskItem(dest));
        }

        private Platform GetPlatform() {
            Platform platform;
            // Enum.TryParse without ignoreCase is case-sensitive, and a null or empty Platform
            // fails the parse, which raises the exception below.
            if (!Enum.TryParse(Platform, out platform))
                throw new ExecuteTaskException(TextFormatter.Format("Platform {0} is unspecified or unknown.", Platform));
            return platform;
        }

        private void Decorate(ITaskItem i, XamlDecoratorSettings settings, List<ITaskItem> os, List<ITaskItem> newFiles) {
            var source = i.GetMetadata("FullPath");
            // A Link path takes precedence over ItemSpec. For example, Link "Views\Main.xaml" with
            // OutputPath "obj\x" gives the destination obj\x\Views\Main.xaml, and its folder is
            // created first.
            var uri = i.GetMetadata("Link");
            if (string.IsNullOrEmpty(uri))
                uri = i.ItemSpec;
            var dest = Path.Combine(OutputPath, uri);
            Directory.CreateDirectory(Path.GetDirectoryName(dest));

            Log.LogMessage(MessageImportance.High, "Decorating {0}...", uri);
            var t1 = DateTime.Now;
            // A failure on one file does not fail the build. It is logged, and the original markup
            // is copied over the destination (overwrite allowed), so a file always exists at dest.
            try {
                XamlDecorator.Decorate(source, dest, uri, settings);
                Log.LogMessage(MessageImportance.Low, "Decorated, elapsed {0:N0}ms", (DateTime.Now - t1).TotalMilliseconds);
            } catch (Exception ex) {
                Log.LogMessage(MessageImportance.High, "Failed to decorate {0} ({1}).", uri, ex.Message);
                File.Copy(source, dest, true);
            }
            var os1 = new TaskItem(dest);
            // Metadata is copied first and Link is set afterwards, so the relative path used for
            // dest replaces any copied Link value.
            i.CopyMetadataTo(os1);
            os1.SetMetadata("Link", uri);
            os.Add(os1);
            newFiles.Add(new TaskItem(dest));
        }
    }

    /// <summary>
    /// The message is formatted with the invariant culture, using the params values as format
    /// arguments.
    /// </summary>
    public class ExecuteTaskException : Exception {
        public ExecuteTaskException(string message, params object[] o)
            : base(string.Format(CultureInfo.InvariantCulture, message, o)) {
        }
    }
}
