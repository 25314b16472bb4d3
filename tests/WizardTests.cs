/*
 * Tests drive WizardForm directly on Host's UI thread, with TestProjectInfo as the project, from
 * choosing a provider through pattern selection, filters, the arguments and confirm pages,
 * generation, and About with its online check. UseProvider registers the C# provider so the wizard
 * does not ask for one; ShowWizard shows the form and waits for the patterns; SelectPattern and
 * Next move through the pages. ContextMenu and Invoke call protected handlers by reflection to
 * stand for mouse clicks and key presses. Each modal dialog is answered through Host.Answer or
 * Host.AnswerMessage, registered before the action that shows it, because that action blocks until
 * the dialog closes. The version tests build dynamic assemblies and wrap Host.Run in
 * Host.Installed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Common;
using DesignPatternsWizard;
using Xunit;

namespace DesignPatterns.Tests
{
	/// <summary>The wizard, shown for a project as the package shows it</summary>
	public class WizardTests
	{
		public WizardTests()
		{
			// Settings are reset for each test; the first-run test depends on no provider being
			// registered yet.
			Host.ResetSettings();
		}

		internal static void UseProvider(CodeLangEnum lang)
		{
			// Single throws unless the project's language yields exactly one provider; that
			// provider is then registered in the settings.
			new TestProjectInfo(lang).CreateSpecificLanguageProviders(null).Single().RegisterLP(true, null, null, null);
		}

		/// <summary>the wizard for a C# project, its patterns loaded</summary>
		internal static WizardForm ShowWizard(IProjectInfo pi = null)
		{
			var wizard = new WizardForm(pi ?? new TestProjectInfo(CodeLangEnum.CSharp));
			wizard.Show();
			Host.WaitFor(() => wizard._toolStripStatusLabel.Text.StartsWith("Loaded"), "the patterns");
			return wizard;
		}

		internal static DataGridView Grid(WizardForm wizard)
		{
			return Host.Find<DataGridView>(wizard, "_dataGridViewPatterns");
		}

		internal static void SelectPattern(WizardForm wizard, string name)
		{
			var grid = Grid(wizard);
			// Making the PatternName cell current selects the row, which the wizard reacts to;
			// Single throws if the name is filtered out or shown twice.
			grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => ((ITemplatePattern)r.DataBoundItem).PatternName == name).Cells["PatternName"];
		}

		internal static void Next(WizardForm wizard)
		{
			Host.Find<Button>(wizard, "_buttonNext").PerformClick();
			// DoEvents lets the messages posted by the page change run before the caller checks
			// the new page.
			Application.DoEvents();
		}

		/// <summary>a right click on the grid, then a click on the context menu's item</summary>
		private static void ContextMenu(WizardForm wizard, int column, int row, int item)
		{
			var grid = Grid(wizard);
			// Row -1 is the column header; the click lands three pixels inside the cell so it hits
			// that cell and not a border.
			var rect = grid.GetCellDisplayRectangle(column, row, false);
			Invoke(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, rect.X + 3, rect.Y + 3, 0));
			var menu = Host.Field<ContextMenuStrip>(wizard, "_contextMenuStrip");
			// The menu item is picked by position, so each caller's index names a fixed entry of
			// the grid's context menu.
			Invoke(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(menu.Items[item]));
		}

		private static void Invoke(object target, string method, params object[] args)
		{
			// Takes the first non-public instance method with this name and argument count; the
			// protected On... handlers raise their events as real input would.
			target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
		}

		[Fact]
		public void FirstRunAsksForAProviderThenShowsItsPatterns()
		{
			Host.Run(() =>
			{
				// The message box shows before the configuration form, and the message answer is
				// queued first; an answer that rejects a form is put back at the head of the
				// queue.
				var message = Host.AnswerMessage(DialogResult.OK);
				int page = -1;
				Host.Answer(f =>
				{
					page = Host.Find<TabControl>(f, "_tabControl").SelectedIndex;
					var providers = Host.Find<CheckedListBox>(f, "_checkedListBoxProviders");
					providers.SetItemChecked(providers.Items.IndexOf("Default CSharp"), true);
					Host.Find<Button>(f, "_buttonOk").PerformClick();
					return true;
				});

				var wizard = ShowWizard();

				Assert.Equal("There is no provider in use for CSharp.\r\nPlease Select at least one!", message());
				// Tab 1 is the providers page, opened because none was in use.
				Assert.Equal(1, page);
				Assert.StartsWith("Loaded 2 CSharp software patterns", wizard._toolStripStatusLabel.Text);
				Assert.Equal(new[] { "Observer", "Singleton" }, Grid(wizard).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["PatternName"].Value));
			});
		}

		[Fact]
		public void SelectingAPatternShowsItsDescriptionDiagramAndLink()
		{
			UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				var wizard = ShowWizard();

				SelectPattern(wizard, "Singleton");
				// The Singleton image is kept so the test can check that it is disposed when the
				// selection changes.
				var singletonDiagram = wizard.Diagram.Image;
				Assert.True(wizard.RTBDescription.Visible);
				Assert.Contains("Ensure a class only has one instance", wizard.RTBDescription.Text);
				Assert.NotNull(wizard.Diagram.Image);
				Assert.EndsWith("Singleton.png", (string)wizard.Diagram.Tag);
				Assert.Equal("OnlineResources:https://en.wikipedia.org/wiki/Singleton_pattern", wizard.OnlineResources.Text);

				SelectPattern(wizard, "Observer");
				// Width on a disposed GDI+ image throws ArgumentException, so this shows that the
				// old diagram was released and not leaked.
				Assert.Throws<ArgumentException>(() => singletonDiagram.Width);
				Assert.StartsWith("Observer\n\nIntent\nDefine a one-to-many dependency", wizard.RTBDescription.Text);
				Assert.EndsWith("Observer.png", (string)wizard.Diagram.Tag);
				Assert.Equal("OnlineResources:https://en.wikipedia.org/wiki/Observer_pattern", wizard.OnlineResources.Text);

				// a local html description with no diagram: the description shows, the diagram clears
				var observer = (ITemplatePattern)Grid(wizard).CurrentRow.DataBoundItem;
				// The description is pointed at a local html file and the picture is cleared, to
				// take the browser path with no diagram.
				observer.Description = Path.Combine(Path.GetTempPath(), "Observer.htm");
				File.WriteAllText(observer.Description, "<html><body><p>Notify the dependents</p><img alt=\"Diagram\" src=\"Observer.png\" border=\"0\" /></body></html>");
				observer.Picture = null;
				var repository = observer.GetAsService<IRepository>();
				Environment.SetEnvironmentVariable("programfiles", @"C:\Program Files"); // as Windows sets it, whose names have no case
				repository.UpdateDescription(observer, wizard);
				// Setting it to null removes the variable again, so later tests see the usual
				// environment.
				Environment.SetEnvironmentVariable("programfiles", null);
				// The browser's Tag holding the file path shows that the local description was
				// loaded there.
				Assert.Equal(observer.Description, wizard.WBDescription.Tag);
				repository.UpdatePicture(observer, wizard);
				Assert.Null(wizard.Diagram.Image);

				// the description's preferences reload the wizard, which keeps one title, one language and one handler
				string title = wizard.Text, language = Host.Find<Control>(wizard, "_labelLang").Text;
				Form preferences = null;
				Host.Answer(f =>
				{
					preferences = f;
					Host.Find<Button>(f, "_buttonOk").PerformClick();
					return true;
				});
				// The reload binds a new data source, so a changed reference marks it as done.
				var patterns = Grid(wizard).DataSource;
				var menu = Host.Field<ContextMenuStrip>(wizard, "_contextMenuStripDescription");
				// The first item of the description menu opens the preferences form, which the
				// queued answer confirms with OK.
				Invoke(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(menu.Items[0]));
				Host.WaitFor(() => Grid(wizard).DataSource != patterns, "the reload");
				Assert.True(preferences.IsDisposed);
				Assert.Equal(title, wizard.Text);
				Assert.Equal(language, Host.Find<Control>(wizard, "_labelLang").Text);
				// A single DocumentCompleted handler means that the reload did not attach a second
				// one.
				Assert.Single(Host.Field<Delegate>(wizard.WBDescription, "DocumentCompleted").GetInvocationList());
			});
		}

		[Fact]
		public void FiltersColumnsSortingTypingAndProviderInformation()
		{
			UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				var wizard = ShowWizard();
				var grid = Grid(wizard);
				// Rebuilt on every call, so it always reflects the current filters.
				Func<ITemplatePattern[]> shown = () => grid.Rows.Cast<DataGridViewRow>().Select(r => (ITemplatePattern)r.DataBoundItem).ToArray();

				// each filter keeps the patterns with the value chosen (MinVSVersion: at least it), "Any" all of them
				foreach (var filter in new[] { "MinVSVersion", "CompilerSyntax", "ProgrammingStyle", "Category", "Culture" })
				{
					var combo = Host.Find<ComboBox>(wizard, "_comboBox" + filter);
					var property = typeof(ITemplatePattern).GetProperty(filter);
					foreach (string value in combo.Items.Cast<string>().Where(v => v != "Any").ToArray())
					{
						combo.SelectedItem = value;
						Assert.NotEmpty(shown());
						// MinVSVersion keeps patterns at or above the chosen number; every other
						// filter compares the property's text, so "Behavioral" keeps Observer
						// only.
						Assert.All(shown(), p => Assert.True(filter == "MinVSVersion" ? p.MinVSVersion >= float.Parse(value) : property.GetValue(p).ToString() == value));
					}
					combo.SelectedItem = "Any";
					// "Any" brings back both patterns before the next filter is tried.
					Assert.Equal(2, shown().Length);
				}
				Host.Find<ComboBox>(wizard, "_comboBoxCategory").SelectedItem = "Behavioral";
				Assert.Equal(new[] { "Observer" }, shown().Select(p => p.PatternName));
				Host.Find<ComboBox>(wizard, "_comboBoxCategory").SelectedItem = "Any";

				// a column hides and all show again
				ContextMenu(wizard, grid.Columns["Category"].Index, -1, 1);
				Assert.False(grid.Columns["Category"].Visible);
				Assert.Equal((ColumnsEnum)0, WizardUtils.Columns & ColumnsEnum.Category);
				// Item 2 shows every column again and sets the Category bit back.
				ContextMenu(wizard, grid.Columns["PatternName"].Index, -1, 2);
				Assert.True(grid.Columns["Category"].Visible);
				Assert.Equal(ColumnsEnum.Category, WizardUtils.Columns & ColumnsEnum.Category);

				// sorting
				grid.Sort(grid.Columns["PatternName"], ListSortDirection.Descending);
				Assert.Equal(new[] { "Singleton", "Observer" }, shown().Select(p => p.PatternName));
				grid.Sort(grid.Columns["MinVSVersion"], ListSortDirection.Ascending);
				// Sorting by MinVSVersion ascending also puts Singleton first, so its version
				// sorts before Observer's.
				Assert.Equal(new[] { "Singleton", "Observer" }, shown().Select(p => p.PatternName));

				// typing a letter selects the first pattern with it
				Invoke(grid, "OnKeyPress", new KeyPressEventArgs('o'));
				Assert.Equal("Observer", ((ITemplatePattern)grid.CurrentRow.DataBoundItem).PatternName);
				Invoke(grid, "OnKeyPress", new KeyPressEventArgs('S'));
				Assert.Equal("Singleton", ((ITemplatePattern)grid.CurrentRow.DataBoundItem).PatternName);

				// the context menu's About Language Provider
				var about = Host.AnswerMessage(DialogResult.OK);
				// Item 3 on row 0 shows the provider information in a message box, answered by the
				// queued OK.
				ContextMenu(wizard, grid.Columns["PatternName"].Index, 0, 3);
				Assert.StartsWith("Provider Name:Default CSharp\r\nCSharp LangProvider", about());
			});
		}

		[Fact]
		public void ArgumentsPageEditsCustomArgumentsAndRefusesInvalidOnes()
		{
			UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				var wizard = ShowWizard();
				SelectPattern(wizard, "Singleton");
				Next(wizard);

				// Page 1 is the arguments page; only the Value column can be edited.
				Assert.Equal(1, wizard._wizardPages.SelectedIndex);
				var custom = Host.Find<DataGridView>(wizard, "_dataGridViewCustomParams");
				var runtime = Host.Find<DataGridView>(wizard, "_dataGridViewRuntimeParams");
				Assert.False(custom.Columns["Value"].ReadOnly);
				Assert.True(custom.Columns["ArgumentName"].ReadOnly);
				Assert.Equal("ClassName", custom.Rows[0].Cells["ArgumentName"].Value);
				// The runtime arguments take the project's RootNamespace.
				Assert.Equal("Acme.Sample", runtime.Rows[0].Cells["Value"].Value);

				// Makes the cell current, opens the editor with its text selected, replaces the
				// text and commits it; both calls must succeed.
				Action<string> edit = value =>
				{
					custom.CurrentCell = custom.Rows[0].Cells["Value"];
					Assert.True(custom.BeginEdit(true));
					custom.EditingControl.Text = value;
					Assert.True(custom.EndEdit());
				};
				// A class name that starts with a digit is refused when Next is pressed; the
				// message is answered and the page stays at 1.
				edit("2Logger");
				var refused = Host.AnswerMessage(DialogResult.OK);
				Next(wizard);
				Assert.Equal("the value '2Logger' for argument ClassName is invalid", refused());
				Assert.Equal(1, wizard._wizardPages.SelectedIndex);

				edit("AppLogger");
				Next(wizard);
				// A valid name moves on to the confirm page, whose first file uses the new class
				// name.
				Assert.Equal(2, wizard._wizardPages.SelectedIndex);
				Assert.Contains("public sealed class AppLogger\n", Host.Find<TabControl>(wizard, "_tabControlFiles").TabPages[0].Controls[0].Text);
			});
		}

		[Fact]
		public void ConfirmPageShowsEachFileAndRefusesWhatTheProjectRefuses()
		{
			UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				var pi = new TestProjectInfo(CodeLangEnum.CSharp);
				string refusal = null;
				pi.CanUpdateVSProject += (isp, e) =>
				{
					// Refuses only on the confirm page (SelIndex 2) and only when the file list
					// holds the refusal name, which is null at first, so the first pass succeeds.
					e.Result = e.SelIndex == 2 && e.Files.Contains(refusal) ? ResultEnum.FileExists : ResultEnum.Success;
					e.ErrorMsg = e.Result == ResultEnum.Success ? null : "The file '" + refusal + "' already exists";
				};
				var wizard = ShowWizard(pi);
				SelectPattern(wizard, "Observer");
				Next(wizard);
				Next(wizard);

				var files = Host.Find<TabControl>(wizard, "_tabControlFiles").TabPages.Cast<TabPage>().ToArray();
				Assert.All(files, f => Assert.IsType<FilePage>(f));
				Assert.Equal(new[] { "IObserver.cs", "Subject.cs" }, files.Select(f => f.Text));
				var subject = files[1].Controls[0].Text;
				Assert.Contains("namespace Acme.Sample\n", subject);
				Assert.Contains("public class Subject\n", subject);
				var generate = Host.Find<Button>(wizard, "_buttonNext");
				Assert.Equal("&Generate", generate.Text);
				Assert.True(generate.Enabled);

				refusal = "Subject.cs";
				// Going back and forward again repeats the project check, now refusing Subject.cs.
				Host.Find<Button>(wizard, "_buttonPrev").PerformClick();
				Next(wizard);
				Assert.False(generate.Enabled);
				Assert.Equal("The file 'Subject.cs' already exists", wizard._toolStripStatusLabel.Text);
			});
		}

		[Fact]
		public void GenerateHandsTheFilesOnAndClosesOnlyOnSuccess()
		{
			UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				var pi = new TestProjectInfo(CodeLangEnum.CSharp);
				pi.CanUpdateVSProject += (isp, e) => e.Result = ResultEnum.Success;
				// The update starts by failing, so the first Generate must leave the wizard open.
				var result = ResultEnum.UnknownError;
				FileData[] generated = null;
				pi.UpdateVSProject += (isp, e) =>
				{
					generated = e.Files;
					Assert.Same(pi, isp.GetAsService<IProjectInfo>());
					Assert.Equal("https://en.wikipedia.org/wiki/Singleton_pattern", e.Url);
					e.Result = result;
					e.ErrorMsg = result == ResultEnum.Success ? null : "Can not add the files";
				};
				var wizard = ShowWizard(pi);
				int closed = 0;
				wizard.WizardWindowClosed += (s, e) => closed++;
				SelectPattern(wizard, "Singleton");
				Next(wizard);
				Next(wizard);

				var failure = Host.AnswerMessage(DialogResult.OK);
				Next(wizard);
				// A failed update shows its ErrorMsg, keeps the wizard visible and does not raise
				// WizardWindowClosed.
				Assert.Equal("Can not add the files", failure());
				Assert.True(wizard.Visible);
				Assert.Equal(0, closed);
				Assert.Equal("Singleton.cs", generated.Single().itemName);
				// The generated file is written to fileNameCopy before the update is asked for, so
				// its text can be read even when the update fails.
				Assert.Contains("public sealed class Singleton", File.ReadAllText(generated.Single().fileNameCopy));

				result = ResultEnum.Success;
				// With success the same Generate closes the wizard and raises WizardWindowClosed
				// once.
				Next(wizard);
				Assert.False(wizard.Visible);
				Assert.Equal(1, closed);
			});
		}

		/// <summary>About for the project's wizard, then its online check: the information shown and the check's message</summary>
		private static Tuple<string, string> AboutAndCheck(IProjectInfo pi = null)
		{
			var wizard = ShowWizard(pi);
			string info = null;
			Func<string> offer = null;
			Host.Answer(f =>
			{
				info = Host.Find<TextBox>(f, "_textBoxInfo").Text;
				// The check's offer is a message box; its answer is queued here, while the About
				// form is showing, and answers No.
				offer = Host.AnswerMessage(DialogResult.No);
				// Posted so that it runs after this answer has returned, letting the timer answer
				// the check's message box before About closes.
				f.BeginInvoke((Action)(() =>
				{
					Host.Find<Button>(f, "_buttonCheck4NewVersion").PerformClick();
					f.Close();
				}));
				return true;
			});
			Host.Find<Button>(wizard, "_buttonAbout").PerformClick();
			// Keeps the text from " Assembly Version:" on, plus the check's message.
			return Tuple.Create(info.Substring(info.IndexOf(" Assembly Version:")), offer());
		}

		/// <summary>a project whose ProjectInfo comes from an assembly of the version given</summary>
		private static IProjectInfo ProjectOfVersion(Version version)
		{
			// A dynamic assembly with the given version holds a TestProjectInfo subclass, so the
			// project's type comes from an assembly of that version.
			var type = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Shop") { Version = version }, AssemblyBuilderAccess.Run)
				.DefineDynamicModule("Shop").DefineType("ShopProjectInfo", TypeAttributes.Public, typeof(TestProjectInfo));
			var il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldc_I4, (int)CodeLangEnum.CSharp);
			// The parameterless constructor passes CSharp to TestProjectInfo's single constructor.
			il.Emit(OpCodes.Call, typeof(TestProjectInfo).GetConstructors().Single());
			il.Emit(OpCodes.Ret);
			return (IProjectInfo)Activator.CreateInstance(type.CreateType());
		}

		[Fact]
		public void AboutShowsTheVersionAndChecksOnline()
		{
			UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				var about = AboutAndCheck();
				Assert.StartsWith(" Assembly Version:1.0" + Environment.NewLine + " Assembly FileVersion:1.0.0.0", about.Item1);
				Assert.Contains(" Assembly Company:Design Patterns", about.Item1);
				// ResetSettings points UpdateUrl at a local document that offers version 1.1,
				// newer than the installed 1.0.
				Assert.Equal("Version 1.1 is available online.\r\nWould you like to download it?", about.Item2);
				Assert.Equal(DateTime.Today, Utils.LastOnlineCheck);
			});

			// installed 1.10, with 1.9 online: 1.10 is shown and 1.9 is not newer
			string doc = Path.GetTempFileName();
			// 1.9 against 1.10 compares by version number, so 1.9 is older; compared as text it
			// would look newer.
			File.WriteAllText(doc, "<LatestVersion Version=\"1.9\" Url=\"http://wizard-updates.example/DesignPatterns-1.9.vsix\" />");
			Utils.SetSetting("UpdateUrl", new Uri(doc).AbsoluteUri);
			Host.Installed(new Version(1, 10), () => Host.Run(() =>
			{
				var about = AboutAndCheck(ProjectOfVersion(new Version(1, 10)));
				Assert.StartsWith(" Assembly Version:1.10" + Environment.NewLine, about.Item1);
				Assert.Equal("There is no new version available online.\r\nCheck back in a few days.", about.Item2);
			}));
			File.Delete(doc);

			// the version last seen online, the same as the installed 1.1, is not announced
			Utils.LastOnlineVer = "1.1";
			// LastOnlineVer matches the installed 1.1, so the notify icon stays hidden.
			Host.Installed(new Version(1, 1), () => Host.Run(() => Assert.False(Host.Field<NotifyIcon>(ShowWizard(), "_notifyIcon").Visible)));
		}
	}
}
