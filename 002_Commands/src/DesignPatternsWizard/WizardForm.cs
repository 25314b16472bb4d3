/*
 * Loads template patterns from language providers on a background task and shows them in a
 * filterable grid with a description and a class diagram. The user then edits the selected
 * pattern's arguments, previews its template files, and closes the form; closing asks the language
 * provider to generate the code files and update the project. Most of the shared state lives in
 * _wizardPages.SelectedPattern, _wizardPages.Templates, _langProviders and _bformLoaded. Filter
 * combo boxes and grid columns point at each other through their Tag properties. WizardForm_Load
 * must finish before filtering or column display work, and it is run again whenever the
 * configuration or the providers change.
 */
using System.Diagnostics;

namespace DesignPatternsWizard
{
	using Common;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using System.Security.Principal;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using System.Windows.Forms.VisualStyles;

	
	[ComVisible(true)]
	[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
	public partial class WizardForm : Form, IWizardWindow, IServiceProvider
	{
		#region ClientCallback
		/// <summary>
		/// This is usefull for selecting the pattern based on some external
		/// interaction (as in the UML viewer)
		/// It simulates a double click in the grid so the _dataGridViewPatterns_RowEnter 
		/// event gets fired and the ClassDiagram and Description copmponents are updated
		/// accordingly with the passed patternName - the parameter.
		/// </summary>
		/// <param name="patternName"></param>
		public void ClientCallback(string patternName)
		{
			// Normalizes the incoming name before any matching: it trims, removes spaces and
			// lowercases, so " Abstract Factory" becomes "abstractfactory".
			var pn = patternName.Trim().Replace(" ", "").ToLower();
			// Checks all loaded templates, not only the rows left by the filters, so an unknown
			// name is reported here before the grid is touched.
			if (!_wizardPages.Templates.Any(itp => pn.Contains(itp.PatternName.ToLower())))
			{
				_toolStripStatusLabel.Text = string.Format("'{0}' is a unknown pattern or it is not made available by its language provider", patternName);
				return;
			}
			try
			{
				// A match with the current selection leaves everything as it is; any exception
				// from this test is shown in the status bar by the catch below.
				if (pn.Contains(_wizardPages.SelectedPattern.PatternName.ToLower()))
					return;// the selection must remain unchanged

				// first: sort the patterns by name:
				_dataGridViewPatterns.Sort(_dataGridViewPatterns.Columns[0], ListSortDirection.Ascending);
				// Processes pending window messages so the grid applies the sort before its rows
				// are scanned in display order.
				Application.DoEvents();

				// Takes the first row, in sorted order, whose pattern name is contained in the
				// normalized input, so a longer incoming name can still match a shorter template
				// name.
				var row = _dataGridViewPatterns.Rows.Cast<DataGridViewRow>().FirstOrDefault(r =>
				{
					// Each row is expected to be bound to an ITemplatePattern, which is what the
					// grid's data source holds.
					var pattern = r.DataBoundItem as ITemplatePattern;
					// check if the PatternName contains the patternName string (not the other way around)
					// since for instance Singleton and DoubleCheckedLockingSingleton would cause a dilemma !
					return pn.Contains(pattern.PatternName.ToLower());
				});
				// A null row here means the pattern exists in Templates but is currently filtered
				// out of the grid.
				if (row == null)
				{
					// UMLViewer will keep the first occurence of the pattern, but this application can't guess
					// the real intentions of the user...
					_toolStripStatusLabel.Text = string.Format("'{0}' is a unknown pattern or it is not made available by its language provider", pn);
					// The status text above uses the normalized name rather than the caller's
					// original spelling.
					return;
				}

				// Keeps the user's current column so that only the row changes.
				var columnIndex = _dataGridViewPatterns.CurrentCell.ColumnIndex;
				// Moving CurrentCell raises RowEnter, which calls DisplayPattern and refreshes the
				// description and the diagram.
				_dataGridViewPatterns.CurrentCell = _dataGridViewPatterns.Rows[row.Index].Cells[columnIndex];
			}
			catch (Exception ex)
			{
				// Errors are reported in the status bar instead of being thrown back to the
				// external caller.
				_toolStripStatusLabel.Text = ex.Message;
			}
		}
		#endregion //ClientCallback

		#region fields & ctor

		/// <summary>
		/// Created on the loading task in WizardForm_Load. It is also handed out by GetService and
		/// disposed in Dispose.
		/// </summary>
		internal IEnumerable<ILanguageProvider> _langProviders;
		/// <summary>
		/// May be null; in that case WizardForm_Load starts no loading and the controls stay
		/// disabled.
		/// </summary>
		internal readonly IProjectInfo _projectInfo;
		/// <summary>
		/// Set by the Cancel button and by the window's close command; it makes FormClosing skip
		/// code generation.
		/// </summary>
		private bool _bUserCancelling = false;
		/// <summary>
		/// Written by CheckVersion on the loading task and read by HandleRegistration in the UI
		/// continuation.
		/// </summary>
		private bool _bShowNewVersionAvailable;
		/// <summary>
		/// Becomes true at the end of the first load continuation. It switches GetService from the
		/// first provider to the selected pattern, and it gates the column updates in the filter
		/// handler and the pattern-count status text.
		/// </summary>
		private bool _bformLoaded = false;// used to trigger Provider's AboutLP extension method
		/// <summary>
		/// Remembers the pattern last shown, so DisplayPattern does not reload the description and
		/// picture for a repeated row enter.
		/// </summary>
		private ITemplatePattern _lastPatternSelected;

		/// <summary>
		/// Builds only the designer controls; the public constructor chains to it.
		/// </summary>
		private WizardForm()
		{
			InitializeComponent();
		}
		/// <summary>
		/// The project info drives the whole load, so it must be supplied before the form is shown.
		/// </summary>
		public WizardForm(IProjectInfo projectInfo)
			: this()
		{
			// Links this form back into the concrete ProjectInfo as its wizard window.
			_projectInfo = projectInfo;
			if (_projectInfo != null)
				(_projectInfo as ProjectInfo).WizardWindow = this;
		}
		#endregion //fields & ctor

		#region format form stuff
		/// <summary>
		/// Runs as the Load event and is also called directly to reload, with a ConfigForm or null
		/// as the sender. It disables the controls, loads the providers and patterns on a task,
		/// then rebinds the grid and filters in a continuation on the UI thread.
		/// </summary>
		private void WizardForm_Load(object sender, EventArgs e)
		{
			// Nothing is loaded inside the designer.
			if (DesignMode)
				return;
			try
			{
				// Each load, including a reload, starts again on the pattern selection page.
				_wizardPages.SelectedIndex = 0;
				_buttonPrev.Enabled = false;
				// stop IE javascript errors from arising
				_webBrowserDescription.AllowWebBrowserDrop = false;
				// These settings keep the browser's own menu and key shortcuts out of the
				// description view.
				_webBrowserDescription.IsWebBrowserContextMenuEnabled = false;
				_webBrowserDescription.WebBrowserShortcutsEnabled = false;
				// prepare _webBrowserDescription in order to receive formated strings from C#
				_webBrowserDescription.ObjectForScripting = this;
				// Removing the handler before adding it keeps repeated loads from attaching it
				// more than once.
				_webBrowserDescription.DocumentCompleted -= _webBrowserDescription_DocumentCompleted;
				_webBrowserDescription.DocumentCompleted += _webBrowserDescription_DocumentCompleted;
				// The wait cursor and disabled controls stay until the continuation below
				// re-enables them.
				UseWaitCursor = true;
				// disable the 'control' group except for the &Cancel button
				foreach (Control c in Controls)
					c.Enabled = false;
				
				// Restores the filter panel's collapsed state from the saved preference and sets
				// the button text to match.
				_splitContainerVertical.Panel1Collapsed = !WizardUtils.ShowFiltersPanel;
				_buttonFiltersPanel.Text = _splitContainerVertical.Panel1Collapsed ? "Show Filters" : "Hide Filters";
				// Without project info there is no task, so the controls stay disabled and only
				// the centering below runs.
				if (_projectInfo != null)
				{
					// invoking patterns' loading in a task
					var wait = new Task<SortableBindingList<ITemplatePattern>>(() =>
					{
						// Runs on a thread-pool thread; only providers accepted by
						// WizardUtils.IsProviderInUse are created.
						_langProviders = _projectInfo.CreateSpecificLanguageProviders(WizardUtils.IsProviderInUse);

						// The version check is done here, off the UI thread, and its result is
						// read later by HandleRegistration.
						CheckVersion();

						// Provider failures are logged inside LoadPatterns, so one broken provider
						// does not stop the others.
						var templatePatterns = LoadPatterns(_langProviders);
						// An empty pattern list becomes a null result, so the continuation skips
						// binding the grid.
						if (templatePatterns != null && !templatePatterns.Any())
							return null;

						return new SortableBindingList<ITemplatePattern>(templatePatterns.ToList());
					});
					// Scheduled on the synchronization context captured here on the UI thread, so
					// the continuation can work with controls directly.
					wait.ContinueWith(resultTask =>
					{
						try
						{
							// Controls are enabled again even when the load found no providers or
							// no patterns.
							UseWaitCursor = false;
							// enable the control group
							foreach (Control c in Controls)
								c.Enabled = true;

							// Templates is cleared first so a reload never leaves the old list in
							// place when the new result is null.
							_wizardPages.Templates = null;
							// A null provider set means nothing can be loaded; Next stays disabled
							// and the form remains open.
							if (_langProviders == null)
							{
								MessageBox.Show(this, string.Format("the {0} does not have a coresponding LanguageProvider for {1}", _projectInfo.ProjectName, _projectInfo.CodeLang));
								_buttonNext.Enabled = false;
								return;
							}
						  
							// Splits off any earlier " - Project: " suffix before appending the
							// new one, so repeated loads do not stack titles; "Design Pattern
							// Wizard - Project: A, ..." goes back to "Design Pattern Wizard"
							// before the new suffix is added.
							Text = Text.Split(new[] { " - Project: " }, StringSplitOptions.None)[0] + string.Format(" - Project: {0}, Lang:{1}, Assembly Version:{2}", _projectInfo.ProjectName, _projectInfo.CodeLang, MEFController.Instance.DPEntryAssembly.GetName().Version);
							if (resultTask.Result != null)
							{
								// Templates keeps the full list, while the filters later bind the
								// grid to narrowed copies of it.
								_wizardPages.Templates = resultTask.Result;
								_dataGridViewPatterns.DataSource = _wizardPages.Templates;

								_lblCrtVSVer.Text = string.Format("The current VS version is {0}", Utils.VSVersion);

								// SetFilters links the combo boxes to their columns before
								// ShowColumns reads the combos' selections.
								SetFilters();

								ShowColumns();

								// only to informa about the local language
								try
								{
									// For a specific culture such as en-US, the parent culture's
									// name ("English") is shown.
									var name = InputLanguage.CurrentInputLanguage.Culture.Parent == null ?
										InputLanguage.CurrentInputLanguage.Culture.DisplayName :
										InputLanguage.CurrentInputLanguage.Culture.Parent.DisplayName;
									// Any failure while reading the input language only leaves the
									// label text unchanged.
									_labelLang.Text = "The local language is " + name;
								}
								catch (Exception ) { }
								// Preselects the culture filter with the three-letter ISO language
								// name, for example "eng", which triggers the filter handler.
								_comboBoxCulture.SelectedItem = InputLanguage.CurrentInputLanguage.Culture.ThreeLetterISOLanguageName;

								// Loading time comes from the project info and is shown rounded to
								// whole milliseconds.
								_toolStripStatusLabel.Text = string.Format("Loaded {0} {1} software patterns in {2} ms", _wizardPages.Templates.Count(), _projectInfo.CodeLang, Convert.ToUInt32(_projectInfo.LoadingTime.TotalMilliseconds));
							}
							// Set even when no patterns were found, so GetService and the filter
							// handler switch to post-load behaviour.
							_bformLoaded = true;
			
							// Register the providers if in Extensions folder but YES only the first time
							if (!_langProviders.Any(lp =>
							{
								// Providers without metadata count as not matching.
								var lpmd = lp.GetAsService<ILanguageProviderMetaData>();
								if(_projectInfo == null || lpmd == null)
									return false;
								return _projectInfo.CodeLang == lpmd.SupportedLangs;
							}))
							{
								// Next stays disabled until a matching provider has been
								// registered or configured.
								_buttonNext.Enabled = false;
								try
								{
									// The hosting window is asked for IPackageInstall so it can
									// finish its install steps for this form; failures are only
									// logged.
									var iWnd = VSWindow as IServiceProvider;
									if (iWnd != null)
									{
										IPackageInstall pi = iWnd.GetAsService<IPackageInstall>();
										if (pi != null)
										{
											pi.PostInstallPackage(this);
										}
									}
								}
								catch (Exception ex)
								{
									Logging.Instance.Log((int)LogOption.ERROR, "Initialization Error in VSDesignPackage before registering the providers" + ex.Message);
								}
								// test first launch if and only if dprwiz is in VS\Extensions !
								var loc = this.GetType().Assembly.Location.ToUpper();
								// First-time registration is tried only when the assembly runs
								// from a Visual Studio extensions folder.
								if (loc.Contains("\\MICROSOFT VISUAL STUDIO") && loc.Contains("\\COMMON7\\IDE\\EXTENSIONS\\") 
										|| loc.Contains(@"\MICROSOFT\VISUALSTUDIO\" + Utils.VSVersion + @"\EXTENSIONS\"))
								{
									// Uses |= so that every provider is registered and the reload
									// happens if any of them reports a change.
									var bRegValidations = false;
									foreach (var lp in MEFController.Instance.GetLPInstatntiated(null))
										bRegValidations |= lp.Value.RegisterLP(true, null, null, this);

									// and reload - for the display !
									if (bRegValidations)
									{
										_toolStripStatusLabel.Text = "First time registration for the language providers";
										// Re-running WizardForm_Load starts a fresh background
										// load. The SetFilters call that follows works on the
										// templates already bound, and the new load's continuation
										// calls it again.
										ProjectInfo.RefreshLangProviders();
										WizardForm_Load(null, null);
										SetFilters();
									}
								}
								else
								{
									// Outside an extensions folder the user is asked to pick a
									// provider in the configuration dialog, and a confirmed dialog
									// reloads the form.
									MessageBox.Show(this, string.Format("There is no provider in use for {0}.\r\nPlease Select at least one!", _projectInfo.CodeLang), "Can't find templates");

									// ConfigForm receives the page number 2 here; the Config
									// button passes 1 and the description menu passes 4.
									var config = new ConfigForm(2);
									if (config.ShowDialog(this) == DialogResult.OK)
									{
										WizardForm_Load(config, null);
										SetFilters();
									}
									config.Dispose();
									// Returning skips HandleRegistration and the focus and sort
									// steps on this path.
									return;
								}
							}

							// Reached only when a matching provider exists or after the first-time
							// registration branch.
							HandleRegistration();
							_dataGridViewPatterns.Focus();
							// Optional sort by the first column, based on a user preference;
							// DoEvents lets the grid finish binding first.
							if (Utils.SortPatternsOnLoad)
							{
								Application.DoEvents();

								_dataGridViewPatterns.Sort(_dataGridViewPatterns.Columns[0], ListSortDirection.Ascending);
							}
						}
						catch (Exception ex)
						{
							// Continuation errors go to the status bar; the controls may already
							// have been re-enabled by then.
							_toolStripStatusLabel.Text = string.Format("Exception thrown while loading patterns:{0}", ex.Message);
						}
					}, TaskScheduler.FromCurrentSynchronizationContext());
					// The task is started only after the continuation has been attached.
					wait.Start();
				}
				
				// Runs right away, while the patterns are still loading.
				CenterToParent();
			}
			catch (Exception ex)
			{
				_toolStripStatusLabel.Text = string.Format("Exception thrown while loading patterns:{0}", ex.Message);
			}
		}

		/// <summary>
		/// Called when the description page finishes loading. It calls the page script function
		/// ChangeAppearance, so every description page must define it. With collapsing headers, the
		/// arguments are the expand mode ("all" or "first"), the markers "[+]" and "[-]", and the
		/// marker length 3.
		/// </summary>
		void _webBrowserDescription_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			var wb = sender as WebBrowser;
			if(Utils.CollapseHeaders)
				wb.Document.InvokeScript("ChangeAppearance", new object[] { "show", Utils.StartExpanded?"all":"first", "[+]", "[-]", "[-]".Length });
			else
				wb.Document.InvokeScript("ChangeAppearance", new string[] { "show", "none" });
		}

		// update upon registration version or other things according to user preffs.
		private void HandleRegistration()
		{
			// Appends "(Administrator)" to the title when the process runs with elevated rights.
			if (WizardUtils.HasEscalatedPrivileges(WindowsBuiltInRole.Administrator))
				Text += "(Administrator)";

			// A newer version found by CheckVersion prompts the user with a dialog; otherwise a
			// tray balloon may announce the stored online version.
			if(_bShowNewVersionAvailable)
				AskForUpgrade(this);
			else
			{
				// The stored online version string is parsed with the invariant culture so a dot
				// always separates the numbers.
				var version = float.Parse(Utils.LastOnlineVer, CultureInfo.InvariantCulture.NumberFormat);

				// check if it's different than the installed version
				var name = MEFController.Instance.DPEntryAssembly.GetName();
				// Builds major*100 + minor, with the minor number taken from the text after the
				// dot. "2.10" gives 2*100+10 = 210, whereas the float 2.1 alone would lose the
				// "10".
				var iVersion = (int)version * 100 + int.Parse(Utils.LastOnlineVer.Split('.').Skip(1).FirstOrDefault() ?? "0");
				// The installed assembly's version is encoded the same way: 2.4 becomes 204.
				var currVersion = name.Version.Major * 100 + name.Version.Minor;
				// For example 210 > 204 shows the balloon; equal or lower versions show nothing.
				if (iVersion > currVersion)
				{
					try
					{
						_notifyIcon.Visible = true;
						// Shows the balloon with a timeout of 200 ms; clicking it runs
						// _notifyIcon_BalloonTipClicked.
						_notifyIcon.ShowBalloonTip(200, "A new version is available", string.Format("Download Design Patterns{0}version {1}", Environment.NewLine, version.ToString(CultureInfo.InvariantCulture.NumberFormat)), ToolTipIcon.Info);
					}
					catch (Exception ex)
					{
						_toolStripStatusLabel.Text = string.Format("Exception thrown while notifying:{0}", ex.Message);
					}
				}
			}

			// Optional hook from MEFController, called after the version handling on every
			// completed load.
			if (MEFController.Instance.HandleTrialActivation != null)
				MEFController.Instance.HandleTrialActivation(this);
		}

		/// <summary>
		/// Static, so it can be called without this form. A Yes stores today's date, asks Utils
		/// whether a newer version exists and opens its address or a built-in fallback address.
		/// </summary>
		internal static void AskForUpgrade(IWin32Window parent)
		{
			var rslt = MessageBox.Show(parent, string.Format("Version {0} has become available{1}Do you want to download it now?", Utils.LastOnlineVer, Environment.NewLine), "An update is available online", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (DialogResult.Yes == rslt)
			{
				// DateTime.Today has no time of day, and CheckVersion prompts only for dates that
				// carry a time, so answering Yes stops the prompt on the next load.
				Utils.LastOnlineCheck = DateTime.Today;
				string url;
				float version;
				if (Utils.NewOnlineVersionExists(out url, out version))
				{
					Process.Start(string.IsNullOrEmpty(url) ? "http://wizard-updates.example/" : url);
				}
			}
			else
			{
				// A No also strips the time of day from the stored check, with the same effect on
				// the next CheckVersion.
				Utils.LastOnlineCheck = Utils.LastOnlineCheck.Date;
			}
		}

		/// <summary>
		/// Collects the templates of every provider in order; a provider that throws is logged and
		/// skipped. The combined list is then deduplicated.
		/// </summary>
		private IEnumerable<ITemplatePattern> LoadPatterns(IEnumerable<ILanguageProvider> lps)
		{
			var lst = new List<ITemplatePattern>();
			foreach (var lp in lps)
			{
				try
				{
					lst.AddRange(lp.LoadTemplates(this));
				}
				catch (Exception ex)
				{
					Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown by ILanguageProvider.LoadTemplates :{0}", ex.Message);
				}
			}
			RemoveDuplicateTemplates(lst);

			return lst;
		}
		/// <summary>
		/// Groups templates by lowercase name. In a group that mixes versioned (TemplateVersion
		/// &gt; 0) and unversioned (== 0) templates, the unversioned ones are removed. "Singleton"
		/// v0 plus "singleton" v2 keeps only v2, while two v0 or two v2 entries are both kept.
		/// </summary>
		private static void RemoveDuplicateTemplates(List<ITemplatePattern> lst)
		{
			// ToLookup copies the groups first, so removing items from lst inside the loop is
			// allowed.
			foreach (var group in lst.ToLookup(p => p.PatternName.ToLower(), p => p))
				if (group.Count() > 1)
				{
					var i = group.Count(t => t.TemplateVersion > 0);
					// i == 0 means nothing in the group is versioned, and i == Count means
					// everything is, so only a mixed group is trimmed.
					if (i > 0 && i < group.Count())
					{
						foreach (var template in group.Where(x => x.TemplateVersion == 0))
							lst.Remove(template);
					}
				}
		}

		/// <summary>
		/// Decides whether HandleRegistration should prompt for an upgrade. It reads the stored
		/// online version and the time of the last online check.
		/// </summary>
		private void CheckVersion()
		{
			var date = Utils.LastOnlineCheck;
			// For this stored value, the installed major.minor and today's date are written back
			// instead and no prompt is shown.
			if(Utils.LastOnlineVer == "9.9" && date < DateTime.Now)
			{
				var version = MEFController.Instance.DPEntryAssembly.GetName().Version;
				Utils.LastOnlineVer = string.Format("{0}.{1}", version.Major, version.Minor);
				Utils.LastOnlineCheck = DateTime.Today;
				_bShowNewVersionAvailable = false;
				return;
			}

			// Prompts only when the stored online version is newer than the installed one.
			_bShowNewVersionAvailable = Utils.IsNewerThanCurrent(float.Parse(Utils.LastOnlineVer, CultureInfo.InvariantCulture.NumberFormat));
			// The check must carry a time of day, which FormClosed writes with DateTime.Now.
			// Today's date alone, as the upgrade dialog and the balloon click store it, turns the
			// prompt off.
			_bShowNewVersionAvailable &= (date != date.Date && date < DateTime.Now);// is DateTime but wasn't today since today the updates are checked (at least) once
		}
		#endregion //format form stuff

		#region filters stuff
		// set the element of the ComboBoxes

		private void SetFilters()
		{
			// Each combo box gets "Any" followed by the distinct non-null values of one template
			// property. Distinct is case-sensitive, so "Creational" and "creational" both appear,
			// but either one filters both because the filter compares without case.
			if (_wizardPages.Templates == null) return;
			var items = new List<string>(new[]{"Any"});
			items.AddRange(_wizardPages.Templates.Where(p=>p.CompilerSyntax != null).Select(t => t.CompilerSyntax).Distinct());
			// Setting DataSource raises SelectedValueChanged, so the filter handler runs while the
			// later combos still hold their old items.
			_comboBoxCompilerSyntax.DataSource = items.ToArray();
			AssociateFilters2Columns(_comboBoxCompilerSyntax, ColumnsEnum.CompilerSyntax);

			items.Clear(); items.Add("Any");
			items.AddRange(_wizardPages.Templates.Where(p=>p.ProgrammingStyle != null).Select(t => t.ProgrammingStyle).Distinct());
			_comboBoxProgrammingStyle.DataSource = items.ToArray();
			AssociateFilters2Columns(_comboBoxProgrammingStyle, ColumnsEnum.ProgrammingStyle);

			items.Clear(); items.Add("Any");
			// Templates with MinVSVersion 0 are left out of the version list.
			items.AddRange(_wizardPages.Templates.Where(p=>p.MinVSVersion != 0).Select(t => t.MinVSVersion.ToString()).Distinct());
			_comboBoxMinVSVersion.DataSource = items.ToArray();
			AssociateFilters2Columns(_comboBoxMinVSVersion, ColumnsEnum.MinVSVersion);

			items.Clear(); items.Add("Any");
			items.AddRange(_wizardPages.Templates.Where(p => p.Category != null).Select(t => t.Category).Distinct());
			_comboBoxCategory.DataSource = items.ToArray();
			AssociateFilters2Columns(_comboBoxCategory, ColumnsEnum.Category);

			items.Clear(); items.Add("Any");
			items.AddRange(_wizardPages.Templates.Where(p => p.Culture != null).Select(t => t.Culture).Distinct());
			_comboBoxCulture.DataSource = items.ToArray();
			AssociateFilters2Columns(_comboBoxCulture, ColumnsEnum.Culture);
		}
		// combo box filters -> corresponding column
		private void AssociateFilters2Columns(ComboBox cbx, ColumnsEnum colEnum)
		{
			// Each filter column is found by its ColumnsEnum name, so the column names must match
			// the enum names. The column and the combo then reference each other through their Tag
			// properties.
			var col = _dataGridViewPatterns.Columns[colEnum.ToString()];
			col.Tag = cbx;
			cbx.Tag = col;
		}
		/// <summary>
		/// Hides the pattern properties that are not meant for the grid and sets every ColumnsEnum
		/// column's visibility from the saved column flags. Filter-linked columns also depend on
		/// their combo selection.
		/// </summary>
		private void ShowColumns()
		{
			// With no data, only Next is disabled and the columns are left as they are.
			if(_dataGridViewPatterns.DataSource == null || _dataGridViewPatterns.Rows.Count == 0)
			{
				_buttonNext.Enabled= false;
				return;
			}

			// These properties are shown in the detail tabs or used internally, so they are never
			// grid columns.
			_dataGridViewPatterns.Columns["Arguments"].Visible = false;
			_dataGridViewPatterns.Columns["TemplateFiles"].Visible = false;
			_dataGridViewPatterns.Columns["Picture"].Visible = false;
			_dataGridViewPatterns.Columns["Description"].Visible = false;
			_dataGridViewPatterns.Columns["CodeLanguage"].Visible = false;
			_dataGridViewPatterns.Columns["OnlineResources"].Visible = false;
			// stored as
			_dataGridViewPatterns.Columns["PictureStoredAs"].Visible = false;
			_dataGridViewPatterns.Columns["DescriptionStoredAs"].Visible = false;

			_dataGridViewPatterns.Columns["TemplateVersion"].Visible = false;

			// WizardUtils.Columns is a bit-flag set of the columns the user wants visible.
			var cols = WizardUtils.Columns;
			// Filter-linked columns go through SetColumn; the others are visible only when their
			// bit is set.
			foreach (ColumnsEnum col in Utils.GetAllEnumValues<ColumnsEnum>())
			{
				switch (col)
				{
					case ColumnsEnum.MinVSVersion:
						SetColumn(cols, col, _comboBoxMinVSVersion, _dataGridViewPatterns);
						break;
					case ColumnsEnum.CompilerSyntax:
						SetColumn(cols, col, _comboBoxCompilerSyntax, _dataGridViewPatterns);
						break;
					case ColumnsEnum.ProgrammingStyle:
						SetColumn(cols, col, _comboBoxProgrammingStyle, _dataGridViewPatterns);
						break;
					case ColumnsEnum.Category:
						SetColumn(cols, col, _comboBoxCategory, _dataGridViewPatterns);
						break;
					case ColumnsEnum.Culture:
						SetColumn(cols, col, _comboBoxCulture, _dataGridViewPatterns);
						break;
					default:
						// For example, a column whose bit is missing from cols gives (cols & col)
						// == 0 and stays hidden.
						_dataGridViewPatterns.Columns[col.ToString()].Visible = ((cols & col) != 0);
						break;
				}
				//!!! autobinding was lost after changing the DataSource property to SortableBindingList<TemplatePattern>	
				_dataGridViewPatterns.Columns[col.ToString()].DataPropertyName = col.ToString();
			}

			// refresh effect
			Application.DoEvents();
		}

		/// <summary>
		/// A filter column shows only while its bit is set and its combo is on "Any" or empty; once
		/// a value is chosen, all rows share that value and the column is hidden. When the bit is
		/// cleared, the combo is disabled and reset to "Any", which also resets that filter.
		/// </summary>
		private static void SetColumn(ColumnsEnum cols, ColumnsEnum col, ComboBox cbx, DataGridView dgr)
		{
			// The selection is read before the reset below, but a disabled combo hides the column
			// either way.
			var selVal = cbx.SelectedValue == null ? null : cbx.SelectedValue.ToString();
			var add = string.IsNullOrEmpty(selVal) || selVal == "Any";

			cbx.Enabled = ((cols & col) != 0);
			if (!cbx.Enabled)
				cbx.SelectedItem = "Any";

			var c = dgr.Columns[col.ToString()];
			// OK if no _dataGridViewPatterns.DataSource = null before setting the DataMember prop
			if (c != null)
			{
				// A column missing from the grid is skipped, which happens while the grid has no
				// data source.
				c.Visible = (add && cbx.Enabled);
			}
		}
		#endregion //filters

		#region Event trigered stuff
		/// <summary>
		/// Sets up the buttons for the page just shown, then lets the page validate itself. The
		/// validation result finally decides whether Next is enabled.
		/// </summary>
		private void _wizardPages_SelectedIndexChanged(object sender, EventArgs e)
		{
			var selInd = _wizardPages.SelectedIndex;
			switch (selInd)
			{
				// Page 0 is the pattern selection page, so there is no previous page.
				case 0:// patterns selection: description, class diagram
					_buttonNext.Text = "&Next";
					_buttonPrev.Enabled = false;
					break;
				case 1://	edit params - options							
					// Page 1 can be used only if the selected pattern agrees it can be generated
					// for this form.
					var pattern = _wizardPages.SelectedPattern;
					if (pattern != null && pattern.CanGeneratePattern(this))
					{
						_buttonNext.Text = "&Next";
						_buttonPrev.Enabled = true;
						// Binds the argument grids; LoadTemplateArguments skips rebinding when the
						// pattern has not changed, so edited values survive going back and forth.
						LoadTemplateArguments(pattern);
						// The grid stays unbound when the pattern has no arguments. The validation
						// at the end of this method can still turn Next back on.
						if (_dataGridViewCustomParams.DataSource == null) // and there is no runtime argument
						{
							_buttonNext.Enabled = false;
						}

					}
					else
					{
						_buttonNext.Text = "&Next";
						_buttonNext.Enabled = false;
						_buttonPrev.Enabled = true;

						// Clears both grids and their cached patterns so nothing from the previous
						// pattern remains.
						_dataGridViewCustomParams.DataSource = null;
						_dataGridViewCustomParams.Tag = null;
						_dataGridViewCustomParams.Refresh();
						_dataGridViewRuntimeParams.DataSource = null;
						_dataGridViewRuntimeParams.Tag = null;
						_dataGridViewRuntimeParams.Refresh();
						// A restarting wizard closes here; returning skips page validation.
						if (IsRestarting) Close();
						return;
					}
					break;

				case 2:// PAGE_CONFIRM
					// Page 2 rebuilds the preview tabs from scratch each time it is entered.
					var idx = 0;
					_tabControlFiles.SuspendLayout();
					_tabControlFiles.Controls.Clear();

					//we have already checked that templatePattern isn't null in Validate();
					// also action buttons labels might have been unchanged in PagePatternSelection::Validate
					if (_wizardPages.SelectedPattern.TemplateFiles != null)
					{
						// The pattern's Arguments become the custom arguments followed by the
						// runtime arguments, taken from the grids' bound arrays. Generation and
						// the argument validation in _buttonNext_Click read this combined list.
						_wizardPages.SelectedPattern.Arguments =
							((_dataGridViewCustomParams.DataSource as ITemplateArgument[])
							.Concat(_dataGridViewRuntimeParams.DataSource as ITemplateArgument[])).ToArray();

						// One FilePage per template file, numbered from 0 by idx.
						foreach(var tplFile in _wizardPages.SelectedPattern.TemplateFiles)
							_tabControlFiles.Controls.Add(new FilePage(tplFile, idx++));
					}

					_tabControlFiles.ResumeLayout();
					PerformLayout();
					// Next turns into Generate only when at least one file page was added.
					if (idx > 0)
					{
						_buttonNext.Text = "&Generate";
						_buttonPrev.Enabled = true;
					}
					else
						_toolStripStatusLabel.Text = string.Format("The Template '{0}' has no files", _wizardPages.SelectedPattern.PatternName);
					break;
				default:
					return;
			}
			// workaround a bug ?!
			var p = _wizardPages.SelectedTab as IPageWizard;
			// The current page validates itself against the selected pattern's language provider.
			if (_langProviders.FirstOrDefault() != null && p != null)
			{
				//Road to take is to demand GetService(ILanguageProvider) from current LangProvider
				var lp = _wizardPages.SelectedPattern.GetAsService<ILanguageProvider>();
				var result = p.Validate(selInd, lp);
				// Next is enabled only on Success, which overrides the choices made in the cases
				// above.
				_buttonNext.Enabled = (result.Result == ResultEnum.Success);
				// The error text is shown only when validation disabled Next; otherwise the status
				// bar is cleared.
				if (result.ErrorMsg != null && !_buttonNext.Enabled)// this override TemplatePattern.CanGenerate
				{
					_toolStripStatusLabel.Text = result.ErrorMsg;
				}
				else
					_toolStripStatusLabel.Text = string.Empty;
			}
		}
		// loads the _dataGridViewCustomParams and _dataGridViewRuntimeParams for a certain template pattern (param IITemplatePattern itp)
		private void LoadTemplateArguments(ITemplatePattern itp)
		{
			// bind params to the DataGridView
			if (itp != _dataGridViewCustomParams.Tag && itp.Arguments != null)
			{
				// Tag caches the pattern last bound to this grid.
				_dataGridViewCustomParams.Tag = itp;
				// Non-runtime arguments go to the custom grid by their concrete type. The column
				// settings below require these column names on the argument type.
				_dataGridViewCustomParams.DataSource = itp.Arguments.OfType<TemplateArgument>().ToArray();
				_dataGridViewCustomParams.Columns["IsRuntime"].Visible = false;
				_dataGridViewCustomParams.Columns["ArgumentName"].ReadOnly = true;
				_dataGridViewCustomParams.Columns["Description"].ReadOnly = true;
				_dataGridViewCustomParams.Columns["Value"].ReadOnly = false; // Mono binds an array read-only
			}
			if (_dataGridViewRuntimeParams.Tag != itp && itp.Arguments != null)
			{
				// Runtime arguments get the same binding and column setup in the second grid.
				_dataGridViewRuntimeParams.Tag = itp;
				_dataGridViewRuntimeParams.DataSource = itp.Arguments.OfType<TemplateRuntimeArgument>().ToArray();
				_dataGridViewRuntimeParams.Columns["IsRuntime"].Visible = false;
				_dataGridViewRuntimeParams.Columns["ArgumentName"].ReadOnly = true;
				_dataGridViewRuntimeParams.Columns["Description"].ReadOnly = true;
				_dataGridViewRuntimeParams.Columns["Value"].ReadOnly = false; // Mono binds an array read-only
			}
		}
		// move between tabs with corresponding filtering (show tabs or not)
		private void _buttonNext_Click(object sender, EventArgs e)
		{
			// Moves forward one page and checks the user's input where the page needs it; on the
			// last page it starts the close that generates the code.
			var index = _wizardPages.SelectedIndex;
			switch (index)
			{
				case 1://	edit params - _dataGridViewCustomParams options
					// Moving forward first runs the page 2 handler, which builds the pattern's
					// Arguments from both grids; the validation below depends on that list.
					_wizardPages.SelectedIndex += 1;
					Application.DoEvents();// workaround: otherwise it hangs in loading Package.cs faze
					// Each argument is checked by the pattern's own language provider.
					var ilp = _wizardPages.SelectedPattern.GetAsService<ILanguageProvider>();
					// The first invalid argument is reported, and the wizard steps back to page 1
					// so it can be corrected.
					var itemInvalid = _wizardPages.SelectedPattern.Arguments.FirstOrDefault(a => false == ilp.IsValidArgument(a));
					if (itemInvalid != null)
					{
						MessageBox.Show(this, string.Format("the value '{0}' for argument {1} is invalid", itemInvalid.Value, itemInvalid.ArgumentName), "Please fix the error in order to continue!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						_wizardPages.SelectedIndex -= 1;
					}
					break;
				case 2://	PAGE_CONFIRM
					// Parses the current VS version with the invariant culture and compares it
					// with the pattern's minimum; "10.0" against a minimum of 11 asks the user. A
					// No returns to the first page.
					if (float.Parse(Utils.VSVersion, CultureInfo.InvariantCulture.NumberFormat) < _wizardPages.SelectedPattern.MinVSVersion && MessageBox.Show(this, "The VS version is lower than the pattern's VS version.\r\nDo you still want to generate the code?", "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
					{
						_wizardPages.SelectedIndex = 0;
						return;
					}
					// Closing with UserClosing makes FormClosing generate the files.
					Close();
					break;
				default:
					// Page 0 simply advances; the page change handler then validates the
					// selection.
					_wizardPages.SelectedIndex += 1;
					break;
			}
		}

		// @CancelClose() does not work: the RT & the framework seems to close the Window ignoring this attempt.
		private void _buttonCancel_Click(object sender, EventArgs e)
		{
			// The flag must be set before Close so FormClosing skips code generation.
			_bUserCancelling = true;
			Close();
		}
		// simply move back one page in the WizardPages collection
		private void _buttonPrev_Click(object sender, EventArgs e)
		{
			// The first page has no previous page, so nothing happens.
			if (_wizardPages.SelectedIndex == 0) return;

			_wizardPages.SelectedIndex -= 1;
		}
		#endregion // //Event trigered stuff

		#region FormClosing gets Handled
		/// <summary>
		/// On a user close that is not a cancel or restart, it generates the selected pattern's
		/// files and passes them to the project. The close is cancelled unless the project update
		/// succeeds. Other close reasons pass through unchanged.
		/// </summary>
		private void WizardForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				UseWaitCursor = true;
				Application.DoEvents();
				switch (e.CloseReason)
				{
					case CloseReason.UserClosing:
						{
							// A cancel or restart closes without generating anything.
							if (_bUserCancelling || IsRestarting)
								break;
							try
							{
								// Next is disabled while generating and re-enabled in the finally
								// block, even when generation throws.
								_buttonNext.Enabled = false;
								Application.DoEvents();
								// Goes through GetService, which after loading returns the
								// selected pattern's language provider.
								var lp = this.GetAsService<ILanguageProvider>();
								// The result starts as UnknownError so only an explicit Success
								// from the project update lets the form close.
								var rst = new EventGeneration
								{
									LangProvider = lp,
									Result = ResultEnum.UnknownError,
									Url = _wizardPages.SelectedPattern.OnlineResources
								};
								// to distinguish between PhpDp & MVC, Plural & Singular
								rst.Files = lp.GenerateCodeFiles(_wizardPages.SelectedPattern).Where(n => n != null).ToArray();

								// No generated files keeps the form open with a message in the
								// status bar.
								if (rst.Files == null || rst.Files.Length < 1)
								{
									rst.Result = ResultEnum.UnknownError;
									rst.ErrorMsg = "Can't generate from bad template";
									_toolStripStatusLabel.Text = rst.ErrorMsg;
									e.Cancel = true;
									return;
								}

								// The provider supplies the project info that applies the
								// generated files and fills Result and ErrorMsg.
								var pi = lp.GetAsService<IProjectInfo>();
								pi.OnUpdateVSProject(this, rst);

								// Any result other than Success keeps the wizard open.
								e.Cancel = rst.Result != ResultEnum.Success;
								// display errors - it's the only support left - to VSDesignpackage - the IPackageInstall
								if (rst.ErrorMsg != null && e.Cancel)
								{
									MessageBox.Show(this, rst.ErrorMsg, "DesigPatterWizard", MessageBoxButtons.OK, MessageBoxIcon.Warning);
									_toolStripStatusLabel.Text = rst.ErrorMsg;
								}
								else
									_toolStripStatusLabel.Text = string.Empty;
							}
							finally
							{
								_buttonNext.Enabled = true;
							}

						}
						break;
					// A close with no stated reason is always allowed.
					case CloseReason.None:
						e.Cancel = false;
						break;
					// An application exit is not intercepted.
					case CloseReason.ApplicationExitCall:
						break;
					default:
						// The finally block still clears the wait cursor on this return.
						return;
				}
			}
			finally
			{
				// Runs for every close reason, including cancelled closes.
				UseWaitCursor = false;
			}
		}

		/// <summary>
		/// Raises WizardWindowClosed with the close reason cast to int, then may start an online
		/// update check.
		/// </summary>
		private void WizardForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (WizardWindowClosed != null)
				WizardWindowClosed(sender, new EventWizardWindowClosed { CloseReason = (int)e.CloseReason });

			// check for dp updates after the wizard form closes, and every other number of days (settable in Preferences)
			if (Utils.LastOnlineCheck + new TimeSpan(WizardUtils.DaysToCheckOnline, 0,0,0) < DateTime.Today)
			{
				var th = new Thread(()=>
				{
					// Stores DateTime.Now with its time of day, which lets CheckVersion show the
					// upgrade prompt on the next load.
					Utils.LastOnlineCheck = DateTime.Now;
					string url;
					float version;
					Utils.NewOnlineVersionExists(out url, out version);
				});
				// A foreground thread keeps the process alive until the online check returns.
				th.IsBackground = false;
				th.Start();
			}
		}
		#endregion //FormClosing gets Handled

		#region ToRegister or Not to Register
		// deadlock ex: VSIP: cancelling or closing the wizardform after choosing to preview instead of add code causes VS hanging
		// conclusion: this method called 1-3 times but too early
		// solution: avoid hanging the VS !!!
		protected override void WndProc(ref Message m)
		{
			// Only a close command from the system menu or title bar button acts here; every other
			// message goes straight to the base handler.
			var msg = (Msg) m.Msg;
			switch (msg)
			{
				case Msg.WM_CREATE:
					break;
				case Msg.WM_ACTIVATE:
					break;
				case Msg.WM_DESTROY:
					break;
				case Msg.WM_CLOSE:
						break;
				case Msg.WM_QUIT:
					break;
				case Msg.WM_NCDESTROY:
					break;
				case Msg.WM_SYSCOMMAND:// the msg received when you click X(to close the Form) button - SC_CLOSE = 61536
					// Only a close aimed at this window marks the close as a cancel, so closing
					// through the X button never generates code.
					if(m.HWnd == Handle && (int)m.WParam == 61536)
						_bUserCancelling = true;
					break;
				case Msg.WM_COMMAND:
					// The control id is read, but no branch acts on it.
					var ctrlId = NativeMethods.GetDlgCtrlID(m.LParam);
					switch (ctrlId)
					{
						case 0:
							// Escape Down handled by ignoring.
							break;
						case (int)ControlsId.ButtonOk:
							//Enter Down handled.
							break;
						case (int)ControlsId.ButtonCancel:// Cancel button Handled
							break;
						default:
							break;
					}
					break;
				default:
					break;
			}
			// The base handler always runs, so default window behaviour is kept.
			base.WndProc(ref m);
		}
		#endregion

		#region IWizardWindow members' implementation
		/// <summary>
		/// FileName - for project file to edit with the resulting code + project properties.
		/// It receives its value in VSDesignPatterns through a method of IWizardWindowService
		/// </summary>
		public string FileName { get; set; }
		/// <summary>
		/// The current language as updated/received from the client (VSDesignPatterns)
		/// </summary>
		public string Language { get; set; }
		/// <summary>
		/// The current VS version as updated/received from the client (VSDesignPatterns)
		/// </summary>
		public string VisualStudioVersion { get; set; }
		/// <summary>
		/// The project properties as updated/received from the client (VSDesignPatterns)
		/// </summary>
		public Dictionary<string, string> ProjectProperties { get; set; }

		/// <summary>
		/// When set, the form closes after a failed page 1 or after the About dialog, and
		/// FormClosing skips generation.
		/// </summary>
		public bool IsRestarting { get; set; }

		/// <summary>
		/// Shows the form without blocking and returns OK at once; the user's outcome is reported
		/// through WizardWindowClosed and the project update instead.
		/// </summary>
		public DialogResult ShowWizardWindow(IWin32Window parent)
		{
			Show(parent);
			return DialogResult.OK;
		}

		/// <summary>
		/// These properties expose the detail controls so the repository can fill them when
		/// DisplayPattern passes this form to it.
		/// </summary>
		public PictureBox Diagram { get { return _pictureBox; } }
		public RichTextBox RTBDescription { get { return _richTextBoxDescription; } }
		public WebBrowser WBDescription { get { return _webBrowserDescription; } }
		public LinkLabel OnlineResources { get { return _linkLabelOnlineResources; } }

		/// <summary>
		/// Also returned by GetService when IPackageInstall is requested.
		/// </summary>
		public IWin32Window VSWindow { get; set; }
		#endregion 

		#region IServiceProvider
		/// <summary>
		/// Raised from WizardForm_FormClosed.
		/// </summary>
		public event WizardWindowClosedDelegate WizardWindowClosed;

		/// <summary>
		/// Exposes a resource (i.e. ILanguageProvider, IProjectInfo)
		/// to IServiceProvider clients (i.e. TemplatePatterns)
		/// </summary>
		/// <param name="serviceType">exposed resource to look for</param>
		/// <returns>exposed service</returns>
		public object GetService(Type serviceType)
		{
			// Answers requests for this form, the provider list, the host window and the project
			// info before asking any provider.
			if (serviceType == typeof(IWizardWindow) ||
				serviceType == typeof(IServiceProvider))
				return this;
			if (serviceType == typeof(IEnumerable<ILanguageProvider>) && _langProviders != null)
				return _langProviders;
			// The host window object is returned as it is.
			if (serviceType == typeof(IPackageInstall))
				return VSWindow;
			if (serviceType == typeof(IProjectInfo) && _projectInfo != null)
				return _projectInfo;

			object result = null;
			// Before the first load completes, the first provider answers. Afterwards the selected
			// pattern answers, and there is no answer without a selection.
			if (serviceType == typeof (ILanguageProvider) || serviceType == typeof (ILanguageProviderMetaData))
			{
				if (_bformLoaded)
				{
					if (_wizardPages.SelectedPattern == null)
						return null;
					result = _wizardPages.SelectedPattern.GetService(serviceType);
				}
				else
					result = _langProviders == null || _langProviders.FirstOrDefault() == null?
						null:
						_langProviders.FirstOrDefault().GetService(serviceType);
			}
			if (result != null)
				return result;

			// The page container is handed out only when no provider has answered.
			if (serviceType == typeof(ITabWizard))
				return _wizardPages;

			// Falls back to the Form's own service lookup through its site.
			if (result == null)
				result = base.GetService(serviceType);

			return result;
		}
		#endregion

		#region Filters stuff
		/// <summary>
		/// Shared by all five filter combos. It rebuilds the grid from the full template list each
		/// time, and all filters apply together: Category "Creational" plus Culture "eng" keeps
		/// only templates matching both.
		/// </summary>
		private void FilterComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// check if the called control is one of the desired one's
			var cbx = sender as ComboBox;
			if (cbx == null) return;
			var selVal = cbx.SelectedValue as string;

			// update the columns' visibility
			if(_bformLoaded && cbx.Tag != null)
			{
				// Column visibility is updated only after loading and only for a combo already
				// linked to a column.
				var columns = WizardUtils.Columns;
				var colName = (cbx.Tag as DataGridViewColumn).Name;
				// The linked column's name must parse as a ColumnsEnum value, ignoring case.
				var colId = (ColumnsEnum)Enum.Parse(typeof(ColumnsEnum), colName, true);
				SetColumn(columns, colId, cbx, _dataGridViewPatterns);
			}
			// get the list to filter
			IEnumerable<ITemplatePattern> lst = _wizardPages.Templates;
			if (lst == null) return;

			// MUST Filter the AddPatternAttribute::MinVSVersion !!!
			selVal = _comboBoxMinVSVersion.SelectedValue as string;
			// Keeps templates whose minimum version is at least the chosen one; choosing "10"
			// keeps 10 and 11 and drops 9.
			if (!string.IsNullOrEmpty(selVal) && selVal != "Any")
				lst = lst.Where(t => t.MinVSVersion >= Convert.ToSingle(selVal)).ToArray();
			selVal = _comboBoxCompilerSyntax.SelectedValue as string;
			// Text filters compare without regard to case.
			if (!string.IsNullOrEmpty(selVal) && selVal != "Any")
				lst = lst.Where(t => string.Compare(t.CompilerSyntax, selVal, true) == 0).ToArray();

			selVal = _comboBoxProgrammingStyle.SelectedValue as string;
			if (!string.IsNullOrEmpty(selVal) && selVal != "Any")
				lst = lst.Where(t => string.Compare(t.ProgrammingStyle, selVal, true) == 0).ToArray();

			selVal = _comboBoxCategory.SelectedValue as string;
			if (!string.IsNullOrEmpty(selVal) && selVal != "Any")
				lst = lst.Where(t => string.Compare(t.Category, selVal, true) == 0).ToArray();

			selVal = _comboBoxCulture.SelectedValue as string;
			if (!string.IsNullOrEmpty(selVal) && selVal != "Any")
				lst = lst.Where(t => string.Compare(t.Culture, selVal, true) == 0).ToArray();

			// update the displayed items
			_dataGridViewPatterns.DataSource = new SortableBindingList<ITemplatePattern>(lst);
			// Rebinding the grid needs the columns set up again.
			ShowColumns(); // Mono's grid regenerates its columns for a new DataSource
		}
		#endregion //Filters stuff

		#region Dynamic Loading of description & picture
		/// <summary>
		/// Opens the address stored in the first link's data with the shell.
		/// </summary>
		private void _linkLabelOnlineResources_Click(object sender, EventArgs e)
		{
			var p = new Process();
			// Nothing happens until DisplayPattern has added a link.
			if (_linkLabelOnlineResources.Links.Count == 0 || _linkLabelOnlineResources.Links[0].LinkData == null)
				return;
			p.StartInfo.FileName = _linkLabelOnlineResources.Links[0].LinkData.ToString();
			p.Start();
		}
		/// <summary>
		/// Shows the pattern of the entered row. A non-list data source or a negative row index
		/// clears the selection instead.
		/// </summary>
		private void _dataGridViewPatterns_RowEnter(object sender, DataGridViewCellEventArgs e)
		{
			var dgv = sender as DataGridView;
			if (dgv == null) return;
			// the datasource has to be an array of TemplatePattern
			if (!(dgv.DataSource is IList<ITemplatePattern>) ||
				e.RowIndex < 0)
			{
				_wizardPages.SelectedPattern = null;
				return;
			}
			try
			{
				// this is the TemplatePattern to paint for
				var itp = dgv.Rows[e.RowIndex].DataBoundItem as ITemplatePattern;
				// Display errors go to the status bar, and the row change still takes effect.
				DisplayPattern(itp);
			}
			catch (Exception ex)
			{
				_toolStripStatusLabel.Text = ex.Message;
			}
		}

		/// <summary>
		/// Makes itp the selected pattern, then refreshes the description, the diagram and the
		/// online link only when the pattern differs from the last one shown.
		/// </summary>
		private void DisplayPattern(ITemplatePattern itp)
		{
			_wizardPages.SelectedPattern = itp;
			if (itp == null || _lastPatternSelected == itp)	// for mouse movement in DataGrid that does not change the template (i.e. this method is called NOT from _dataGridViewPatterns_RowEnter)
				return;
			_lastPatternSelected = itp;
			// Any newly shown pattern enables Next; page validation can disable it again later.
			_buttonNext.Enabled = true;
			/* _wizardPages.SelectedPattern affects the result of:
			 * _wizardPages.SelectedTab which is the one that affect the buttonNext enability - but resides in the project property
			 * !!! inconsistent editing of project properties from the IPageSetup pages
			 */
			var repository = itp.GetAsService<IRepository>();
			//updates the rich _richTextBoxDescription
			repository.UpdateDescription(itp, this);

			if (itp.Picture == null)
			{
				// A pattern without a picture clears the diagram and names the pattern in the
				// status bar.
				_toolStripStatusLabel.Text = "Missing picture for " + itp.PatternName;
				Diagram.Tag = null;
				_pictureBox.Image = null;
			}
			else
				repository.UpdatePicture(itp, this);

			if (_linkLabelOnlineResources.Visible)
			{
				_linkLabelOnlineResources.Links.Clear();
				// Shows at most the first 50 characters of the address after the
				// "OnlineResources:" prefix.
				var str = "OnlineResources:" + _wizardPages.SelectedPattern.OnlineResources.Substring(0, Math.Min(50, _wizardPages.SelectedPattern.OnlineResources.Length));
				_linkLabelOnlineResources.Text = str;
				// underline only part of it
				_linkLabelOnlineResources.Links.Add("OnlineResources:".Length, str.Length, "\"" + _wizardPages.SelectedPattern.OnlineResources + "\"");
			}
		}

		/// <summary>
		/// Reacts to every rebinding of the pattern grid: an empty or null list clears the detail
		/// views, disposes the images and drops the selection.
		/// </summary>
		private void _dataGridViewPatterns_DataSourceChanged(object sender, EventArgs e)
		{
			var lst = (sender as DataGridView).DataSource as IList<ITemplatePattern>;
			if (lst == null || lst.Count == 0)
			{
				_buttonNext.Enabled = false;
				_richTextBoxDescription.Clear();
				_linkLabelOnlineResources.Links.Clear();
				_linkLabelOnlineResources.Text = "";
				Application.DoEvents();
				// Images are disposed before the references are dropped so their resources are
				// released at once.
				if (_pictureBox.Image != null)
					_pictureBox.Image.Dispose();
				_pictureBox.Image = null;
				Application.DoEvents();
				if (_pictureBox.InitialImage != null)
					_pictureBox.InitialImage.Dispose();
				_pictureBox.InitialImage = null;
				_pictureBox.Update();
				Application.DoEvents();
				_pictureBox.Refresh();
				// No pattern stays selected while the grid is empty, so later pages see a null
				// selection.
				_wizardPages.SelectedPattern = null;
				_toolStripStatusLabel.Text = "You have filtered out all patterns. Please change some filters or add other providers.";
				return;
			}
			_buttonNext.Enabled = true;

			// The pattern count is shown only after the first load, so it does not overwrite the
			// load status.
			if(_bformLoaded)
				_toolStripStatusLabel.Text = string.Format("There are {0} design patterns to choose from", lst.Count);
		}
		// workaround: updates the selectet template's properties
		private void _dataGridViewParams_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// the cast to the bound data allows setting the value
			var dgv = sender as DataGridView;
			(dgv.Rows[e.RowIndex].DataBoundItem as ITemplateArgument).Value = dgv.Rows[e.RowIndex].Cells["Value"].FormattedValue.ToString();
		}
		#endregion //Dynamic Loading of description & picture

		#region PreFormatted display
		/// <summary>
		/// Opens configuration page 1. A confirmed dialog without provider changes only refreshes
		/// the columns. A provider change, confirmed or not, clears the grid and detail views and
		/// reloads the form.
		/// </summary>
		private void _buttonConfig_Click(object sender, EventArgs e)
		{
			var dlgConfig = new ConfigForm(1);
			try
			{
				if (dlgConfig.ShowDialog(this) == DialogResult.OK)
				{
					if (!dlgConfig._providersChanged)
						ShowColumns();
				}
				if (dlgConfig._providersChanged)
				{
					// Clearing DataSource raises DataSourceChanged, which runs the empty-list
					// clean-up.
					_dataGridViewPatterns.DataSource = null;
					_richTextBoxDescription.Clear();
					if (_pictureBox != null && _pictureBox.Image != null)
						_pictureBox.Image.Dispose();
					_pictureBox.Image = null;
					_pictureBox.Refresh(); // due to Image = null setting
					_webBrowserDescription.Visible = false;
					// The ConfigForm is passed as the sender to mark this call as a reload.
					WizardForm_Load(dlgConfig, null);
				}
			}
			catch (Exception ex)
			{
				// Errors are logged, and the dialog is still disposed below.
				Logging.Instance.Log((int)LogOption.ERROR, "Exception thrown in _buttonConfig_Click: {0}", ex.Message);
			}
			dlgConfig.Dispose();
		}
		#endregion

		#region ColumnHeader stuff
		/// <summary>
		/// Prepares the shared grid menu for a right click. Items are used by index: 0 filter by
		/// cell, 1 hide column, 2 remove filters or show all columns, 3 about provider, 4 filter
		/// panel. The menu's Tag holds the hit info for cells and empty space, and the column for
		/// headers.
		/// </summary>
		private void _dataGridViewPatterns_MouseUp(object sender, MouseEventArgs e)
		{
			var dgv = sender as DataGridView;
			if (dgv != null && e.Button == MouseButtons.Right)
			{
				var info = dgv.HitTest(e.X, e.Y);
				switch (info.Type)
				{
					case DataGridViewHitTestType.Cell:
						_contextMenuStrip.Tag = info;
						_contextMenuStrip.Items[0].Visible = true;
						// Gives, for example, "Filter Category to 'Creational'".
						_contextMenuStrip.Items[0].Text = string.Format("Filter {0} to '{1}'",
																		dgv.Columns[info.ColumnIndex].Name,
																		dgv.Rows[info.RowIndex].Cells[info.ColumnIndex].Value);
						// Filtering is offered only for columns linked to a filter combo.
						_contextMenuStrip.Items[0].Enabled = (_dataGridViewPatterns.Columns[info.ColumnIndex].Tag != null);

						_contextMenuStrip.Items[1].Text = string.Empty;
						_contextMenuStrip.Items[1].Visible = false;

						_contextMenuStrip.Items[2].Text = "Remove all Filters";

						_contextMenuStrip.Items[3].Visible = true;

						_contextMenuStrip.Show(dgv, new Point(e.X, e.Y));
						break;
					case DataGridViewHitTestType.ColumnHeader:
						// allow restoring
						_contextMenuStrip.Tag = dgv.Columns[info.ColumnIndex];
						_contextMenuStrip.Items[0].Text = string.Empty;
						_contextMenuStrip.Items[0].Visible = false;
						_contextMenuStrip.Items[1].Visible = true;
						_contextMenuStrip.Items[1].Text = string.Format("Hide Column '{0}'", dgv.Columns[info.ColumnIndex].Name);
						// PatternName can never be hidden.
						_contextMenuStrip.Items[1].Enabled = string.Compare(dgv.Columns[info.ColumnIndex].Name, "PatternName", true) != 0;
						_contextMenuStrip.Items[2].Text = "Show all Columns";
						_contextMenuStrip.Items[3].Visible = false;
						_contextMenuStrip.Show(dgv, new Point(e.X, e.Y));
						break;
					case DataGridViewHitTestType.None:
						_contextMenuStrip.Tag = info;
						_contextMenuStrip.Items[0].Visible = false;
						_contextMenuStrip.Items[0].Text = string.Empty;
						_contextMenuStrip.Items[1].Text = string.Empty;
						_contextMenuStrip.Items[1].Visible = false;
						_contextMenuStrip.Items[2].Text = "Remove all Filters";
						_contextMenuStrip.Items[3].Visible = false;
						_contextMenuStrip.Show(dgv, new Point(e.X, e.Y));
						break;
					default:
						// Any other hit area only reports its type in a message box.
						MessageBox.Show(this, string.Format("Type {0}", info.Type));
						break;
				}
			}
		}

		// hide a column or all filters or all columns
		private void _contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Runs the chosen grid menu item. Each branch reads the item's Owner.Tag to know what
			// was clicked.
			if(e.ClickedItem == _contextMenuStrip.Items[0] ) // Filter columncheckbox w/ the property the user interacted with
			{
				var info = e.ClickedItem.Owner.Tag as DataGridView.HitTestInfo;
				var col = _dataGridViewPatterns.Columns[info.ColumnIndex];
				// The filtered column is hidden because every remaining row shares the chosen
				// value.
				col.Visible = false; // reset grids' visualization

				// Selecting the cell value in the linked combo runs the filter handler, which
				// narrows the grid.
				var cbx = col.Tag as ComboBox;
				if (cbx != null)
					cbx.SelectedItem = _dataGridViewPatterns.Rows[info.RowIndex].Cells[info.ColumnIndex].Value;
			}
			if (e.ClickedItem == _contextMenuStrip.Items[1]) // Hide Column 'ColumnName'
			{
				// A header click stored the column itself in the menu's Tag.
				var col = e.ClickedItem.Owner.Tag as DataGridViewColumn;
				col.Visible = false; // reset grids' visualization
				var cbx = col.Tag as ComboBox;
				if (cbx != null)
				{
					cbx.SelectedItem = "Any";
					// Hiding a filter column also drops its filter and disables its combo.
					cbx.Enabled = false;
				}

				var c = (ColumnsEnum)Enum.Parse(typeof (ColumnsEnum), col.Name, true);
				// XOR flips the column's bit; a visible column has it set, so this clears it and
				// the choice is saved.
				WizardUtils.Columns ^= c;
			}
			if (e.ClickedItem == _contextMenuStrip.Items[2])
			{
				// A column in Tag means a header click, so all columns are shown; hit info means a
				// cell or empty space, so all filters are reset.
				if (!(e.ClickedItem.Owner.Tag is DataGridView.HitTestInfo))
				{
					// Show all Columns
					WizardUtils.Columns = Utils.GetAllEnumValues<ColumnsEnum>().Aggregate((acc, loc) => loc | acc);
				}
				else
				{
					// Remove all Filters
					for (var i = 0; i < _dataGridViewPatterns.Columns.Count; i++)
					{
						// Only columns linked to a combo carry a filter to reset.
						var cbx = _dataGridViewPatterns.Columns[i].Tag as ComboBox;
						if (cbx != null)
						{
							cbx.SelectedItem = "Any";
							cbx.Enabled = true;
						}
					}
				}
				// Rebuilds column visibility after either change.
				ShowColumns();
			}
			if (e.ClickedItem == _contextMenuStrip.Items[3])
			{
				var info = e.ClickedItem.Owner.Tag as DataGridView.HitTestInfo;
				// The menu is closed and repainted before the provider's About dialog opens.
				_contextMenuStrip.Close();
				Application.DoEvents();
				if (info != null)
				{
					// Uses the selected pattern's provider.
					var lp = _wizardPages.SelectedPattern.GetAsService<ILanguageProvider>();
					if(lp != null)
						lp.AboutLP(this);
				}
			}


			if (e.ClickedItem == _contextMenuStrip.Items[4])
			{
				// The preference stores the state after the toggle: a collapsed panel is about to
				// be shown.
				WizardUtils.ShowFiltersPanel = _splitContainerVertical.Panel1Collapsed;
				_splitContainerVertical.Panel1Collapsed = !_splitContainerVertical.Panel1Collapsed;
				_contextMenuStrip.Close();
				_buttonFiltersPanel.Text = _splitContainerVertical.Panel1Collapsed ? "Show Filters" : "Hide Filters";
				Application.DoEvents();
			}
		}
		#endregion

		#region ClickOnMenu
		/// <summary>
		/// Uses the about window from MEFController when one is set, otherwise a new FormAbout.
		/// </summary>
		private void _buttonAbout_Click(object sender, EventArgs e)
		{
			(MEFController.Instance.AboutWnd ?? new FormAbout()).ShowDialog(this);
			// A restart requested while the dialog was open closes the wizard.
			if (IsRestarting) Close();
		}
		#endregion

		#region Update Display according to Formatting preferences
		// work_ folrmatting utility: controlling visibility
		private void _webBrowserDescription_VisibleChanged(object sender, EventArgs e)
		{
			// Keeps exactly one description view visible, but only while the description tab is
			// showing. The handler for the other view sets this one to the value it already has,
			// so the pair stops after one bounce.
			if(_tabControlTemplateDetail.Visible && _tabControlTemplateDetail.SelectedTab ==_tabPageDescription)
				_richTextBoxDescription.Visible = !_webBrowserDescription.Visible;
		}

		private void _richTextBoxDescription_VisibleChanged(object sender, EventArgs e)
		{
			if (_tabControlTemplateDetail.Visible && _tabControlTemplateDetail.SelectedTab == _tabPageDescription)
			  _webBrowserDescription.Visible = !_richTextBoxDescription.Visible;
		}
		#endregion

		#region overrides
		// for any non mandatory disposables
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer components, then every provider that implements IDisposable,
			// because the form created the providers.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if(_langProviders != null)
				foreach (var langProvider in _langProviders)
				{
					var disposable = langProvider as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
			// The base Form disposal runs last, after the providers.
			base.Dispose(disposing);
		}
		#endregion // overrides

		public void LoadImageFromStream(Stream strp)
		{
		  // The new image is assigned before the old one is disposed, so the picture box never
		  // holds a disposed image. GDI+ needs the stream to stay open for as long as the image is
		  // used.
		  var previous = _pictureBox.Image;
		  _pictureBox.Image = Image.FromStream(strp);
		  if (previous != null)
		    previous.Dispose();
		}

		#region Hightlights searching-by letter
		// highlight the row that starts with the letter typed
		private void _dataGridViewPatterns_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Only visible cells are formatted, and each bound pattern formats its own cells.
			var dgv = sender as DataGridView;
			if (dgv != null && dgv.Columns[e.ColumnIndex].Visible)
			{
				// we can set formating here
				var tempPattern = dgv.Rows[e.RowIndex].DataBoundItem as ITemplatePattern; // the decorated pattern !
				tempPattern.UIFormatTemplatePattern(e);
			}
		}

