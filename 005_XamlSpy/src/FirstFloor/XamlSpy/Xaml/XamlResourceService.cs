/*
 * Builds a searchable catalog of XAML resource dictionaries for a connected client and answers
 * lookups against it. The async factory picks a file source by platform, parses every matching
 * file into a dictionary and adds any SDK generic file found on disk. It then marks each
 * dictionary that another non-empty dictionary merges by source. After construction the list is
 * only read: the query methods scan it by source string or resource key, and enumerating the
 * service walks it in load order.
 */
using fv;
using FirstFloor.XamlSpy.IO;
using FirstFloor.XamlSpy.Platforms;
using FirstFloor.XamlSpy.Reflection;
using FirstFloor.XamlSpy.Services.Proxy;
using FirstFloor.XamlSpy.Utils;
using Mono.Cecil;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace FirstFloor.XamlSpy.Xaml
{
    public class XamlResourceService : IEnumerable<XamlResourceDictionary>
    {
        private Client client;
        private List<XamlResourceDictionary> dictionaries;

        public static readonly bool IsEnabled;

        public Guid ClientId { get { return client.ClientId; } }

        /// <summary>
        /// Private because instances come from CreateAsync, which owns the fully loaded list handed
        /// in here.
        /// </summary>
        private XamlResourceService(Client client, List<XamlResourceDictionary> dictionaries)
        {
            this.client = client;
            this.dictionaries = dictionaries;
        }

        /// <summary>
        /// Compares source strings with ordinal, case-sensitive equality and returns the first
        /// match in load order, or null when none matches.
        /// </summary>
        public XamlResourceDictionary GetDictionary(string source)
        {
            return dictionaries.FirstOrDefault(d => d.Source.Source == source);
        }

        /// <summary>
        /// A merged entry that is already a dictionary object is yielded as is; otherwise it is
        /// resolved by its source string against the loaded list. Unresolved references are
        /// dropped, and a dictionary merged from several places is yielded once per reference.
        /// </summary>
        public IEnumerable<XamlResourceDictionary> GetThemeDictionaries()
        {
            foreach (var d in dictionaries)
            {
                foreach (var reference in d.MergedDictionaries)
                {
                    var dict = reference as XamlResourceDictionary;
                    if (dict != null)
                    {
                        yield return dict;
                        continue;
                    }

                    dict = GetDictionary(reference.Source.Source);
                    if (dict != null)
                    {
                        yield return dict;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens every dictionary's resources in load order, so a key defined twice appears
        /// twice.
        /// </summary>
        public IEnumerable<XamlResource> GetResources()
        {
            return dictionaries.SelectMany(d => d.Resources, (d, e) => e);
        }

        /// <summary>
        /// Yields at most one pair per resource: the first dependent extension whose content equals
        /// the key, paired with the resource that contains it.
        /// </summary>
        public IEnumerable<KeyValuePair<XamlMarkupExtension, XamlResource>> GetUsedByResources(string resourceKey)
        {
            foreach (var resource in GetResources())
            {
                var usedBy = resource.DependentResourceExtensions.FirstOrDefault(e => e.Content == resourceKey);
                if (usedBy.IsEmpty()) continue;
                yield return new KeyValuePair<XamlMarkupExtension, XamlResource>(usedBy, resource);
            }
        }

        /// <summary>
        /// First match wins, so the earliest loaded dictionary decides which definition of a
        /// duplicated key is returned.
        /// </summary>
        public XamlResource ResolveResource(string resourceKey)
        {
            return GetResources().FirstOrDefault(e => e.Key == resourceKey);
        }

        /// <summary>
        /// Evaluation is lazy, so scanning stops once MaxResults matches are collected; a
        /// MaxResults of 0 yields an empty array.
        /// </summary>
        public XamlResource[] Search(SearchQuery query)
        {
            return dictionaries.SelectMany(d => d.Resources.Where(r => SearchHandler.Instance.Search(r, query)), (d, r) => r).Take(query.MaxResults).ToArray();
        }

        /// <summary>
        /// Returns null when the directory is null or the combined path does not exist, so callers
        /// can probe optional install locations without checks.
        /// </summary>
        private static XamlResourceDictionary LoadDictionary(string directory, string fileName, XamlTypeResolver resolver)
        {
            if (directory != null)
            {
                string file = Path.Combine(directory, fileName);
                if (File.Exists(file))
                {
                    return XamlResourceDictionary.Create(new LocalPath(file, false), XamlResourceDictionaryType.Generic, resolver);
                }
            }

            return null;
        }

        /// <summary>
        /// The type resolver is built before any file is loaded because every dictionary created
        /// below parses its content through it.
        /// </summary>
        internal static async Task<XamlResourceService> CreateAsync(Client client)
        {
            var packageServices = await client.GetPackageServiceProxyAsync();
            var runtime = RuntimeInfo.GetRuntime(client.Platform, client.PlatformVersion);
            var dictionaries = new List<XamlResourceDictionary>();

            var assemblyResolver = dq.aqp(await packageServices.cgy(), runtime, client.Platform == Platform.Wpf);
            var resolver = new XamlTypeResolver(assemblyResolver, false);

            // A client whose platform or sub-platform matches WinRt reads from the package service
            // file system without assembly info, so the branch for that second extension skips its
            // files.
            if (client.Platform == Platform.WinRt || client.SubPlatform == Platform.WinRt)
            {
                dictionaries.AddRange(await LoadDictionariesAsync(packageServices, resolver));

                // Windows Phone adds a generic file from its SDK path; other clients add one from
                // the kits root only when the runtime version allows it.
                if (client.Platform == Platform.WindowsPhone)
                {
                    var generic = LoadDictionary(SdkInfo.GetWindowsPhoneApp81SdkInstallPath(), gd.bby(-1998717141), resolver);
                    if (generic != null)
                    {
                        dictionaries.Add(generic);
                    }
                }
                else
                {
                    var version = runtime.Build.Version;
                    // For example 6.2 fails, while 6.3 and 10.0 pass.
                    if (version.Major > 6 || (version.Major == 6 && version.Minor >= 3))
                    {
                        var generic = LoadDictionary(SdkInfo.GetWindows81KitsRootPath(), gd.bby(-1998717168), resolver);
                        if (generic != null)
                        {
                            dictionaries.Add(generic);
                        }
                    }
                }
            }
            else
            {
                // Other platforms wrap each assembly from the resolver as a file system and pass
                // its assembly info, which the branch for that second extension needs.
                foreach (var assembly in assemblyResolver.aqp())
                {
                    AssemblyFileSystem fs = new AssemblyFileSystem(assembly);
                    dictionaries.AddRange(await LoadDictionariesAsync(fs, resolver, fs.AssemblyInfo));
                }
            }

            // Iterates a snapshot of the non-empty dictionaries; for each merged reference that
            // has a source, the first loaded dictionary with the same source string gets dvb
            // called with Generic.
            foreach (var d in dictionaries.Where(e => !e.IsEmpty).ToArray())
            {
                foreach (var reference in d.MergedDictionaries.Where(e => e.Source != null))
                {
                    var refDictionary = dictionaries.Where(e => reference.Source.Source == e.Source.Source).FirstOrDefault();
                    if (refDictionary != null)
                    {
                        refDictionary.dvb(XamlResourceDictionaryType.Generic);
                    }
                }
            }

            return new XamlResourceService(client, dictionaries);
        }

        /// <summary>
        /// Lists every file reachable from the root of the given file system and turns each one
        /// whose extension matches one of three cases into a dictionary; any other file is ignored.
        /// </summary>
        private static async Task<XamlResourceDictionary[]> LoadDictionariesAsync(IVirtualFileSystem fs, XamlTypeResolver resolver, AssemblyInfo info = null)
        {
            var list = new List<XamlResourceDictionary>();
            var root = (await fs.GetAllFoldersAndFilesAsync(string.Empty)).Where(e => e.Type == FileSystemEntryType.File).Select(e => e.Path);

            foreach (var path in root)
            {
                // Lowercased so the extension tests ignore case.
                string extension = Path.GetExtension(path).ToLowerInvariant();

                XamlFile file = null;

                if (extension == gd.bby(-1998716995))
                {
                    file = await LoadXamlFileAsync(fs, path);
                }
                else if (extension == gd.bby(-1998717007))
                {
                    if (info == null)
                    {
                        continue;
                    }

                    file = await LoadAssemblyResourceFileAsync(fs, path, info.def());
                }
                else if (extension == gd.bby(-1998717047))
                {
                    file = await LoadConvertedFileAsync(fs, path);
                }

                // The root element decides what becomes the dictionary content; roots matching
                // none of the three cases produce no dictionary.
                if (file != null)
                {
                    XElement document = null;
                    XamlResourceDictionaryType type = XamlResourceDictionaryType.Common;

                    if (file.Document.Root.Name == XName.Get(gd.bby(-1998733528), gd.bby(-1998750725)))
                    {
                        // Wraps a copy of the root in a new dictionary element and copies the
                        // namespace declarations onto the wrapper, so the prefixes used inside
                        // stay declared at the outer level.
                        document = new XElement(XamlResourceDictionary.ResourceDictionaryName, new XElement(file.Document.Root));

                        foreach (var attribute in file.Document.Root.Attributes().Where(e => e.IsNamespaceDeclaration))
                        {
                            document.Add(attribute);
                        }

                        type = XamlResourceDictionaryType.Generic;
                    }
                    else if (file.Document.Root.Name == XamlResourceDictionary.ResourceDictionaryName)
                    {
                        document = file.Document.Root;
                    }
                    else if (file.Document.Root.Name == XName.Get(gd.bby(-1998779988), gd.bby(-1998750725)))
                    {
                        // Uses the named child: if it contains a dictionary element that is used,
                        // otherwise the child itself; with no such child nothing is added.
                        XElement themes = file.Document.Root.Element(XName.Get(gd.bby(-1998717117), gd.bby(-1998750725)));
                        if (themes != null)
                        {
                            XElement dict = themes.Element(XamlResourceDictionary.ResourceDictionaryName);
                            if (dict == null)
                            {
                                document = themes;
                            }
                            else
                            {
                                document = dict;
                            }
                        }
                    }

                    if (document != null)
                    {
                        // A case-insensitive match on the bare file name marks the dictionary
                        // Generic whatever the root type was.
                        if (Path.GetFileNameWithoutExtension(path).Equals(gd.bby(-1998717089), StringComparison.OrdinalIgnoreCase))
                        {
                            type = XamlResourceDictionaryType.Generic;
                        }

                        // Keeps the original path, the assembly info (null for package files) and
                        // the local file that was parsed, so later lookups can point at the
                        // on-disk copy.
                        XamlResourceDictionarySource source = new XamlResourceDictionarySource(path, info, file.FilePath);
                        list.Add(new XamlResourceDictionary(source, type, null, null, document, resolver));
                    }
                }
            }

            return list.ToArray();
        }

        private static async Task<XamlFile> LoadXamlFileAsync(IVirtualFileSystem fs, string fileName)
        {
            // Loads with line info so elements keep positions in the local file.
            LocalPath path = await fs.GetOrCreateLocalFilePathAsync(new FileSystemEntry { Path = fileName, IsFile = true });
            XDocument document = XDocument.Load(path.Path, LoadOptions.SetLineInfo);

            XamlFile xamlResourceDictionaryFile = new XamlFile();
            xamlResourceDictionaryFile.FilePath = path;
            xamlResourceDictionaryFile.Document = document;

            return xamlResourceDictionaryFile;
        }

        /// <summary>
        /// The resource stream is turned into a document by u.sh using the assembly definition,
        /// then written to per-file-system disk storage and read back, so line positions refer to
        /// the stored file.
        /// </summary>
        private static async Task<XamlFile> LoadAssemblyResourceFileAsync(IVirtualFileSystem fs, string fileName, AssemblyDefinition assembly)
        {
            var s = await fs.ReadFileAsync(fileName);
            XDocument document;
            string xaml;

            using (s)
            {
                document = u.sh(s, assembly);
            }

            var storage = DiskStorage.RootStorage.GetOrCreateSubStorage(fs.FileSystemInfo.Guid);
            // Replaces the last five characters of the name with the same suffix tested by the
            // first extension branch.
            fileName = fileName.Substring(0, fileName.Length - 5) + gd.bby(-1998716995);

            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Indent = true,
            };

            // The writer and stream are disposed before the reload below, so the file is fully
            // flushed when it is read.
            using (var stream = storage.CreateFile(fileName))
            using (var writer = XmlWriter.Create(stream, settings))
            {
                document.Save(writer);
            }

            xaml = storage.GetFullPath(fileName);
            document = XDocument.Load(xaml, LoadOptions.SetLineInfo);

            XamlFile xamlResourceDictionaryFile = new XamlFile();
            xamlResourceDictionaryFile.FilePath = new LocalPath(xaml, true);
            xamlResourceDictionaryFile.Document = document;

            return xamlResourceDictionaryFile;
        }

        /// <summary>
        /// Returns null when et.aun yields no text, which makes the caller skip the file.
        /// </summary>
        private static async Task<XamlFile> LoadConvertedFileAsync(IVirtualFileSystem fs, string fileName)
        {
            var s = await fs.ReadFileAsync(fileName);
            string xaml;

            using (s)
            {
                xaml = et.aun(s);
            }

            if (xaml == null)
            {
                return null;
            }

            // Parsing the text that is written below verbatim keeps the document's line positions
            // matching the stored file.
            XDocument document = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            // Replaces the last four characters of the name with the suffix tested by the first
            // extension branch.
            fileName = fileName.Substring(0, fileName.Length - 4) + gd.bby(-1998716995);

            var storage = DiskStorage.RootStorage.GetOrCreateSubStorage(fs.FileSystemInfo.Guid);
            storage.WriteAllText(fileName, xaml);

            string path = storage.GetFullPath(fileName);

            XamlFile xamlResourceDictionaryFile = new XamlFile();
            xamlResourceDictionaryFile.FilePath = new LocalPath(path, true);
            xamlResourceDictionaryFile.Document = document;

            return xamlResourceDictionaryFile;
        }

        /// <summary>
        /// Both enumerators hand out the underlying list's enumerator, so iteration follows load
        /// order.
        /// </summary>
        IEnumerator<XamlResourceDictionary> IEnumerable<XamlResourceDictionary>.GetEnumerator()
        {
            return dictionaries.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return dictionaries.GetEnumerator();
        }

        /// <summary>
        /// Pairs the local file path with its parsed document so LoadDictionariesAsync can record
        /// where each dictionary came from.
        /// </summary>
        private sealed class XamlFile
        {
            public LocalPath FilePath { get; set; }

            public XDocument Document { get; set; }
        }
    }
}
