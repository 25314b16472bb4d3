using System;
using System.ComponentModel.Design;
using System.Globalization;
using DesignPatternsWizard;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace DesignPatterns
{
    /// <summary>
    /// Command handler
    /// </summary>
    internal sealed class AddDesignPatternsProject
    {
        /// <summary>
        /// Command ID.
        /// </summary>
        public const int CommandId = 4131;

        /// <summary>
        /// Command menu group (command set GUID).
        /// </summary>
        public static readonly Guid CommandSet = new Guid("0A2D5492-DDB4-46A7-BF3B-B7FAC902FC68");

        /// <summary>
        /// VS Package that provides this command, not null.
        /// </summary>
        private readonly Package package;
        private readonly LocationsEnum _location;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddDesignPatternsProject"/> class.
        /// Adds our command handlers for menu (commands must exist in the command table file)
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        private AddDesignPatternsProject(Package package, LocationsEnum location)
        {
            // Checked first because ServiceProvider returns this field, and GetService would
            // otherwise throw NullReferenceException.
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }
            this.package = package;
            _location = location;
            // A missing or non-OleMenuCommandService service leaves the command unregistered
            // without any error.
            var commandService = this.ServiceProvider.GetService(typeof (IMenuCommandService)) as OleMenuCommandService;
            if (commandService != null)
            {
                // The CommandSet and CommandId pair must match the command table entry for the
                // menu item to bind.
                var myCommandSet = new CommandID(CommandSet, CommandId);
                // Execution is routed to the package's MenuItemCallback. The owner must be a
                // DesignPatternsPackage, or this cast throws.
                var menuItem = new OleMenuCommand(((DesignPatternsPackage) package).MenuItemCallback, myCommandSet);
                commandService.AddCommand(menuItem);
                // Fires each time the shell queries the item's state, letting its appearance
                // depend on _location.
                menuItem.BeforeQueryStatus += MenuItem_BeforeQueryStatus;
            }
        }

        /// <summary>
        /// Initializes the singleton instance of the command.
        /// </summary>
        /// <param name="package">Owner package, not null.</param>
        public static void Initialize(Package package, LocationsEnum location)
        {
            // Call once per package, because a repeat call would register the same command ID
            // again. The constructor is private, so only this method creates instances.
            Instance = new AddDesignPatternsProject(package, location);
        }

        private void MenuItem_BeforeQueryStatus(object sender, EventArgs e)
        {
            // Null when the sender is not an OleMenuCommand. The value is passed to
            // SetMenuAppearance without a check.
            var myCommand = sender as OleMenuCommand;
            ((DesignPatternsPackage) package).SetMenuAppearance(myCommand, _location);
        }

        /// <summary>
        /// Gets the instance of the command.
        /// </summary>
        public static AddDesignPatternsProject Instance { get; private set; }

        /// <summary>
        /// Gets the service provider from the owner package.
        /// </summary>
        private IServiceProvider ServiceProvider
        {
            // Package implements IServiceProvider, so the owner package is returned directly.
            get { return package; }
        }

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        /// <param name="sender">The source of event</param>
        /// <param name="e">The arguments of event</param>
        private void MenuItemCallback(object sender, EventArgs e)
        {
            // Show a message box to prove we were here
            var message = string.Format(CultureInfo.CurrentCulture, "Inside {0}.MenuItemCallback()", GetType().FullName);
            var title = "AddDesignPatternsProject";

            // Show a message box to prove we were here
            VsShellUtilities.ShowMessageBox(
                ServiceProvider,
                message,
                title,
                OLEMSGICON.OLEMSGICON_INFO,
                OLEMSGBUTTON.OLEMSGBUTTON_OK,
                OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
        }
    }
}
