/*
 * Tests load the extension package into MainForm from Host.ExtensionFolder, over a temporary
 * project made by Host.MakeProject, and drive it through its menus. Each test body runs in
 * Host.Run on the shared UI thread, which disposes every open form when the body ends. Devenv
 * builds and shows the main window. MenuItem reads a command's item after its status has been
 * asked. OpenedWizard waits until a wizard is visible and its patterns have loaded. Tests that
 * open the wizard first call WizardTests.UseProvider, so a C# provider is registered and no
 * provider dialog interrupts them.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using Common;
using DesignPatternsWizard;
using DevEnv;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Xunit;

namespace DesignPatterns.Tests
{
	/// <summary>DesignPatternsPackage loaded by the Visual Studio stand-in, over a project folder</summary>
	public class PackageTests
	{
		/// <summary>
		/// Minimal SDK project; its RootNamespace is the namespace the generated files are expected
		/// to use ("namespace Acme.Sample").
		/// </summary>
		private const string CSharpProject = "<Project Sdk=\"Microsoft.NET.Sdk\">\n  <PropertyGroup>\n    <RootNamespace>Acme.Sample</RootNamespace>\n  </PropertyGroup>\n</Project>\n";

		public PackageTests()
		{
			// xUnit builds a new instance for every test, so each test starts from fresh registry
			// settings and not from what an earlier test stored.
			Host.ResetSettings();
		}

		private static MainForm Devenv(string projectFile)
		{
			var vs = new MainForm(Host.ExtensionFolder, projectFile);
			vs.Show();
			return vs;
		}

		/// <summary>shows the menu (which asks the commands' status) and returns the command's item</summary>
		private static ToolStripItem MenuItem(MainForm vs, string menu, string command)
		{
			var strip = vs.Menus[menu];
			strip.Show(vs, Point.Empty);
			var item = strip.Items[command];
			// The menu is closed before the item is returned, but the item keeps the Available and
			// Enabled values it got while the menu was shown.
			strip.Close();
			return item;
		}

		private static WizardForm OpenedWizard()
		{
			WizardForm wizard = null;
			// The assignment inside the lambda keeps the form that was found; WaitFor pumps
			// messages, so a wizard opened by a click can finish showing.
			Host.WaitFor(() => (wizard = Application.OpenForms.OfType<WizardForm>().FirstOrDefault(w => w.Visible)) != null, "the wizard");
			// A status label that starts with "Loaded" marks the end of the pattern load; grid
			// reads are only valid after it.
			Host.WaitFor(() => wizard._toolStripStatusLabel.Text.StartsWith("Loaded"), "the patterns");
			return wizard;
		}

		[Fact]
		public void PackageLoadsLogsAndRegistersItsSixCommands()
		{
			Host.Run(() =>
			{
				string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DesignPatternsRun_16.0.log");
				// The log's length is taken before the package loads, so Substring keeps only this
				// run's lines (a 4000-long file yields text from offset 4000).
				long logged = File.Exists(logFile) ? new FileInfo(logFile).Length : 0;
				var vs = Devenv(Host.MakeProject("Sample.csproj", CSharpProject));

				Assert.Equal("DesignPatterns.DesignPatternsPackage", vs.Package.GetType().FullName);
				string log = File.ReadAllText(logFile).Substring((int)logged);
				Assert.Contains("VSPackage version 1.0.0.0 loaded", log);
				Assert.Contains("In _solutionEvents_Opened", log);
				// Each menu item's Tag is its CommandID; six distinct ids across all menus, each
				// found as an OleMenuCommand, make up the six commands.
				var ids = vs.Menus.Values.SelectMany(m => m.Items.Cast<ToolStripItem>()).Select(i => (CommandID)i.Tag).ToArray();
				Assert.Equal(6, ids.Distinct().Count());
				Assert.All(ids, id => Assert.IsType<OleMenuCommand>(vs.CommandService.FindCommand(id)));
			});
		}

		[Fact]
		public void ContextCommandsShowForALanguageAndOpenOneWizardAtATime()
		{
			WizardTests.UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				var scripts = Devenv(Host.MakeProject("Scripts.proj", "<Project />"));
				// A ".proj" project with no code language hides the project-node command.
				Assert.False(MenuItem(scripts, "IDM_VS_CTXT_PROJNODE", "AddDesignPatternsId").Available);
				scripts.Close();

				string project = Host.MakeProject("Sample.csproj", CSharpProject);
				var vs = Devenv(project);
				// Opening a source file brings up the code window context, whose command is
				// checked next.
				vs.OpenDocument(Path.Combine(Path.GetDirectoryName(project), "Models", "Order.cs"));
				Assert.True(MenuItem(vs, "IDM_VS_CTXT_CODEWIN", "AddDesignPatternsCodeId").Available);
				var item = MenuItem(vs, "IDM_VS_CTXT_PROJNODE", "AddDesignPatternsId");
				Assert.True(item.Available && item.Enabled);

				item.PerformClick();
				var wizard = OpenedWizard();
				Assert.Contains("Project: Sample, Lang:CSharp", wizard.Text);
				// While one wizard is open, both context commands are disabled, so a second wizard
				// cannot start.
				Assert.False(MenuItem(vs, "IDM_VS_CTXT_PROJNODE", "AddDesignPatternsId").Enabled);
				Assert.False(MenuItem(vs, "IDM_VS_CTXT_CODEWIN", "AddDesignPatternsCodeId").Enabled);

				Host.Find<Button>(wizard, "_buttonCancel").PerformClick();
				// The command comes back only after Cancel has closed the wizard, so its status is
				// polled until Enabled.
				Host.WaitFor(() => MenuItem(vs, "IDM_VS_CTXT_PROJNODE", "AddDesignPatternsId").Enabled, "the command back");
			});
		}

		[Fact]
		public void ToolsCommandOpensTheConfiguration()
		{
			Host.Run(() =>
			{
				var vs = Devenv(Host.MakeProject("Sample.csproj", CSharpProject));
				int page = -1;
				// The configuration form is modal and PerformClick blocks until it closes, so its
				// answer is queued first; it returns true only for ConfigForm.
				Host.Answer(f =>
				{
					page = Host.Find<TabControl>(f, "_tabControl").SelectedIndex;
					Host.Find<ComboBox>(f, "_comboBoxOnlineResourcesDestination").SelectedIndex = 2;
					Host.Find<Button>(f, "_buttonOk").PerformClick();
					return f is ConfigForm;
				});

				MenuItem(vs, "IDM_VS_MENU_TOOLS", "AddDesignPatternsToolsId").PerformClick();

				Assert.Equal(0, page);
				Assert.Equal(2, Utils.OnlineResourcesDestination);
			});
		}

		[Fact]
		public void GenerateAddsTheFilesToTheProjectOnceAndNavigatesToTheResource()
		{
			WizardTests.UseProvider(CodeLangEnum.CSharp);
			// Destination 2 is the choice under which navigation shows up as the "Navigate:"
			// status text checked below.
			Utils.OnlineResourcesDestination = 2;
			Host.Run(() =>
			{
				string project = Host.MakeProject("Sample.csproj", CSharpProject), dir = Path.GetDirectoryName(project);
				var vs = Devenv(project);
				MenuItem(vs, "IDM_VS_CTXT_PROJNODE", "AddDesignPatternsId").PerformClick();
				var wizard = OpenedWizard();
				WizardTests.SelectPattern(wizard, "Observer");
				// Three Next clicks: patterns to arguments, arguments to confirm, then Generate.
				WizardTests.Next(wizard);
				WizardTests.Next(wizard);
				WizardTests.Next(wizard);
				Host.WaitFor(() => !wizard.Visible, "the wizard to close");

				string subject = File.ReadAllText(Path.Combine(dir, "Subject.cs"));
				Assert.StartsWith("//This source code was generated using Visual Studio Design Patterns add-in", subject);
				Assert.Contains("namespace Acme.Sample\n", subject);
				Assert.Contains("public class Subject\n", subject);
				Assert.Contains("void Update(Subject subject);", File.ReadAllText(Path.Combine(dir, "IObserver.cs")));
				// The two generated files join the existing Models folder once each; the sorted
				// names give a fixed order.
				Assert.Equal(new[] { "IObserver.cs", "Models", "Subject.cs" }, vs.Dte.Project.ProjectItems.Cast<ProjectItem>().Select(pi => pi.Name).OrderBy(n => n));
				Assert.Equal(Path.Combine(dir, "Subject.cs"), vs.DocumentPath);
				Assert.Equal(subject, vs.EditorText);
				Assert.Equal("Navigate: https://en.wikipedia.org/wiki/Observer_pattern", vs.StatusText);

				// the same pattern again is refused on the confirm page
				MenuItem(vs, "IDM_VS_CTXT_PROJNODE", "AddDesignPatternsId").PerformClick();
				wizard = OpenedWizard();
				WizardTests.SelectPattern(wizard, "Observer");
				WizardTests.Next(wizard);
				WizardTests.Next(wizard);
				// IObserver.cs is already in the project folder from the first run, so the confirm
				// page disables Generate.
				Assert.False(Host.Find<Button>(wizard, "_buttonNext").Enabled);
				Assert.Equal("The file 'IObserver.cs' already exists in 'Sample' project's folder", wizard._toolStripStatusLabel.Text);
			});
		}

		[Fact]
		public void SelectionAfterTheStoredSolutionOpensReopensTheWizard()
		{
			WizardTests.UseProvider(CodeLangEnum.CSharp);
			string project = Host.MakeProject("Sample.csproj", CSharpProject);
			Host.Run(() =>
			{
				// With no stored solution name, opening and closing the project leaves no wizard
				// behind.
				Devenv(project).Close();
				Assert.Empty(Application.OpenForms.OfType<WizardForm>());

				// Storing this project as SolutionName makes the next open reopen the wizard,
				// which happens only when the process runs as administrator, so the assertion
				// compares against that check.
				Utils.SetSetting("SolutionName", project);
				Devenv(project);
				Application.DoEvents();
				Assert.Equal(WizardUtils.HasEscalatedPrivileges(WindowsBuiltInRole.Administrator), Application.OpenForms.OfType<WizardForm>().Any());
			});
		}
	}
}
