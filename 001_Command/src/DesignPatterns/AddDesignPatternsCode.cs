using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using System.Windows.Forms;
using System.ComponentModel.Composition;
using DesignPatternsWizard;

namespace DesignPatterns
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class AddDesignPatternsCode
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 0x1025;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = new Guid("FC3DE1E9-9479-4264-8F84-E2138EA871AC");

        /// <summary>
        /// The menu location this command was created for. It is passed to the package each time
        /// the shell queries the command's status.
        /// </summary>
        private readonly LocationsEnum _location;

        private AddDesignPatternsCode(Package package, LocationsEnum location)
        {
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }
            this.package = package;
            _location = location;
            // If the package cannot supply an OleMenuCommandService, no command is registered and
            // construction still succeeds, so the menu item just stays inert.
            OleMenuCommandService commandService = this.ServiceProvider.GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (commandService != null)
            {
                CommandID menuCommandID = new CommandID(CommandSet, CommandId);
                OleMenuCommand menuItem = new OleMenuCommand(this.MenuItemCallback, menuCommandID);
                commandService.AddCommand(menuItem);
                // BeforeQueryStatus fires each time the shell is about to show the item. This lets
                // the package set its appearance per location, rather than fixing it once here.
                menuItem.BeforeQueryStatus += MenuItem_BeforeQueryStatus;
            }
        }
        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static AddDesignPatternsCode Instance
        {
            get;
            private set;
        }
        public static void Initialize(Package package, LocationsEnum location)
        {
            // Each call builds a new handler and overwrites Instance. Call it once per package
            // load.
            Instance = new AddDesignPatternsCode(package, location);
        }

        // The Microsoft.VisualStudio.Shell.Package class is a helper class that implements the package
        // exposed by this assembly and registers itself with the shell.
        private readonly Package package;

        /// <summary>
        /// Gets the service provider from the owner package.
        /// </summary>
        private IServiceProvider ServiceProvider
        {
            get
            {
                return this.package;
            }
        }

        private void MenuItem_BeforeQueryStatus(object sender, EventArgs e)
        {
            OleMenuCommand menuItem = sender as OleMenuCommand;
            (package as DesignPatternsPackage).SetMenuAppearance(menuItem, _location);
        }
        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            DesignPatternsPackage pack = package as DesignPatternsPackage;
            // Clicks that arrive while Dte is still null do nothing, so no wizard opens before DTE
            // is available.
            if (pack != null && pack.Dte != null)
            {
                // The wizard targets the project of whichever window is active when the item is
                // clicked.
                Project pr = pack.Dte.ActiveWindow.Project;
                pack.ShowWizardWindow(pr);
            }

        }

    }
}