		/// <summary>
		/// Moves to the first row, in the current display order, whose PatternName starts with the
		/// typed letter, ignoring case. Typing "s" jumps to the first name starting with S; if no
		/// name matches, the selection stays.
		/// </summary>
		private void _dataGridViewPatterns_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (char.IsLetter(e.KeyChar))
			{
				var key = char.ToUpper(e.KeyChar);
				// i counts rows in step with the sequence of first letters, so it gives the row
				// index of the match.
				var i = 0;
				foreach (var c in _dataGridViewPatterns.Rows.OfType<DataGridViewRow>().Select(dgvr => dgvr.Cells["PatternName"].Value.ToString()[0]))
				{
					if (key == char.ToUpper(c))
					{
						_dataGridViewPatterns.CurrentCell = _dataGridViewPatterns.Rows[i].Cells[0];
						break;
					}
					++i;
				}
			}
		}
		#endregion

		private void _contextMenuStrip_Opening(object sender, CancelEventArgs e)
		{
			// The filter panel item's text follows the panel's current state each time the menu
			// opens.
			hideShowFilters.Text = _splitContainerVertical.Panel1Collapsed ? "Show Filters' Panel" : "Hide Filters' Panel";
		}

		private void _buttonFiltersPanel_Click(object sender, EventArgs e)
		{
			// Performs the same toggle and saved preference as menu item 4.
			WizardUtils.ShowFiltersPanel = _splitContainerVertical.Panel1Collapsed;
			_splitContainerVertical.Panel1Collapsed = !_splitContainerVertical.Panel1Collapsed;
			_buttonFiltersPanel.Text = _splitContainerVertical.Panel1Collapsed ? "Show Filters" : "Hide Filters";
		}

		#region Notification behavior
		// it's available online
		private void _notifyIcon_BalloonTipClicked(object sender, EventArgs e)
		{
			// Checks online again, opens the reported address or a built-in fallback, and stores
			// the found version using the invariant culture.
			Utils.LastOnlineCheck = DateTime.Today;
			string url;
			float version;
			if (Utils.NewOnlineVersionExists(out url, out version))
			{
				Process.Start(string.IsNullOrEmpty(url) ? "http://wizard-updates.example/" : url);
				Utils.LastOnlineVer = version.ToString(CultureInfo.InvariantCulture);
			}

			// set the current version too fresh
			Utils.LastOnlineCheck = Utils.LastOnlineCheck.Date;
			// Hides the tray icon once the notice has been handled.
			_notifyIcon.Visible = false;
		}

		private void _contextMenuStripNotify_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// The menu's download item runs the same check as clicking the balloon.
			if (e.ClickedItem == toolStripMenuItemDownload)
			{
				// force a new update check
				_notifyIcon_BalloonTipClicked(sender, e);
			}
		}
		#endregion //Notification behavior

		/// <summary>
		/// Opens configuration page 4; a confirmed dialog clears the browser's Tag and reloads the
		/// form and filters.
		/// </summary>
		private void _contextMenuStripDescription_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			if (e.ClickedItem == _contextMenuStripDescription.Items[0])
			{
				var dlgConfig = new ConfigForm(4);
				if (dlgConfig.ShowDialog(this) == DialogResult.OK)
				{
					WBDescription.Tag = "";
					WizardForm_Load(dlgConfig, null);
					SetFilters();
				}
				dlgConfig.Dispose();
			}
		}
	}
}
