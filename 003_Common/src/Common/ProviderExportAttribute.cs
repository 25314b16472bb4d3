using System;
using System.ComponentModel.Composition;

namespace Common
{
   /// <summary>
   /// Because some limitations we need to define an eport attribute with metadata. Atributes with 
   /// ctor parameters does not seems to work this way (at least not 
   /// automatically by MEF), so we need to initialize properties.
   /// </summary>
   [MetadataAttribute, AttributeUsage(  AttributeTargets.Class, AllowMultiple = false)]
   public class ExportLanguageProviderAttribute : ExportAttribute, ILanguageProviderMetaData
   {
      public CodeLangEnum SupportedLangs { get; set; }
      public CodeLangEnum CompatibleLangs { get; set; }
      public string Description { get; set; }
      public string ProviderName { get; set; }
      public string LPIndexFile { get; set; }
      public string LPRepositoryName { get; set; }
      /// <summary>
      /// Extensions stays null when the attribute does not set it.
      /// </summary>
      public string[] Extensions {get;set;}
      public PatternLicense LicenseType { get; set; }
      public StorageType SavedAs { get; set; }

      /// <summary>
      /// The export contract is the ILanguageProvider interface, so importers find providers by
      /// that type. The settable properties supply the metadata.
      /// </summary>
      public ExportLanguageProviderAttribute()
         : base(typeof(ILanguageProvider))
      {
         LicenseType = PatternLicense.Free;
         // Unset names and descriptions are empty strings, never null.
         Description = ProviderName = string.Empty;
         LPIndexFile = null;
         SavedAs = StorageType.FileSystem;
         // This default applies to every provider above, because none of them sets
         // LPRepositoryName.
         LPRepositoryName = "TemplateLibrary";
      }
   }
   /// <summary>
   /// Because some limitations we need to define an eport attribute with metadata. Atributes with 
   /// ctor parameters does not seems to work this way (at least not 
   /// automatically by MEF), so we need to initialize properties.
   /// </summary>
   [MetadataAttribute, AttributeUsage( AttributeTargets.Class, AllowMultiple = false)]
   public class ExportSearchProviderAttribute : ExportAttribute, ISearchProviderMetaData
   {
      public string Description { get; set; }
      public string ProviderName { get; set; }
      public string LPIndexFile { get; set; }

      public WindowPopupEnum SupportedWnds { get; set; }
      public string URL { get; set; }
      public PatternLicense LicenseType { get; set; }

      /// <summary>
      /// This contract is the SearchProvider type itself. LPIndexFile and URL stay null unless the
      /// attribute sets them.
      /// </summary>
      public ExportSearchProviderAttribute() 
         : base(typeof(SearchProvider))
      {
         LicenseType = PatternLicense.Free;
         Description = ProviderName = string.Empty;
      }
   }
}
