/*
 * Abstract base for language providers, built on two generic types: a repository type and a
 * template-pattern type. At construction it creates and initialises the repository. LoadTemplates
 * reads the repository's XML index and turns each loadable PatternTemplate element into a pattern
 * object. GenerateCodeFiles writes each pattern's template files to temporary files, each with a
 * logo header and an optional comment block taken from the wizard's HTML description. RegisterLP
 * writes registry values, copies TemplateLibrary.zip and records paths in a saved-state
 * dictionary, and UnregisterLP later reads those paths to delete the files. Metadata, the wizard
 * window and project info are looked up as services on the provider; GetService answers some
 * requests itself and forwards the rest to MEFController.ProjectInfo.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Net;
using System.Text;

namespace Common
{
    /// <summary>
    /// R is created once per provider instance through its parameterless constructor. A new T is
    /// created for every PatternTemplate element each time the result of LoadTemplates is
    /// enumerated.
    /// </summary>
    public abstract class BaseLanguageProvider<R, T> :
        ILanguageProvider,
        IServiceProvider,  // MUST implement
        IDisposable
        where R : class, IRepository, new()
        where T : class, ITemplatePattern, new()
    {
        #region Variables and Constructor
        static BaseLanguageProvider()
        {
            try
            {
                // A pointer size of 8 bytes means the process runs as 64-bit; the catch only
                // rethrows, so a failure here makes the type unusable.
                _Is64bitProc = System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)) == 8;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Set once in the constructor and handed out unchanged by GetService when IRepository is
        /// requested.
        /// </summary>
        protected readonly R _repository;
        /// <summary>
        /// Computed once per process by the static constructor and shared by every provider
        /// instance.
        /// </summary>
        internal static readonly bool _Is64bitProc;

        public BaseLanguageProvider()
        {
            try
            {
                // create and init the repository: index template and localized pattern
                _repository = new R();
                // Init receives this before any derived constructor body has run, so during Init
                // derived fields hold only their initializer values.
                _repository.Init(this);
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown while creating the repository of {0}: {1}", GetType().Name, ex.Message);
                // The error is logged with the concrete provider's type name and then rethrown, so
                // a repository failure makes construction fail.
                throw;
            }
        }
        #endregion Variables and Constructor

        #region Language provider implementation (common funcs)

        public virtual void AboutLP(IWizardWindow iww)
        {
            // If no metadata service is available, nothing is shown.
            ILanguageProviderMetaData ilpmd = GetService(typeof(ILanguageProviderMetaData)) as ILanguageProviderMetaData;
            if (ilpmd != null)
            {
                // Assembly.Location of the concrete provider type, so the dialog shows the derived
                // provider's file rather than this base library's.
                string loc = GetType().Assembly.Location;
                MessageBox.Show(iww as IWin32Window,
                    string.Format("Provider Name:{0}\r\n{1}\r\nLicense:{2}\r\nCompatibleLangs:{3}\r\nSupportedLangs:{4}\r\nExtensions:{5}\r\nPath:{6}" +
                    "\r\nTo remove the '{0}' patterns from the grid, click on\r\nConfiguration->Language Providers and uncheck 'InUse' for it.",
                    ilpmd.ProviderName, ilpmd.Description, ilpmd.LicenseType, ilpmd.CompatibleLangs, ilpmd.SupportedLangs, string.Join(";", ilpmd.Extensions), loc),
                    "Language Provider Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        public bool IsValidExtension(string ext)
        {
            // ".*" is a wildcard that accepts every provider without consulting its metadata.
            if (ext == ".*")
            {
                return true;
            }
            string lext = ext.ToLowerInvariant();
            // The extension is lower-cased before an exact comparison, so only metadata entries
            // that are lower case with a leading dot can match (".CS" becomes ".cs").
            return Utils.GetAsService<ILanguageProviderMetaData>(this).Extensions.Any(s => s == lext);
        }

        /// <summary>
        /// The value is trimmed first, then must start with a letter. For example, " Foo1 " passes
        /// as a TemplateArgument, "a.b" passes only as a TemplateRuntimeArgument, "a.b." and "1abc"
        /// fail, and any other argument type returns false.
        /// </summary>
        public virtual bool IsValidArgument(ITemplateArgument ita)
        {
            if (ita == null)
            {
                return false;
            }
            if (ita.Value == null)
            {
                return false;
            }
            // must begin with a letter
            string s = ita.Value.Trim();
            if (s.Length == 0 || !char.IsLetter(s[0]))
            {
                return false;
            }

            if (ita is TemplateArgument)
            {
                // all characters in the string must be letter or digits
                return s.ToCharArray().All(c => char.IsLetterOrDigit(c));
            }
            if (ita is TemplateRuntimeArgument)
            {
                // all characters in the string must be letter, digits or dots (not at the ends)
                if (s[0] == '.' || s[s.Length - 1] == '.')
                {
                    return false;
                }
                return s.ToCharArray().All(c => char.IsLetterOrDigit(c) || c == '.');
            }

            return false;
        }

        /// <summary>
        /// The return value is the registry unregistration result. The file and folder deletions
        /// after it change the result only by throwing, which sets it to false and skips the
        /// remaining steps.
        /// </summary>
        public virtual bool UnregisterLP(IDictionary savedState)
        {
            bool ret = false;
            try
            {
                ret = Utils.LangProviderRegistration.UnregisterLanguageProvider(Utils.GetAsService<ILanguageProviderMetaData>(this));

                // The path keys are the ones RegisterLP stores in the saved state; a null or empty
                // path, or a missing file, is only logged as a warning.
                string dataPath = savedState["AddinPath"] as string;
                if (!string.IsNullOrEmpty(dataPath) && File.Exists(dataPath))
                {
                    Logging.Instance.Log((int)LogOption.INFORM, "Uninstall: deleting '{0}'", dataPath);
                    File.Delete(dataPath);
                }
                else
                {
                    Logging.Instance.Log((int)LogOption.WARNING, "Uninstall: AddinPath stored null");
                }

                dataPath = savedState["TemplateLibZip"] as string;
                if (!string.IsNullOrEmpty(dataPath) && File.Exists(dataPath))
                {
                    Logging.Instance.Log((int)LogOption.INFORM, "Uninstall: deleting file '{0}'", dataPath);
                    File.Delete(dataPath);
                }
                else
                {
                    Logging.Instance.Log((int)LogOption.WARNING, "Uninstall: TemplateLibzip stored null");
                }

                // The template library folder is removed, recursively, only when the metadata says
                // templates are stored on the file system.
                if (Utils.GetAsService<ILanguageProviderMetaData>(this).SavedAs == StorageType.FileSystem)
                {
                    dataPath = savedState["TemplateLibPath"] as string;
                    if (!string.IsNullOrEmpty(dataPath) && Directory.Exists(dataPath))
                    {
                        Logging.Instance.Log((int)LogOption.INFORM, "UnregisterLP: deleting folder '{0}'", dataPath);
                        (new DirectoryInfo(dataPath)).Delete(true);
                    }
                    else
                    {
                        Logging.Instance.Log((int)LogOption.WARNING, "UnregisterLP: TemplateLibPath stored '{0}' or the folder does not exist", dataPath);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the registry call or by a null
                // savedState, makes the result false.
                ret = false;
                Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown in UnregisterLP " + ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Registers the language provider: creates the registry key, copies the template library, etc
        /// </summary>
        /// <param name="bInUse"></param>
        /// <param name="savedState"></param>
        /// <param name="msiDirPath"></param>
        /// <param name="iParentWnd"></param>
        /// <returns></returns>
        public virtual bool RegisterLP(bool bInUse, IDictionary savedState, string msiDirPath, IWin32Window iParentWnd)
        {
            // Traced outcomes: returns true early when savedState is null or TemplateLibZip is
            // already recorded; otherwise returns what CommonLPRegistration returned (true only
            // when the registry key was newly created); returns false when any step throws.
            try
            {
                bool bRet = false;

                try
                {
                    ILanguageProviderMetaData ilpmd = Utils.GetAsService<ILanguageProviderMetaData>(this);

                    bRet = CommonLPRegistration(bInUse, ilpmd);

                    // the data folder is the parent of the entry assembly's folder
                    DirectoryInfo entryDir = new DirectoryInfo(Path.GetDirectoryName(MEFController.Instance.DPEntryAssembly.Location));
                    // The data folder is one level above the entry assembly's folder; an entry
                    // assembly in <root>\bin gives <root>.
                    string dpPath = entryDir.Parent.FullName;
                    try
                    {
                        if (savedState == null)
                        {
                            return true;
                        }

                        Logging.Instance.Log((int)LogOption.INFORM, "msiDirPath = {0}", msiDirPath);
                        // Without this trim, Directory.GetParent on a path ending in a backslash
                        // would return the folder itself rather than its parent.
                        if (msiDirPath.EndsWith("\\"))
                        {
                            msiDirPath = msiDirPath.Remove(msiDirPath.Length - 1);
                        }

                        // look for the zip next to the msi folder, then one level up
                        DirectoryInfo msiParent = Directory.GetParent(msiDirPath);
                        // TemplateLibrary.zip is looked for in the parent of the msi folder first,
                        // then one level higher.
                        FileInfo zipFile = msiParent.GetFiles("TemplateLibrary.zip", SearchOption.TopDirectoryOnly).FirstOrDefault();
                        if (zipFile == null)
                        {
                            zipFile = msiParent.Parent.GetFiles("TemplateLibrary.zip", SearchOption.TopDirectoryOnly).FirstOrDefault();
                        }
                        if (zipFile == null)
                        {
                            // The user is told and the error is logged; the thrown exception is
                            // then wrapped and caught again, so RegisterLP returns false.
                            Utils.ShowModalDlg("No TemplateLibrary.zip in the folder\r\n" + msiParent.FullName, "Can't find TemplateLibrary.zip", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            Logging.Instance.Log((int)LogOption.ERROR, "No TemplateLibrary.zip in the folder\r\n" + msiParent.FullName);
                            throw new Exception("No TemplateLibrary.zip in " + msiParent.FullName);
                        }

                        string dst = Path.Combine(dpPath, "TemplateLibrary.zip");
                        Logging.Instance.Log((int)LogOption.INFORM, "Copying '{0}' in '{1}'", zipFile.FullName, dst);
                        // An existing zip in the data folder is overwritten.
                        File.Copy(zipFile.FullName, dst, true);

                        // The key is added only the first time. If it was already recorded, the
                        // zip has still been copied, but the method returns true and skips the
                        // template folder setup.
                        if (savedState["TemplateLibZip"] == null)
                        {
                            savedState.Add("TemplateLibZip", dst);
                        }
                        else
                        {
                            return true;
                        }

                        string TLFolder = Path.Combine(dpPath, "TemplateLibrary");
                        // Adding only when the key is absent avoids a duplicate-key exception from
                        // IDictionary.Add.
                        if (savedState["TemplateLibPath"] == null)
                        {
                            savedState.Add("TemplateLibPath", TLFolder);
                        }

                        if (ilpmd.SavedAs == StorageType.FileSystem)
                        {
                            if (Directory.Exists(TLFolder))
                            {
                                DirectoryInfo di = new DirectoryInfo(TLFolder);
                                // Read-only attributes are cleared first because a recursive
                                // directory delete fails on read-only files.
                                Utils.RemoveReadOnlyAttribute(di, SearchOption.AllDirectories);
                                di.Delete(true);
                            }

                            Logging.Instance.Log((int)LogOption.INFORM, "RegisterLP: unzipping {0} in {1}", dst, dpPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.Instance.Log((int)LogOption.ERROR, "Install: exception thrown wile unziping and TemplateLibPath registry set: {0}", ex.Message);
                        throw new Exception("Can't set TemplateLibPath", ex);
                    }
                }
                catch (Exception ex)
                {
                    Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown in RegisterLP: {0} ", ex.Message);
                    bRet = false;
                }
                return bRet;
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown in RegisterLP: {0} ", ex.Message);
            }
            return true;
        }
        /// <summary>
        /// Writes under HKCU Software\DesignPatterns\Plugins\&lt;ProviderName&gt;\VS&lt;VSYear&gt;.
        /// A new key always gets InUse = 1 whatever bInUse is, and the method returns true. An
        /// existing key gets InUse from bInUse, and the method returns false.
        /// </summary>
        protected bool CommonLPRegistration(bool bInUse, ILanguageProviderMetaData ilpmd)
        {
            bool bRet = false;
            const string DefReg = @"Software\DesignPatterns\Plugins";
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(DefReg, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                string vsNode = ilpmd.ProviderName + "\\VS" + Utils.VSYear;
                RegistryKey provReg = rk.OpenSubKey(vsNode, RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (provReg == null)
                {
                    provReg = rk.CreateSubKey(vsNode, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    // save inUse as an int32
                    provReg.SetValue("InUse", 1, RegistryValueKind.DWord);
                    Logging.Instance.Log((int)LogOption.INFORM, "set registry registry plug in for {0} ", vsNode);
                    bRet = true;
                }
                else
                {
                    // set inUse as an int32
                    provReg.SetValue("InUse", bInUse ? 1 : 0, RegistryValueKind.DWord);
                    Logging.Instance.Log((int)LogOption.INFORM, "registry key {0} exists", vsNode);
                }
                // rewrite the location, it should be unchanged of course
                provReg.SetValue("Location", GetType().Assembly.Location, RegistryValueKind.String);
                provReg.Flush();
                provReg.Close();
            }
            return bRet;
        }
        #endregion Language provider implementation

        #region LP Template generation
        /// <summary>
        /// Written at the top of every generated file; a null Logo adds nothing, because string
        /// concatenation treats null as empty.
        /// </summary>
        protected string Logo { get; set; }
        /// <summary>
        /// The Select is lazy, so files are written only when the result is enumerated, and a new
        /// temp file is written on each enumeration. Null or empty template entries produce null
        /// elements in the result.
        /// </summary>
        public IEnumerable<FileData> GenerateCodeFiles(ITemplatePattern ipt)
        {
            if (ipt == null || ipt.TemplateFiles == null)
            {
                return new FileData[0];
            }
            return ipt.TemplateFiles.Select(t =>
                {
                    if (t == null || string.IsNullOrEmpty(t.FileTemplateContent))
                    {
                        return null;
                    }
                    // GetTempFileName creates an empty file, so the append writes the whole
                    // content into a fresh file. The content is the logo, a newline, the pattern
                    // info (possibly empty) and the argument-substituted template.
                    string tempFile = Path.GetTempFileName();
                    File.AppendAllText(tempFile,
                        Logo + Environment.NewLine + GetPatternInfo(t, ipt) + Utils.ExecuteArgSubstitution(t, ipt.Arguments),
                        Encoding.UTF8);
                    return new FileData { fileNameCopy = tempFile, itemName = t.FileItemName };
                });
        }
        /// <summary>
        /// Prefix put before every line of the pattern description; derived providers override it
        /// for languages with another line-comment syntax.
        /// </summary>
        protected virtual string LineComment { get { return @"//"; } }
        /// <summary>
        /// Builds a comment block from the "Intent" paragraph of the HTML description shown in the
        /// wizard's browser. It returns null when the option is off, there is no wizard document,
        /// the lower-cased description does not contain the pattern name, or the description does
        /// not end in .htm or .html (for example "singleton.htm" for pattern "Singleton").
        /// </summary>
        string GetPatternInfo(ITemplateFile itf, ITemplatePattern ipt)
        {
            if (itf == null || ipt == null || !Utils.AddPatternDescrition)
            {
                return null;
            }

            IWizardWindow iwz = Utils.GetAsService<IWizardWindow>(this);
            if (iwz == null || iwz.WBDescription.Document == null)
            {
                return null;
            }

            string ipdesc = ipt.Description.ToLower();
            if (!ipdesc.Contains(ipt.PatternName.ToLower()))
            {
                return null;
            }

            string ext = Path.GetExtension(ipdesc);
            if (ext != ".htm" && ext != ".html")
            {
                return null;
            }

            try
            {
                // Two page layouts are handled: an h2 reading "Intent", or a div reading
                // "[-]Intent" or "[+]Intent" whose next sibling holds the paragraph.
                HtmlElement hel = iwz.WBDescription.Document.Body.GetElementsByTagName("h2").OfType<HtmlElement>().FirstOrDefault(e => e.InnerText.Trim() == "Intent");
                if (hel == null)
                {
                    HtmlElement hdiv = iwz.WBDescription.Document.Body.GetElementsByTagName("div").Cast<HtmlElement>().FirstOrDefault(e => e.InnerText.Trim() == @"[-]Intent" || e.InnerText.Trim() == @"[+]Intent");
                    if (hdiv == null || hdiv.NextSibling == null)
                    {
                        return null;
                    }
                    hel = hdiv.NextSibling.GetElementsByTagName("p").OfType<HtmlElement>().FirstOrDefault();
                    if (hel == null)
                    {
                        return null;
                    }
                }
                else
                {
                    // Takes the first P child of the h2's parent, wherever it sits among the
                    // siblings.
                    hel = hel.Parent.Children.OfType<HtmlElement>().FirstOrDefault(e => string.Compare(e.TagName, "P", true) == 0);
                    if (hel == null)
                    {
                        return null;
                    }
                }

                // step 1: remove the anchors; step 3: replace br with new-line (rather than removing it)
                string desc = Regex.Replace(hel.InnerHtml, @"<\s*[Aa][^>]*>[^<]*<[^>][Aa]\s*>", string.Empty, RegexOptions.IgnoreCase);
                // step 2; Html decode
                desc = WebUtility.HtmlDecode(desc);
                // step 3
                desc = Regex.Replace(desc, @"<\s*br[^>]*>", "\n", RegexOptions.IgnoreCase);
                // Line endings are normalised so that splitting on "\n" gives one entry per line;
                // empty entries are dropped by the split.
                desc = desc.Replace("\r\n", "\n").Trim();
                // step 4: appendd "//"
                var strs = desc.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(s => LineComment + s.Trim());
                // For example, "Ensure one\n\nGlobal access" becomes "//Ensure one\r\n//Global
                // access".
                desc = string.Join("\r\n", strs);
                // The comparison is case-sensitive, unlike the earlier lower-cased check against
                // the description.
                if (desc.Contains(ipt.PatternName))
                {
                    desc = string.Format("{2}{0}{1}{2}", LineComment, desc, Environment.NewLine);
                }
                else
                {
                    // For example, pattern "Singleton" with desc "//Ensure one" gives a newline,
                    // "//Singleton: //Ensure one", then a newline.
                    desc = string.Format("{3}{0}{1}: {2}{3}", LineComment, ipt.PatternName, desc, Environment.NewLine);
                }
                return desc;
            }
            catch
            {
                // Any DOM or regex failure yields null, so the file is still generated, just
                // without the description block.
                return null;
            }
        }
        #endregion

        #region Load and Init
        /// <summary>
        /// Refreshed from the index root's PatternsVersion attribute on each successful
        /// LoadTemplates; null when the attribute is absent.
        /// </summary>
        public string PatternsVersion { get; protected set; }
        protected string PatternDefinitions { get; set; }
        protected readonly StorageType Storage;
        /// <summary>
        /// The name is parsed case-insensitively into the flags enum and tested against
        /// SupportedLangs with a bitwise AND. An unknown or null name throws inside Enum.Parse and
        /// is logged as false.
        /// </summary>
        protected virtual bool CanLoadLang(string lng)
        {
            try
            {
                CodeLangEnum clm = (CodeLangEnum)Enum.Parse(typeof(CodeLangEnum), lng, true);
                ILanguageProviderMetaData l_ilpmd = Utils.GetAsService<ILanguageProviderMetaData>(this);
                return (clm & l_ilpmd.SupportedLangs) != 0;
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.ERROR, "BaseLanguageProvider.CanLoadLang exception: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Returns null when there is no project info, the repository gives no reader, or loading
        /// fails (after a message box). The returned sequence is lazy: CanLoadLang and T.Init run
        /// when the caller enumerates it, outside this try, so their exceptions surface there.
        /// </summary>
        public virtual IEnumerable<ITemplatePattern> LoadTemplates(IWin32Window iwnd)
        {
            if (MEFController.ProjectInfo == null)
            {
                return null;
            }

            XmlReader reader = null;
            try
            {
                // read from a repository
                reader = _repository.GetIndex(iwnd);
                if (reader == null)
                {
                    return null;
                }

                // The whole document is read here, so closing the reader in finally does not
                // affect the later lazy query over its elements.
                XDocument xd = XDocument.Load(reader, LoadOptions.None);
                // cache some info
                PatternsVersion = xd.Root.Attribute("PatternsVersion") == null ? null : xd.Root.Attribute("PatternsVersion").Value;

                // create ITemplatePatterns from PatternTemplate elements whose language can be loaded
                return xd.Root.Elements("PatternTemplate").Where(x => CanLoadLang(x.Attribute("CodeLang").Value)).Select(e =>
                {
                    // init every pattern
                    ITemplatePattern ipt = new T();
                    ipt.Init(this, e);
                    return ipt;
                });
            }
            catch (Exception ex)
            {
                Utils.ShowMessageBox(iwnd, ex.Message, @"Can not load templates");
                return null;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        #endregion Load and Init

        #region IServiceProvider Members
        /// <summary>
        /// IServiceProvider
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public virtual object GetService(Type serviceType)
        {
            // do not forward these requests to the project info
            if (serviceType == typeof(IRepository))
            {
                return _repository;
            }
            // The provider answers for itself as both ILanguageProvider and IServiceProvider.
            if (serviceType == typeof(ILanguageProvider) || serviceType == typeof(IServiceProvider))
            {
                return this;
            }
            if (serviceType == typeof(IWizardWindow) || serviceType == typeof(ITabWizard))
            {
                // Both wizard interfaces are resolved by asking the project's IWizardWindow for
                // the requested type. The result is null when there is no project info or no
                // wizard window.
                return MEFController.ProjectInfo == null || Utils.GetAsService<IWizardWindow>(MEFController.ProjectInfo) == null ?
                    null : Utils.GetAsService<IWizardWindow>(MEFController.ProjectInfo).GetService(serviceType);
            }
            if (serviceType == typeof(IProjectInfo))
            {
                // May be null before a project is set; LoadTemplates relies on this value to
                // decide whether to load anything.
                return MEFController.ProjectInfo;
            }
            // we must return something
            return MEFController.ProjectInfo == null ? null : MEFController.ProjectInfo.GetService(serviceType);
        }
        #endregion IServiceProvider Members
        #region IDisposable Members
        /// <summary>
        /// Holds nothing to release; the finalizer calls it as well, so it must stay harmless to
        /// call more than once.
        /// </summary>
        public void Dispose()
        {
        }
        ~BaseLanguageProvider()
        {
            Dispose();
        }
        #endregion IDisposable Members
    }

    /// <summary>
    /// Event data holding the close reason as a plain integer field.
    /// </summary>
    public class EventWizardWindowClosed : EventArgs
    {
        public int CloseReason;
    }
}
