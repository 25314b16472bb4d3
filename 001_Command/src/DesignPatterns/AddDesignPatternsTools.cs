using DesignPatternsWizard;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace DesignPatterns
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class AddDesignPatternsTools
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 0x1021;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = new Guid("AE5BF1E9-9479-4264-8F84-E2138FB401DD");

        // The Microsoft.VisualStudio.Shell.Package class is a helper class that implements the package
        // exposed by this assembly and registers itself with the shell.
        private readonly Package package;
        private readonly LocationsEnum _location;
        /// <summary>
        /// Initializes a new instance of the <see cref="AddDesignPatternsTools"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        private AddDesignPatternsTools(Package package, LocationsEnum location)
        {
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }
            this.package = package;
            _location = location;
            // Without an OleMenuCommandService nothing is registered, and the click never reaches
            // MenuItemCallback.
            OleMenuCommandService commandService = this.ServiceProvider.GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            if (commandService != null)
            {
                CommandID menuCommandID = new CommandID(CommandSet, CommandId);
                OleMenuCommand menuItem = new OleMenuCommand(this.MenuItemCallback, menuCommandID);
                // There is no BeforeQueryStatus handler here, so the item keeps the visibility and
                // text the shell gives it by default.
                commandService.AddCommand(menuItem);
            }
        }
        public static void Initialize(Package package, LocationsEnum location)
        {
            // Each call builds a new handler and overwrites Instance. Call it once per package
            // load.
            Instance = new AddDesignPatternsTools(package, location);
        }
        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static AddDesignPatternsTools Instance
        {
            get;
            private set;
        }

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

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            DesignPatternsPackage pack = package as DesignPatternsPackage;
            // The dialog opens only after Dte is available. Earlier clicks are silently ignored.
            if (pack != null && pack.Dte != null)
            {
                // The using block disposes the form as soon as the modal dialog closes.
                using (ConfigForm frmConfig = new ConfigForm(1))
                {
                    // The package is passed as the owner window, so the dialog stays modal to it.
                    frmConfig.ShowDialog(pack);
                }
            }
        }

    }
}
