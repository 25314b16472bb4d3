/*
 * Builds web search URLs from text selected in an editor and keeps, per provider, the set of
 * windows where the search is offered. CreateContext makes a Context for a project; a caller fills
 * in SelectedText, and GetNavigationUrl appends the escaped SearchPhrase to the provider's
 * metadata URL. Each of the eight sealed providers is a MEF export whose attribute carries its
 * name, base URL and supported windows, and it overrides only DefaultSearchLocations beside its
 * private constructor. The constructor fetches the metadata by runtime class name. SearchLocations
 * reads or writes a per-user registry override under a subkey named after the provider, masked by
 * the supported windows.
 */
using System;
using Microsoft.Win32;
using System.ComponentModel.Composition;
using Common;

namespace Common
{
   #region "SearchProvider"
   /// <summary>
   /// The base type is not abstract; a direct instance keeps Metadata null, so SearchLocations and
   /// GetNavigationUrl need a subclass.
   /// </summary>
   public class SearchProvider
   {
      /// <summary>
      /// Suffix starts null, so SearchPhrase is just the trimmed SelectedText until a caller sets
      /// Suffix.
      /// </summary>
      public Context CreateContext(IProjectInfo prInf)
      {
         return new Context()
                    {
                        Suffix = null // never use it ... it's for wrappers
                       , ProjectInfo = prInf
                    };
      }

