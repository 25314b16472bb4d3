/*
 * Drives ConfigForm as a user would. Each test arranges settings and providers, opens the form
 * modally through Configure, changes controls found by name inside the answer callback, and
 * presses OK or Cancel. It then checks the stored settings, the search providers' locations and
 * the wizard's grid. Settings() writes out every value under Software\DesignPatterns, so the state
 * after Cancel can be compared with the state before.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Common;
using DesignPatternsWizard;
using Microsoft.Win32;
using Xunit;

namespace DesignPatterns.Tests
{
	/// <summary>The configuration dialog: its pages, OK and Cancel</summary>
	public class ConfigTests
	{
		/// <summary>
		/// xUnit builds one instance per test, so every test starts after this call.
		/// </summary>
		public ConfigTests()
		{
			Host.ResetSettings();
		}

		/// <summary>shows ConfigForm(tab) modally, as its callers do, and lets the change work on it</summary>
		private static void Configure(int tab, Action<ConfigForm> change)
		{
			// Registered before ShowDialog, which blocks until the form closes, so the change
			// itself must close it through OK or Cancel.
			Host.Answer(f =>
			{
				change((ConfigForm)f);
				return true;
			});
			using (var config = new ConfigForm(tab))
				config.ShowDialog();
		}

		private static void Check(ConfigForm f, string list, object item, bool check)
		{
			var box = Host.Find<CheckedListBox>(f, list);
			// Items are found by equality, so item must match an entry exactly; IndexOf gives -1
			// otherwise, and SetItemChecked then throws.
			box.SetItemChecked(box.Items.IndexOf(item), check);
		}

		private static void SelectSearchProvider(ConfigForm f, string name)
		{
			var list = Host.Find<ListBox>(f, "_listBoxSearchProviders");
			// FindIndex gives -1 for an unknown name, which clears the selection.
			list.SelectedIndex = list.Items.Cast<ISearchProviderMetaData>().ToList().FindIndex(md => md.ProviderName == name);
		}

		/// <summary>every value under Software\DesignPatterns</summary>
		private static string Settings()
		{
			var text = new StringBuilder();
			// Declared null first so the lambda can call itself for each subkey.
			Action<RegistryKey> dump = null;
			dump = key =>
			{
				text.AppendLine(key.Name);
				// Values and subkeys are sorted so that two dumps of the same registry compare
				// equal.
				foreach (var name in key.GetValueNames().OrderBy(n => n))
					text.AppendLine(name + "=" + key.GetValue(name));
				foreach (var sub in key.GetSubKeyNames().OrderBy(n => n))
					using (var subKey = key.OpenSubKey(sub))
						dump(subKey);
			};
			using (var root = Registry.CurrentUser.OpenSubKey(@"Software\DesignPatterns"))
				dump(root);
			return text.ToString();
		}

		[Fact]
		public void PagesShowTheStoredValuesAndOkStoresTheChanges()
		{
			// Culture is hidden beforehand, so the page must show it unchecked while Category,
			// left at its default, shows checked.
			WizardUtils.Columns &= ~ColumnsEnum.Culture;
			Utils.OnlineResourcesDestination = 1;
			Utils.HideOnlineLink = true;
			WizardTests.UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				int page = -1;
				string[] msdnLocations = null;
				// Tab 1 is asked for, and the selected index read inside the form is expected to
				// be 0.
				Configure(1, f =>
				{
					page = Host.Find<TabControl>(f, "_tabControl").SelectedIndex;
					var columns = Host.Find<CheckedListBox>(f, "_checkedListBoxColumns");
					Assert.False(columns.GetItemChecked(columns.Items.IndexOf(ColumnsEnum.Culture)));
					Assert.True(columns.GetItemChecked(columns.Items.IndexOf(ColumnsEnum.Category)));
					Check(f, "_checkedListBoxColumns", ColumnsEnum.Culture, true);
					Check(f, "_checkedListBoxColumns", ColumnsEnum.Category, false);
					var destination = Host.Find<ComboBox>(f, "_comboBoxOnlineResourcesDestination");
					Assert.Equal(1, destination.SelectedIndex);
					destination.SelectedIndex = 2;
					var providers = Host.Find<CheckedListBox>(f, "_checkedListBoxProviders");
					Assert.True(providers.GetItemChecked(providers.Items.IndexOf("Default CSharp")));
					Assert.False(providers.GetItemChecked(providers.Items.IndexOf("Default VB")));
					SelectSearchProvider(f, "MSDN");
					var locations = Host.Find<CheckedListBox>(f, "_checkedListBoxSearchLocations");
					// Records each location in list order, with '+' when it is checked, before
					// ErrorList is unchecked.
					msdnLocations = locations.Items.Cast<WindowPopupEnum>().Select(w => w + (locations.GetItemChecked(locations.Items.IndexOf(w)) ? "+" : "")).ToArray();
					Check(f, "_checkedListBoxSearchLocations", WindowPopupEnum.ErrorList, false);
					var hideLink = Host.Find<CheckBox>(f, "_checkBoxHideOnlineLink");
					Assert.True(hideLink.Checked);
					hideLink.Checked = false;
					Host.Find<Button>(f, "_buttonOk").PerformClick();
				});

				Assert.Equal(0, page);
				// The provider starts with three locations checked; after ErrorList is unchecked
				// and OK pressed, only CodeWindow and ReferenceItem remain stored.
				Assert.Equal(new[] { "CodeWindow+", "XAMLEditor", "ReferenceItem+", "ErrorList+", "HTML" }, msdnLocations);
				// Masked to the two toggled columns, so the other columns do not affect the check.
				Assert.Equal(ColumnsEnum.Culture, WizardUtils.Columns & (ColumnsEnum.Culture | ColumnsEnum.Category));
				Assert.Equal(2, Utils.OnlineResourcesDestination);
				Assert.False(Utils.HideOnlineLink);
				Assert.Equal(WindowPopupEnum.CodeWindow | WindowPopupEnum.ReferenceItem, Host.Mef.SearchProviders.Single(s => s.Metadata.ProviderName == "MSDN").SearchLocations);

				// the hidden column stays hidden in the wizard
				var grid = WizardTests.Grid(WizardTests.ShowWizard());
				Assert.False(grid.Columns["Category"].Visible);
				Assert.True(grid.Columns["Culture"].Visible);
			});
		}

		[Fact]
		public void UncheckingAProviderRemovesItsPatternsFromTheWizard()
		{
			WizardTests.UseProvider(CodeLangEnum.CSharp);
			Host.Run(() =>
			{
				var wizard = WizardTests.ShowWizard();
				Assert.Equal(2, WizardTests.Grid(wizard).Rows.Count);
				Host.Answer(f =>
				{
					// Switches to the page at index 1 before unchecking the provider.
					Host.Find<TabControl>(f, "_tabControl").SelectedIndex = 1;
					Check((ConfigForm)f, "_checkedListBoxProviders", "Default CSharp", false);
					Host.Find<Button>(f, "_buttonOk").PerformClick();
					return true;
				});
				// Every answer is registered before the click that leads to it: the configuration
				// form, the message about a missing provider, then a further form closed with
				// Cancel.
				var noProvider = Host.AnswerMessage(DialogResult.OK);
				Host.Answer(f =>
				{
					Host.Find<Button>(f, "_buttonCancel").PerformClick();
					return true;
				});

				Host.Find<Button>(wizard, "_buttonConfig").PerformClick();
				// The message only exists once the wizard has reloaded, so the test waits for it
				// before reading its text.
				Host.WaitFor(() => noProvider() != null, "the wizard's reload");

				Assert.StartsWith("There is no provider in use for CSharp.", noProvider());
				Assert.Equal(0, WizardTests.Grid(wizard).Rows.Count);
				// The registration is kept but marked not in use.
				Assert.False(Utils.LangProviderRegistration.GetLanguageProviderRegistration("Default CSharp").InUse);
			});
		}

		[Fact]
		public void CancelLeavesEverySettingAsItWas()
		{
			WizardTests.UseProvider(CodeLangEnum.VB);
			// Snapshot of every value and subkey before the form opens.
			string before = Settings();
			Host.Run(() => Configure(1, f =>
			{
				Check(f, "_checkedListBoxColumns", ColumnsEnum.Category, false);
				Host.Find<CheckBox>(f, "_checkBoxSortPatternsOnLoad").Checked = false;
				Host.Find<NumericUpDown>(f, "_numericUpDownDaysToCheckOnline").Value = 30;
				Host.Find<ComboBox>(f, "_comboBoxOnlineSearchDestination").SelectedIndex = 1;
				Check(f, "_checkedListBoxProviders", "Default VB", false);
				Check(f, "_checkedListBoxProviders", "Default CSharp", true);
				SelectSearchProvider(f, "Google");
				Check(f, "_checkedListBoxSearchLocations", WindowPopupEnum.ReferenceItem, true);
				Host.Find<CheckBox>(f, "_checkBoxCollapseHeaders").Checked = false;
				// The changes touch columns, sorting, days, search destination, providers, search
				// locations and header collapsing; Cancel must store none of them, provider
				// registrations included.
				Host.Find<Button>(f, "_buttonCancel").PerformClick();
			}));

			Assert.Equal(before, Settings());
		}
	}
}
