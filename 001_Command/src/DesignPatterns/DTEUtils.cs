/*
 * Static extension helpers that drive the Visual Studio automation model (EnvDTE) from an add-in.
 * They add command bar buttons and read the active window's selection into a search context that
 * HandleSearchProviderNavigation turns into a URL to open. They also look up solutions, projects
 * and project items, rewrite item text, and work out a project's code language. Project lookups
 * recurse through ProjectItems and SubProject, and language detection tries GuessProjectType first
 * and falls back to GetProjectTypeGuids, which reaches COM services through GetService. Most
 * methods catch exceptions and return null, false or CodeLangEnum.None, often logging through
 * Logging.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0618
using System.Runtime.InteropServices;

#pragma warning restore CS0618
using System.Windows.Forms;
using Common;
using DesignPatternsWizard;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTEProject = EnvDTE.Project;

namespace DesignPatterns
{
    /// <summary>
    /// a little class that contains shortcuts to the carinal features required to drive visual studio
    /// typically through a plugin, macro or addin
    /// <para></para>
    /// most of the features are accessible but there are idiosyncratic extension methods
    /// </summary>
    public static class DTEUtils
    {
        #region Technologies

        /// <summary>
        /// Command bar names used as keys into the CommandBars indexer by GetCommandBarByItemType
        /// and AddCommandBar, which pass itemType through unchanged.
        /// </summary>
        public const string ITEM = "Item";
        public const string WEB_ITEM = "Web Item";
        public const string MULTI_ITEM = "Cross Project Multi Item";
        public const string FOLDER = "Folder";
        public const string WEB_FOLDER = "Web Folder";
        public const string PROJECT = "Project";
        public const string PROJECT_NODE = "Project Node";
        public const string STANDARD = "Standard";
        /// <summary>
        /// Name of the main menu bar, which FindCommandBar looks up by this key.
        /// </summary>
        public const string MENU_BAR = "MenuBar";

        #endregion Technologies

        #region Wierd Extension Methods

        // methods below are curious in that they use the msdn plumbing for vs
        // ostensibly to add commands to the ide

        /// <summary>
        ///  dymanically add button to menu bar
        /// </summary>
        /// <param name="oToolsPopupGroup"></param>
        /// <param name="pos"></param>
        /// <param name="caption"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        internal static CommandBarButton CreateCommandBarButton(this CommandBarPopup oToolsPopupGroup, int pos, string caption, _CommandBarButtonEvents_ClickEventHandler handler)
        {
            // Adds a plain button at position pos; Type.Missing leaves the Id and Parameter
            // arguments at their defaults, and the final true marks the control as temporary.
            var btn =
                (CommandBarButton)oToolsPopupGroup.Controls.Add(MsoControlType.msoControlButton, Type.Missing,
                                                                Type.Missing, pos, true);

            // The chained assignment gives the caption and the tooltip the same text.
            btn.TooltipText = btn.Caption = caption;
            btn.Tag = null;
            // The supplied handler is attached before the button is returned, so the caller gets a
            // button that already reacts to clicks.
            btn.Click += handler;
            return btn;
        }

        /// <summary>
        /// create a more sophisitcated version of the workhorse CommandBarButton
        /// that features tag and tooltip
        /// </summary>
        /// <param name="oToolsPopupGroup"></param>
        /// <param name="pos"></param>
        /// <param name="caption"></param>
        /// <param name="tooltip"></param>
        /// <param name="tag"></param>
        /// <param name="handler"></param>
        /// <returns></returns>
        internal static CommandBarButton CreateCommandBarButton(this CommandBarPopup oToolsPopupGroup, int pos, string caption, string tooltip, string tag, _CommandBarButtonEvents_ClickEventHandler handler)
        {
            // Same creation call as the shorter overload; only the tooltip and tag handling
            // differ.
            var btn =
                (CommandBarButton)oToolsPopupGroup.Controls.Add(MsoControlType.msoControlButton, Type.Missing,
                                                          Type.Missing, pos, true);

            btn.TooltipText = btn.Caption = caption;
            btn.TooltipText = tooltip;
            btn.Tag = tag;
            btn.Click += handler;
            return btn;
        }



        /// <summary>
        /// send user to site where he can review results
        /// </summary>
        /// <param name="searchProvider"></param>
        /// <param name="ctrl"></param>
        /// <param name="vsWindow"></param>
        internal static void HandleSearchProviderNavigation(this SearchProvider searchProvider, CommandBarButton ctrl, IWin32Window vsWindow)
        {
            // The DTE is reached through the clicked button's Application; if that is not a DTE2
            // the click is ignored with no message.
            var dte = ctrl.Application as DTE2;
            if (dte == null)
            {
                return;
            }

            // A null context means no active window, no DTE, or a window whose selection could not
            // be read, such as an Error List with no ErrorItems.
            var context = GetSelectedContext(dte.ActiveWindow, searchProvider);

            // A null context and an empty selection both lead to the same prompt, so the user is
            // never sent to a search without text.
            if (context == null || string.IsNullOrEmpty(context.SelectedText))
            {
                MessageBox.Show(vsWindow, "You should select some text before searching online!", "Unable to search online");
                return;
            }

            try
            {
                // ItemOperations is checked before the destination switch, so a missing
                // ItemOperations also stops the external-process branch.
                var ios = dte.ItemOperations;
                if (ios == null)
                {
                    return;
                }

                // The provider builds the URL from the context, whose SelectedText and Suffix were
                // filled in by GetSelectedContext.
                var url = searchProvider.GetNavigationUrl(context);

                // Utils.OnlineSearchDestination picks where the URL opens: 1 starts a separate
                // process with the URL, 2 opens it inside the IDE, and any other value does
                // nothing.
                switch (Utils.OnlineSearchDestination)
                {
                    case 1: // POPUP
                        {
                            var processStartInfo = new ProcessStartInfo(url);
                            var process = new System.Diagnostics.Process { StartInfo = processStartInfo };
                            process.Start();
                        }
                        break;

                    case 2: // IDE
                        ios.Navigate(url, vsNavigateOptions.vsNavigateOptionsDefault);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures from URL building, process start or IDE navigation all end up here and
                // are shown to the user rather than rethrown.
                MessageBox.Show(vsWindow, ex.Message, "Unable to search online");
            }
        }

        static internal void ShowDocInSolutionExplorer(this CommandBarButton ctrl)
        {
            // The DTE comes from the button; with no DTE, tool windows or Solution Explorer, the
            // method returns without doing anything.
            var dte = ctrl.Application as DTE2;
            if (dte == null || dte.ToolWindows == null || dte.ToolWindows.SolutionExplorer == null)
            {
                return;
            }

            // Only the first top-level node of Solution Explorer is used as the starting point for
            // the recursive walk.
            var startFolder = dte.ToolWindows.SolutionExplorer.UIHierarchyItems.OfType<UIHierarchyItem>().FirstOrDefault();
            if (startFolder == null)
            {
                return;
            }
            // The tree walk runs before the sync command, so nodes handled by ExpandSolutionFolder
            // have already had their default action applied when syncing starts.
            ExpandSolutionFolder(startFolder);
            dte.ExecuteCommand("SolutionExplorer.SyncWithActiveDocument", "");
        }

        private static void ExpandSolutionFolder(UIHierarchyItem parentItem)
        {
            // The recursion passes only items taken from UIHierarchyItems, so in practice only a
            // null from a direct caller triggers this exception.
            if (parentItem == null)
            {
                throw new ArgumentNullException("parentItem");
            }

            var dte = parentItem.DTE as DTE2;
            var proj = parentItem.Object as EnvDTEProject;
            // A node qualifies only if its Object is a Project whose Kind equals this GUID and
            // whose children are not yet expanded; every other node is just recursed through.
            var isroot = proj != null && proj.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}" && !parentItem.UIHierarchyItems.Expanded;
            if (isroot)
            {
                // Selecting the node first makes it the target of DoDefaultAction, which acts on
                // the current Solution Explorer selection.
                parentItem.Select(vsUISelectionType.vsUISelectionTypeSelect);
                dte.ToolWindows.SolutionExplorer.DoDefaultAction();
            }
            // Children are visited depth-first between the two default actions, so nested nodes
            // get their actions while the parent is in its changed state.
            foreach (UIHierarchyItem item in parentItem.UIHierarchyItems)
            {
                ExpandSolutionFolder(item);
            }
            if (isroot)
            {
                // The same select and default action are applied again after the children, so a
                // qualifying node receives the action twice per visit.
                parentItem.Select(vsUISelectionType.vsUISelectionTypeSelect);
                dte.ToolWindows.SolutionExplorer.DoDefaultAction();
            }
        }

        /// <summary>
        /// Note: a really ugly way to get the text selection of the active window
        /// but apparently the only way to do it
        /// </summary>
        /// <param name="window"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static string GetSelectedText(this Window window, out object context)
        {
            // The out parameter is cleared first, so every early return leaves context assigned,
            // null if no window type matched.
            context = null;

            if (window == null)
            {
                return null;
            }

            // The Error List is matched by its exact caption; its text is the Description of the
            // first selected row, read through dynamic because the list object has no static type
            // here.
            if (window.Caption.Equals("Error List"))
            {
                context = WindowPopupEnum.ErrorList;
                return (string)((dynamic)((_DTE)window.DTE).ActiveWindow.Object).SelectedItems[0].Description;
            }

            // Solution Explorer is matched with Contains, so captions with extra text still match;
            // only the first selected item's name is returned.
            if (window.Caption.Contains("Solution Explorer"))
            {
                context = WindowPopupEnum.ReferenceItem;
                var hierarchy = window.Object as UIHierarchy;
                if (hierarchy != null)
                {
                    // SelectedItems comes back as an untyped COM array, so it is cast to Array and
                    // enumerated by hand to reach its first element.
                    var enumerator = (hierarchy.SelectedItems as Array).GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        var e = enumerator.Current as UIHierarchyItem;
                        if (e != null)
                        {
                            return e.Name;
                        }
                    }
                }
                return null;
            }

            // For document windows the context comes from the caption's extension: a caption such
            // as "MainWindow.XAML" lowers to ".xaml" and yields XAMLEditor, while "Program.cs"
            // yields CodeWindow.
            if (window.Kind == "Document")
            {
                var s = Path.GetExtension(window.Caption).ToLower();
                if (s == ".xaml")
                {
                    context = WindowPopupEnum.XAMLEditor;
                }
                else
                {
                    context = WindowPopupEnum.CodeWindow;
                }

                // The text comes from the DTE's ActiveDocument rather than from this window's own
                // Document.
                var doc = ((_DTE)window.DTE).ActiveDocument;
                if (doc != null)
                {
                    var select = doc.Selection as TextSelection;
                    if (select != null)
                    {
                        return select.Text;
                    }
                }
                // An empty string, unlike null, tells the caller that a document window was active
                // but no text selection could be read.
                return string.Empty;
            }
            return null;
        }

        internal static SearchProvider.Context GetSelectedContext(this Window window, SearchProvider searchProvider)
        {
            // Builds a SearchProvider.Context from the window: project info from the active
            // solution project, SelectedText from the selection and Suffix describing its language
            // or kind; null means nothing usable was found.
            if (window == null)
            {
                return null;
            }

            var dte = window.DTE as DTE2;

            if (dte == null)
            {
                return null;
            }

            // GetActiveSolutionProject returns a project only when exactly one is active, so with
            // several active projects the context has no project info.
            var project = dte.GetActiveSolutionProject();

            // The provider creates the context, which is handed project info at creation and again
            // through ProjectInfo when a project exists.
            var context = searchProvider.CreateContext(project == null ? null : GetProjectInfoDTE(project));

            if (project != null)
            {
                context.ProjectInfo = GetProjectInfoDTE(project);
            }

            if (window.Caption.Equals("Error List"))
            {
                // The Error List's Selection is used dynamically; a null selection returns null,
                // while a list with nothing selected still returns a context with empty
                // SelectedText.
                dynamic errorlist = window.Selection;
                if (errorlist != null)
                {
                    var errorItems = errorlist.ErrorItems;
                    if (errorItems == null)
                    {
                        return null;
                    }

                    context.SelectedText = string.Empty;
                    // Each error item is probed by reflection: its public Entry field, that
                    // entry's bool IsSelected property, then the item's string Description; the
                    // first selected item wins and ends the loop.
                    foreach (var x in errorItems as IEnumerable)
                    {
                        var type = x.GetType();
                        var detail = type.GetField("Entry");
                        if (detail != null)
                        {
                            var prop = detail.GetValue(x);
                            if (prop != null)
                            {
                                var sel = prop.GetType().GetProperty("IsSelected", typeof(bool));
                                if (sel != null)
                                {
                                    var isSel = sel.GetValue(prop);
                                    if (isSel != null && (bool)isSel)
                                    {
                                        var desc = type.GetProperty("Description", typeof(string));
                                        if (desc != null)
                                        {
                                            var property = desc.GetValue(x);
                                            context.SelectedText = property as string;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return context;
                }
                return null;
            }

            if (window.Caption.Contains("Solution Explorer"))
            {
                // Solution Explorer selections are tagged with the "assembly" suffix, and the
                // selected node's name becomes the search text.
                context.Suffix = "assembly";

                var hierarchy = window.Object as UIHierarchy;
                if (hierarchy != null)
                {
                    var enumerator = (hierarchy.SelectedItems as Array).GetEnumerator();
                    if (enumerator.MoveNext())
                    {
                        var e = enumerator.Current as UIHierarchyItem;
                        if (e != null)
                        {
                            context.SelectedText = e.Name;
                            return context;
                        }
                    }
                }
                return null;
            }

            if (window.Kind == "Document")
            {
                // The document's own Language is the default suffix and may be replaced by the
                // language provider lookup below.
                context.Suffix = window.Document == null ? "" : window.Document.Language;
                var extension = Path.GetExtension(window.Caption).ToLower();

                // get all container extensions that support any featured code language
                var providerMd = MEFController.Instance.LoadedLangProvidersMetada.FirstOrDefault((md) => md.Extensions.Contains(extension));
                // Providers are matched by their Extensions list containing the lowercased
                // extension taken from the window caption; with no match the suffix stays as the
                // document language.
                if (providerMd != null)
                {
                    // SupportedLangs is split into its individual flags and the description of the
                    // first one becomes the suffix.
                    var supportedLangs = Utils.GetSpecificAllFlags<CodeLangEnum>(providerMd.SupportedLangs);

                    if (supportedLangs.Any())
                    {
                        context.Suffix = supportedLangs.First().GetDescription();

                        // exception for c++
                        if (context.ProjectInfo != null && context.ProjectInfo.CodeLang == CodeLangEnum.ManagedCpp)
                        {
                            // A managed C++ project overrides whatever flag came first, so its
                            // files always carry the ManagedCpp description.
                            context.Suffix = CodeLangEnum.ManagedCpp.GetDescription();
                        }
                    }
                }

                var doc = ((_DTE)window.DTE).ActiveDocument;
                if (doc != null)
                {
                    var select = doc.Selection as TextSelection;
                    if (select != null)
                    {
                        context.SelectedText = select.Text;
                        return context;
                    }
                }
                // if we get here we have no selected text
                context.SelectedText = string.Empty;
                return context;
            }
            // Windows that are neither Error List, Solution Explorer nor a document still return a
            // context, carrying project info but no selection from this method.
            return context;
        }

        internal static object FindCommandBar(this DTE2 applicationObject, Guid guidCmdGroup, uint menuID)
        {
            object objResult = null;
            // CommandBars is exposed as object on DTE2 and must be cast before it can be indexed
            // by name.
            var cmdbars = (CommandBars)applicationObject.CommandBars;
            CommandBar oMenu = cmdbars[MENU_BAR];

            // The DTE object is cast to the locally declared COM service provider so
            // IVsProfferCommands can be requested through QueryService.
            var served = (IOleServiceProvider)applicationObject;
            var guid = typeof(IVsProfferCommands).GUID;
            object ppService;
            // The interface GUID of IVsProfferCommands is passed as both service id and interface
            // id.
            served.QueryService(ref guid, ref guid, out ppService);
            var vspc = ((IVsProfferCommands)ppService);

            // The command bar is looked up by command group GUID and menu id; IntPtr.Zero is
            // passed as the first argument.
            objResult = vspc.FindCommandBar(IntPtr.Zero, ref guidCmdGroup, menuID);

            return objResult;
        }

        public static CommandBar GetCommandBarByItemType(this CommandBars cmdbars, string itemType)
        {
            // A plain name lookup in the CommandBars collection, with itemType as one of the names
            // such as STANDARD or MENU_BAR.
            return cmdbars[itemType];
        }

        public static CommandBar GetCommandBarByItemType(this DTE2 applicationObject, string itemType)
        {
            // Same lookup as the CommandBars overload, starting from the DTE instead.
            var cmdbars = (CommandBars)applicationObject.CommandBars;
            return cmdbars[itemType];
        }

        /// <summary>
        ///     adds item to command group that is accessible in the sense of slots for multiple controls
        /// </summary>
        /// <param name="command">the command that is particpating in this new setup</param>
        /// <param name="itemType">Standard, Menubar, Web Item, Web Folder, etc</param>
        /// <param name="pos">pos in new command group</param>
        /// <param name="toolTip">custom tip, typicaly shown as you hover over the new icon</param>
        /// <returns>the new button</returns>
        public static CommandBarControl AddCommandBar(this Command command, string itemType, int pos, string toolTip)
        {
            // The bar is found through the command's own DTE, and the command then places its
            // control on it at pos.
            var stdToolBar = ((CommandBars)command.DTE.CommandBars).GetCommandBarByItemType(itemType);
            // getting from tool bar..let VS do the work
            if (stdToolBar != null)
            {
                Logging.Instance.Log((int)LogOption.INFORM, "Making new command and standard tool bar");
                var newcmd = (CommandBarControl)command.AddControl(stdToolBar, pos);

                newcmd.TooltipText = toolTip;
                return newcmd;
            }

            return null;
        }

        #endregion Wierd Extension Methods

        #region More useful DTE Extensions

        /// <summary>
        /// Opens each top-level item of the first active solution project, inserts a two-line
        /// header plus a blank line at the start of every item whose name ends in ".cs", and saves
        /// it back to its own path.
        /// </summary>
        public static void CreateCopyrightInEveryFileInSolution(this DTE2 applicationObject)
        {
            try
            {
                var projects = (Array)applicationObject.ActiveSolutionProjects;
                if (projects.Length > 0)
                {
                    // Only index 0 is used, so with several active projects the rest are left
                    // untouched.
                    var project = (EnvDTEProject)projects.GetValue(0);

                    // works with logical DTE tree (clean)

                    foreach (ProjectItem pi in project.ProjectItems)
                    {
                        Logging.Instance.Log((int)LogOption.INFORM, "ProjectItem = " + pi.Name);

                        // The last three characters are compared case-sensitively, so "Program.cs"
                        // qualifies and "PROGRAM.CS" does not; nested items inside folders are
                        // never visited because ProjectItems is not recursed.
                        if (pi.Name.Substring(pi.Name.Length - 3, 3) == ".cs")
                        {
                            // The item is opened in the view identified by this GUID, and the
                            // window's Document gives access to its text buffer.
                            var document = pi.Open("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}").Document;
                            var textDocument = (TextDocument)document.Object("TextDocument");
                            var editPoint = textDocument.StartPoint.CreateEditPoint();
                            editPoint.Insert(
                                "// This Code was created by Welnotec Software Inc. for educational purposes" + "\n" +
                                "// Copyright Welnotec Software Inc. " + DateTime.Now.ToLongDateString() + "\n" + "\n");
                            // The first file name of the item is its path on disk, so SaveAs
                            // writes the edited text back in place.
                            var fileName = pi.get_FileNames(0);
                            pi.SaveAs(fileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the whole loop, so items after the failing one keep their
                // original text; the error is only logged.
                Logging.Instance.Log((int)LogOption.INFORM, ex.Message);
            }
        }

        public static void CreateNewFileWithCopyrightInfo(this DTE2 applicationObject)
        {
            // A new text file is created from the "General\Text File" template and becomes the
            // active document, which the next line relies on.
            applicationObject.ItemOperations.NewFile(@"General\Text File", "", "{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
            var textDocument = (TextDocument)applicationObject.ActiveDocument.Object("TextDocument");
            var editPoint = textDocument.StartPoint.CreateEditPoint();
            // The header is inserted at the start of the new document without a trailing blank
            // line, and the document is not saved.
            editPoint.Insert(
                "// This Code was created by Welnotec Software Inc. for educational purposes" + "\n" +
                "// Copyright Welnotec Software Inc. " + DateTime.Now.ToLongDateString());
        }

        /// <summary>
        ///     the project of the single selected item in the IDE, or the project containing it
        /// </summary>
        /// <param name="applicationObject">assume dte2 service</param>
        /// <returns></returns>
        public static EnvDTEProject GetSelectedProject(this DTE2 applicationObject)
        {
            // Any exception from the COM calls is logged and the method falls through to return
            // null.
            try
            {
                // ReSharper disable ConditionIsAlwaysTrueOrFalse
                // bug in resharper..applicationObject can be null
                // ReSharper disable HeuristicUnreachableCode
                if (applicationObject == null || applicationObject.Solution == null || applicationObject.Solution.Projects == null
                    || applicationObject.Solution.Projects.Count < 1 || applicationObject.SelectedItems == null)
                {
                    return null;
                }

                // SelectedItems is 1-based, and only a single selection is used: with zero or
                // several selected items the result is null.
                var selecteditem = (applicationObject.SelectedItems.Count == 1) ? applicationObject.SelectedItems.Item(1) : null;

                if (selecteditem != null)
                {
                    // A selected project node exposes Project directly; a selected file exposes
                    // ProjectItem, whose ContainingProject is returned instead.
                    if (selecteditem.Project != null)
                    {
                        return selecteditem.Project;
                    }
                    return selecteditem.ProjectItem == null ? null : selecteditem.ProjectItem.ContainingProject;
                }
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.INFORM, "Exception thrown in GetSelectedProject: {0}", ex.Message);
            }
            // ReSharper restore HeuristicUnreachableCode
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
            return null;
        }

        public static EnvDTEProject GetActiveSolutionProject(this DTE2 applicationObject)
        {
            try
            {
                // Null or empty solutions give null, and any exception is swallowed so callers
                // such as GetSelectedContext simply see no project.
                if (applicationObject.Solution == null || applicationObject.Solution.Projects == null
                    || applicationObject.Solution.Projects.Count < 1)
                {
                    return null;
                }

                var activeSolutionProjects = (Array)applicationObject.ActiveSolutionProjects;
                // Exactly one active project is required; for example, with two projects selected
                // in Solution Explorer this returns null.
                if (activeSolutionProjects.Length == 1)
                {
                    var o = activeSolutionProjects.GetValue(0);
                    // ReSharper disable CompareNonConstrainedGenericWithNull
                    if (o != null)
                        // ReSharper restore CompareNonConstrainedGenericWithNull
                        return (EnvDTEProject)o;
                }
            }
            catch
            {
            }
            return null;
        }

        public static string GetActiveSolutionFileName(this DTE2 applicationObject)
        {
            try
            {
                // Any exception while reading the solution or its file name is swallowed and
                // yields null.
                if (applicationObject.Solution == null)
                {
                    return null;
                }

                return applicationObject.Solution.FileName;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        ///     drop through
        ///     since DTE features progressive mechanisms for dom..not everything is exposed a priori (low level access)
        ///     we can just get quick object for certain queries of interest
        /// </summary>
        /// <param name="applicationObject">dte class</param>
        /// <param name="info">language/project</param>
        /// <returns>null if project not findable</returns>
        public static EnvDTEProject GetProjectbyInfo(this DTE2 applicationObject, IProjectInfo info)
        {
            try
            {
                // These guards make null info, a null DTE or a solution without projects return
                // null before info is asked for its project.
                if (info == null || applicationObject == null || applicationObject.Solution == null
                    || applicationObject.Solution.Projects == null || applicationObject.Solution.Projects.Count < 1)
                {
                    return null;
                }

                // The project is obtained from the info object itself; a failure there is logged
                // and turns into null.
                return info.GetAsService<EnvDTEProject>();
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.INFORM, "Exception in GetProjectbyInfo: {0}", ex.Message);
            }

            return null;
        }

        /// <summary>
        ///     get all projects currently in solution
        /// </summary>
        /// <param name="sol"></param>
        /// <returns></returns>
        public static IEnumerable<EnvDTEProject> GetAllSolutionProjects(Solution sol)
        {
            // Each top-level entry is expanded through FindProjects, so container entries are
            // replaced by the real projects nested under them.
            return sol.Projects.OfType<EnvDTEProject>().SelectMany(p => p.FindProjects());
        }

        /// <summary>
        /// test whether a solution is open
        /// </summary>
        /// <param name="applicationObject"></param>
        /// <returns></returns>
        public static bool IsSolutionLoaded(this DTE2 applicationObject)
        {
            // A null DTE counts as no solution loaded; otherwise the solution's IsOpen flag
            // decides.
            if (applicationObject == null) { return false; }
            return (applicationObject.Solution).IsOpen;
        }

        // get project item that looks like it has the filename
        public static ProjectItem FindProjectItemsByName(this DTE2 applicationObject, string fileName)
        {
            try
            {
                // With no open solution the user is told to load one and the method returns null.
                if (!applicationObject.Solution.IsOpen)
                {
                    MessageBox.Show("Please load or create a solution");
                }
                else
                {
                    // Select is lazy, so projects are searched in order and the search stops at
                    // the first one that contains a matching item.
                    return applicationObject.Solution.Projects.OfType<EnvDTEProject>().Select(p => p.FindProjectItemByName(fileName)).FirstOrDefault(pi => pi != null);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown to the user with their full text and the method returns
                // null.
                MessageBox.Show(ex.ToString());
            }

            return null;
        }

        #endregion More useful DTE Extensions

        #region DTE Project Item Extensions

        /// <summary>
        /// replace the whole content of the item's document and save it
        /// </summary>
        /// <param name="pi"></param>
        /// <param name="content"></param>
        public static void InsertText(this ProjectItem pi, string content)
        {
            // Items without an open Document are skipped silently, so the content is only replaced
            // for items that already have a document.
            if (pi == null || pi.Document == null)
            {
                return;
            }

            var doc = pi.Document;
            // One edit point is used for the whole rewrite: it is moved to the start, the old text
            // is removed, then the new content is inserted at the same point.
            var point = (((TextDocument)doc.Object("TextDocument")).CreateEditPoint());

            point.StartOfDocument();

            // ReadOnly is cleared before any edits so the deletions and insertion are accepted by
            // the document.
            doc.ReadOnly = false;
            // Each pass deletes the characters of the current line and moves down one line until
            // the end of the document is reached.
            while (!point.AtEndOfDocument)
            {
                point.Delete(point.LineLength);
                point.LineDown(1);
            }

            // The remaining horizontal and then vertical whitespace around the edit point is
            // removed before the new content is inserted.
            point.DeleteWhitespace(vsWhitespaceOptions.vsWhitespaceOptionsHorizontal);
            point.DeleteWhitespace(vsWhitespaceOptions.vsWhitespaceOptionsVertical);

            // in this case content ..the entire file content must be set
            point.Insert(content);
            Logging.Instance.Log((int)LogOption.INFORM, "saving file {0}", doc.FullName);
            // The document is saved to its own full name, so the new content replaces the file on
            // disk.
            doc.Save(doc.FullName);
        }

        public static bool HasFile(this EnvDTEProject proj, string fileName)
        {
            // A null project or an empty name gives false without touching the disk.
            if (proj == null || string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            // The whole folder tree under the project file's directory is searched, so a file that
            // exists on disk but is not in the project still counts, and names are compared
            // ignoring case.
            return FindFile(Path.GetDirectoryName(proj.FullName), fileName);
        }

        public static bool DeleteProjectItem(this EnvDTEProject proj, string itemName)
        {
            // A null project or an empty name returns false before any lookup.
            if (proj == null || string.IsNullOrEmpty(itemName))
            {
                return false;
            }
            try
            {
                // If no item has that name, pi is null and the resulting exception is caught
                // below, so the method returns false.
                var pi = proj.ProjectItems.FindProjectItemByName(itemName);
                // The window and the document are both closed without saving, so unsaved edits to
                // the item are discarded before removal.
                if (pi.Document != null && pi.Document.ActiveWindow != null)
                {
                    pi.Document.ActiveWindow.Close(vsSaveChanges.vsSaveChangesNo);
                }
                if (pi.Document != null)
                {
                    pi.Document.Close(vsSaveChanges.vsSaveChangesNo);
                }
                // The item is removed from the project first and its file is then deleted from
                // disk if it still exists; a missing file still counts as success.
                pi.Remove();
                var filename = pi.get_FileNames(0);
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static IProjectInfo GetProjectInfoDTE(this EnvDTEProject proj)
        {
            try
            {
                // Any exception while building the info object gives null, which
                // GetSelectedContext passes on as a context with no project info.
                return new DesignPatterns.ProjectInfoDTE(proj);
            }
            catch
            {
                return null;
            }
        }

        #endregion DTE Project Item Extensions

        /// <summary>
        /// determine if enumeration is willing to give up properties
        /// </summary>
        /// <param name="props"></param>
        /// <returns></returns>
        public static IEnumerable<EnvDTE.Property> GetNestedProperties(this Properties props)
        {
            // A property counts as nested when its Value is itself a Properties collection;
            // reading Value can throw for some COM properties, and those are left out.
            return props.OfType<EnvDTE.Property>()
                .Where(
                    p =>
                    {
                        try
                        {
                            return p.Value is Properties;
                        }
                        catch (Exception )
                        {
                            return false;
                        }
                    });
        }

        public static IEnumerable<EnvDTE.Property> GetFlatProperties(this Properties props)
        {
            // The complement of GetNestedProperties, except that properties whose Value throws are
            // left out of both results.
            return props.OfType<EnvDTE.Property>()
                .Where(p =>
                {
                    try
                    {
                        return !(p.Value is Properties);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });
        }

        #region Wierd workarounds

        /// <summary>
        /// Query the vs:
        /// passed project dte..nullable for potential nodes that don't conform
        /// </summary>
        /// <param name="proj">class representing project in solution</param>
        /// <returns>knowable type of project code</returns>
        internal static CodeLangEnum GetProjectTypeGuids(this EnvDTEProject proj)
        {
            try
            {
                // IVsSolution is taken from the project's DTE through GetService; if it is
                // unavailable the language is None.
                var objSolution = GetService(proj.DTE, typeof(IVsSolution).GUID) as IVsSolution;
                if (objSolution == null)
                {
                    return CodeLangEnum.None;
                }
                IVsHierarchy vsHierarchy;

                // The project's hierarchy is looked up by UniqueName, and its aggregate project
                // type GUIDs arrive as one semicolon-separated string.
                if ((objSolution.GetProjectOfUniqueName(proj.UniqueName, out vsHierarchy)) == VSConstants.S_OK)
                {
                    var aggProject = vsHierarchy as IVsAggregatableProject;
                    if (aggProject == null)
                    {
                        return CodeLangEnum.None;
                    }
                    string projTypeGuids;

                    if (aggProject.GetAggregateProjectTypeGuids(out projTypeGuids) != VSConstants.S_OK)
                    {
                        return CodeLangEnum.None;
                    }

                    // GUIDs are tested in string order and the first one listed below decides; for
                    // example, "{X};{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}" skips the unlisted {X}
                    // and returns CSharp.
                    foreach (var guid in projTypeGuids.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // The switch compares strings exactly, so a GUID matches only if its
                        // letter case is the same as in the case label.
                        switch (guid)
                        {
                            case "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}":
                            case "{593B0543-81F6-4436-BA1E-4747859CAAE2}":
                            case "{20D4826A-C6FA-45DB-90F4-C717570B9F32}":
                            case "{BF6F8E12-879D-49E7-ADF0-5503146B24B8}":
                            case "{EFBA0AD7-5A72-4C68-AF49-83D382785DCF}":
                            case "{6BC8ED88-2882-458C-8E55-DFD12B67127B}":
                            case "{F5B4F3BC-B597-4E2B-B552-EF5D8A32436F}":
                            case "{4D628B5B-2FBC-4AA6-8C16-197242AEB884}":
                            case "{C089C8C0-30E0-4E22-80C0-CE093F111A43}":
                            case "{14822709-B5A1-4724-98CA-57A101D1B079}":
                                return CodeLangEnum.CSharp;

                            case "{CB4CE8C6-1BDB-4DC7-A4D3-65A1999772F8}":
                            case "{EC05E597-79D4-47f3-ADA0-324C4F7C7484}":
                            case "{68B1623D-7FB9-47D8-8664-7ECEA3297D4F}":
                            case "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}":
                            case "{DB03555F-0C8B-43BE-9FF9-57896B3C5E56}":
                            case "{D59BE175-2ED0-4C54-BE3D-CDAA9F3214C8}":
                                return CodeLangEnum.VB;

                            case "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}":
                                // This GUID is split by the project's "keyword" property:
                                // "ManagedCProj", compared ignoring case, gives ManagedCpp and
                                // anything else, including null, gives NativeCpp.
                                if (string.Compare(proj.ProjectKeyword(), "ManagedCProj", true) == 0)
                                {
                                    return CodeLangEnum.ManagedCpp;
                                }
                                return CodeLangEnum.NativeCpp;

                            case "{F2A71F9B-5D33-465A-A702-920D77279786}":
                                return CodeLangEnum.FSharp;
                        }
                    }
                    // None is returned when no GUID in the list is recognised, and the catch below
                    // also logs and returns None.
                    return CodeLangEnum.None;
                }
                return CodeLangEnum.None;
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.INFORM, "Exceptiojn in  GetProjectTypeGuids: {0}", ex.Message);
            }

            return CodeLangEnum.None;
        }

        #endregion Wierd workarounds

        /// <summary>
        /// query a COM service provider for the service with the given guid
        /// </summary>
        /// <param name="serviceProviderObject"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        internal static object GetService(object serviceProviderObject, Guid guid)
        {
            // The pointer from QueryService is turned into a runtime object, and the reference
            // QueryService added is then released because the wrapper holds its own.
            object service = null;
            IntPtr serviceIntPtr;

            var sidGuid = guid;
            // The guid is used as both the service id and the interface id in the COM QueryService
            // call.
            var retVal = ((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)serviceProviderObject).QueryService(ref sidGuid,
                    ref sidGuid, out serviceIntPtr);

            // A failing HRESULT is rethrown as an exception; a success that returns a null pointer
            // yields null.
            if (retVal != 0)
                Marshal.ThrowExceptionForHR(retVal);
            else if (!serviceIntPtr.Equals(IntPtr.Zero))
            {
                service = Marshal.GetObjectForIUnknown(serviceIntPtr);
                Marshal.Release(serviceIntPtr);
            }

            return service;
        }

        /// <summary>
        ///     use a little guile to get rid of COM exception handling
        /// </summary>
        /// <param name="proj"></param>
        /// <returns></returns>
        public static string ProjectKeyword(this EnvDTEProject proj)
        {
            // A null project gives null, and any exception, such as one from reading the "keyword"
            // property, is logged and also gives null.
            try
            {
                if (proj == null)
                {
                    return null;
                }
                var e = proj.Properties.Item("keyword");
                // ReSharper disable ConditionIsAlwaysTrueOrFalse
                if (e == null)
                // ReSharper restore ConditionIsAlwaysTrueOrFalse
                {
                    return null;
                }

                // The keyword is returned as text, and callers compare it ignoring case against
                // "ManagedCProj".
                return (e.Value).ToString();
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.INFORM, "Unable to get ProjectKeyword because {0}", ex.Message);

                return null;
            }
        }

        /// <summary>
        ///     can throw
        /// </summary>
        /// <param name="proj"></param>
        /// <returns></returns>
        // ReSharper disable UnusedMember.Local
        private static bool IsManagedCpp(this EnvDTEProject proj)
        // ReSharper restore UnusedMember.Local
        {
            // Reads the same "keyword" property as ProjectKeyword, but returns a bool and maps any
            // exception to false after logging it.
            try
            {
                var e = proj.Properties.Item("keyword");
                // ReSharper disable ConditionIsAlwaysTrueOrFalse
                if (e != null)
                // ReSharper restore ConditionIsAlwaysTrueOrFalse
                {
                    return string.Compare((e.Value).ToString(), "ManagedCProj", true) == 0;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logging.Instance.Log((int)LogOption.INFORM, "Unable to get ManagedCProj because {0}", ex.Message);

                return false;
            }
        }

        public static Dictionary<string, string> GetProjectProperties(this EnvDTEProject proj)
        {
            // Every property name maps to its value when that value is a string; other values, and
            // values whose read throws, become null, and a repeated name would make ToDictionary
            // throw.
            return proj.Properties.OfType<EnvDTE.Property>().ToDictionary(p => p.Name,
                p => { try { return p.Value as string; } catch { return null; } });
        }

        public static IWizardWindow CreateWizardWindowFromProject(this EnvDTEProject proj, IWin32Window vsWindow)
        {
            // Any exception while building the wizard gives null, as does a null project.
            try
            {
                if (proj == null)
                {
                    return null;
                }

                // The language check uses GuessProjectType; None means the user is told the
                // language is unsupported and no wizard is created.
                var lang = GuessProjectType(proj);
                if (lang == CodeLangEnum.None)
                {
                    // The message shows the project name and the code model's language, or
                    // "Undefined" when the project has no code model.
                    MessageBox.Show(vsWindow, string.Format("the project's {0} '{1}' language is not supported", proj.Name, proj.CodeModel == null ? "Undefined" : proj.CodeModel.Language));
                    return null;
                }

                var info = GetProjectInfoDTE(proj);
                // The wizard receives the project info, which may be null if ProjectInfoDTE could
                // not be built, and the IDE window used as its owner.
                return new WizardForm(info) { VSWindow = vsWindow };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        ///     finds the first item with the given name among the project's items, nested items and sub projects
        /// </summary>
        /// <param name="objProject"></param>
        /// <param name="fileName"></param>
        /// <returns>null or first instance of item encountered</returns>
        public static ProjectItem FindProjectItemByName(this EnvDTEProject objProject, string fileName)
        {
            ProjectItem pi = null;

            // A diagnostic message is built, but it is logged only as a warning when the project
            // has no parent project item.
            string mesg = "Project Name: " + objProject.Name;
            mesg += Environment.NewLine + "Kind: " + GuessProjectType(objProject);
            try
            {
                // Reading ParentProjectItem can throw for some project kinds; the empty catch
                // leaves pi null so the search still runs.
                pi = objProject.ParentProjectItem;
            }
            catch { }
            if (pi != null)
                mesg += Environment.NewLine + "Parent Project Item: " + pi.Name;
            else
            {
                mesg += Environment.NewLine + "Parent Project Item: None";
                Logging.Instance.Log((int)LogOption.WARNING, "In DTEUtils.FindProjecItemByName " + mesg);
            }
            // The search itself runs over the project's top-level items through the ProjectItems
            // overload.
            return FindProjectItemByName(objProject.ProjectItems, fileName);
        }

        /// <summary>
        /// generic algorthim, as in identical in both v10, v11
        /// </summary>
        /// <param name="colProjectItems"></param>
        /// <returns>may or not contain the project item</returns>
        public static ProjectItem FindProjectItemByName(this ProjectItems colProjectItems, string fileName)
        {
            string mesg;

            // A null collection yields null, which ends the search along that branch.
            if (colProjectItems == null) return null;
            // The search is depth-first: each item is compared by exact, case-sensitive name, then
            // its sub project if present, otherwise its nested items.
            foreach (ProjectItem pi in colProjectItems)
            {
                mesg = "Project Item Name: " + pi.Name;
                mesg += Environment.NewLine + "Kind: " + DecodeProjectItemKind(pi.Kind);
                mesg += Environment.NewLine + "Containing Project: " + pi.ContainingProject.Name;
                if (pi.Collection.Parent is EnvDTEProject)
                {
                    mesg += Environment.NewLine + "Parent (project): " + (pi.Collection.Parent as EnvDTEProject).Name;
                }
                else if (pi.Collection.Parent is ProjectItem)
                {
                    mesg += Environment.NewLine + "Parent (project item): " + (pi.Collection.Parent as ProjectItem).Name;
                }
                if (fileName == pi.Name)
                {
                    return pi;
                }
                // An item with a sub project is searched only through that project; if nothing is
                // found there the loop moves to the next sibling without checking the item's own
                // nested items.
                if (pi.SubProject != null)
                {
                    var spi = pi.SubProject.FindProjectItemByName(fileName);
                    if (spi == null)
                    {
                        continue;
                    }
                    return spi;
                }
                {
                    var spi = pi.ProjectItems.FindProjectItemByName(fileName);
                    if (spi != null)
                    {
                        return spi;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the project itself, or for a container without configurations the projects nested within it.
        /// </summary>
        /// <param name="proj"></param>
        /// <returns>collection of projects</returns>
        public static IList<EnvDTEProject> FindProjects(this EnvDTEProject proj)
        {
            var projects = new List<EnvDTEProject>();

            // A project with a ConfigurationManager is treated as a real project and returned on
            // its own; otherwise its items are scanned for nested projects.
            if (proj.ConfigurationManager != null)
                projects.Add(proj);
            else
            {
                // For example, a container holding two projects yields a list of both, and a
                // nested container is expanded the same way through FindProjects.
                NavProjItems(proj.ProjectItems, projects);
            }
            return projects;
        }

        private static void NavProjItems(ProjectItems projItems, List<EnvDTEProject> projects)
        {
            // Only items with a SubProject add anything, and each sub project goes back through
            // FindProjects, so nesting is flattened to any depth.
            if (projItems != null) foreach (ProjectItem pi in projItems)
            {
                if (pi.SubProject != null) { projects.AddRange(FindProjects(pi.SubProject)); }
            }
        }

        /// <summary>
        ///     not exposed in vs ide..row descriptions disabled..
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static CodeLangEnum GuessProjectType(this EnvDTEProject project)
        {
            var lang = CodeLangEnum.None;
            try
            {
                // A null project, a missing code model or language, or a missing file name all
                // give None before any language test.
                if (project == null)
                {
                    return CodeLangEnum.None;
                }

                if (project.CodeModel == null)
                {
                    return CodeLangEnum.None;
                }

                if (project.CodeModel.Language == null)
                {
                    return CodeLangEnum.None;
                }

                if (project.FileName == null)
                {
                    return CodeLangEnum.None;
                }

                // A ".fsproj" project file, compared ignoring case, always yields FSharp before
                // the code model language is consulted.
                if (project != null && Path.GetExtension(project.FileName).ToUpperInvariant() == ".FSPROJ")
                {   // or instead :: F#
                    return CodeLangEnum.FSharp;
                }

                // The code model language constant decides most cases; VC projects are split by
                // their keyword into managed or native C++.
                switch (project.CodeModel.Language)
                {
                    case CodeModelLanguageConstants.vsCMLanguageVB:
                        lang = CodeLangEnum.VB;
                        break;
                    case CodeModelLanguageConstants.vsCMLanguageCSharp:
                        lang = CodeLangEnum.CSharp;
                        break;
                    case CodeModelLanguageConstants.vsCMLanguageVC:
                        if (string.Compare(project.ProjectKeyword(), "ManagedCProj", true) == 0)
                        {
                            lang = CodeLangEnum.ManagedCpp;
                        }
                        else
                        {
                            lang = CodeLangEnum.NativeCpp;
                        }
                        break;
                    case CodeModelLanguageConstants.vsCMLanguageMC:
                        lang = CodeLangEnum.ManagedCpp;
                        break;

                    // Unrecognised code model languages fall back to the project type GUID lookup.
                    default:
                        // try to determine from projectypeguids
                        lang = GetProjectTypeGuids(project);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the result is reset to None.
                Logging.Instance.Log((int)LogOption.ERROR, "Can't guess project/file VSWndType, exception{0}", ex);
                lang = CodeLangEnum.None;
            }
            return lang;
        }

        internal static bool FindFile(string startFolder, string filename)
        {
            // All files in every subfolder are listed before comparing, and a folder that does not
            // exist makes DirectoryInfo.GetFiles throw.
            var di = new DirectoryInfo(startFolder);
            return di.GetFiles("*.*", SearchOption.AllDirectories).Any(fi => string.Compare(fi.Name, filename, true) == 0);
        }

        /// <summary>
        ///     maps a project item kind guid to the name of the matching EnvDTE constant
        /// </summary>
        /// <param name="sProjectItemKind"></param>
        /// <returns></returns>
        public static string DecodeProjectItemKind(string sProjectItemKind)
        {
            // Returns the name of the matching EnvDTE constant as text, or an empty string for any
            // unknown kind; FindProjectItemByName uses it only in its diagnostic message.
            string sKind = null;

            switch (sProjectItemKind)
            {
                case EnvDTE.Constants.vsProjectItemKindMisc:
                    sKind = "EnvDTE.Constants.vsProjectItemKindMisc";
                    break;
                case EnvDTE.Constants.vsProjectItemKindPhysicalFile:
                    sKind = "EnvDTE.Constants.vsProjectItemKindPhysicalFile";
                    break;
                case EnvDTE.Constants.vsProjectItemKindPhysicalFolder:
                    sKind = "EnvDTE.Constants.vsProjectItemKindPhysicalFolder";
                    break;
                case EnvDTE.Constants.vsProjectItemKindSolutionItems:
                    sKind = "EnvDTE.Constants.vsProjectItemKindSolutionItems";
                    break;
                case EnvDTE.Constants.vsProjectItemKindSubProject:
                    sKind = "EnvDTE.Constants.vsProjectItemKindSubProject";
                    break;
                case EnvDTE.Constants.vsProjectItemKindVirtualFolder:
                    sKind = "EnvDTE.Constants.vsProjectItemKindVirtualFolder";
                    break;
                default:
                    sKind = "";
                    break;
            }

            return sKind;
        }

        #region Nested type: IOleServiceProvider

        /// <summary>
        /// COM declaration of the OLE service provider interface used by FindCommandBar;
        /// PreserveSig makes QueryService return its HRESULT as an int instead of throwing.
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
         InterfaceType((short)ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IOleServiceProvider
        {
            /// <summary>
            /// The requested service comes back through obj marshalled as an interface pointer, so
            /// the caller can cast it directly to the expected interface.
            /// </summary>
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid,
                             [MarshalAs(UnmanagedType.Interface)] out object obj);
        }
        #endregion
    }
}
