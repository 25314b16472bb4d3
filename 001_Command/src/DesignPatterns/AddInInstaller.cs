/*
 * Installs, commits, rolls back and uninstalls an add-in for the 2013 IDE as an installer class
 * that the setup host discovers through RunInstaller(true). Install checks the IDE path and an
 * online version, renames earlier DesignPatterns .addin files with a trailing underscore, rewrites
 * the packaged .Addin control file and copies it to the per-user Addins folder. It also backs up
 * Software\DesignPatterns\Plugins to PluginsBK, clears Plugins and lets each language provider
 * register. Commit and Rollback both copy PluginsBK back into Plugins and delete it, and Rollback
 * uses the savedState entry "AddinPath" to remove the copied control file. Uninstall unregisters
 * the providers, removes the VS2013 key and strips the underscore again, so it undoes the renames
 * done by Install.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using DesignPatternsWizard;
using Common;
using Microsoft.Win32;

namespace DesignPatterns
{
  [RunInstaller(true)]
  public class AddInInstaller : Installer
  {
    /// <summary>
    /// XML namespace of the .Addin control file; SetAddInControlFile maps it to the prefix "def" so
    /// its XPath queries match elements that sit in this namespace.
    /// </summary>
    private const string ExtNameSpace = "http://schemas.microsoft.com/AutomationExtensibility";

    /// <summary>
    /// Per-user Addins folder, set in InitLogging; Install copies the control file here and
    /// Uninstall scans it to restore renamed files.
    /// </summary>
    private string _addInTargetFolder;
    /// <summary>
    /// IDE executable path from Utils.VSPath; Install only warns when it is missing, and
    /// VSResetAddIn skips the reset in that case.
    /// </summary>
    private static string _vsPath;
    private IContainer components;

    public AddInInstaller()
    {
      // The log file lives in the user's Personal folder, and logging is initialised before
      // anything else so that later steps can write to it.
      var fname = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DesignPatternsInstall_12.0.log");
      Logging.Instance.Init(3, 1024 * 1024, fname);
      InitializeComponent();
      InitLogging();
    }

    /// <summary>
    /// True when pointer-sized values take 8 bytes, which happens only in a 64-bit process; it is
    /// used only for the startup log line.
    /// </summary>
    private static bool Is64bitProcess
    {
      get
      {
        return Marshal.SizeOf(IntPtr.Zero) == 8;
      }
    }

    /// <summary>
    /// Logs the runtime environment and fills both path fields, so it must run before Install,
    /// Uninstall or VSResetAddIn use them.
    /// </summary>
    private void InitLogging()
    {
      Logging.Instance.Log(3, "DesignPatterns Install version {5} initialized at {0}, Win ver = {1}, Crt dir: '{2}', CLR version ={3}, Is64BitProcess = {4}", DateTime.Now,
            Environment.OSVersion.Version, Environment.CurrentDirectory, RuntimeEnvironment.GetSystemVersion(), Is64bitProcess, 
            Assembly.GetExecutingAssembly().GetName().Version);
      try
      {
        // A failure in here is only logged, which leaves the remaining fields at null; Install
        // then logs them as "none".
        _vsPath = Common.Utils.VSPath;
        _addInTargetFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
            string.Format("Visual Studio {0}\\Addins", "2013"));
        // delete existing logs
        var existingLogs = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "*-*-*DesignPatterns*_*.log", SearchOption.TopDirectoryOnly);
        foreach (var fname in existingLogs)
        {
          try
          {
            File.Delete(fname);
          }
          catch
          {
          }
        }
      }
      catch (Exception ex)
      {
        Logging.Instance.Log(1, "InitLogging exception " + ex.Message);
      }
    }

    public override void Install(IDictionary savedState)
    {
      try
      {
        // The base installer runs first; any exception below is either rethrown as an
        // InstallException or wrapped in one, which is the type the setup host treats as an
        // install failure.
        base.Install(savedState);
        Logging.Instance.Log(3, "Install started, VSPath ={0} addInTargetFolder ={1}", _vsPath ?? "none", _addInTargetFolder ?? "none");

        // A missing IDE executable lets the user continue anyway; in that case the online check
        // and the running-IDE warning are both skipped.
        if (!File.Exists(_vsPath))
        {
          if (Utils.ShowModalDlg("Can't find Visual Studio 2013 IDE at\r\n"
            + _vsPath + "\r\nDo you want to continue anyway?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
          {
            Logging.Instance.Log(3, "Install: User cancels");
            throw new InstallException("User cancelled");
          }
        }
        else
        {
          try
          {
            var asm = Assembly.GetExecutingAssembly();
            var version = asm.GetName().Version;
            var currVer = new Version(version.Major, version.Minor);
            // Only stable builds check for a newer release. For example, assembly version 12.4 has
            // an even minor and checks online, while 12.5 is treated as a prerelease and just
            // records today's check.
            if (version.Minor % 2 == 0)// stable release, even minor version
            {
              string newUri;
              float newVer;
              Version onlineVer;
              // The float is turned back into a Version through "0.0##"; for example, 12.6f
              // becomes "12.6", so Version(12,6) > 12.4 with an even minor 6 leads to the prompt,
              // while an online 12.7 is ignored.
              if (Utils.NewOnlineVersionExists(out newUri, out newVer) && (onlineVer = new Version(newVer.ToString("0.0##", CultureInfo.InvariantCulture))) > currVer && (onlineVer.Minor % 2 == 0)
                && Utils.ShowModalDlg("Version " + newVer.ToString(CultureInfo.InvariantCulture) + " is available online.\r\n"
                                   + "Would you like to download and install it instead?", "A newer version than the current " + currVer + " is available",
                                   MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
              {
                Process.Start(string.IsNullOrEmpty(newUri) ? "http://designpatterns.example/" : newUri);
                Logging.Instance.Log(3, "Install: user cancellig install to download from " + newUri);
                // Choosing to download opens the page and then aborts this install by throwing,
                // which the setup host treats as a failure.
                throw new InstallException("User cancelled");
              }
              // default to continue with install
              Logging.Instance.Log(3, "Install: online version checked, continuing...");
            }
            // skip if prerelease version and save last version checked
            else
            {
              // Records a prerelease build as the last version checked today.
              Utils.LastOnlineCheck = DateTime.Today;
              Utils.LastOnlineVer = string.Format("{0}.{1}", version.Major, version.Minor);
            }
          }
          catch (InstallException iex)
          {
            Logging.Instance.Log(1, "InstallException thrown in Install: " + iex.ToString());
            // The user cancel from above passes through unchanged instead of being wrapped as a
            // generic failure.
            throw;
          }
          catch (Exception ex)
          {
            Logging.Instance.Log(1, "Exception thrown in Install: " + ex.ToString());
            throw new InstallException("Install failed because " + ex.Message, ex);
          }

          // This is only a warning; the install continues even if a devenv process is still
          // running.
          if (Process.GetProcessesByName("devenv").Length > 0)
          {
            Utils.ShowModalDlg("It is recommended that you close\r\nVisual Studio before continuing!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          }
        }

        var assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        // install template library utility
        try
        {
          Logging.Instance.Log(3, "Install: installing Template Library in folder " + assemblyFolder);
          var msiSrcDir = Context.Parameters["MsiSrcDir"];
          Logging.Instance.Log(3, "Install: renaming add ins");
          // Now that we have established the assembly is OK let's rename the addin in the addins folder
          RenameDesignPatternsAddIns();

          // Now that we have established the assembly is OK let's copy the control file to personal addins folder
          Logging.Instance.Log(3, "Install: changing the control file...");
          // The .addin files are renamed before the new control file is copied, so the new copy
          // replaces any file of the same name, and the older variants stay aside as *_ files.
          SetAddInControlFile(savedState, assemblyFolder);

          // Any earlier backup is cleared first so that the new backup contains only the current
          // Plugins contents.
          using (var rbk = Registry.CurrentUser.OpenSubKey("Software\\DesignPatterns\\PluginsBK", true))
          {
            if (rbk != null)
              rbk.DeleteSubKeyTree("");
          }
          // Copies Plugins into the fresh PluginsBK key, with the second predicate false only for
          // the name VS2013; Commit and Rollback copy it back the same way.
          using (var rpsbk = Registry.CurrentUser.CreateSubKey("Software\\DesignPatterns\\PluginsBK", RegistryKeyPermissionCheck.ReadWriteSubTree))
          using (var rpsmain = Registry.CurrentUser.OpenSubKey("Software\\DesignPatterns\\Plugins", false))
            rpsmain.RecursiveCopyTo(rpsbk, (_) => true, (s) => s != "VS2013");
          // Plugins is emptied before the language providers register, so they start from an empty
          // key.
          using (var rp = Registry.CurrentUser.OpenSubKey("Software\\DesignPatterns\\Plugins", true))
          {
            if (rp != null)
              rp.DeleteSubKeyTree("");
          }
          // Wrapping the installer's main window lets the provider registration use it as an owner
          // window; when no such window is found, null is passed instead.
          var nw = new NativeWindow();
          try
          {
            // SingleOrDefault yields IntPtr.Zero when no msiexec window has one of the two titles,
            // and throws when more than one matches; that exception is logged and rethrown below.
            var installerProcH = (from p in Process.GetProcessesByName("msiexec")
                where (p.MainWindowHandle != IntPtr.Zero) && ((p.MainWindowTitle == "DesignPatterns for VS 2013") || (p.MainWindowTitle == "Windows Installer"))
                select p.MainWindowHandle).SingleOrDefault();
            if (installerProcH != IntPtr.Zero)
              nw.AssignHandle(installerProcH);
            // Each distinct instantiated provider registers with savedState and the package source
            // folder.
            foreach (var lang in (from lp in MEFController.Instance.GetLPInstatntiated() select lp).Distinct())
              lang.Value.RegisterLP(true, savedState, msiSrcDir, installerProcH == IntPtr.Zero ? null : nw);
          }
          catch (Exception e)
          {
            Logging.Instance.Log(1, "Exception thrown in Commit getting the window handle: " + e.ToString());
            throw;
          }
          finally
          {
            // ReleaseHandle detaches the wrapper from the installer's window without destroying
            // it, and it runs even when registration throws.
            nw.ReleaseHandle();
          }
        }
        catch (InstallException iex)
        {
          // The inner catches show the error to the user before rethrowing; the outer catch then
          // logs the error again with its full stack trace.
          Logging.Instance.Log(1, iex.Message);
          // show modal dlg
          Utils.ShowModalDlg(iex.Message, "InstallException thrown while installing", MessageBoxButtons.OK, MessageBoxIcon.Error);
          throw;
        }
        catch (Exception ex)
        {
          Logging.Instance.Log(1, ex.Message);
          // show modal dlg
          Utils.ShowModalDlg(ex.Message, "Exception thrown while installing", MessageBoxButtons.OK, MessageBoxIcon.Error);
          throw new InstallException(ex.Message, ex);
        }

        Logging.Instance.Log(3, "Install: completed");
      }
      catch (InstallException iex)
      {
        Logging.Instance.Log(1, "Final InstallException thrown in Install: " + iex.ToString());
        throw;
      }
      catch (Exception ex)
      {
        Logging.Instance.Log(1, "Final Exception thrown in Install: " + ex.ToString());
        throw new InstallException("Install failed because " + ex.Message, ex);
      }
    }

    /// <summary>
    /// Reads the ProductName and AssemblyName installer parameters to find
    /// &lt;AssemblyName&gt;.Addin next to the installed assembly, and edits that file in place
    /// before copying it.
    /// </summary>
    private void SetAddInControlFile(IDictionary savedState, string assemblyFolder)
    {
      var msiSrcDir = Context.Parameters["MsiSrcDir"];
      var productName = Context.Parameters["ProductName"];
      var asmName = Context.Parameters["AssemblyName"];
      var addinControlFileName = asmName + ".Addin";
      Logging.Instance.Log(3, "Install: productName = {0}, VSersion = {1}, addinControlFileName = {2}, assemblyFolder = {3}", productName, "12.0", addinControlFileName, assemblyFolder);
      var assemblyFileName = asmName + ".dll";
      var addinOrigFilePath = Path.Combine(assemblyFolder, addinControlFileName);

      var attrs = File.GetAttributes(addinOrigFilePath);
      // The packaged file may be read-only. The XOR clears that bit because the check above shows
      // it is set, and without this the Save call below would fail.
      if ((attrs & FileAttributes.ReadOnly) != 0)
      {
        attrs ^= FileAttributes.ReadOnly;
        File.SetAttributes(addinOrigFilePath, attrs);
      }

      Logging.Instance.Log(3, "Install: loading {0}", addinOrigFilePath);
      XDocument doc = XDocument.Load(addinOrigFilePath);

      // The reader is used only to get a name table for the namespace manager, and it is closed
      // before the document is saved.
      var nameReader = doc.CreateReader();
      var nameTable = new XmlNamespaceManager(nameReader.NameTable);
      nameTable.AddNamespace("def", ExtNameSpace);

      // Each of the three nodes is updated only if it exists. For example, with AssemblyName
      // "DesignPatterns" the Assembly node becomes <assemblyFolder>\DesignPatterns.dll, so the
      // add-in is loaded from where it was installed.
      var node =
          doc.Root.XPathSelectElement(
                                      "/def:Extensibility/def:Addin/def:Assembly",
                                      nameTable);
      if (node != null)
      {
        node.Value = Path.Combine(assemblyFolder, assemblyFileName);
        Logging.Instance.Log(3, "Install: changed assembly node");
      }
      node = doc.Root.XPathSelectElement(
                                        "/def:Extensibility/def:HostApplication/def:Version",
                                        nameTable);
      if (node != null)
      {
        // Sets the host version of the control file to 12.0, the version used throughout this
        // installer.
        node.Value = "12.0";
        Logging.Instance.Log(3, "Install: setted the correct VS version");
      }
      // looks like the corresponding category is also interested..
      node = doc.Root.XPathSelectElement(
                                        "/def:Extensibility/def:ToolsOptionsPage/def:Category/def:SubCategory/def:Assembly",
                                        nameTable);
      if (node != null)
      {
        node.Value = Path.Combine(assemblyFolder, assemblyFileName);
        Logging.Instance.Log(3, "Install: changed subcategory node");
      }
      nameReader.Close();
      doc.Save(addinOrigFilePath);
      Logging.Instance.Log(3, "Install: saved {0}", addinOrigFilePath);

      // copy file to addins folder
      var addinDestinationFilePath = Path.Combine(_addInTargetFolder, asmName + ".Addin");
      // Overwrites any existing file of the same name in the Addins folder.
      File.Copy(addinOrigFilePath, addinDestinationFilePath, true);
      Logging.Instance.Log(3, "Install: copied '{0}' to '{1}'", addinOrigFilePath, addinDestinationFilePath);

      // The path is added only once; Rollback reads it to delete the copied file.
      if (savedState["AddinPath"] == null)
        savedState.Add("AddinPath", addinDestinationFilePath);
    }

    /// <summary>
    /// Creates the Addins folder when needed, then appends "_" to each file whose extension ends in
    /// "addin" and whose name contains DESIGNPATTERNS in any case. For example,
    /// DesignPatterns.AddIn becomes DesignPatterns.AddIn_; an older *_ file with that name is
    /// deleted first so MoveTo does not collide.
    /// </summary>
    private void RenameDesignPatternsAddIns()
    {
      var di = new DirectoryInfo(_addInTargetFolder);
      if (!di.Exists)
      {
        Logging.Instance.Log(3, "Install: creating dir {0}", _addInTargetFolder);
        di.Create();
      }
      var files = di.GetFiles();
      foreach (var fi in files)
      {
        try
        {
          if (fi.Extension.EndsWith("addin", StringComparison.InvariantCultureIgnoreCase) && fi.Name.ToUpperInvariant().Contains("DESIGNPATTERNS"))
          {
            //rename with a strange name
            var newName = fi.FullName + "_";
            if (File.Exists(newName))
              File.Delete(newName);
            fi.MoveTo(newName);
          }
        }
        catch (Exception ex)
        {
          // A file that cannot be renamed is logged and skipped, so the remaining files are still
          // processed.
          Logging.Instance.Log(2, "Install: Exception while moving .addin files {0}", ex.Message);
        }
      }
    }

    public override void Rollback(IDictionary savedState)
    {
      try
      {
        base.Rollback(savedState);
        // This is the control-file path that SetAddInControlFile stored; it can be absent if
        // Install failed before that step, which the check below allows for.
        var addinFile = (string)savedState["AddinPath"];
        Logging.Instance.Log(3, "RollBack: deleting " + addinFile);
        if (!string.IsNullOrEmpty(addinFile) && File.Exists(addinFile))
          File.Delete(addinFile);
        // Copies the PluginsBK backup made in Install back into Plugins, then deletes the backup.
        using (var rp = Registry.CurrentUser.CreateSubKey("Software\\DesignPatterns\\Plugins", RegistryKeyPermissionCheck.ReadWriteSubTree))
        using (var rpsbk = Registry.CurrentUser.OpenSubKey("Software\\DesignPatterns\\PluginsBK", false))
          rpsbk.RecursiveCopyTo(rp, (_) => true, (s) => s != "VS2013");
        using (var rbk = Registry.CurrentUser.OpenSubKey("Software\\DesignPatterns\\PluginsBK", true))
        {
          if (rbk != null)
            rbk.DeleteSubKeyTree("");
        }
      }
      catch (InstallException iex)
      {
        Logging.Instance.Log(1, "InstallException thrown in RollBack: " + iex.ToString());
        throw;
      }
      catch (Exception ex)
      {
        Logging.Instance.Log(1, "Exception thrown in RollBack: " + ex.ToString());
        throw new InstallException("RollBack failed because " + ex.Message, ex);
      }
      Logging.Instance.Log(3, "Rollback: completed");

    }

    public override void Commit(IDictionary savedState)
    {
      try
      {
        base.Commit(savedState);
        using (var regVer = Registry.CurrentUser.CreateSubKey("Software\\DesignPatterns\\VS2013", RegistryKeyPermissionCheck.ReadWriteSubTree))
        {
          var asm = Assembly.GetExecutingAssembly();
          var version = asm.GetName().Version;
          regVer.SetValue("CurrentVersion", string.Format("{0}.{1}", version.Major, version.Minor),
                          Microsoft.Win32.RegistryValueKind.String);
        }

        // The configuration form is shown before the backup is merged back into Plugins.
        var cfg = new ConfigForm(2);
        ShowModalForm(cfg);
        // Merges the PluginsBK backup back into Plugins, which the providers filled during
        // Install, and then deletes the backup.
        using (var rp = Registry.CurrentUser.CreateSubKey("Software\\DesignPatterns\\Plugins", RegistryKeyPermissionCheck.ReadWriteSubTree))
        using (var rpsbk = Registry.CurrentUser.OpenSubKey("Software\\DesignPatterns\\PluginsBK", false))
          rpsbk.RecursiveCopyTo(rp, (_) => true, (s) => s != "VS2013");
        using (var rbk = Registry.CurrentUser.OpenSubKey("Software\\DesignPatterns\\PluginsBK", true))
        {
          if (rbk != null)
            rbk.DeleteSubKeyTree("");
        }

        // The result of the reset is only logged, so a timeout or a missing IDE does not fail the
        // commit.
        Logging.Instance.Log(2, "Commit: VSResetAddIn(true) returned '{0}'", VSResetAddIn(true));
      }
      catch (InstallException iex)
      {
        Logging.Instance.Log(1, "InstallException thrown in Commit: " + iex.ToString());
        throw;
      }
      catch (Exception ex)
      {
        Logging.Instance.Log(1, "Exception thrown in Commit: " + ex.ToString());
        throw new InstallException("Commit failed because " + ex.Message, ex);
      }
      Logging.Instance.Log(3, "Commit: completed");

    }

    /// <summary>
    /// Shows the form modally, owned by the installer's main window when exactly one matching
    /// window is found. Errors are only logged, and the form is always disposed.
    /// </summary>
    private static void ShowModalForm(Form cfg)
    {
      //on win7 get the right hWnd
      var nw = new NativeWindow();
      try
      {
        var installerProcH = (from p in Process.GetProcessesByName("msiexec")
            where (p.MainWindowHandle != IntPtr.Zero) && ((p.MainWindowTitle == "DesignPatterns for VS 2013") || (p.MainWindowTitle == "Windows Installer"))
            select p.MainWindowHandle).SingleOrDefault();
        if (installerProcH != IntPtr.Zero)
        {
          nw.AssignHandle(installerProcH);
          cfg.ShowDialog(nw);
        }
        else
          cfg.ShowDialog();
      }
      catch (Exception ex)
      {
        Logging.Instance.Log(1, "Exception thrown in Commit " + ex.Message);
      }
      finally
      {
        nw.ReleaseHandle();
        cfg.Dispose();
      }
    }

    /// <summary>
    /// Runs the IDE hidden with /resetaddin for the Connect type followed by File.Exit. With wait
    /// set, it returns whether the process exited within 30 * 1000 ms, that is 30 seconds; without
    /// it, starting the process counts as success. It returns false when the executable is missing
    /// or cannot be started.
    /// </summary>
    private bool VSResetAddIn(bool wait)
    {
      try
      {
        if (File.Exists(_vsPath))
        {
          var args = "/resetaddin " + typeof(Connect).FullName + " /Command File.Exit";
          Logging.Instance.Log(3, "VSResetAddIn: running: {0} {1}", _vsPath, args);
          var proc = Process.Start(new ProcessStartInfo(_vsPath, args)
          {
            WindowStyle = ProcessWindowStyle.Hidden
          });
          if (wait)
          {
            var res = proc.WaitForExit(30 * 1000);
            Logging.Instance.Log(2, "VSReset: WaitForExit returned " + res);
            return res;
          }
          return true;
        }
        Logging.Instance.Log(2, "VSResetAddIn: won't run inexistent '{0}'", _vsPath);
        return false;
      }
      catch (Exception e)
      {
        Logging.Instance.Log(2, "VSResetAddIn:Could not start '{0}' because {1}", _vsPath, e.Message);
        return false;
      }
    }

    public override void Uninstall(IDictionary savedState)
    {
      try
      {
        base.Uninstall(savedState);
        if (Process.GetProcessesByName("devenv").Length > 0)
        {
          Utils.ShowModalDlg("It is recommended that you close\r\nVisual Studio before continuing!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        try
        {
          // Each provider is unregistered on its own, so a failure in one still lets the others
          // run and does not stop the uninstall.
          foreach (var lang in MEFController.Instance.GetLPInstatntiated())
          {
            try
            {
              lang.Value.UnregisterLP(savedState);
            }
            catch (Exception ex)
            {
              Logging.Instance.Log(2, "Uninstall: exception thrown for UnregisterLP '{0}'", ex.Message);
            }
          }
        }
        catch (Exception ex)
        {
          Logging.Instance.Log(2, "Uninstall: exception thrown '{0}'", ex.Message);
        }

        Registry.CurrentUser.DeleteSubKeyTree("Software\\DesignPatterns\\VS2013");

        var di = new DirectoryInfo(_addInTargetFolder);
        // put back the old addins
        var files = di.GetFiles();
        foreach (var fi in files)
        {
          try
          {
            // Restores the files that RenameDesignPatternsAddIns set aside by dropping the last
            // character. For example, DesignPatterns.AddIn_ goes back to DesignPatterns.AddIn.
            if (fi.Extension.EndsWith("addin_", StringComparison.InvariantCultureIgnoreCase) && fi.Name.ToUpperInvariant().Contains("DESIGNPATTERNS"))
            {
              Logging.Instance.Log(3, "Uninstall: restoring '{0}'", fi.FullName);
              fi.MoveTo(fi.FullName.Substring(0, fi.FullName.Length - 1));
            }
          }
          catch (Exception ex)
          {
            Logging.Instance.Log(2, "Uninstall: exception thrown '{0}' for {1}", ex.Message, fi.FullName);
          }
        }
        Logging.Instance.Log(2, "Uninstall: VSResetAddIn(true) returned '{0}'", VSResetAddIn(true));
      }
      catch (InstallException iex)
      {
        Logging.Instance.Log(1, "InstallException thrown in UnInstall: " + iex.ToString());
        throw;
      }
      catch (Exception ex)
      {
        Logging.Instance.Log(1, "Exception thrown in UnInstall: " + ex.ToString());
        throw new InstallException("UnInstall failed because " + ex.Message, ex);
      }
      Logging.Instance.Log(3, "Uninstall: completed");
    }

    /// <summary>
    /// Disposes the container that InitializeComponent created, and only when called from Dispose()
    /// rather than from a finalizer.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
    }
  }
}
