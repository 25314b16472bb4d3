/*
 * Declares four sealed language providers, each exported through MEF with
 * ExportLanguageProviderAttribute metadata: its provider name, the languages it serves, the file
 * extensions it claims, and the XML index file it reads from the file system. Each class sets its
 * Logo header text in a private constructor. When asked for ILanguageProviderMetaData, each
 * returns its own metadata from MEFController.Instance, looked up by the same string as its
 * ProviderName. Every other service request falls through to BaseLanguageProvider, and only the VB
 * provider changes the line-comment token.
 */
using System;
using System.ComponentModel.Composition;
using Common;

namespace Common
{
   /// <summary>
   /// ProviderName here is the same string that GetService below uses as the key into
   /// MEFController.Instance, so the two must be changed together.
   /// </summary>
   [ExportLanguageProvider(ProviderName = "Default CSharp", Description = "CSharp LangProvider"
                             , SupportedLangs = CodeLangEnum.CSharp, Extensions = new string[] { ".cs" }
                             , LPIndexFile = "CSharpTemplates.xml"
                             , SavedAs = StorageType.FileSystem)]
   public sealed class DefaultCSharpProvider : BaseLanguageProvider<Repository, TemplatePattern>
   {
      // The constructor is private, so no code outside this class can create the provider with
      // new.
      private DefaultCSharpProvider()
         : base()
      {
         // The header is two lines separated by \r\n, each prefixed with the C-style line comment
         // so that it can sit at the top of generated code.
         Logo = "//This source code was generated using Visual Studio Design Patterns add-in\r\n//You can find the source code and binaries at http://codetemplates.example";
      }
      #region IServiceProvider
      // Returns this provider's own exported metadata for ILanguageProviderMetaData;
      // Repository.Init reads SavedAs and LPIndexFile from that metadata to build its index path.
      public override object GetService(Type serviceType)
      {
         if (serviceType == typeof(ILanguageProviderMetaData))
            return MEFController.Instance["Default CSharp"];
         // All other service types are delegated unchanged to BaseLanguageProvider.
         return base.GetService(serviceType);
      }
      #endregion
   }

   [ExportLanguageProvider(ProviderName = "Default VB", Description = "VB LangProvider"
                             , SupportedLangs = CodeLangEnum.VB, Extensions = new string[] { ".vb" }
                             , LPIndexFile = "VBTemplates.xml"
                             , SavedAs = StorageType.FileSystem)]
   public sealed class DefaultVBProvider : BaseLanguageProvider<Repository, TemplatePattern>
   {
      private DefaultVBProvider()
         : base()
      {
         // The VB header uses apostrophe comments, matching the LineComment override below.
         Logo = "'This source code was generated using Visual Studio Design Patterns add-in\r\n'You can find the source code and binaries at http://codetemplates.example";
      }

      // Replaces the base line-comment token with the VB apostrophe; the other three providers
      // here keep the base value.
      protected override string LineComment
      {
         get { return "'"; }
      }
      #region IServiceProvider
      public override object GetService(Type serviceType)
      {
         if (serviceType == typeof(ILanguageProviderMetaData))
            return MEFController.Instance["Default VB"];
         return base.GetService(serviceType);
      }
      #endregion
   }

   /// <summary>
   /// Serves native C++ and lists managed C++ as compatible. It shares its extension list and
   /// CPPTemplates.xml with ManagedCPPProvider, and Repository.GetCodeFolder maps both languages to
   /// the same Cpp code folder.
   /// </summary>
   [ExportLanguageProvider(ProviderName = "Default NativeCPP", Description = "Native CPP LangProvider"
                             , SupportedLangs = CodeLangEnum.NativeCpp
                             , CompatibleLangs = CodeLangEnum.ManagedCpp
                             , Extensions = new string[] { ".h", ".cpp", ".cxx", ".cc", ".hpp", ".c", ".hxx", ".hh", ".tli", ".tlh", ".inl" }
                             , LPIndexFile = "CPPTemplates.xml"
                             , SavedAs = StorageType.FileSystem)]
   public sealed class NativeCPPProvider : BaseLanguageProvider<Repository, TemplatePattern>
   {
      private NativeCPPProvider()
         : base()
      {
         Logo = "//This source code was generated using Visual Studio Design Patterns add-in\r\n//You can find the source code and binaries at http://codetemplates.example";
      }
      #region IServiceProvider
      public override object GetService(Type serviceType)
      {
         if (serviceType == typeof(ILanguageProviderMetaData))
            return MEFController.Instance["Default NativeCPP"];
         return base.GetService(serviceType);
      }
      #endregion
   }

   /// <summary>
   /// This attribute sets no CompatibleLangs, so that property keeps its default value.
   /// </summary>
   [ExportLanguageProvider(ProviderName = "Default ManagedCPP", Description = "ManagedCPP LangProvider"
                             , SupportedLangs = CodeLangEnum.ManagedCpp
                             , Extensions = new string[] { ".h", ".cpp", ".cxx", ".cc", ".hpp", ".c", ".hxx", ".hh", ".tli", ".tlh", ".inl" }
                             , LPIndexFile = "CPPTemplates.xml"
                             , SavedAs = StorageType.FileSystem)]
   public sealed class ManagedCPPProvider : BaseLanguageProvider<Repository, TemplatePattern>
   {
      private ManagedCPPProvider()
         : base()
      {
         Logo = "//This source code was generated using Visual Studio Design Patterns add-in\r\n//You can find the source code and binaries at http://codetemplates.example";
      }
      #region IServiceProvider
      public override object GetService(Type serviceType)
      {
         if (serviceType == typeof(ILanguageProviderMetaData))
            return MEFController.Instance["Default ManagedCPP"];
         return base.GetService(serviceType);
      }
      #endregion
   }
}
