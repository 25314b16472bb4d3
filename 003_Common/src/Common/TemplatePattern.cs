/*
 * Builds a code-pattern description from a PatternTemplate XML element and serves it through
 * ITemplatePattern. Init stores the language provider and takes its default storage and
 * repository. It then reads the element's attributes and PatternProperties children, lets the
 * repository fill picture and description, and fills remaining blanks with defaults. Finally it
 * calls LoadCodeTemplates, which creates file and argument objects and adds default child elements
 * to the caller's XML where they are missing. GetService answers for the pattern itself and
 * forwards other requests to the provider. The static constructor works out, once, the VS version
 * used as the minimum-version fallback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Globalization;

namespace Common
{
    public class TemplatePattern : IServiceProvider, ITemplatePattern
    {
        #region private Fields

        /// <summary>
        /// Filled by the static constructor with the three-letter region codes of all specific
        /// cultures whose region can be built.
        /// </summary>
        private static readonly string[] _countryCodes;

        /// <summary>
        /// Fallback for MinVSVersion: Utils.VSVersion parsed with invariant number format (e.g.
        /// "14.0" gives 14f), or 9.0 when parsing throws.
        /// </summary>
        private static readonly float _fCtrVSVersion;
        static TemplatePattern()
        {
            try
            {
                _fCtrVSVersion = float.Parse(Utils.VSVersion, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            }
            catch
            {
                _fCtrVSVersion = 9.0f;
            }
            // A culture whose region lookup throws is logged as a warning and mapped to null, then
            // filtered out. One bad culture therefore cannot make type initialisation fail.
            _countryCodes = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                                       .Select(culture =>
                                       {
                                           try
                                           {
                                               return new RegionInfo(culture.LCID).ThreeLetterISORegionName;
                                           }
                                           catch(Exception e)
                                           {
                                               Logging.Instance.Log((int)LogOption.WARNING, "static TemplatePattern: Can't find 3 letter culture for {0}, exception:{1}", culture.EnglishName, e.Message);
                                               return null;
                                           }
                                       }).Where(s => s != null).ToArray();
        }

        #endregion

        /// <summary>
        /// Linear scan of the specific cultures, comparing upper-cased three-letter region codes:
        /// "usa" becomes "USA" and yields "US". Returns null when no region matches; a name of any
        /// length other than 3 throws ArgumentException.
        /// </summary>
        public string ConvertThreeLetterNameToTwoLetterName(string name)
        {
            if (name.Length != 3)
            {
                throw new ArgumentException("name must be three letters.");
            }
            name = name.ToUpper();
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                RegionInfo region;
                try
                {
                    region = new RegionInfo(culture.LCID);
                }
                catch (ArgumentException)
                {
                    // Cultures whose LCID yields no region raise ArgumentException and are
                    // skipped.
                    continue;
                }
                if (region.ThreeLetterISORegionName.ToUpper() == name)
                {
                    return region.TwoLetterISORegionName;
                }
            }
            return null;
        }

        /// <summary>
        /// Stays FileSystem until Init finds provider metadata, then takes its SavedAs. It seeds
        /// PictureStoredAs, DescriptionStoredAs and the StoredAs attribute of the default file
        /// template.
        /// </summary>
        private StorageType DefaultStorage = StorageType.FileSystem;

        protected ILanguageProvider _languageProvider;

        public TemplatePattern()
        {
        }

        /// <summary>
        /// Virtual hooks with neutral defaults: no cell formatting, every pattern may be generated,
        /// and TemplateVersion is 0, so derived patterns override only what differs.
        /// </summary>
        public virtual void UIFormatTemplatePattern(DataGridViewCellFormattingEventArgs e)
        {

        }

        public virtual bool CanGeneratePattern(IWizardWindow iww)
        {
            return true;
        }

        public virtual int TemplateVersion
        {
            get
            {
                return 0;
            }
        }

        public virtual void Init(ILanguageProvider languageProvider, XElement templateElem)
        {
            _languageProvider = languageProvider;
            // With a null provider, DefaultStorage stays FileSystem and no repository is taken.
            if (_languageProvider != null)
            {
                ILanguageProviderMetaData iLP = Utils.GetAsService<ILanguageProviderMetaData>(_languageProvider);
                DefaultStorage = iLP == null ? StorageType.FileSystem : iLP.SavedAs;
                _iRepository = Utils.GetAsService<IRepository>(_languageProvider);
            }
            // are we loading completely empty template ?
            if (templateElem == null || templateElem.Attribute("PatternName") == null || templateElem.Attribute("CodeLang") == null || templateElem.Name != "PatternTemplate")
            {
                // Early exit leaves every property except the provider, storage and repository
                // unset.
                return;
            }
            PatternName = templateElem.Attribute("PatternName").Value;
            // Any exception below, such as a repository error or a service the provider lacks, is
            // caught and shown in a message box titled with PatternName. Properties assigned
            // before the failure keep their values and Init returns normally.
            try
            {
                try
                {
                    // Case-insensitive parse, so "csharp" gives CSharp; Enum.Parse also accepts
                    // comma-separated names or a number. Unrecognised text gives None, which later
                    // produces no default file template.
                    CodeLanguage = (CodeLangEnum)Enum.Parse(typeof(CodeLangEnum), templateElem.Attribute("CodeLang").Value, true);
                }
                catch
                {
                    CodeLanguage = CodeLangEnum.None;
                }

                XElement patternPropertie = templateElem.Element("PatternProperties");
                // Defaults are set before the property loop so that listed children can override
                // them.
                PictureStoredAs = DefaultStorage;
                DescriptionStoredAs = DefaultStorage;
                Culture = "eng";
                MinVSVersion = _fCtrVSVersion;
                if (patternPropertie != null)
                {
                    float temp = _fCtrVSVersion;
                    // Child names not listed below are ignored, and a repeated child overwrites
                    // the earlier one.
                    foreach (XElement e in patternPropertie.Elements())
                    {
                        switch (e.Name.ToString())
                        {
                            case "PatternAlias":
                                PatternAlias = e.Value;
                                break;
                            case "MinVSVersion":
                                // Invariant parsing reads "10.5" as 10.5 in any UI culture. On
                                // failure TryParse leaves temp at 0, hence the reset to the
                                // fallback.
                                if (!float.TryParse(e.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
                                {
                                    temp = _fCtrVSVersion;
                                }
                                MinVSVersion = temp;
                                break;
                            case "Picture":
                                _iRepository.GetPicture(this, e);
                                break;
                            case "OnlineResources":
                                OnlineResources = e.Value;
                                break;
                            case "CompilerSyntax":
                                CompilerSyntax = e.Value;
                                break;
                            case "ProgrammingStyle":
                                ProgrammingStyle = e.Value;
                                break;
                            case "Description":
                                _iRepository.GetDescription(this, e);
                                break;
                            case "Category":
                                Category = e.Value;
                                break;
                            case "Culture":
                                Culture = e.Value;
                                break;
                        }
                    }
                }
                IProjectInfo iPi = Utils.GetAsService<IProjectInfo>(_languageProvider);
                // When no resources are declared, a web-search address is built from PatternName
                // and the project's CodeLang, e.g. terms Singleton+software+design+pattern+CSharp.
                // This reads IProjectInfo from the provider.
                if (OnlineResources == null)
                {
                    OnlineResources = String.Format("www.bing.com/search?q={0}+software+design+pattern+{1}", PatternName, iPi.CodeLang);
                }

                if (Description == null)
                {
                    // A null element asks the repository to supply a description for a pattern
                    // that declares none; the picture is handled the same way below.
                    _iRepository.GetDescription(this, null);
                }
                if (Picture == null)
                {
                    _iRepository.GetPicture(this, null);
                }
                if (ProgrammingStyle == null)
                {
                    ProgrammingStyle = "Plain";
                }
                if (PatternAlias == null)
                {
                    PatternAlias = PatternName;
                }

                // Runs last so that PatternName, CodeLanguage and DefaultStorage are final before
                // the default file template is derived from them.
                LoadCodeTemplates(templateElem);
            }
            catch(Exception e)
            {
                Utils.ShowMessageBox(Utils.GetAsService<IWizardWindow>(_languageProvider) as IWin32Window, e.Message, @"Can not initialize template " + PatternName);
            }
        }

        /// <summary>
        /// Changes templateElem itself: a missing or empty FileTemplates or TemplateArguments
        /// element gets default children appended, so the XML tree the caller holds gains them.
        /// </summary>
        protected virtual void LoadCodeTemplates(XElement templateElem)
        {
            XElement f = templateElem.Element("FileTemplates");
            // alright file templates are supposed to be in the form of
            //
            // <FileTemplates>
            //  <FileTemplate FileItemName='$APPLICATION$.cs' StoredAs='FileSystem'>
            //   <![CDATA[// ----------------------------------------------------------------------...]]></FileTemplate>
            // </FileTemplates

            if (f == null)
            {
                // For a language without a default, e.g. JS, GetDefaultFileTemplate returns null,
                // which XElement ignores as content. This leaves an empty FileTemplates element
                // and no TemplateFiles.
                f = new XElement("FileTemplates",
                                 GetDefaultFileTemplate());
                templateElem.Add(f);
            }
            else if (!f.Elements().Any())
            {
                // Either user or lazy package creator created an empty FileTemplates element
                //  Fixes it for him...
                f.Add(GetDefaultFileTemplate());
            }
            // Only FileTemplate children count. ToArray builds each TemplateFile once instead of
            // on every enumeration.
            TemplateFiles = f.Elements("FileTemplate").Select(e => new TemplateFile(this, e)).ToArray();

            //TemplateArguments
            XElement templateArgument = templateElem.Element("TemplateArguments");

            if (templateArgument == null)
            {
                templateArgument = new XElement("TemplateArguments", GetDefaultArgTemplate());
                templateElem.Add(templateArgument);
            }
            else if (!templateArgument.Elements().Any())
            {
                // Either user or lazy package creator created an empty TemplateArguments element
                //  Fixes it for him...
                templateArgument.Add(GetDefaultArgTemplate());
            }
            // IsRuntime missing or equal to "false" in any letter case gives TemplateArgument. Any
            // other value, including the default argument's "True", gives TemplateRuntimeArgument.
            Arguments = templateArgument.Elements("TemplateArgument").Select
                (e => (e.Attribute("IsRuntime") == null || e.Attribute("IsRuntime").Value.ToUpperInvariant() == @"FALSE")
                                ? new TemplateArgument(this, e) as ITemplateArgument
                                : new TemplateRuntimeArgument(this, e) as ITemplateArgument).ToArray();
        }

        /// <summary>
        /// Example: PatternName Observer with CSharp gives element text ObserverTemplate.cs,
        /// FileItemName Observer.cs and StoredAs set to the DefaultStorage name, such as
        /// FileSystem. Both C++ kinds share the .h naming. None, or a value combining several
        /// flags, matches no case and returns null.
        /// </summary>
        private XElement GetDefaultFileTemplate()
        {
            string templateFileName = null;
            string fileItemName = null;

            switch (CodeLanguage)
            {
                case CodeLangEnum.CSharp:
                    templateFileName = PatternName + "Template.cs";
                    fileItemName = PatternName + ".cs";
                    break;
                case CodeLangEnum.VB:
                    templateFileName = PatternName + "Template.vb";
                    fileItemName = PatternName + ".vb";
                    break;
                case CodeLangEnum.NativeCpp:
                case CodeLangEnum.ManagedCpp:
                    templateFileName = PatternName + "Template.h";
                    fileItemName = PatternName + ".h";
                    break;
                default:
                    return null;
            }
            return new XElement("FileTemplate", new object[] { templateFileName, new XAttribute("FileItemName", fileItemName), new XAttribute("StoredAs", DefaultStorage.ToString()) });
        }

        /// <summary>
        /// The default argument is RootNamespace, marked runtime, so LoadCodeTemplates turns it
        /// into a TemplateRuntimeArgument.
        /// </summary>
        private XElement GetDefaultArgTemplate()
        {
            return new XElement("TemplateArgument",
                                  new object[] {
                                       new XAttribute("ArgumentName", "RootNamespace"),
                                       new XAttribute("IsRuntime", "True"),
                                       new XAttribute("Description", "Name Space")
                                  }
                                );
        }

        #region ITemplate Members

        public virtual IEnumerable<ITemplateArgument> Arguments
        {
            get;
            set;
        }

        public float MinVSVersion
        {
            get;
            set;
        }

        public string Picture
        {
            get;
            set;
        }

        public StorageType PictureStoredAs
        {
            get;
            set;
        }

        public string OnlineResources
        {
            get;
            set;
        }

        public string CompilerSyntax
        {
            get;
            set;
        }

        public string ProgrammingStyle
        {
            get;
            set;
        }

        public string PatternName
        {
            get;
            set;
        }

        public string PatternAlias
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public StorageType DescriptionStoredAs
        {
            get;
            set;
        }

        public CodeLangEnum CodeLanguage
        {
            get;
            set;
        }

        public string Category
        {
            get;
            set;
        }

        public string Culture
        {
            get;
            set;
        }

        public virtual IEnumerable<ITemplateFile> TemplateFiles
        {
            get;
            set;
        }
        #endregion

        #region IServiceProvider Implementation

        /// <summary>
        /// Resolution order: ITemplatePattern or IServiceProvider gives this; ILanguageProvider
        /// gives the stored provider, which is null before Init. Any other type is forwarded to the
        /// provider's GetService, or gives null without a provider. File and argument objects are
        /// constructed with this pattern as owner.
        /// </summary>
        public Object GetService(Type serviceType)
        {
            if ((serviceType == typeof(ITemplatePattern)) || (serviceType == typeof(IServiceProvider)))
            {
                return this;
            }
            else if (serviceType == typeof(ILanguageProvider))
            {
                return _languageProvider;
            }
            else if (_languageProvider != null)
            {
                return _languageProvider.GetService(serviceType);
            }
            return null;
        }

        #endregion

        #region private Fields

        private static readonly string[] _descrExts = new string[] { ".htm", ".html", ".rtf", ".txt"};
        private static readonly string[] _pictExts = new string[] { ".png", ".jpg", ".gif", ".bmp"};
        /// <summary>
        /// Taken from the provider in Init. Init calls it for pictures and descriptions, so it must
        /// be present whenever a valid element is loaded.
        /// </summary>
        private IRepository _iRepository;

        #endregion
    }

}