      /// <summary>
      /// This is the fallback window set used when no registry override exists; subclasses narrow
      /// it, and CodeProject, Yahoo and Ask offer only the code window.
      /// </summary>
      protected virtual WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML; } }
      public WindowPopupEnum SearchLocations    /* a custom value in the registry can overwrite this */
      {
          //using intersection with supported wnd
         get
         {
             // If the provider's subkey is missing, this default is returned as is, without
             // masking by SupportedWnds; only a value coming through an existing key gets masked.
             WindowPopupEnum ret = DefaultSearchLocations;
             // The key is opened read-only under the application hive plus ProviderName, so each
             // provider keeps its own override.
             using (RegistryKey key = Registry.CurrentUser.OpenSubKey(string.Format(@"{0}\{1}", Utils.AppHive, this.Metadata.ProviderName), false))
             {
                 if (key != null)
                 {
                     // GetValue returns the default when the SearchLocations value is absent, so
                     // an existing key without that value still yields the default, which is then
                     // masked.
                     ret = (WindowPopupEnum)Convert.ToUInt32(key.GetValue("SearchLocations", ret));
                     // Bits the provider does not list in SupportedWnds are cleared, so a stale or
                     // hand-edited registry value cannot enable an unsupported window.
                     ret &= this.Metadata.SupportedWnds;
                     key.Close();
                 }
             }
             return ret;
         }
         // Creates the subkey if needed and stores a DWORD, which the getter reads back through
         // Convert.ToUInt32.
         set
         {
          using (RegistryKey key = Registry.CurrentUser.CreateSubKey(string.Format(@"{0}\{1}", Utils.AppHive, Metadata.ProviderName), RegistryKeyPermissionCheck.Default))
          {
              if (key != null)
              {
                  // Unsupported bits are stripped before saving, so a later read returns at most
                  // the supported windows.
                  key.SetValue("SearchLocations", (uint)value & (uint)this.Metadata.SupportedWnds, RegistryValueKind.DWord);
                  key.Close();
              }
          }
         }
      }
      /// <summary>
      /// Filled by the constructor for subclasses; it stays null for a plain SearchProvider unless
      /// a subclass sets it.
      /// </summary>
      public ISearchProviderMetaData Metadata { get; protected set; }

      /// <summary>
      /// Metadata.URL already ends with its query parameter and '=', so the escaped phrase is
      /// simply appended.
      /// </summary>
      public string GetNavigationUrl(Context context)
      {
         // The Replace calls turn any '#', '/' or '+' left after escaping into %23, %2F and %2B,
         // so they arrive as literal characters; for example 'a b+c' ends as 'a%20b%2Bc'.
         return Metadata.URL + Uri.EscapeDataString(context.SearchPhrase).Replace("#", "%23").Replace("/", "%2F").Replace("+", "%2B");        // %2B  +plus;
      }

      internal SearchProvider()
      {
         // The lookup is skipped for the base type itself, which carries no export attribute.
         if (this.GetType() != typeof(SearchProvider))
         {
            // Lookup is by the runtime class name, which for every provider in this file equals
            // its ProviderName, e.g. NuGet and NuGet.
            Metadata = MEFController.Instance.GetProviderSearchMetadata(GetType().Name);
         }
      }
      #region "helper class"
      /// <summary>
      /// class that holds context about the search provider.
      /// </summary>
      public class Context
      {
          /// <summary>
          /// selected code text in an editor
          /// </summary>
         public string SelectedText { get; set; }
         /// <summary>
         /// The window title. 
         /// </summary>
         public string Caption { get; set; }
         /// <summary>
         /// A referece tp The CodeAnalyzerLibrary object of the current project
         /// </summary>
         public IProjectInfo ProjectInfo { get; set; }
         /// <summary>
         /// Text which will be added to the selected text before search.
         /// </summary>
         public string Suffix { get; set; }
         /// <summary>
         /// Text string that the search provider will use to perform a search, 
         /// the selected text and the suffix.
         /// </summary>
         public string SearchPhrase
         {
            // The phrase is rebuilt on each read; SelectedText must be non-null because Trim is
            // called on it.
            get
            {
               if (string.IsNullOrEmpty(Suffix))
                  return SelectedText.Trim();
               // Example: SelectedText '  List<T> ' with Suffix 'C#' gives 'List<T> C#'; the
               // suffix itself is not trimmed.
               return string.Format("{0} {1}", SelectedText.Trim(), Suffix);
            }
         }
      }
      #endregion
   }
   #endregion

   #region "Providers"
   /// <summary>
   /// http://www.google.com/search?hl=en&lr=&newwindow=1&as_qdr=all&aq=f&oq=&q=dp
   /// </summary>
   [ExportSearchProvider(ProviderName = "Google", Description = "Google search provider"
                     , URL = @"http://www.google.com/search?q="
                     , SupportedWnds = WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML)]
   public sealed class Google : SearchProvider
   {
       /// <summary>
       /// By default Google offers every supported window except reference items.
       /// </summary>
       protected override WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML; } }
      private Google() { }
   }
   /// <summary>
   /// http://social.msdn.microsoft.com/search/en-US?query=
   /// </summary>
   [ExportSearchProvider(ProviderName = "MSDN", Description = "MSDN search provider"
                     , URL = @"http://social.msdn.microsoft.com/search/en-US?query="
                     , SupportedWnds = WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML)]
   public sealed class MSDN : SearchProvider
   {
       /// <summary>
       /// MSDN defaults to the code window, reference items and the error list.
       /// </summary>
       protected override WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList; } }
      private MSDN() { }
   }
   /// <summary>
   /// http://www.codeproject.com/search.aspx?q=
   /// </summary>
   [ExportSearchProvider(ProviderName = "CodeProject", Description = "Code Project search provider"
                     , URL = @"http://www.codeproject.com/search.aspx?q="
                     , SupportedWnds = WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML)]
   public sealed class CodeProject : SearchProvider
   {
       protected override WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow; } }
      private CodeProject() { }
   }
   /// <summary>
   /// http://stackoverflow.com/search?q=
   /// </summary>
   [ExportSearchProvider(ProviderName = "StackOverflow", Description = "Stack Overflow search provider"
                     , URL = @"http://stackoverflow.com/search?q="
                     , SupportedWnds = WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML)]
   public sealed class StackOverflow : SearchProvider
   {
       /// <summary>
       /// Stack Overflow uses the same default set as Google.
       /// </summary>
       protected override WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML; } }
      private StackOverflow() { }
   }
   /// <summary>
   /// http://search.yahoo.com/bin/search?p=
   /// </summary>
   [ExportSearchProvider(ProviderName = "Yahoo", Description = "Yahoo search provider"
                     , URL = @"http://search.yahoo.com/bin/search?p="
                     , SupportedWnds = WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML)]
   public sealed class Yahoo : SearchProvider
   {
       protected override WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow; } }
      private Yahoo() { }
   }
   /// <summary>
   /// http://www.bing.com/search?q=
   /// </summary>
   [ExportSearchProvider(ProviderName = "Bing", Description = "Bing search provider"
                     , URL = @"http://www.bing.com/search?q="
                     , SupportedWnds = WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML)]
   public sealed class Bing : SearchProvider
   {
       /// <summary>
       /// Bing's default equals its full SupportedWnds set.
       /// </summary>
       protected override WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML; } }
      private Bing() { }
   }
   /// <summary>
   /// This is the only provider here whose base URL uses https.
   /// </summary>
   [ExportSearchProvider(ProviderName = "NuGet", Description = "NuGet package search"
                     , URL = @"https://www.nuget.org/packages?q="
                     , SupportedWnds = WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML)]
   public sealed class NuGet : SearchProvider
   {
       /// <summary>
       /// NuGet defaults to the code window and reference items.
       /// </summary>
       protected override WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow | WindowPopupEnum.ReferenceItem; } }
      private NuGet() { }
   }
   /// <summary>
   /// http://www.ask.com/web?q=
   /// </summary>
   [ExportSearchProvider(ProviderName = "Ask", Description = "Ask search provider"
                     , URL = @"http://www.ask.com/web?q="
                     , SupportedWnds = WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ReferenceItem | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML)]
   public sealed class Ask : SearchProvider
   {
       protected override WindowPopupEnum DefaultSearchLocations { get { return WindowPopupEnum.CodeWindow; } }
      private Ask() { }
   }

   #endregion "Providers"
}
