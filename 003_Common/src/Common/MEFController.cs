/*
 * Discovers plugin parts with MEF and exposes them through a lazily created singleton. The first
 * Instance access records the calling assembly and builds an aggregate catalog, either from the
 * assemblies of registered language providers or from that assembly's directory. It then composes
 * this object, which fills the ImportMany collections. The Loaded* properties deduplicate those
 * imports by provider name, ignoring case, and drop entries lacking an index file or URL; the
 * indexers and lookups query them. When ProjectInfo is set, InitMEF reports registered providers
 * that failed to load, and on duplicate names it purges one registration and recomposes through
 * ReComposeParts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;


namespace Common
{
    public sealed class MEFController
    {
        /// <summary>
        /// Shared comparers used by Distinct in LoadedLangProviders and LoadedSearchProviders.
        /// </summary>
        static readonly IEqualityComparer<Lazy<ILanguageProvider, ILanguageProviderMetaData>> _langProviderExComparer = new LanguageProviderComparer();
        static readonly IEqualityComparer<Lazy<SearchProvider, ISearchProviderMetaData>> _searchProviderExComparer = new SearchProviderComparer();

        /// <summary>
        /// Two search-provider exports are equal when their ProviderName metadata match ignoring
        /// case; the hash uses the upper-invariant name, so names differing only in case fall into
        /// the same bucket.
        /// </summary>
        internal class SearchProviderComparer : IEqualityComparer<Lazy<SearchProvider, ISearchProviderMetaData>>
        {
            public bool Equals(Lazy<SearchProvider, ISearchProviderMetaData> prex1, Lazy<SearchProvider, ISearchProviderMetaData> prex2)
            {
                // The same reference, including two nulls, is equal; a single null is not.
                if (ReferenceEquals(prex1, prex2)) return true;
                if (prex1 == null || prex2 == null) return false;
                var pv1 = prex1.Metadata.ProviderName;
                var pv2 = prex2.Metadata.ProviderName;
                return string.Compare(pv1, pv2, true) == 0;
            }

            public int GetHashCode(Lazy<SearchProvider, ISearchProviderMetaData> prex)
            {
                if (prex == null) return 0;
                return prex.Metadata.ProviderName.ToUpperInvariant().GetHashCode();
            }
        }
        /// <summary>
        /// Same rule as SearchProviderComparer, applied to language-provider exports.
        /// </summary>
        internal class LanguageProviderComparer : IEqualityComparer<Lazy<ILanguageProvider, ILanguageProviderMetaData>>
        {
            public bool Equals(Lazy<ILanguageProvider, ILanguageProviderMetaData> prex1, Lazy<ILanguageProvider, ILanguageProviderMetaData> prex2)
            {
                if (ReferenceEquals(prex1, prex2)) return true;
                if (prex1 == null || prex2 == null) return false;
                var pv1 = prex1.Metadata.ProviderName;
                var pv2 = prex2.Metadata.ProviderName;
                return string.Compare(pv1, pv2, true) == 0;
            }

            public int GetHashCode(Lazy<ILanguageProvider, ILanguageProviderMetaData> prex)
            {
                if (prex == null) return 0;
                return prex.Metadata.ProviderName.ToUpperInvariant().GetHashCode();
            }
        }

        /// <summary>
        /// AllowRecomposition lets ReComposeParts refill this collection after the catalogs change.
        /// </summary>
        [ImportMany(typeof(ILanguageProvider), AllowRecomposition = true)]
        private IEnumerable<Lazy<ILanguageProvider, ILanguageProviderMetaData>> _loadedLangProviders;

        [ImportMany(typeof(SearchProvider), AllowRecomposition = true)]
        private IEnumerable<Lazy<SearchProvider, ISearchProviderMetaData>> _loadedSearchProviders;

        /// <summary>
        /// Kept so that ReComposeParts can reach the AggregateCatalog built in InitMEF.
        /// </summary>
        private CompositionContainer _container;

        private volatile static MEFController _instance;
        /// <summary>
        /// Set only after InitMEF returns; until then every Instance access takes the lock.
        /// </summary>
        private volatile static bool _mefInitialized;
        private static readonly object _syncRoot = new Object();

        /// <summary>
        /// Must be set before the first Instance access for InitMEF to run its registration checks
        /// and for ParentWnd to have an owner window.
        /// </summary>
        public static IProjectInfo ProjectInfo { get; set; }
        static public bool IsLanguageSupported(Lazy<ILanguageProvider, ILanguageProviderMetaData> lpex, CodeLangEnum lang)
        {
            // SupportedLangs is treated as a bit mask: a provider matches when it shares any bit
            // with lang, so a lang with several bits matches providers supporting any of them.
            return ((lpex.Metadata.SupportedLangs & lang) != 0);
        }

        public IEnumerable<Lazy<ILanguageProvider, ILanguageProviderMetaData>> this[CodeLangEnum lang]
        {
            get
            {
                try
                {
                    // The query is deferred, so it is filtered only when the caller enumerates it,
                    // against the provider set present at that time.
                    return Instance.LoadedLangProviders.Where(x => IsLanguageSupported(x, lang));
                }
                catch (Exception ex)
                {
                    Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown in MEFController.this[CodeLangEnum lang] : {0}", ex.Message);
                    return null;
                }

            }
        }

        public ILanguageProviderMetaData this[string lpName]
        {
            get
            {
                try
                {
                    // SingleOrDefault cannot see two matches here, because LoadedLangProviders
                    // already removed names equal under the same case-insensitive compare; an
                    // unknown name yields null.
                    Lazy<ILanguageProvider, ILanguageProviderMetaData> prex = (from x in Instance.LoadedLangProviders where string.Compare(x.Metadata.ProviderName, lpName, true) == 0 select x).SingleOrDefault();
                    return prex == null ? null : prex.Metadata;
                }
                catch (Exception ex)
                {
                    Logging.Instance.Log((int)LogOption.ERROR, "Exeption thrown in MEFController.this[string searchProvider] : {0}", ex.Message);
                    return null;
                }
            }
        }

        public ISearchProviderMetaData GetProviderSearchMetadata(string searchProvider)
        {
            try
            {
                // Same lookup as the string indexer, for search providers; null when no name
                // matches or an exception is caught.
                Lazy<SearchProvider, ISearchProviderMetaData> prex = (from x in Instance.LoadedSearchProviders where string.Compare(x.Metadata.ProviderName, searchProvider, true) == 0 select x).SingleOrDefault();
                return prex == null ? null : prex.Metadata;
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.ERROR, "Exeption thrown in MEFController.GetProviderSearchMetadata(string searchProvider) : {0}", ex.Message);
                return null;
            }
        }

        public IEnumerable<SearchProvider> SearchProviders
        {
            get
            {
                try
                {
                    // Enumerating the result reads each Lazy's Value, which creates the provider
                    // instance.
                    return (from x in Instance.LoadedSearchProviders select x.Value);
                }
                catch (Exception ex)
                {
                    Logging.Instance.Log((int)LogOption.ERROR, "Exeption thrown in MEFController.GetSearchProvider : {0}", ex.Message);
                    return null;
                }
            }
            
        }

        /// <summary>
        /// Reading Value for each kept export creates every matching provider at once; a null
        /// filter keeps all loaded providers. The dictionary is keyed by the metadata object.
        /// </summary>
        public IDictionary<ILanguageProviderMetaData, ILanguageProvider> GetLPInstatntiated(Predicate<ILanguageProviderMetaData> filter)
        {
            if (filter == null)
            {
                return LoadedLangProviders.ToDictionary(pex => pex.Metadata, pv => pv.Value);
            }
            return (from p in LoadedLangProviders where filter(p.Metadata) select p).ToDictionary(pex => pex.Metadata, pv => pv.Value);
        }

        static System.Windows.Forms.IWin32Window ParentWnd
        {
             // Owner window for message boxes: the IWizardWindow service of ProjectInfo cast to
             // IWin32Window, or null when there is no project info or the service is not a window.
             get { return ProjectInfo==null ? null :  Utils.GetAsService<IWizardWindow>(ProjectInfo) as System.Windows.Forms.IWin32Window; }
        }

        [ImportMany(typeof(IAboutWnd))]
        private IEnumerable<IAboutWnd> AboutWnds
        { 
            get; 
            set; 
        }
        /// <summary>
        /// The first imported about window, or null when none were exported.
        /// </summary>
        public IAboutWnd AboutWnd { get { return AboutWnds.FirstOrDefault(); } }

        /// <summary>
        /// Imports by contract name instead of type; HandleTrialActivation returns the first
        /// export's action, created on first read, or null.
        /// </summary>
        [ImportMany("HandleTrialActivation")]
        private IEnumerable<Lazy<Action<IWizardWindow>>> _HandleTrialActivations
        { get; set; }
        public Action<IWizardWindow> HandleTrialActivation
        {
            get
            {
                Lazy<Action<IWizardWindow>> ac = _HandleTrialActivations.FirstOrDefault();
                return (ac != null) ? ac.Value : null;
            }
        }

        public IEnumerable<Lazy<ILanguageProvider, ILanguageProviderMetaData>> LoadedLangProviders
        {
            get
            {
                // Deduplication runs before the index-file filter: Distinct keeps the first export
                // of each name, so when that first one has no LPIndexFile, later exports with the
                // same name are dropped too.
                return (from x in _loadedLangProviders.Distinct(_langProviderExComparer) where
                            (!string.IsNullOrEmpty(x.Metadata.LPIndexFile)) select x);
            }
        }

        public IEnumerable<ILanguageProviderMetaData> LoadedLangProvidersMetada
        {
            get { return from pex in LoadedLangProviders select pex.Metadata; }
        }

        public IEnumerable<Lazy<SearchProvider, ISearchProviderMetaData>> LoadedSearchProviders
        {
            get
            {
                // Same order as LoadedLangProviders: first export per name is kept, then entries
                // without a URL are removed.
                return (from x in _loadedSearchProviders.Distinct(_searchProviderExComparer) where
                        !string.IsNullOrEmpty(x.Metadata.URL) select x);
            }
        }

        /// <summary>
        /// Composition errors are caught here and logged or shown, so Instance still returns an
        /// object, possibly with empty imports.
        /// </summary>
        void InitMEF()
        {
            try
            {
                AggregateCatalog catalog = new AggregateCatalog();
                MEFController.LoadCatalog(catalog);
                _container = new CompositionContainer(catalog);
                // Fills the ImportMany members of this object from the catalog just built.
                AttributedModelServices.ComposeParts(_container, this);
                // Without project info only composition is done; the registration checks below are
                // skipped.
                if (ProjectInfo == null) return;
                try
                {
                    string[] registeredNames = Utils.LangProviderRegistration.GetRegisteredLPNames();
                    if (registeredNames == null) return;
                    string[] loadedNames = Instance.LoadedLangProviders.Select(px => px.Metadata.ProviderName).ToArray();
                    // Case-insensitive set difference: registered {A, B} against loaded {a}
                    // reports only B.
                    foreach (string missing in registeredNames.Except(loadedNames, StringComparer.InvariantCultureIgnoreCase))
                    {
                        Utils.ShowMessageBox(ParentWnd, "The registered provider '" + missing + "' has not loaded.", "MEFController");
                        Logging.Instance.Log((int)LogOption.WARNING, "The registered provider '" + missing + "' has not loaded.");
                    }
                    // Checked on the raw imports before deduplication, so two exports named "X"
                    // and "x" count as duplicates.
                    bool hasDuplicates = _loadedLangProviders
                        .ToLookup(p => p.Metadata.ProviderName, StringComparer.InvariantCultureIgnoreCase)
                        .Any(g => g.Count() > 1);
                    if (hasDuplicates)
                    {
                        // Purges the registration of the first registered name that did not load;
                        // when every registered name loaded, nothing is purged.
                        ILangProviderRegistration registration = registeredNames.Except(loadedNames, StringComparer.InvariantCultureIgnoreCase)
                            .Select(s => Utils.LangProviderRegistration.GetLanguageProviderRegistration(s))
                            .FirstOrDefault();
                        if (registration != null)
                        {
                            Utils.ShowMessageBox(ParentWnd, "Invalid Registration for '" + registration.CodeLangProviderName + "'\r\nRemoving it from registry.", "MEFController");
                            registration.Purge();
                            // Rebuilds the catalogs from the registry, which no longer includes
                            // the purged entry.
                            ReComposeParts();
                        }
                        return;
                    }
                }
                catch (InvalidOperationException iex)
                {
                    Utils.ShowMessageBox(ParentWnd, "Duplicate providers in InitMEF " + iex.Message, "MEFController");
                }
                catch (Exception ex)
                {
                    Utils.ShowMessageBox(ParentWnd, "Exception thrown  in InitMEF:" + ex.Message, "MEFController");
                }
            }
            catch (CompositionException cex)
            {
                Utils.ShowMessageBox(ParentWnd, "CompositionException thrown in  InitMEF:" + cex.Message, "MEFController");
            }
            catch (System.Reflection.ReflectionTypeLoadException rex)
            {
                Logging.Instance.Log((int)LogOption.ERROR, "ReflectionTypeLoadException thrown in  InitMEF:{0}", rex.Message);
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown in  InitMEF:{0}", ex.Message);
            }
        }
        
        /// <summary>
        /// Empties the aggregate catalog and composes once with no catalogs, then rebuilds the
        /// catalog from the current registrations and composes again. Part and catalog counts are
        /// logged before and after.
        /// </summary>
        public void ReComposeParts()
        {
            // Relies on the container having been built over an AggregateCatalog in InitMEF.
            var catalog = _container.Catalog as AggregateCatalog;
            int cnt = 0, catcnt = 0;
            // Iterates a snapshot because each removal changes the Catalogs collection.
            foreach (ComposablePartCatalog cat in catalog.Catalogs.ToArray())
            {
                catcnt++;
                cnt += (from p in cat.Parts select p).Count();
                catalog.Catalogs.Remove(cat);
            }
            Logging.Instance.Log((int)LogOption.INFORM, "Before purge part no = {0}, catalog count = {1}", cnt, catcnt);
            AttributedModelServices.ComposeParts(_container, this);
            LoadCatalog(catalog);
            AttributedModelServices.ComposeParts(_container, this);
            cnt = catcnt = 0;
            foreach (ComposablePartCatalog cat in catalog.Catalogs.ToArray())
            {
                catcnt++;
                cnt += (from p in cat.Parts select p).Count();
            }
            AttributedModelServices.ComposeParts(_container, this);
            Logging.Instance.Log((int)LogOption.INFORM, "After purge part no = {0}, catalog count = {1}", cnt, catcnt);
        }

        /// <summary>
        /// Treats two paths as equal after expanding environment variables and resolving them to
        /// absolute form, ignoring case; a relative path resolves against the current directory.
        /// </summary>
        internal class FileComparer : IEqualityComparer<string>
        {
            public bool Equals(string path1, string path2)
            {
                if (ReferenceEquals(path1, path2))
                {
                    return true;
                }
                if (path1 == null || path2 == null)
                {
                    return false;
                }
                // For example, "%TEMP%\p.dll" and its fully expanded absolute path compare equal.
                path1 = Path.GetFullPath(Environment.ExpandEnvironmentVariables(path1));
                path2 = Path.GetFullPath(Environment.ExpandEnvironmentVariables(path2));
                return string.Compare(path1, path2, true) == 0;
            }
            public int GetHashCode(string path)
            {
                if (path == null)
                {
                    return 0;
                }
                string normalized = Path.GetFullPath(Environment.ExpandEnvironmentVariables(path)).ToUpperInvariant();
                return normalized.GetHashCode();
            }
        }

        /// <summary>
        /// Chooses the catalog sources. With no registrations, or none whose location points to an
        /// existing file, it scans the directory of the entry assembly. Otherwise it adds one
        /// AssemblyCatalog per distinct registered file.
        /// </summary>
        private static void LoadCatalog(AggregateCatalog catalog)
        {
            // Calls Instance while it is still being built; this works only because the Instance
            // getter assigns _instance and DPEntryAssembly before calling InitMEF.
            Assembly DPAssembly = Instance.DPEntryAssembly; 
            string[] registered_lps = Utils.LangProviderRegistration.GetRegisteredLPNames();
            if (registered_lps == null || registered_lps.Any() == false)
            {
                catalog.Catalogs.Add(new DirectoryCatalog(Path.GetDirectoryName(DPAssembly.Location)));
                return;
            }
            IEqualityComparer<string> pathComparer = new FileComparer();
            // Registrations without a location are skipped, duplicate paths are merged with
            // FileComparer, and paths that do not exist on disk are dropped.
            var assemblies = (from p in Utils.LangProviderRegistration.GetRegisteredLPNames() let ir = Utils.LangProviderRegistration.GetLanguageProviderRegistration(p) where
                                  ir != null && !string.IsNullOrEmpty(ir.Location) select ir).Where(i => i != null).Select(r => r.Location).Distinct(pathComparer).Where(f => File.Exists(f)).ToArray();
            if (assemblies.Length == 0)
            {
                Logging.Instance.Log((int)LogOption.WARNING, "No assemblies were registered as plugins");
                catalog.Catalogs.Add(new DirectoryCatalog(Path.GetDirectoryName(DPAssembly.Location)));
            }
            else
            {
                Logging.Instance.Log((int)LogOption.INFORM, assemblies.Length + "assemblies were registered as plugins");
                foreach (var asm in assemblies)
                {
                    catalog.Catalogs.Add(new AssemblyCatalog(asm));
                }
                

                // The entry assembly is added as its own catalog only when there is no owner
                // window and its path is not already among the registered files; this check
                // compares raw strings ignoring case, not through FileComparer.
                if (ParentWnd == null && !assemblies.Contains(DPAssembly.Location, StringComparer.InvariantCultureIgnoreCase))
                {
                    catalog.Catalogs.Add(new AssemblyCatalog(DPAssembly.Location));
                }
            }
        }

        private MEFController()
        {
            // Empty sequences let the Loaded* properties and AboutWnd enumerate without failing
            // when composition never fills them.
            _loadedLangProviders = Enumerable.Empty<Lazy<ILanguageProvider, ILanguageProviderMetaData>>();
            _loadedSearchProviders = Enumerable.Empty<Lazy<SearchProvider, ISearchProviderMetaData>>();
            AboutWnds = Enumerable.Empty<IAboutWnd>();
        }

        /// <summary>
        /// Double-checked creation: on the first access, the calling assembly is recorded and
        /// InitMEF runs under the lock.
        /// </summary>
        public static MEFController Instance
        {
            get
            {
                if (!_mefInitialized)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            try
                            {
                                _instance = new MEFController();
                                // GetCallingAssembly gives the assembly of the method that called
                                // this getter, so DPEntryAssembly belongs to whichever code first
                                // reaches Instance.
                                _instance.DPEntryAssembly = Assembly.GetCallingAssembly();
                                // _instance is already assigned, so nested Instance calls from
                                // InitMEF and LoadCatalog on this thread re-enter the lock and get
                                // this partly initialized object.
                                _instance.InitMEF();
                                _mefInitialized = true;
                            }
                            catch (Exception ex)
                            {
                                Logging.Instance.Log((int)LogOption.ERROR, "Exception in MEFController InitMef:" + ex.Message);
                            }
                        }
                    }
                }
                return _instance;
            }
        }
        public Assembly DPEntryAssembly { get; private set; }
        
    }
}
