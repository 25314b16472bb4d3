using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace Common
{
   /// <summary>
   /// Repository backed by the file system. Every lookup handles only StorageType.FileSystem and
   /// throws for other storage types; derived classes override the virtual members to add more.
   /// </summary>
   public class Repository : IDisposable, IRepository
   {
      protected ILanguageProviderMetaData _ilpmd;
      protected IWizardWindow _iww;
      /// <summary>
      /// Attributes must come in exactly this order (alt, src, border). The src must be one word
      /// plus a three-letter extension, so a name ending in ".jpeg" or containing a space does not
      /// match and is left unchanged.
      /// </summary>
      protected static readonly Regex _regex4Picture = new Regex(@"<\s*img\s+alt\s*=\s*""Diagram""\s+src\s*=\s*""(?<PATH>\s*\w+[.]{1}\w{3}\s*)""\s+border\s*=\s*""0""\s*/\s*>", RegexOptions.Compiled | RegexOptions.Multiline);  // <img alt="Diagram" src="Adapter.png" border="0" />
      protected static readonly Regex _regex4Patterns = new Regex("<\\s*a[^>]*?\\s*href=\"\\s*\"[^>]*>(?<text>.*)<[^<].*a\\s*>");
      protected static readonly Regex _regExOnlineRes = new Regex("<a\\s*href\\s*=\\s*\".+\"\\s+target\\s*=\".+\"\\s*>.+<\\s*/a\\s*\\s*>", RegexOptions.Compiled | RegexOptions.Singleline);   //<a href="http://www.dofactory.com/Patterns/PatternDecorator.aspx" target="_blank">Online Resources</a>
      protected static readonly string[] _descrExts = new string[] { ".htm", ".html", ".rtf", ".txt" };
      /// <summary>
      /// Read once when the type is initialized, so later input language changes are not seen. This
      /// is the three-letter ISO code (e.g. "eng") that GetDescription uses in file names.
      /// </summary>
      private static readonly string _currentCulture = InputLanguage.CurrentInputLanguage.Culture.ThreeLetterISOLanguageName;
      protected static readonly string[] _pictExts = new string[] { ".png", ".jpg", ".gif", ".bmp" };

      /// <summary>
      /// Built on first use only. Every {0} is replaced by the repository path through
      /// string.Format, so any literal brace added here must be doubled.
      /// </summary>
      private static readonly Lazy<string> _injectedScriptFormat = new Lazy<string>(() => {
         string[] str = new string[] {
                    "<link href=\"{0}/shared/css/Site.css\" rel=\"stylesheet\" />",
                    "<link href=\"{0}/shared/css/custom-theme/jquery-ui.custom.css\" rel=\"stylesheet\" />",
                    "<script src=\"{0}/shared/js/jquery.js\"></script>",
                    "<script type=\"text/javascript\" src=\"{0}/shared/dp.js\"></script>"
                };
         return string.Join(Environment.NewLine, str);
      });
      protected static string InjectedScriptFormat { get { return _injectedScriptFormat.Value; } }
      /// <summary>
      /// Stays null when there is no metadata or no LPIndexFile (see Init).
      /// </summary>
      public string PatternDefinitions;                  //where location of the templates definitions
      /// <summary>
      /// If this is set before Init, Init keeps it and does not compute a folder.
      /// </summary>
      protected internal string TemplatesFolder;         //resource root
      public StorageType SavedAs;

      public Repository()
      {
      }

      #region "public abstract methods"
      /// <summary>
      /// Returns a stream object that contains the data about all the design patterns in the current domain. That
      /// location is the value of the [PatternDefinitions] property.
      /// </summary>
      /// <param name="iwnd">
      /// The application window. By default, all Windows Forms applications have an application window.
      /// </param>
      /// <returns>
      /// A valid XmlReader object if the source exists, otherwise null.
      /// </returns>
      /// <remarks>
      /// A derived class may override this method by specifying where is the resource
      /// that holds the list of templates (usually is a local or remote XML file)
      /// </remarks>
      public virtual XmlReader GetIndex(System.Windows.Forms.IWin32Window iwnd)
      {
         // For files, if the index file is missing, the package installer gets one chance to
         // create it and the file is checked again. The caller owns the returned reader and its
         // open file stream. Other storage types return null without any message.
         XmlReader xr = null;
         switch (SavedAs)
         {
            case StorageType.FileSystem:
               if (!File.Exists(PatternDefinitions))
               {
                  IPackageInstall ipi = Utils.GetAsService<IPackageInstall>(_iww);
                  if (ipi != null)
                     ipi.PostInstallPackage(iwnd);

                  if (File.Exists(PatternDefinitions))
                  {
                     xr = new XmlTextReader(File.OpenRead(PatternDefinitions));
                  }
                  else
                  {
                     string _msg = string.Format("Can not find the file '{0}'!\r\nRestarting Visual Studio might fix it.", PatternDefinitions);

                     if (iwnd != null)
                        Utils.ShowMessageBox(iwnd as System.Windows.Forms.Control, _msg, "Can not load templates from " + PatternDefinitions, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                     else
                        MessageBox.Show(_msg,
                                        "Can not load templates from " + PatternDefinitions, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                     xr = null;
                  }
               }
               else
               {
                  xr = new XmlTextReader(File.OpenRead(PatternDefinitions));
               }
               break;
            default:
               xr = null;
               break;
         }
         return xr;
      }
      /// <summary>
      /// Method that returns the path to a pattern for the current domain. The path may be a directory, file name, 
      /// full URL - in some cases that path may not not  exists at all.
      /// </summary>
      /// <param name="PatternName">
      /// Pattern name
      /// </param>
      /// <returns>
      /// Path to the pattern by pattern name.
      /// </returns>
      public virtual string GetTemplatePath(string PatternName)
      {
         string filePath = null;
         switch (SavedAs)
         {
            // A path stem with no extension. For example, TemplatesFolder "C:\Lib" and pattern
            // "Adapter" give "C:\Lib\Adapter\Adapter"; callers append extensions or suffixes.
            case StorageType.FileSystem: filePath = Path.Combine(TemplatesFolder, string.Format("{0}\\{1}", PatternName, PatternName)); break;
            default: throw new System.NotSupportedException(SavedAs + " storage type is not supportetd byGetTemplatePath");
         }
         return filePath;
      }
      /// <summary>
      /// Method that gets the description of a specified pattern and the way it is stored.
      /// </summary>
      /// <param name="itp">
      /// An interface for pattern manipulation - the pattern name is a matter of interrest here.
      /// </param>
      /// <param name="el">
      /// The XML element that holds the description, or null.
      /// </param>
      /// <remarks>
      /// If the element is null, the code sniffs for the target description by using the pattern name as a key.
      /// It looks for a file with .htm, .html, .rtf, .txt extension, first for the current culture and then without it.
      /// If it still fails, it uses the online resources, or a text saying that there is no description at all.
      /// </remarks>
      public virtual void GetDescription(ITemplatePattern itp, XElement el)
      {
         // Without provider metadata, the file system is assumed.
         StorageType deafultSavedAs = (_ilpmd == null) ? StorageType.FileSystem : _ilpmd.SavedAs;
         if (el == null)
         {
            itp.Description = null;
         }
         else
         {
            // A StoredAs attribute on the element overrides the default. Text and Url keep the
            // element value as the final description.
            itp.DescriptionStoredAs = el.Attr2Enum<StorageType>("StoredAs", deafultSavedAs);
            itp.Description = el.Value;
            if (itp.DescriptionStoredAs == StorageType.Text || itp.DescriptionStoredAs == StorageType.Url)
               return;
         }
         // Reached when the element is missing or names another storage type. From here the
         // stored-as value is the provider default, whatever the element gave.
         itp.DescriptionStoredAs = deafultSavedAs;
         switch (deafultSavedAs)
         {
            case StorageType.FileSystem:
               if (el == null)
               {
                  string fileDescription = GetTemplatePath(itp.PatternName);
                  // The culture-specific name wins, e.g. "C:\Lib\Adapter\Adapter_eng.htm". Within
                  // each pass, the order of _descrExts (.htm, .html, .rtf, .txt) decides which
                  // existing file is taken.
                  itp.Description = _descrExts.Select((string e) => { return string.Format("{0}_{1}{2}", fileDescription, _currentCulture, e); })
                                              .FirstOrDefault((string s) => { return File.Exists(s); });
                  if (itp.Description == null)
                  {
                     itp.Description = _descrExts.Select((e) => { return fileDescription + e; })
                                                 .FirstOrDefault((string s) => { return File.Exists(s); });
                  }
                  // With no file found, the online resource is used as a Url; if there is none, a
                  // fixed message is stored as Text.
                  if (itp.Description == null)
                  {//try the OnlineResources
                     if (string.IsNullOrEmpty(itp.OnlineResources))
                     {
                        itp.Description = string.Format("There is no file or text description for the pattern '{0}'!", itp.PatternName);
                        itp.DescriptionStoredAs = StorageType.Text;
                     }
                     else
                     {
                        itp.DescriptionStoredAs = StorageType.Url;
                        itp.Description = itp.OnlineResources;
                     }
                  }
               }
               else if (!Path.IsPathRooted(itp.Description))
               {//file name from xml data
                  // A relative name from XML is resolved under the pattern folder, e.g.
                  // "Adapter.rtf" becomes "C:\Lib\Adapter\Adapter.rtf".
                  itp.Description = Path.Combine(TemplatesFolder, string.Format("{0}\\{1}", itp.PatternName, itp.Description));
               }
               break;
            default: throw new System.NotSupportedException(deafultSavedAs + " storage type is not supported for Description");
         }
      }
      /// <summary>
      /// Method that gets the picture capturing the logic 
      /// of a specified pattern element. It is capable of recongizing the data for 
      /// appropriate file name(s) or whatever source exists.
      /// </summary>
      /// <param name="itp">
      /// An interface for pattern manipulation - the pattern name is a matter of interrest here.
      /// </param>
      /// <param name="el">
      /// The XML element that holds the picture, or null.
      /// </param>
      /// <remarks>
      /// The picture may stay null when there is no picture specified or the sniffing for appropriate one
      /// fails. In later cases the picture may not exists at all.
      /// </remarks>
      public virtual void GetPicture(ITemplatePattern itp, XElement el)
      {
         // Unlike the description, pictures have no culture variant and no fallback. Picture stays
         // null when nothing is found.
         StorageType deafultSavedAs = (_ilpmd == null) ? StorageType.FileSystem : _ilpmd.SavedAs;
         if (el == null)
         {
            itp.PictureStoredAs = deafultSavedAs;
            itp.Picture = null;
         }
         else
         {
            itp.PictureStoredAs = el.Attr2Enum<StorageType>("StoredAs", deafultSavedAs);
            itp.Picture = el.Value;
         }
         switch (itp.PictureStoredAs)
         {
            case StorageType.FileSystem:
               if (el == null)
               {
                  string filePicture = GetTemplatePath(itp.PatternName);
                  // The first existing file in the order .png, .jpg, .gif, .bmp is used.
                  itp.Picture = _pictExts.Select((string e) => { return filePicture + e; })
                                  .FirstOrDefault((string s) => { return File.Exists(s); });
                  if (itp.Picture != null)
                  {
                     itp.PictureStoredAs = deafultSavedAs;
                  }
               }
               else if (!Path.IsPathRooted(itp.Picture))
               {//file name from xml data
                  itp.Picture = Path.Combine(TemplatesFolder, string.Format("{0}\\{1}", itp.PatternName, itp.Picture));
               }
               break;
            default: throw new System.NotSupportedException(itp.PictureStoredAs + " storage type is not supported for pictures");
         }
      }
      /// <summary>
      /// Method that retrieves the path to a file that contains the actual code of a specified language for a specified
      /// pattern. It is capable of recognizing whether the file name provided by the source is absolute or not.
      /// </summary>
      /// <param name="itf">
      /// An interface that holds the path information. The pattern name and language are used to retrieve the final destination.
      /// </param>
      /// <returns>
      /// The path to the code file.
      /// </returns>
      public virtual string GetCodeFilePath(ITemplateFile itf)
      {
         // A rooted path is returned as is, without looking at StoredAs.
         if (Path.IsPathRooted(itf.FileTemplate)) // I wish is an absolute one
            return itf.FileTemplate;

         string fileName = null;
         // itf must expose its ITemplatePattern as a service; the pattern name and language come
         // from it.
         var itp = itf.GetAsService<ITemplatePattern>();
         switch (itf.StoredAs)
         {
            // For example, "C:\Lib\Adapter\CSharp\Adapter.cs". Both C++ kinds go to a "Cpp"
            // folder.
            case StorageType.FileSystem: fileName = Path.Combine(TemplatesFolder, string.Format("{0}\\{1}\\{2}", itp.PatternName, GetCodeFolder(itp.CodeLanguage), itf.FileTemplate)); break;
            default: throw new NotImplementedException("GetCodeFilePath does not handle " + itf.StoredAs);
         }
         return fileName;
      }

      /// <summary>
      /// Reads the template text for a file. A missing file leaves FileTemplateContent unchanged
      /// and raises no error; path or storage errors propagate to the caller.
      /// </summary>
      public virtual void LoadTFContent(ITemplateFile itf)
      {
         try
         {
            string fileName = this.GetCodeFilePath(itf);
            switch (itf.StoredAs)
            {
               case StorageType.FileSystem:
                  if (File.Exists(fileName))
                  {
                     using (TextReader tr = File.OpenText(fileName))
                        itf.FileTemplateContent = tr.ReadToEnd();
                  }
                  break;
               default: throw new NotImplementedException("LoadTFContent does not handle " + itf.StoredAs);
            }
         }
         catch
         {
            throw;
         }
      }

      /// <summary>
      /// Method that gets the code folder based on a lang enum.
      /// </summary>
      /// <param name="lang">
      /// Language enum.
      /// </param>
      /// <returns>
      /// A valid folder.
      /// </returns>
      /// <remarks>
      /// When we have a library of templates we might split our categories by
      /// languages to minimize impact. CodeLang group is a reference for that.
      /// </remarks>
      protected virtual string GetCodeFolder(CodeLangEnum lang)
      {
         // Both C++ flavours share one folder. Otherwise the enum name is the folder name: a
         // combined value gives "VB, CSharp" and None gives "None".
         string folder = null;
         switch (lang)
         {
            case CodeLangEnum.NativeCpp:
            case CodeLangEnum.ManagedCpp: folder = "Cpp"; break;
            default: folder = lang.ToString(); break;
         }
         return folder;
      }
      #endregion
      #region "public methods"
      /// <summary>
      /// Method that will attach the current service provider object to current domain (visual studio instance)
      /// and will also make some initialization for the global variables, such as repository location and so on.
      /// </summary>
      /// <param name="ilp">
      /// An interface for language provider.
      /// </param>
      public void Init(ILanguageProvider ilp)
      {
         // Order matters. SavedAs and TemplatesFolder must both be set before InitLocation, which
         // switches on the first and combines with the second.
         _ilpmd = ilp.GetAsService<ILanguageProviderMetaData>();
         _iww = ilp.GetAsService<IWizardWindow>();
         if (_ilpmd == null)
            SavedAs = StorageType.FileSystem;
         else
            SavedAs = _ilpmd.SavedAs;
         if (string.IsNullOrEmpty(TemplatesFolder))
         {
            // Inside devenv.exe the library sits beside the assembly. Otherwise, for an assembly
            // in "D:\r\s\bin\x86\Debug", the x86 level is skipped and the result is
            // "D:\r\Misc\TemplateLibrary".
            if (Path.GetFileName(Environment.GetCommandLineArgs()[0]).ToUpperInvariant() == "DEVENV.EXE")
            {
               string name = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
               TemplatesFolder = Path.Combine(name, "TemplateLibrary");
            }
            else
            {
               DirectoryInfo dir = Directory.GetParent(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
               if (dir.FullName.EndsWith("x86", StringComparison.InvariantCultureIgnoreCase))
                  dir = dir.Parent;
               // Needs at least two ancestors above dir; otherwise Parent is null and this line
               // throws.
               TemplatesFolder = Path.Combine(dir.Parent.Parent.FullName, @"Misc\TemplateLibrary");
            }
         }
         if (_ilpmd == null || _ilpmd.LPIndexFile == null)
         {
            PatternDefinitions = null;
         }
         else
            InitLocation();
      }

      protected virtual void InitLocation()
      {
         switch (SavedAs)
         {
            case StorageType.FileSystem: PatternDefinitions = Path.Combine(TemplatesFolder, this._ilpmd.LPIndexFile); break;
            default: throw new NotSupportedException(SavedAs + " storage type is not supported by InitLocation");
         }
      }

      /// <summary>
      /// Indexer that opens a stream for the specified location.
      /// </summary>
      /// <param name="newlocation">
      /// The location of the data. The format of the data depends of the concrete implementation
      /// of the repository. It may be a file, url, ODBC connect string and so on.
      /// </param>
      /// <returns>
      /// The opened stream, or null if there is no meta data.
      /// </returns>
      public virtual Stream this[string newlocation]
      {
         // Returns null whenever there is no provider metadata, even for an existing file. The
         // caller owns and disposes the returned stream.
         get
         {
            if (this._ilpmd == null)
               return null;
            switch (SavedAs)
            {
               case StorageType.FileSystem:
                  return File.OpenRead(newlocation);
               default: throw new System.NotImplementedException("this[string newlocation] does not handle " + SavedAs);
            }
         }
      }
      #endregion
      #region IDisposible
      public virtual void Dispose()
      {
      }
      #endregion
      #region Utilities
      public void UpdatePicture(ITemplatePattern itp, IWizardWindow iww)
      {
         // Diagram.Tag holds the path of the picture shown now. The same path skips the reload; a
         // null picture clears both the image and the tag.
         string pn = itp.Picture;
         string tag = iww.Diagram.Tag as string;
         if (pn != tag)
         {//don't reload if same picture
            using (Stream ist = pn == null ? null : this[pn])
            {
               if (ist != null)
               {
                  iww.LoadImageFromStream(ist);
                  ist.Close();
               }
               else
                  iww.Diagram.Image = null;
            }
            iww.Diagram.Tag = pn;
         }
      }

      /// <summary>
      /// Shows the description according to DescriptionStoredAs. Description must be non-null for
      /// Text.
      /// </summary>
      public virtual void UpdateDescription(ITemplatePattern itp, IWizardWindow iww)
      {
         string fileName = itp.Description;
         StorageType storedAs = itp.DescriptionStoredAs;
         switch (storedAs)
         {
            case StorageType.Text:
               // Turns the escaped sequences "\r\n" and "\n" written as plain characters into real
               // line breaks. "\r\n" must be replaced first, or it would become a stray "\r"
               // followed by a newline.
               string newDesc = itp.Description.Replace(@"\r\n", Environment.NewLine).Replace(@"\n", Environment.NewLine);
               iww.RTBDescription.Visible = true;
               iww.RTBDescription.Text = newDesc;
               iww.RTBDescription.Tag = null;
               break;
            case StorageType.Url:
               UpdateBrowserDescription(iww, itp, fileName);
               break;
            case StorageType.FileSystem:
               {//local
                  if (string.IsNullOrEmpty(fileName))
                  {
                     iww.RTBDescription.Visible = true;
                     iww.RTBDescription.Text = string.Format("There is no file or text description for the pattern {0}!", itp.PatternName);
                     iww.RTBDescription.Tag = null;
                     break;
                  }
                  // Unknown extensions are shown in the browser.
                  switch (Path.GetExtension(fileName).ToUpperInvariant())
                  {
                     case ".TXT":
                        UpdateRTFDescription(iww, itp, fileName, RichTextBoxStreamType.PlainText);
                        iww.OnlineResources.Visible = true;
                        break;
                     case ".HTML":
                     case ".HTM":
                        UpdateBrowserDescription(iww, itp, fileName);
                        break;
                     case ".RTF":
                        UpdateRTFDescription(iww, itp, fileName, RichTextBoxStreamType.RichText);
                        iww.OnlineResources.Visible = true;
                        break;
                     default:
                        UpdateBrowserDescription(iww, itp, fileName); 
                        break;
                  }
               }

               break;
            default: throw new NotSupportedException(SavedAs + " storage type is not supported by UpdateDescription");
         }
      }

      /// <summary>
      /// Visibility is set before the tag check, so switching back from the text box shows the
      /// browser even when the URL is already loaded. WBDescription.Tag caches the last URL shown.
      /// </summary>
      protected void UpdateBrowserDescription(IWizardWindow iww, ITemplatePattern itp, string url)
      {
         iww.RTBDescription.Visible = false;
         iww.WBDescription.Visible = true;
         string tag = iww.WBDescription.Tag as string;
         if (url == tag)
            return;

         // The case-insensitive "http" prefix also covers https. Anything else is read as a local
         // file.
         if (url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))//online resource
         {
            iww.WBDescription.Navigate(url, false);
         }
         else //offline - local resoure
         {
            string content = File.ReadAllText(url);
            string repPath = GetPatternsDir();
            // The marker comment in the page is replaced by the stylesheet and script links,
            // rooted at the patterns directory.
            content = content.Replace("<!--myInjectedScript-->", this.GetNewScript(repPath));

            string pn = Path.Combine(repPath, itp.PatternName);
            if (itp.Picture != null)
            {
               // When Picture is already rooted, as GetPicture makes file pictures, Path.Combine
               // returns Picture itself.
               pn = Path.Combine(pn, itp.Picture);
               content = _regex4Picture.Replace(content, "<img alt=\"Diagram\" src=\"" + pn + "\" border=\"0\"/>");
            }

            iww.WBDescription.DocumentText = content;
         }
         iww.WBDescription.Tag = url;

         // The online link is shown only for a local file that is not the online resource itself,
         // and only while HideOnlineLink is false.
         if (File.Exists(url) && string.Compare(url, itp.OnlineResources, true) != 0)
            iww.OnlineResources.Visible = !Common.Utils.HideOnlineLink;
         else 
         {
             iww.OnlineResources.Visible = false;

         }
      }

       protected string GetNewScript(string repPath)
         {
            return string.Format(InjectedScriptFormat, repPath);
         }


        /// <summary>
        /// RTBDescription.Tag caches the loaded path. The stream comes from the pattern's
        /// IRepository service, so that repository's indexer rules apply.
        /// </summary>
        protected static void UpdateRTFDescription(IWizardWindow iww, ITemplatePattern itp, string path, RichTextBoxStreamType streamType)
        {
            iww.RTBDescription.Visible = true;
            iww.WBDescription.Visible = false;
            string tag = iww.RTBDescription.Tag as string;
            if (File.Exists(path))
            {
                if (path != tag)
                {
                    using (Stream ist = itp.GetAsService<IRepository>()[path])
                        iww.RTBDescription.LoadFile(ist, streamType);
                    iww.RTBDescription.Tag = path;
                }
            }
            else
            {
                iww.RTBDescription.Tag = null;
                iww.RTBDescription.Text = string.Format("File '{0}' does not exist!", path);
            }
        }
        /// <summary>
        /// Checked in this order: installed under Program Files, then running in devenv.exe, then
        /// the layout Init also uses. The Program Files check is a case-insensitive prefix match
        /// and wins even inside devenv.exe.
        /// </summary>
        protected static string GetPatternsDir()
        {
            string localassemblypath = Path.GetDirectoryName(MEFController.Instance.DPEntryAssembly.Location);
            DirectoryInfo dir = Directory.GetParent(localassemblypath);
            if (dir.FullName.EndsWith("x86", StringComparison.InvariantCultureIgnoreCase))
               dir = dir.Parent;
            string exeName = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            string pfiles = Environment.GetEnvironmentVariable("programfiles");
            if (dir.FullName.IndexOf(pfiles, 0, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               return Path.Combine(dir.Parent.FullName, "DesignPatterns for VS " + Utils.VSYear + @"\TemplateLibrary");
            }
            else if (exeName.ToUpperInvariant() == "DEVENV.EXE")
            {//under debugging  ...
               return Path.Combine(localassemblypath, "TemplateLibrary");
            }
            else
            {//used by system as highly private assembly
               return Path.Combine(dir.Parent.Parent.FullName, @"Misc\TemplateLibrary");
            }
         }
      #endregion Utilities
   }
}
