/*
 * Hosts a Visual Studio package that opens a pattern wizard for a project and adds the files it
 * generates to that project. The constructor starts a log file. Initialize registers command
 * handlers for six menu locations and unpacks a bundled template zip when needed. The automation
 * object (DTE) is fetched lazily, and solution and selection events are hooked once it exists.
 * Only one wizard is open at a time: its check and generate events first test each file against
 * the project and language provider, then add the files and open them. A wizard that asks to
 * restart makes the package save the solution path to the registry and relaunch Visual Studio
 * elevated; the selection handler then reopens the wizard for that solution.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using System.Reflection;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using Common;
using DesignPatternsWizard;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;
using Process = System.Diagnostics.Process;

namespace DesignPatterns
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell. These attributes tell the pkgdef creation
    /// utility what data to put into .pkgdef file.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute registers the information needed to show this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid(PackageGuidString)]
    // This attribute is needed to let the shell know that this package exposes some menus.
    [ProvideMenuResource("Menus.ctmenu", 1)]
    // Tell the system that the package requires the UI context rule to be autoloaded.
    // This generates the required entry in the pkgdef file to cause the autoload to occur at the command line
    [ProvideAutoLoadAttribute("{D0E4DEEC-1B53-4cda-8559-D454583AD23B}")]
    public sealed class DesignPatternsPackage : Package, IWin32Window, IPackageInstall
    {
        #region Members
        /// <summary>Package guid</summary>
        public const string PackageGuidString = "7e1225f1-fbdf-412d-8e3b-0af1d40eaaa3";
        public const uint CmdIDCodeMaidFindInSolutionExplorer = 8192;
        /// <summary>
        /// The single open wizard, or null. While it is set, ShowWizardWindow refuses to open
        /// another one and SetMenuAppearance hides the commands. wizForm_WizardWindowClosed sets it
        /// back to null.
        /// </summary>
        IWizardWindow _wizWindow = null;
        /// <summary>
        /// Holding the events object in a field keeps the subscriptions made on it alive. A
        /// non-null value also tells HookDteEvents that hooking is done, so handlers are never
        /// attached twice.
        /// </summary>
        SolutionEvents _solutionEvents;
        SelectionEvents _selectionEvents;
        Dictionary<string, CommandBarButton> _commandBarButtons;

        private readonly string _addInName = "DesignPatterns";
        /// <summary>
        /// Cached automation object. It is filled by the Dte getter or later by the InitializeDTE
        /// callback, and stays null until one of them succeeds.
        /// </summary>
        DTE2 _dte = null;
        /// <summary>
        /// Holds the DteInitializer that calls back InitializeDTE. It is set to null once a DTE has
        /// been obtained.
        /// </summary>
        private DteInitializer _dteInitializer;

        private bool _bMenusInitialized = false;
        /// <summary>
        /// Starts as true, so the selection handler does nothing until a solution Opened event
        /// clears it. BeforeClosing sets it back to true.
        /// </summary>
        bool _solClosing = true;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public DesignPatternsPackage() : base()
        {
            // The log lives in the user's Personal folder as "DesignPatternsRun_" + the VS version
            // + ".log", so each Visual Studio version writes its own file.
            string logname = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), _addInName + "Run_" + Common.Utils.VSVersion + ".log");

            // Logging starts at INFORM level with 1048576 (1024 * 1024) as the size argument. This
            // runs before any log call in the package.
            Common.Logging.Instance.Init((int)LogOption.INFORM, 1048576L, logname);
            Common.Logging.Instance.Log((int)LogOption.INFORM,
                              "VSPackage version {0} loaded at {1}, Win ver = {2}, Crt dir: '{3}', CLR version ={4}, Is64BitProcess = {5}, Process ID = {6}",
                              Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                              DateTime.Now.ToString(CultureInfo.InvariantCulture),
                              Environment.OSVersion.Version,
                              Environment.CurrentDirectory,
                              RuntimeEnvironment.GetSystemVersion(),
                              true,
                              Process.GetCurrentProcess().Id);
        }

        #endregion

        #region Overriden Package Implementation

        /// <summary>
        /// Answers service requests made through this package. DTE2 goes to the lazy Dte getter.
        /// IWin32Window, IPackageInstall and Package return the package itself. IWizardWindow
        /// returns the current wizard. Everything else goes to the base provider, so code that is
        /// handed this package can reach all of these through one lookup.
        /// </summary>
        protected override Object GetService(Type serviceType)
        {
            // SDTE is a different type from DTE2, so the Dte getter's own GetService(typeof(SDTE))
            // call goes to the base provider and does not loop back here.
            if (serviceType == typeof(DTE2))
                return Dte;
            if (serviceType == typeof(IWin32Window) || serviceType == typeof(IPackageInstall)
                || serviceType == typeof(Microsoft.VisualStudio.Shell.Package))
                return this;

            // This is null whenever no wizard is open.
            if (serviceType == typeof(IWizardWindow))
                return _wizWindow;

            return base.GetService(serviceType);
        }
        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            // Base initialization must run first so that the command classes below can get shell
            // services from the package.
            base.Initialize();

            // For each command that we support add a menu command handler and create a command in the commandtable
            AddDesignPatterns.Initialize(this, LocationsEnum.ContextProject);
            AddDesignPatternsTools.Initialize(this, LocationsEnum.Tools);
            AddDesignPatternsNode.Initialize(this, LocationsEnum.Item);
            AddDesignPatternsProject.Initialize(this, LocationsEnum.MenuProject);
            AddDesignPatternsFolder.Initialize(this, LocationsEnum.Folder);
            AddDesignPatternsCode.Initialize(this, LocationsEnum.Code);

            try
            {
                // Handle is IntPtr.Zero when no main window is available. In that case null is
                // passed, so PostInstallPackage shows unowned message boxes instead of boxes owned
                // by this package.
                PostInstallPackage(this.Handle== IntPtr.Zero? null : this);
            }
            catch (Exception ex)
            {
                // Failures are logged and shown but not rethrown, so package initialization still
                // finishes.
                Common.Logging.Instance.Log((int)LogOption.ERROR, "Initialization Error in VSDesignPackage:" + ex.Message);
                MessageBox.Show(ex.Message, "Exception in Package initialization");
            }
        }
        #endregion

        #region Helper methods

        
        /// <summary>post-install actions
        /// </summary>
        /// <param name="iwnd">owner window or null</param>
        public void PostInstallPackage(IWin32Window iwnd)
        {
            // Templates are looked for next to the package assembly.
            string addInDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string zipFile = Path.Combine(addInDir, "TemplateLibrary.zip");
            try
            {
                // Unpacking runs only while the TemplateLibrary folder is missing and the zip is
                // present. After one successful unpack, later loads skip this whole block,
                // including the premium check and the provider purge.
                if (!Directory.Exists(Path.Combine(addInDir, "TemplateLibrary")) && File.Exists(zipFile))
                {
                    // Uses the Windows Shell.Application COM object through late binding.
                    // NameSpace opens the zip and the target directory as shell folders, and
                    // CopyHere copies the zip's items into the directory.
                    Object shell = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application"));
                    dynamic source = shell.GetType().InvokeMember("NameSpace", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { zipFile });
                    dynamic target = shell.GetType().InvokeMember("NameSpace", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { addInDir });

                    target.CopyHere(source.Items());
                    Common.Logging.Instance.Log((int)LogOption.INFORM, "Unpacked  TemplateLibrary in " + addInDir);

                    // If the folder is still absent after CopyHere, the copy did not produce it,
                    // so the user is warned that not all patterns will be available.
                    if (!Directory.Exists(Path.Combine(addInDir, "TemplateLibrary")))
                        if (iwnd == null)
                            MessageBox.Show("You have to allow for zip unpacking to use all patterns.", "Warning1");
                        else
                            Common.Utils.ShowMessageBox(iwnd, "You have to allow for zip unpacking to use all patterns.", "Warning1");

                    // Process.Start on an .htm path opens it with the system's default handler for
                    // that file type.
                    if (File.Exists(Path.Combine(addInDir, "PremiumProvider.dll")))//PremiumProvider is installed
                        Process.Start(Path.Combine(addInDir, "ActivationExtension.htm"));

                    // After unpacking, Purge is called on the registration of every registered
                    // language provider name. A null or empty list skips this step.
                    string[] registeredLPNames = Common.Utils.LangProviderRegistration.GetRegisteredLPNames();
                    if (registeredLPNames != null && registeredLPNames.Length > 0)
                            registeredLPNames.ToList().ForEach(n => Common.Utils.LangProviderRegistration.GetLanguageProviderRegistration(n).Purge());
                }
            }
            catch (System.Exception exc)
            {
                Common.Logging.Instance.Log((int)LogOption.WARNING, "Exception while unpacking the Package " + exc.Message);
                if (iwnd == null)
                    MessageBox.Show("Exception while unpacking the Package " + exc.Message, "Warning2");
                else
                    Common.Utils.ShowMessageBox(iwnd, "Exception while unpacking the Package " + exc.Message, "Warning2");
            }

        }

        
        /// <summary>
        /// Lazy getter. It first asks for the SDTE service. If that returns null, it creates a
        /// DteInitializer with InitializeDTE as its callback and tries Common.Utils.GetAsService.
        /// HookDteEvents returns at once when _dte is still null, so in that case hooking is left
        /// to InitializeDTE. Every access while _dte is null repeats the attempt and builds a new
        /// initializer.
        /// </summary>
        internal DTE2 Dte
        {
            get
            {
                if (_dte == null)
                {
                    _dte = GetService(typeof(SDTE)) as DTE2;

                    if (_dte == null)
                    {
                        IVsShell shell = this.GetService(typeof(SVsShell)) as IVsShell;

                        this._dteInitializer = new DteInitializer(shell, this.InitializeDTE);
                        _dte = Common.Utils.GetAsService<SDTE>(this) as DTE2;

                    }
                    else
                        _dteInitializer = null;

                    HookDteEvents();
                }

                return _dte;
            }
        }

        /// <summary>
        /// Window handle for IWin32Window owners. Any exception, or a missing DTE or main window,
        /// gives IntPtr.Zero, which Initialize treats as "no owner".
        /// </summary>
        public IntPtr Handle
        {
            get
            {

                try
                {
                    if (Dte == null || Dte.MainWindow == null)
                        return IntPtr.Zero;


                    return Dte.MainWindow.HWnd;
                }
                catch
                {
                }

                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Callback passed to DteInitializer. If the DTE is still unavailable, it re-arms itself
        /// with a new initializer. Otherwise it drops the initializer and hooks the events.
        /// </summary>
        private void InitializeDTE()
        {
            _dte = GetService(typeof(SDTE)) as DTE2;

            if (_dte == null)
            {
                IVsShell shell = this.GetService(typeof(SVsShell)) as IVsShell;
                this._dteInitializer = new DteInitializer(shell, this.InitializeDTE);
            }
            else
            {
                _dteInitializer = null;
                HookDteEvents();
            }
        }

        private void HookDteEvents()
        {
            // Returns early with no DTE, and also once hooked, so it can be called from both the
            // Dte getter and InitializeDTE.
            if (_dte == null || _solutionEvents != null)
                return;
            _solutionEvents = _dte.Events.SolutionEvents;
            _solutionEvents.Opened += _solutionEvents_Opened;
            _solutionEvents.BeforeClosing += _solutionEvents_BeforeClosing;
            _selectionEvents = _dte.Events.SelectionEvents;
            _selectionEvents.OnChange += _selectionEvents_OnChange;
        }

        /// <summary>
        /// Chooses the wizard's project in this order: the selected project, then the active
        /// solution project, then the project that would receive a new item. For the last case a
        /// temporary text file with a GUID name is added through ItemOperations, its
        /// ContainingProject is read, and the file is removed again. The result can still be null.
        /// </summary>
        Project TargetProject
        {
            get
            {
                Project prj = DTEUtils.GetSelectedProject(Dte);
                if (prj != null)
                    return prj;

                prj = DTEUtils.GetActiveSolutionProject(Dte);
                if (prj != null)
                    return prj;

                //Get the project from the current ProjectItem, which can be the one being edited
                ProjectItem pic = null;
                try
                {
                    // A fresh GUID as the file name keeps the temporary item from colliding with
                    // an existing file.
                    string newfile = Guid.NewGuid().ToString() + ".txt";
                    pic = Dte.ItemOperations.AddNewItem(@"General\Text File", newfile);
                    if (pic != null)
                        prj = pic.ContainingProject;
                }
                finally
                {
                    // Cleanup runs even when reading the project throws. It is skipped when
                    // nothing was added or no project was found to delete from.
                    if (pic != null && prj != null)
                        DTEUtils.DeleteProjectItem(prj, pic.Name);
                }


                return prj;
            }
        }

        /// <summary>
        /// Calls without arguments bind to this overload, because C# prefers a candidate that needs
        /// no default arguments. The target project is then chosen by TargetProject.
        /// </summary>
        bool ShowWizardWindow()
        {
            return ShowWizardWindow(null);
        }


        /// <summary>
        /// Returns true only when a new wizard was created, validated and shown. It returns false
        /// when a wizard is already open, when creation fails, or when the wizard does not provide
        /// IProjectInfo.
        /// </summary>
        internal bool ShowWizardWindow(Project prj = null)
        {
            if (_wizWindow != null)
                return false;
            if (prj == null)
                _wizWindow = TargetProject.CreateWizardWindowFromProject(this);
            else
                _wizWindow = prj.CreateWizardWindowFromProject(this);

            if (_wizWindow == null)
            {
                MessageBox.Show(this, string.Format("Unable to create the wizard for project{0} and the {1} language", TargetProject.Name, DTEUtils.GuessProjectType(TargetProject)));
                return false;
            }

            // The wizard must expose IProjectInfo through service lookup. If it does not, it is
            // disposed and the field is cleared, so a later command can try again.
            IProjectInfo ipi = Common.Utils.GetAsService<IProjectInfo>(_wizWindow);
            if(ipi == null)
            {
                MessageBox.Show(this, string.Format("The wizard for project {0} and the {1} language\r\n did not implemented correctly the IServiceProvider interface", TargetProject.Name, DTEUtils.GuessProjectType(TargetProject)));
                _wizWindow.Dispose();
                _wizWindow = null;
                return false;
            }

            // These handlers are detached again in wizForm_WizardWindowClosed. While they are
            // attached, the wizard's project checks and generation requests are routed to this
            // package.
            ipi.UpdateVSProject += wizForm_GeneratePattern;
            ipi.CanUpdateVSProject += wizForm_CanGeneratePattern;

            _wizWindow.WizardWindowClosed += wizForm_WizardWindowClosed;

            // The package is passed as the owner window through its IWin32Window implementation.
            _wizWindow.ShowWizardWindow(this);
            return true;
        }

        #endregion

        #region Exec CallBacks

        /// <summary>
        /// Disables the invoking command before opening the wizard. SetMenuAppearance later
        /// recomputes its state, and it keeps the command hidden while _wizWindow is set.
        /// </summary>
        internal void MenuItemCallback(object sender, EventArgs e)
        {
            var cmd = sender as OleMenuCommand;
            if (cmd != null)
            {
                cmd.Enabled = false;
            }
            // false is logged when a wizard was already open or could not be created.
            bool bres = ShowWizardWindow();
            Common.Logging.Instance.Log((int)LogOption.INFORM, "In Exec: ShowWizardWindow returned :{0}", bres);
        }

        /// <summary>
        /// The command is visible and enabled while no wizard is open and its project
        /// (the active window's for the code window, else the selected one) has a language.
        /// </summary>
        internal void SetMenuAppearance(OleMenuCommand cmd, LocationsEnum location)
        {
            if (cmd == null)
                return;
            bool bShow = false;
            try
            {
                // For the code-window location the project comes from the active window; every
                // other location uses the selected project.
                Project prj = location == LocationsEnum.Code ? (Dte.ActiveWindow == null ? null : Dte.ActiveWindow.Project) : DTEUtils.GetSelectedProject(Dte);
                bShow = _wizWindow == null && prj != null && DTEUtils.GuessProjectType(prj) != CodeLangEnum.None;
            }
            catch (Exception ex)
            {
                // After an exception bShow stays false, so the command ends up hidden and
                // disabled.
                Common.Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown in SetMenuAppearance :{0}", ex.Message);
            }
            cmd.Visible = cmd.Enabled = bShow;
        }

        #endregion

        #region Events

        /// <summary>
        /// Validation handler for the wizard. Only selection index 2 is checked; any other index
        /// succeeds at once. Result starts as UnknownError, so an early return for a missing
        /// provider or project reports failure. The language provider comes from the event, or else
        /// from IProjectInfo. A null file list counts as success. The loop stops at the first file
        /// that fails and leaves that file's result and message in evval.
        /// </summary>
        private void wizForm_CanGeneratePattern(System.IServiceProvider isp, EventValidaton evval)
        {
            evval.ErrorMsg = null;
            evval.Result = ResultEnum.UnknownError;
            if (evval.SelIndex != 2)
            {
                evval.Result = ResultEnum.Success;
                return;
            }

            if (isp == null)
            {
                evval.ErrorMsg = "The Sender is null or not a IServiceProvider";
                Common.Logging.Instance.Log((int)LogOption.WARNING, "In Connect.wizForm_CanGeneratePattern " + evval.ErrorMsg);
                return;
            }
            var ipi = Common.Utils.GetAsService<IProjectInfo>(isp);

            Project proj = Common.Utils.GetAsService<Project>(ipi);
            if (proj == null)
            {
                evval.ErrorMsg = "Can not get the project reference for " + (ipi == null ? "null IprojectInfo" : ipi.FileName);
                Common.Logging.Instance.Log((int)LogOption.WARNING, "In Connect.wizForm_CanGeneratePattern " + evval.ErrorMsg);
                return;
            }

            ILanguageProvider lp = evval.LangProvider == null ? Common.Utils.GetAsService<ILanguageProvider>(ipi) : evval.LangProvider;

            if (evval.Files == null)
            {
                evval.Result = ResultEnum.Success;
                Common.Logging.Instance.Log((int)LogOption.WARNING, "In Connect.wizForm_CanGeneratePattern No Files found");
                return;
            }
            foreach (string newfile in evval.Files)
            {
                // Each call overwrites evval.ErrorMsg, which is null after a file that passes.
                evval.Result = CanAddToProject(proj, newfile, lp, out evval.ErrorMsg);
                if (evval.Result != ResultEnum.Success)
                {
                    Common.Logging.Instance.Log((int)LogOption.WARNING, "In Connect.wizForm_CanGeneratePattern failed to add file" + newfile);
                    return;
                }
            }
        }

        /// <summary>
        /// Checks run in this order, and the first match decides the result. A null project gives
        /// AutomationError; a null provider gives UnknownError; a file already in the project
        /// folder gives FileExists; an extension the provider rejects gives BadFileExtension; an
        /// existing project item is opened and gives ItemExists. Otherwise the result is Success.
        /// Any exception gives UnknownError, with the exception text as the message.
        /// </summary>
        private static ResultEnum CanAddToProject(Project proj, string newfile, ILanguageProvider lp, out string ErrorMsg)
        {
            ResultEnum res = ResultEnum.UnknownError;
            ErrorMsg = null;

            try
            {
                if (proj == null)
                {
                    ErrorMsg = "The Project reference is null";
                    Common.Logging.Instance.Log((int)LogOption.ERROR, ErrorMsg + " in Connect.CanAddToProject");
                    return ResultEnum.AutomationError;
                }

                if (lp == null)
                {
                    ErrorMsg = "The Language Provider is null";
                    Common.Logging.Instance.Log((int)LogOption.ERROR, ErrorMsg + " in Connect.CanAddToProject");
                    return ResultEnum.UnknownError;
                }

                // Only the name is checked. For example, "C:\tmp\Observer.cs" becomes
                // "Observer.cs" and its extension is ".cs".
                newfile = Path.GetFileName(newfile);
                if (DTEUtils.HasFile(proj, newfile))
                {
                    ErrorMsg = string.Format("The file '{0}' already exists in '{1}' project's folder", newfile, proj.Name);
                    Common.Logging.Instance.Log((int)LogOption.ERROR, "In Connect.CanAddToProject" + ErrorMsg);
                    return ResultEnum.FileExists;
                }

                string ext = Path.GetExtension(newfile);
                if (!lp.IsValidExtension(ext))
                {
                    ErrorMsg = string.Format("The  '{0}' extension is incompatible with project's Language provider'{1}'", ext, lp.ToString());
                    Common.Logging.Instance.Log((int)LogOption.ERROR, "In Connect.CanAddToProject" + ErrorMsg);
                    return ResultEnum.BadFileExtension;
                }
                Common.Logging.Instance.Log((int)LogOption.INFORM, "In Connect.CanAddToProject proj.Kind :{0}, proj.Name = {1}, lang = {2}", proj.Kind, proj.Name, lp.ToString());

                // the project is valid; now check if the item is already there
                ProjectItem pi = DTEUtils.FindProjectItemByName(proj, newfile);
                // A clashing item is opened or activated so the user can see the conflict before
                // the error is returned.
                if (pi != null)
                {
                    if (!pi.get_IsOpen(EnvDTE.Constants.vsViewKindCode))
                    {
                        Window w = pi.Open(EnvDTE.Constants.vsViewKindCode);
                        w.Visible = true;
                        w.Activate();
                    }
                    else
                        pi.Document.Activate();

                    ErrorMsg = string.Format("FileItem '{0}' already exists in the '{1}' project", newfile, proj.Name);
                    Common.Logging.Instance.Log((int)LogOption.ERROR, "In Connect.CanAddToProject" + ErrorMsg);

                    return ResultEnum.ItemExists;
                }

                res = ResultEnum.Success;
            }
            catch (Exception ex)
            {
                Common.Logging.Instance.Log((int)LogOption.ERROR, "In Connect.CanAddToProject exception thrown:" + ex.Message);
                ErrorMsg = ex.Message;
            }

            return res;
        }

        /// <summary>
        /// Detaches the wizard's handlers. If the wizard is restarting, it disposes the wizard,
        /// quits Visual Studio, records the solution in the registry and relaunches Visual Studio
        /// elevated. Otherwise it only disposes the wizard. In every case _wizWindow ends up null.
        /// </summary>
        private void wizForm_WizardWindowClosed(object sender, EventWizardWindowClosed evclosed)
        {
            if (_wizWindow != null)
            {
                var ipi = Common.Utils.GetAsService<IProjectInfo>(_wizWindow);
                if (ipi != null)
                {
                    ipi.UpdateVSProject -= wizForm_GeneratePattern;
                    ipi.CanUpdateVSProject -= wizForm_CanGeneratePattern;

                    if (_wizWindow.IsRestarting)
                    {
                        _wizWindow.Dispose();
                        _wizWindow = null;
                        // The solution path is read before Quit, while the automation object can
                        // still answer.
                        var sol_fn = Dte.Application.Solution.FullName;
                        Dte.Quit();
                        var appRegistryKey = Registry.CurrentUser.CreateSubKey(Common.Utils.AppHive, RegistryKeyPermissionCheck.Default);

                        if (appRegistryKey != null)
                        {
                            // "nothing" is stored when there is no solution file on disk.
                            // _selectionEvents_OnChange compares the reopened solution's full name
                            // with this value.
                            appRegistryKey.SetValue("SolutionName", sol_fn != null && File.Exists(sol_fn) ? sol_fn : "nothing", RegistryValueKind.String);
                            appRegistryKey.Close();
                        }


                        System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                        startInfo.UseShellExecute = true;
                        startInfo.WorkingDirectory = Environment.CurrentDirectory;
                        startInfo.FileName = Common.Utils.VSPath;
                        string className = this.GetType().FullName;
                        // The new instance gets the quoted solution path, then /resetaddin with
                        // this class's full name.
                        startInfo.Arguments = "\"" + sol_fn + "\"" + " /resetaddin  " + className;
                        // With UseShellExecute, the "runas" verb asks Windows to start the process
                        // elevated. The selection handler checks for exactly this administrator
                        // elevation before reopening the wizard.
                        startInfo.Verb = "runas";
                        System.Diagnostics.Process.Start(startInfo);
                        return;
                    }
                }
                _wizWindow.Dispose();

            }
            _wizWindow = null;
        }

        /// <summary>
        /// Generation handler, which runs in phases. First it resolves the project and the language
        /// provider, taking the provider from isp directly. Then it checks every file name with
        /// CanAddToProject. Next it opens the online resource if the result is Success. Finally, if
        /// no file conflicted, it adds each file and either opens the added items or rolls them all
        /// back.
        /// </summary>
        private void wizForm_GeneratePattern(System.IServiceProvider isp, EventGeneration evgen)
        {
            evgen.ErrorMsg = null;
            evgen.Result = ResultEnum.UnknownError;
            if (isp == null)
            {
                evgen.ErrorMsg = "The Sender is null or not a IServiceProvider";
                return;
            }

            var ipi = Common.Utils.GetAsService<IProjectInfo>(isp);

            Project proj = Common.Utils.GetAsService<Project>(ipi);
            if (proj == null)
            {
                evgen.ErrorMsg = "Can not get the project reference for " + (ipi == null ? "null IprojectInfo" : ipi.FileName);
                return;
            }

            ILanguageProvider lp = Common.Utils.GetAsService<ILanguageProvider>(isp);
            if (lp == null)
            {
                evgen.ErrorMsg = "Can not get the the language Provider reference for " + proj.Name;
                return;
            }
            bool bretry = false;

            if (evgen.Files == null)
            {
                evgen.ErrorMsg = "No files found";
                return;
            }
            foreach (string ffn in evgen.Files.Select(x=>x.itemName))
            {

                evgen.Result = CanAddToProject(proj, ffn, lp, out evgen.ErrorMsg);

                // At the first conflict the user chooses. Retry sets Result to Retry. Cancel sets
                // Result to Success, so the online resource below is still opened. Either choice
                // sets bretry, so no files are added.
                if (evgen.Result != ResultEnum.Success)
                {
                    bretry = true;
                    Common.Logging.Instance.Log((int)LogOption.INFORM, "Can not add '{0}' to project because {1}", ffn, evgen.ErrorMsg);
                    DialogResult res = MessageBox.Show(this, evgen.ErrorMsg + "\r\nYou can atempt to resolve the conflicts before generating again.\r\nDo you want to retry?",
                        "DesignPatterns conflict", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question);
                    if (res == DialogResult.Retry)
                    {
                        evgen.Result = ResultEnum.Retry;
                        break;
                    }
                    evgen.Result = ResultEnum.Success;
                    break;
                }
            }

            // OnlineResourcesDestination picks where evgen.Url opens. 1 starts it through the
            // shell's default handler; 2 navigates Visual Studio's own browser through
            // ItemOperations. Any other value opens nothing.
            if (evgen.Result == ResultEnum.Success)
            {
                switch (Common.Utils.OnlineResourcesDestination)
                {
                    case 1:
                        Process process = new Process();
                        process.StartInfo = new ProcessStartInfo(evgen.Url);
                        process.Start();
                        break;
                    case 2:
                        var ops = Dte.ItemOperations;
                        if (ops != null)
                            ops.Navigate(evgen.Url, vsNavigateOptions.vsNavigateOptionsDefault);
                        break;

                }
            }

            // Any conflict in the pre-check ends generation before the project is touched.
            if (bretry)
                return;

            bool bFailed = false;
            var addeditems = new List<string>();

            // Adds each generated file. JS and CSS files are moved into the project directory and
            // added from there. Other files are added as a copy and then renamed to itemName. The
            // temporary copy is deleted in every path.
            foreach (FileData fd in evgen.Files)
            {
                ProjectItem pi = null;
                try
                {
                    //not all project supports AddFromDirectory(Template) so first copy the source file as is
                    if (ipi.CodeLang == CodeLangEnum.JS || ipi.CodeLang == CodeLangEnum.CSS)
                    {
                        string dest_path = Path.Combine(DTEUtils.GetProjectProperties(proj)["ProjectDirectory"], fd.itemName);
                        File.Move(fd.fileNameCopy, dest_path);
                        pi = proj.ProjectItems.AddFromFile(dest_path);
                    }
                    else
                        pi = proj.ProjectItems.AddFromFileCopy(fd.fileNameCopy);
                    // When no item comes back, Retry maps to AutomationError and Cancel maps to
                    // Success. Both mark the run as failed, which triggers the rollback below.
                    if (pi == null)
                    {
                        Common.Logging.Instance.Log((int)LogOption.INFORM, "Unable to add ProjectItem");
                        if (MessageBox.Show(this, "Unable to add ProjectItem\r\nYou can atempt to resolve the conflicts before generating again.\r\nDo you want to retry?",
                                "DesignPatterns generation error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) == DialogResult.Retry)
                            evgen.Result = ResultEnum.AutomationError;
                        else
                            evgen.Result = ResultEnum.Success;

                        evgen.ErrorMsg = "Unable to add ProjectItem";
                        bFailed = true;
                        evgen.ErrorMsg = "Can not AddNewItem to _applicationObject.ItemOperations";
                        if (File.Exists(fd.fileNameCopy))
                            File.Delete(fd.fileNameCopy);
                        break;
                    }
                    if (ipi.CodeLang != CodeLangEnum.JS && ipi.CodeLang != CodeLangEnum.CSS)
                        pi.Name = fd.itemName;

                    if (File.Exists(fd.fileNameCopy))
                        File.Delete(fd.fileNameCopy);

                    evgen.Result = ResultEnum.Success;
                }
                catch (Exception ex)
                {
                    Common.Logging.Instance.Log((int)LogOption.INFORM, "pi.Name thrown exception :{0}", ex.Message);
                    if (MessageBox.Show(this, ex.Message + "\r\nYou can atempt to resolve the conflicts before generating again.\r\nDo you want to retry?",
                        "DesignPatterns conflict", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) == DialogResult.Retry)
                        evgen.Result = ResultEnum.AutomationError;
                    else
                        evgen.Result = ResultEnum.Success;

                    evgen.ErrorMsg = ex.Message;
                    bFailed = true;
                    if (File.Exists(fd.fileNameCopy))
                        File.Delete(fd.fileNameCopy);

                    break;
                }
                finally
                {
                    // On a failing result, the item just added is removed; if no item was added,
                    // the name is recorded for the rollback. On success, the added item's name is
                    // recorded, either for rollback or for opening afterwards.
                    if (evgen.Result != ResultEnum.Success)
                    {
                        if (pi != null)
                        {
                            DTEUtils.DeleteProjectItem(pi.ContainingProject, pi.Name);
                            pi = null;
                        }
                        else
                            addeditems.Add(fd.itemName);

                    }
                    else if (pi != null)//OK

                        addeditems.Add(pi.Name);

                }

                // The loop stops at the first failing file.
                if (evgen.Result != ResultEnum.Success)
                {
                    if (File.Exists(fd.fileNameCopy))
                        File.Delete(fd.fileNameCopy);

                    break;
                }

            }

            // After a failure, every recorded name is removed from the project, so a partial
            // generation is undone.
            if (bFailed)
            {
                addeditems.ForEach(n => DTEUtils.DeleteProjectItem(proj, n));
            }

            // After success, each added item is opened in code view, or its document is activated
            // if it is already open. Errors here are only logged.
            if (!bFailed) addeditems.ForEach(itemName =>
                {
                    try
                    {
                        var pi = DTEUtils.FindProjectItemByName(proj.ProjectItems, itemName);


                        if (!pi.get_IsOpen(EnvDTE.Constants.vsViewKindCode))
                        {
                            Window w = pi.Open(EnvDTE.Constants.vsViewKindCode);
                            w.Visible = true;
                            w.Activate();
                        }
                        else
                            pi.Document.Activate();//it seams that (re)generated files do not open automatically so we do it by brute force
                    }
                    catch (Exception exc)
                    {
                        Common.Logging.Instance.Log((int)LogOption.INFORM, $"Exception thrown while showing '{itemName}':{exc.Message}");
                    }
                }
            );
        }

        /// <summary>
        /// Marks the solution as closing, so selection changes during shutdown do not reopen the
        /// wizard.
        /// </summary>
        private void _solutionEvents_BeforeClosing()
        {
            _solClosing = true;
            Common.Logging.Instance.Log((int)LogOption.INFORM, "In _solutionEvents_BeforeClosing: entererd _solClosing :{0}", _solClosing);
        }

        /// <summary>
        /// Resumes the wizard after an elevated restart. It acts only while a solution is open, the
        /// process runs elevated as administrator, there is an active project, and the solution's
        /// full name matches the registry's SolutionName. Because ShowWizardWindow returns false
        /// while a wizard is open, repeated selection changes open at most one wizard. All
        /// exceptions are swallowed.
        /// </summary>
        private void _selectionEvents_OnChange()
        {
            Common.Logging.Instance.Log((int)LogOption.INFORM, "In _selectionEvents_OnChange: entererd _solClosing :{0}", _solClosing);


            if (_solClosing == true || !DesignPatternsWizard.WizardUtils.HasEscalatedPrivileges(WindowsBuiltInRole.Administrator))
                return;

            try
            {
                if (DTEUtils.GetActiveSolutionProject(Dte) == null)
                    return;

                using (var regAppKey = Registry.CurrentUser.OpenSubKey(Common.Utils.AppHive, RegistryKeyPermissionCheck.Default))
                {
                    if (regAppKey != null)
                    {
                        var ret = regAppKey.GetValue("SolutionName", null, RegistryValueOptions.None) as string;
                        // The comparison ignores case, so paths that differ only in letter case
                        // still match.
                        if (string.Compare(Dte.Application.Solution.FullName, ret, true) == 0)
                        {
                            bool bres = ShowWizardWindow();
                            if (bres)
                                Common.Logging.Instance.Log((int)LogOption.INFORM, "In _selectionEvents_OnChange: ShowWizardWindow returned :{0}", bres);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the closing flag, which lets _selectionEvents_OnChange act on this solution.
        /// </summary>
        private void _solutionEvents_Opened()
        {
            _solClosing = false;
            Common.Logging.Instance.Log((int)LogOption.INFORM, "In _solutionEvents_Opened: entererd _solClosing :{0}", _solClosing);
        }

        #endregion

        /// <summary>
        /// Shows a ConfigForm created with the argument 3, modally and owned by the package window,
        /// and disposes the form when it closes.
        /// </summary>
        private void searchProvidersConfigButton_Click(CommandBarButton ctrl, ref bool cancelDefault)
        {
            using (var configForm = new ConfigForm(3))
            {
                configForm.ShowDialog(this);
            }
        }

    }
}
