/*
 * A tabbed settings dialog. The constructor builds four pages and loads the current values from
 * Utils, WizardUtils and MEFController into the controls, and only the OK click writes them back.
 * Search-provider locations are edited in a working dictionary keyed by provider name, so each
 * provider's edits survive switching between providers until OK assigns them. The caller passes
 * the page as a 1-based number and can read _providersChanged afterwards to learn whether any
 * language provider's registration or use changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Common;

namespace DesignPatternsWizard
{
	/// <summary>
	/// The configuration dialog: one page per number (1 general, 2 language providers, 3 search providers, 4 description).
	/// OK writes the settings, Cancel writes nothing.
	/// </summary>
	public class ConfigForm : Form
	{
		/// <summary>
		/// Set by the OK click when at least one language provider was registered or had its InUse
		/// switched. It is never reset, so once true it stays true.
		/// </summary>
		internal bool _providersChanged;

		private readonly TabControl _tabControl = new TabControl { Name = "_tabControl", Dock = DockStyle.Fill };
		// General
		private readonly CheckedListBox _checkedListBoxColumns = new CheckedListBox { Name = "_checkedListBoxColumns", CheckOnClick = true, Height = 100 };
		private readonly CheckBox _checkBoxSortPatternsOnLoad = new CheckBox { Name = "_checkBoxSortPatternsOnLoad", Text = "Sort the patterns on load", AutoSize = true };
		private readonly CheckBox _checkBoxShowFiltersPanel = new CheckBox { Name = "_checkBoxShowFiltersPanel", Text = "Show the filters' panel", AutoSize = true };
		private readonly NumericUpDown _numericUpDownDaysToCheckOnline = new NumericUpDown { Name = "_numericUpDownDaysToCheckOnline", Maximum = 365 };
		private readonly ComboBox _comboBoxOnlineResourcesDestination = new ComboBox { Name = "_comboBoxOnlineResourcesDestination", DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
		private readonly ComboBox _comboBoxOnlineSearchDestination = new ComboBox { Name = "_comboBoxOnlineSearchDestination", DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
		// Language providers
		private readonly CheckedListBox _checkedListBoxProviders = new CheckedListBox { Name = "_checkedListBoxProviders", CheckOnClick = true, Dock = DockStyle.Fill };
		// Search providers
		private readonly ListBox _listBoxSearchProviders = new ListBox { Name = "_listBoxSearchProviders", Dock = DockStyle.Left, DisplayMember = "ProviderName" };
		private readonly CheckedListBox _checkedListBoxSearchLocations = new CheckedListBox { Name = "_checkedListBoxSearchLocations", CheckOnClick = true, Dock = DockStyle.Fill };
		/// <summary>
		/// Working copy of each search provider's locations: filled in LoadSettings, changed by the
		/// ItemCheck handler, and compared with each provider on OK. Names are the keys, so two
		/// providers with the same name share one entry.
		/// </summary>
		private readonly Dictionary<string, WindowPopupEnum> _searchLocations = new Dictionary<string, WindowPopupEnum>();
		// Description
		private readonly CheckBox _checkBoxCollapseHeaders = new CheckBox { Name = "_checkBoxCollapseHeaders", Text = "Collapse the description's headers", AutoSize = true };
		private readonly CheckBox _checkBoxStartExpanded = new CheckBox { Name = "_checkBoxStartExpanded", Text = "Start with all headers expanded", AutoSize = true };
		private readonly CheckBox _checkBoxAddPatternDescrition = new CheckBox { Name = "_checkBoxAddPatternDescrition", Text = "Add the pattern's intent to the generated code", AutoSize = true };
		private readonly CheckBox _checkBoxHideOnlineLink = new CheckBox { Name = "_checkBoxHideOnlineLink", Text = "Hide the online resources' link", AutoSize = true };

		public ConfigForm(int tab)
		{
			Text = "Design Patterns Configuration";
			Width = 480;
			Height = 440;
			StartPosition = FormStartPosition.CenterParent;

			var buttonOk = new Button { Name = "_buttonOk", Text = "&OK", DialogResult = DialogResult.OK };
			var buttonCancel = new Button { Name = "_buttonCancel", Text = "&Cancel", DialogResult = DialogResult.Cancel };
			buttonOk.Click += _buttonOk_Click;
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOk });
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;

			_tabControl.TabPages.Add(Page("General",
				new Label { Text = "Columns shown in the wizard:", AutoSize = true }, _checkedListBoxColumns,
				_checkBoxSortPatternsOnLoad, _checkBoxShowFiltersPanel,
				new Label { Text = "Days between online version checks:", AutoSize = true }, _numericUpDownDaysToCheckOnline,
				new Label { Text = "Open a pattern's online resources in:", AutoSize = true }, _comboBoxOnlineResourcesDestination,
				new Label { Text = "Open an online search in:", AutoSize = true }, _comboBoxOnlineSearchDestination));
			_tabControl.TabPages.Add(new TabPage("Language Providers") { Controls = { _checkedListBoxProviders } });
			_tabControl.TabPages.Add(new TabPage("Search Providers") { Controls = { _checkedListBoxSearchLocations, _listBoxSearchProviders } });
			_tabControl.TabPages.Add(Page("Description", _checkBoxCollapseHeaders, _checkBoxStartExpanded, _checkBoxAddPatternDescrition, _checkBoxHideOnlineLink));
			Controls.Add(_tabControl);
			Controls.Add(buttons);

			LoadSettings();
			// Clamps the 1-based tab number to a valid index: tab 0 or less gives index 0, tab 3
			// gives index 2, and tab 9 gives min(9, 4) - 1 = 3, the last page.
			_tabControl.SelectedIndex = Math.Max(0, Math.Min(tab, _tabControl.TabCount) - 1);
		}

		private static TabPage Page(string text, params Control[] controls)
		{
			var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
			panel.Controls.AddRange(controls);
			return new TabPage(text) { Controls = { panel } };
		}

		private void LoadSettings()
		{
			// General
			var columns = WizardUtils.Columns;
			foreach (var col in Utils.GetAllEnumValues<ColumnsEnum>())
				_checkedListBoxColumns.Items.Add(col, (columns & col) != 0);
			_checkBoxSortPatternsOnLoad.Checked = Utils.SortPatternsOnLoad;
			_checkBoxShowFiltersPanel.Checked = WizardUtils.ShowFiltersPanel;
			// Clamped because assigning a Value outside Minimum 0 and Maximum 365 throws
			// ArgumentOutOfRangeException; a stored -5 shows as 0 and 400 shows as 365.
			_numericUpDownDaysToCheckOnline.Value = Math.Min(Math.Max(WizardUtils.DaysToCheckOnline, 0), 365);
			_comboBoxOnlineResourcesDestination.Items.AddRange(new object[] { "None", "External browser", "Visual Studio" });
			// The stored value is the index itself, clamped to the three entries so that an
			// out-of-range value selects None or Visual Studio instead of throwing.
			_comboBoxOnlineResourcesDestination.SelectedIndex = Math.Min(Math.Max(Utils.OnlineResourcesDestination, 0), 2);
			_comboBoxOnlineSearchDestination.Items.AddRange(new object[] { "External browser", "Visual Studio" });
			// The stored value is 1-based over these two entries: 2 selects Visual Studio and any
			// other value selects External browser. The OK click writes back the index plus one.
			_comboBoxOnlineSearchDestination.SelectedIndex = Utils.OnlineSearchDestination == 2 ? 1 : 0;

			// Language providers: the ones in use are checked
			foreach (var ilpmd in MEFController.Instance.LoadedLangProvidersMetada)
				_checkedListBoxProviders.Items.Add(ilpmd.ProviderName, WizardUtils.IsProviderInUse(ilpmd));

			// Search providers: their search locations, within the windows they support
			foreach (var sp in MEFController.Instance.SearchProviders)
			{
				// Drops the bits of windows the provider doesn't support; for example, locations
				// 0b111 with supported 0b101 keep 0b101. Because OK compares against this masked
				// value, it writes it back even if nothing was clicked.
				_searchLocations[sp.Metadata.ProviderName] = sp.SearchLocations & sp.Metadata.SupportedWnds;
				_listBoxSearchProviders.Items.Add(sp.Metadata);
			}
			// Handlers are attached after the list is filled and before index 0 is selected, so
			// that the selection raises SelectedIndexChanged and fills the locations list for the
			// first provider.
			_listBoxSearchProviders.SelectedIndexChanged += (s, e) => ShowSearchLocations();
			_checkedListBoxSearchLocations.ItemCheck += _checkedListBoxSearchLocations_ItemCheck;
			if (_listBoxSearchProviders.Items.Count > 0)
				_listBoxSearchProviders.SelectedIndex = 0;

			// Description
			_checkBoxCollapseHeaders.Checked = Utils.CollapseHeaders;
			_checkBoxStartExpanded.Checked = Utils.StartExpanded;
			_checkBoxAddPatternDescrition.Checked = Utils.AddPatternDescrition;
			_checkBoxHideOnlineLink.Checked = Utils.HideOnlineLink;
		}

		/// <summary>
		/// Rebuilds the locations list for the selected provider: one entry per value that
		/// GetSpecificAllFlags yields for SupportedWnds, checked when set in the working copy. The
		/// list is cleared first, so with nothing selected it ends empty.
		/// </summary>
		private void ShowSearchLocations()
		{
			var md = _listBoxSearchProviders.SelectedItem as ISearchProviderMetaData;
			_checkedListBoxSearchLocations.Items.Clear();
			if (md == null)
				return;
			foreach (var wnd in Utils.GetSpecificAllFlags(md.SupportedWnds))
				_checkedListBoxSearchLocations.Items.Add(wnd, (_searchLocations[md.ProviderName] & wnd) != 0);
		}

		/// <summary>
		/// ItemCheck is raised before the check state changes, so the new state comes from
		/// e.NewValue. The flag is set or cleared in the selected provider's entry; for example,
		/// 0b011 with 0b010 unchecked becomes 0b001.
		/// </summary>
		private void _checkedListBoxSearchLocations_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			var md = _listBoxSearchProviders.SelectedItem as ISearchProviderMetaData;
			var wnd = (WindowPopupEnum)_checkedListBoxSearchLocations.Items[e.Index];
			if (e.NewValue == CheckState.Checked)
				_searchLocations[md.ProviderName] |= wnd;
			else
				_searchLocations[md.ProviderName] &= ~wnd;
		}

		/// <summary>
		/// Runs on OK before the dialog closes with DialogResult.OK. Cancel has no handler, so
		/// settings are written only here.
		/// </summary>
		private void _buttonOk_Click(object sender, EventArgs e)
		{
			// General
			WizardUtils.Columns = _checkedListBoxColumns.CheckedItems.Cast<ColumnsEnum>().Aggregate((ColumnsEnum)0, (acc, col) => acc | col);
			Utils.SortPatternsOnLoad = _checkBoxSortPatternsOnLoad.Checked;
			WizardUtils.ShowFiltersPanel = _checkBoxShowFiltersPanel.Checked;
			WizardUtils.DaysToCheckOnline = (int)_numericUpDownDaysToCheckOnline.Value;
			Utils.OnlineResourcesDestination = _comboBoxOnlineResourcesDestination.SelectedIndex;
			Utils.OnlineSearchDestination = _comboBoxOnlineSearchDestination.SelectedIndex + 1;

			// Language providers: register the newly checked ones, switch InUse for the registered ones
			for (var i = 0; i < _checkedListBoxProviders.Items.Count; i++)
			{
				var name = (string)_checkedListBoxProviders.Items[i];
				var inUse = _checkedListBoxProviders.GetItemChecked(i);
				var registration = Utils.LangProviderRegistration.GetLanguageProviderRegistration(name);
				// Skips unchanged providers: those with no registration that are unchecked, and
				// those whose registration's InUse already matches the box.
				if (registration == null ? !inUse : registration.InUse == inUse)
					continue;
				if (registration == null)
					MEFController.Instance.GetLPInstatntiated(md => md.ProviderName == name).Values.First().RegisterLP(true, null, null, this);
				else
					registration.InUse = inUse;
				_providersChanged = true;
			}

			// Search providers
			foreach (var sp in MEFController.Instance.SearchProviders)
			{
				// Assigned only when the values differ, so the setter is not called for providers
				// whose locations are unchanged.
				if (sp.SearchLocations != _searchLocations[sp.Metadata.ProviderName])
					sp.SearchLocations = _searchLocations[sp.Metadata.ProviderName];
			}

			// Description
			Utils.CollapseHeaders = _checkBoxCollapseHeaders.Checked;
			Utils.StartExpanded = _checkBoxStartExpanded.Checked;
			Utils.AddPatternDescrition = _checkBoxAddPatternDescrition.Checked;
			Utils.HideOnlineLink = _checkBoxHideOnlineLink.Checked;
		}
	}
}
