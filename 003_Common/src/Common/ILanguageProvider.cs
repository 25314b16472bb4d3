/*
 * Declares the contracts shared between language providers, their template repositories, template
 * patterns and the wizard window, plus the flag enums for languages, licences, storage kinds and
 * popup windows. Most contracts extend IServiceProvider, so a pattern, argument or file can be
 * asked for related services. TemplatePattern answers for itself and its provider, and hands every
 * other service type to its ILanguageProvider. The metadata interfaces carry DefaultValue
 * attributes giving the value assumed when a provider declares none. The two delegates at the top
 * type the project-update events of IProjectInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml;
using System.ComponentModel;
using System.IO;

namespace Common
{
    /// <summary>
    /// Type of IProjectInfo.CanUpdateVSProject. IProjectInfo.OnValidatePattern takes the same
    /// EventValidaton argument and an object sender, so by delegate contravariance it can be bound
    /// to this delegate.
    /// </summary>
    public delegate void CanUpdateVSProjectDelegate(IServiceProvider sender, EventValidaton e);

    /// <summary>
    /// Type of IProjectInfo.UpdateVSProject. IProjectInfo.OnUpdateVSProject has a compatible
    /// signature in the same way.
    /// </summary>
    public delegate void UpdateVSProjectDelegate(IServiceProvider sender, EventGeneration e);

    public interface IAboutWnd
    {
        DialogResult ShowDialog(IWin32Window owner);
    }

    public interface ILangProviderRegistration
    {
        string Location { get; }

        string CodeLangProviderName { get; }

        bool InUse { get; set; }

        bool Purge();
    }

    /// <summary>
    /// TemplatePattern.Init receives this provider and, through Utils.GetAsService, asks it for
    /// ILanguageProviderMetaData, IRepository, IProjectInfo and IWizardWindow. Any of these it
    /// cannot supply changes how a pattern initialises.
    /// </summary>
    public interface ILanguageProvider : IServiceProvider
    {
        bool IsValidExtension(string ext);

        IEnumerable<FileData> GenerateCodeFiles(ITemplatePattern ipt);

        IEnumerable<ITemplatePattern> LoadTemplates(IWin32Window iwnd);

        string PatternsVersion{get;}

        bool RegisterLP(bool bInUse, IDictionary savedState, string msiDirPath, IWin32Window iParentWnd);

        bool UnregisterLP(IDictionary savedState);
        void AboutLP(IWizardWindow iww);
        bool IsValidArgument(ITemplateArgument ita);
    }

    /// <summary>
    /// SupportedLangs and CompatibleLangs are CodeLangEnum flag sets, so one provider can list
    /// several languages; for example VB | CSharp is 0x03. SavedAs becomes the default picture,
    /// description and file-template storage of each pattern that TemplatePattern.Init loads with
    /// this provider.
    /// </summary>
    public interface ILanguageProviderMetaData : IProviderMetaData
    {
        [DefaultValue(CodeLangEnum.None)]
        CodeLangEnum SupportedLangs { get; }

        [DefaultValue(CodeLangEnum.None)]
        CodeLangEnum CompatibleLangs { get; }

        [DefaultValue(null)]
        string LPIndexFile { get; }

        [DefaultValue("TemplateLibrary")]
        string LPRepositoryName { get; }

        [DefaultValue(null)]
        string[] Extensions { get; }

        [DefaultValue(StorageType.FileSystem)]
        StorageType SavedAs { get; }
    }

    public interface IPackageInstall
    {
        void PostInstallPackage(IWin32Window iwnd = null);
    }

    public interface IProjectInfo : IServiceProvider
    {
        string ProjectName { get; }

        string FileName { get; }

        string SolutionFileName { get; }

        CodeLangEnum CodeLang { get; }

        event CanUpdateVSProjectDelegate CanUpdateVSProject;

        event UpdateVSProjectDelegate UpdateVSProject;

        void OnValidatePattern(object sender, EventValidaton e);

        void OnUpdateVSProject(object sender, EventGeneration e);

        IEnumerable<ILanguageProvider> CreateSpecificLanguageProviders(Predicate<ILanguageProviderMetaData> filter);

        TimeSpan LoadingTime { get; }

        IWizardWindow WizardWindow { get; }

        Dictionary<string, string> ProjectProperties { get; }
    }


    public interface IProviderMetaData
    {
        [DefaultValue("")]
        string Description { get; }

        [DefaultValue("")]
        string ProviderName { get; }

        [DefaultValue(PatternLicense.Free)]
        PatternLicense LicenseType { get; }
    }

    /// <summary>
    /// TemplatePattern.Init calls GetPicture and GetDescription with the pattern's XML element when
    /// one is declared. It calls them with a null element when the pattern declares none, so
    /// implementations must accept null.
    /// </summary>
    public interface IRepository : IDisposable
    {
        void Init(ILanguageProvider ilp);

        string GetCodeFilePath(ITemplateFile itf);

        void GetDescription(ITemplatePattern itp, XElement el);

        XmlReader GetIndex(IWin32Window iwnd);

        void GetPicture(ITemplatePattern itp, XElement el);

        string GetTemplatePath(string PatternName);

        void LoadTFContent(ITemplateFile itf);

        void UpdatePicture(ITemplatePattern itp, IWizardWindow iww);

        void UpdateDescription(ITemplatePattern itp, IWizardWindow iww);

        /// <summary>
        /// Returns a stream for the given location string.
        /// </summary>
        Stream this[string newlocation] { get; }
    }
    public interface ISearchProviderMetaData : IProviderMetaData
    {
        [DefaultValue(WindowPopupEnum.None)]
        WindowPopupEnum SupportedWnds { get; }

        [DefaultValue(null)]
        string URL { get; }
    }

    public interface ITabWizard : IServiceProvider
    {
        IEnumerable<ITemplatePattern> Templates { get; }

        ITemplatePattern SelectedPattern { get; }
    }

    /// <summary>
    /// IsRuntime matches the IsRuntime XML attribute; TemplatePattern.LoadCodeTemplates chooses the
    /// concrete argument class from that attribute.
    /// </summary>
    public interface ITemplateArgument : IServiceProvider
    {
        string ArgumentName { get; }

        string Description { get; }

        string Value { get; set; }

        bool IsRuntime { get; }
    }

    public interface ITemplateFile : IServiceProvider
    {
        string FileItemName { get; }

        string FileTemplate { get; }

        StorageType StoredAs { get; }

        string FileTemplateContent { get; set; }
    }

    /// <summary>
    /// TemplatePattern.Init only reads an element named PatternTemplate that carries both
    /// PatternName and CodeLang attributes. Any other element leaves the pattern almost empty.
    /// </summary>
    public interface ITemplatePattern : IServiceProvider
    {
        void Init(ILanguageProvider languageProvider, XElement templateElem);

        string PatternName { get; set; }

        string PatternAlias { get; set; }

        string Description { get; set; }

        StorageType DescriptionStoredAs { get; set; }

        float MinVSVersion { get; set; }

        string Category { get; set; }

        void UIFormatTemplatePattern(DataGridViewCellFormattingEventArgs e);

        bool CanGeneratePattern(IWizardWindow iww);

        string CompilerSyntax { get; set; }

        string ProgrammingStyle { get; set; }

        string Culture { get; set; }

        IEnumerable<ITemplateArgument> Arguments { get; set; }
        
        CodeLangEnum CodeLanguage{ get;set;}

        string Picture { get; set; }

        StorageType PictureStoredAs { get; set; }

        string OnlineResources { get; set; }

        IEnumerable<ITemplateFile> TemplateFiles { get; set; }

        int TemplateVersion { get; }
    }

    public interface IWizardWindow : IDisposable, IServiceProvider
    {
        DialogResult ShowWizardWindow(IWin32Window parent);

        IWin32Window VSWindow { get; }

        PictureBox Diagram { get; }

        void LoadImageFromStream(Stream strp);

        RichTextBox RTBDescription { get; }

        WebBrowser WBDescription { get; }

        LinkLabel OnlineResources { get; }

        event WizardWindowClosedDelegate WizardWindowClosed;

        bool IsRestarting { get; set; }
    }

    /// <summary>
    /// Each member is a single bit of a ushort, so values combine; for example CSharp | JS is 0x42.
    /// None is zero, the value of a set with no language. The Description texts give display names.
    /// </summary>
    [Flags]
    public enum CodeLangEnum : ushort
    {
        [Description("Unknown Project Type")]
        None = 0x00,
        [Description("VB.Net")]
        VB = 0x01,
        [Description("c#")]
        CSharp = 0x02,
        [Description("C/C++")]
        NativeCpp = 0x04,
        [Description("C++/CLI")]
        ManagedCpp = 0x08,
        [Description("Type Script")]
        TypeScript = 0x10,
        [Description("F#")]
        FSharp = 0x20,
        [Description("JavaScript")]
        JS = 0x40,
        [Description("CSS")]
        CSS = 0x80
    }

    /// <summary>
    /// Free is 0 and so equals the empty set. HasFlag(Free) is therefore true for every value, so
    /// Free has to be tested by equality. Trial | Premium is 3.
    /// </summary>
    [Flags]
    public enum PatternLicense : uint
    {
        Free = 0x00,
        Trial = 0x01,
        Premium = 0x02
    }

    /// <summary>
    /// Success is the first member, so it is 0 and also the default value of the type.
    /// </summary>
    public enum ResultEnum
    {
        Success,
        UnknownError,
        ItemExists,
        FileExists,
        AutomationError,
        MissingFileTemplate,
        BadFileExtension,
        UnlicensedLanguageProvider,
        UserCancelled,
        Retry
    }

    /// <summary>
    /// Text through EncryptedZip take 0 to 3. EmbeddedResource is pinned to 5, so
    /// EmbeddedEncryptedResource is 6, Url is 7 and no member has value 4. TemplatePattern writes
    /// these into XML by name, through ToString.
    /// </summary>
    public enum StorageType : uint
    {
        Text,
        FileSystem,
        Zip,
        EncryptedZip,
        EmbeddedResource = 0x5,
        EmbeddedEncryptedResource,
        Url
    }

    public delegate void WizardWindowClosedDelegate(object sender, EventWizardWindowClosed e);

    /// <summary>
    /// Each window kind is its own bit, so one search provider can declare several, e.g. CodeWindow
    /// | ErrorList is 0x09.
    /// </summary>
    [Flags]
    public enum WindowPopupEnum :uint
    {
        None = 0x00,
        [Description("Code Window")]
        CodeWindow = 0x01,
        [Description("XAML Editor")]
        XAMLEditor = 0x02,
        [Description("Reference Item")]
        ReferenceItem = 0x04,
        [Description("Error List")]
        ErrorList = 0x08,
        [Description("HTML Context")]
        HTML = 0x10
    }
}
