namespace DesignPatternsWizard
{
	partial class WizardForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
			this._panel = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._buttonPrev = new System.Windows.Forms.Button();
			this._buttonNext = new System.Windows.Forms.Button();
			this._buttonCancel = new System.Windows.Forms.Button();
			this._buttonAbout = new System.Windows.Forms.Button();
			this._buttonConfig = new System.Windows.Forms.Button();
			this._buttonFiltersPanel = new System.Windows.Forms.Button();
			this._statusStrip = new System.Windows.Forms.StatusStrip();
			this._toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemFilter = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemHideCol = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemRestore = new System.Windows.Forms.ToolStripMenuItem();
			this.goToLanguageProviderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.hideShowFilters = new System.Windows.Forms.ToolStripMenuItem();
			this._notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this._contextMenuStripNotify = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemDownload = new System.Windows.Forms.ToolStripMenuItem();
			this._contextMenuStripDescription = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripPreferences = new System.Windows.Forms.ToolStripMenuItem();
			this._wizardPages = new DesignPatternsWizard.TabWizard();
			this._tabPageSelection = new DesignPatternsWizard.PageWizard();
			this._splitContainerHoriz = new System.Windows.Forms.SplitContainer();
			this._splitContainerVertical = new System.Windows.Forms.SplitContainer();
			this._panelnfo = new System.Windows.Forms.Panel();
			this._lblCrtVSVer = new System.Windows.Forms.Label();
			this._labelLang = new System.Windows.Forms.Label();
			this._groupBoxFilters = new System.Windows.Forms.GroupBox();
			this._comboBoxMinVSVersion = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this._comboBoxCulture = new System.Windows.Forms.ComboBox();
			this._comboBoxCompilerSyntax = new System.Windows.Forms.ComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this._comboBoxCategory = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this._comboBoxProgrammingStyle = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this._tabControlTemplateDetail = new System.Windows.Forms.TabControl();
			this._tabPageDescription = new System.Windows.Forms.TabPage();
			this._panelDescription = new System.Windows.Forms.Panel();
			this._webBrowserDescription = new System.Windows.Forms.WebBrowser();
			this._richTextBoxDescription = new System.Windows.Forms.RichTextBox();
			this._linkLabelOnlineResources = new System.Windows.Forms.LinkLabel();
			this._tabPageImage = new System.Windows.Forms.TabPage();
			this._pictureBox = new System.Windows.Forms.PictureBox();
			this._dataGridViewPatterns = new System.Windows.Forms.DataGridView();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.label1 = new System.Windows.Forms.Label();
			this._tabPageEditPattern = new DesignPatternsWizard.PageWizard();
			this._splitContainerEdit = new System.Windows.Forms.SplitContainer();
			this._dataGridViewCustomParams = new System.Windows.Forms.DataGridView();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this._dataGridViewRuntimeParams = new System.Windows.Forms.DataGridView();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label10 = new System.Windows.Forms.Label();
			this._tabPageConfirm = new DesignPatternsWizard.PageWizard();
			this._tabControlFiles = new System.Windows.Forms.TabControl();
			this._panel.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this._statusStrip.SuspendLayout();
			this._contextMenuStrip.SuspendLayout();
			this._contextMenuStripNotify.SuspendLayout();
			this._contextMenuStripDescription.SuspendLayout();
			this._wizardPages.SuspendLayout();
			this._tabPageSelection.SuspendLayout();
			this._splitContainerHoriz.Panel1.SuspendLayout();
			this._splitContainerHoriz.Panel2.SuspendLayout();
			this._splitContainerHoriz.SuspendLayout();
			this._splitContainerVertical.Panel1.SuspendLayout();
			this._splitContainerVertical.Panel2.SuspendLayout();
			this._splitContainerVertical.SuspendLayout();
			this._panelnfo.SuspendLayout();
			this._groupBoxFilters.SuspendLayout();
			this._tabControlTemplateDetail.SuspendLayout();
			this._tabPageDescription.SuspendLayout();
			this._panelDescription.SuspendLayout();
			this._tabPageImage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._dataGridViewPatterns)).BeginInit();
			this._tabPageEditPattern.SuspendLayout();
			this._splitContainerEdit.Panel1.SuspendLayout();
			this._splitContainerEdit.Panel2.SuspendLayout();
			this._splitContainerEdit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._dataGridViewCustomParams)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._dataGridViewRuntimeParams)).BeginInit();
			this.panel3.SuspendLayout();
			this._tabPageConfirm.SuspendLayout();
			this.SuspendLayout();
			// 
			// _panel
			// 
			this._panel.Controls.Add(this.tableLayoutPanel1);
			this._panel.Controls.Add(this._statusStrip);
			this._panel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._panel.Location = new System.Drawing.Point(0, 378);
			this._panel.Name = "_panel";
			this._panel.Size = new System.Drawing.Size(584, 64);
			this._panel.TabIndex = 1;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 6;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.665F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.665F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.665F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.675F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.665F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 16.665F));
			this.tableLayoutPanel1.Controls.Add(this._buttonPrev, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._buttonNext, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this._buttonCancel, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this._buttonAbout, 5, 0);
			this.tableLayoutPanel1.Controls.Add(this._buttonConfig, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this._buttonFiltersPanel, 3, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 13);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(584, 29);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// _buttonPrev
			// 
			this._buttonPrev.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonPrev.Location = new System.Drawing.Point(3, 3);
			this._buttonPrev.Name = "_buttonPrev";
			this._buttonPrev.Size = new System.Drawing.Size(91, 23);
			this._buttonPrev.TabIndex = 0;
			this._buttonPrev.Text = "&Previous";
			this._buttonPrev.UseVisualStyleBackColor = true;
			this._buttonPrev.Click += new System.EventHandler(this._buttonPrev_Click);
			// 
			// _buttonNext
			// 
			this._buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonNext.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._buttonNext.Location = new System.Drawing.Point(100, 3);
			this._buttonNext.Name = "_buttonNext";
			this._buttonNext.Size = new System.Drawing.Size(91, 23);
			this._buttonNext.TabIndex = 0;
			this._buttonNext.Text = "&Next";
			this._buttonNext.UseVisualStyleBackColor = true;
			this._buttonNext.Click += new System.EventHandler(this._buttonNext_Click);
			// 
			// _buttonCancel
			// 
			this._buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonCancel.Location = new System.Drawing.Point(197, 3);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new System.Drawing.Size(91, 23);
			this._buttonCancel.TabIndex = 0;
			this._buttonCancel.Text = "&Cancel";
			this._buttonCancel.UseVisualStyleBackColor = true;
			this._buttonCancel.Click += new System.EventHandler(this._buttonCancel_Click);
			// 
			// _buttonAbout
			// 
			this._buttonAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonAbout.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonAbout.Location = new System.Drawing.Point(488, 3);
			this._buttonAbout.Name = "_buttonAbout";
			this._buttonAbout.Size = new System.Drawing.Size(93, 23);
			this._buttonAbout.TabIndex = 0;
			this._buttonAbout.Text = "&About";
			this._buttonAbout.UseVisualStyleBackColor = true;
			this._buttonAbout.Click += new System.EventHandler(this._buttonAbout_Click);
			// 
			// _buttonConfig
			// 
			this._buttonConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonConfig.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonConfig.Location = new System.Drawing.Point(391, 3);
			this._buttonConfig.Name = "_buttonConfig";
			this._buttonConfig.Size = new System.Drawing.Size(91, 23);
			this._buttonConfig.TabIndex = 0;
			this._buttonConfig.Text = "Confi&guration";
			this._buttonConfig.UseVisualStyleBackColor = true;
			this._buttonConfig.Click += new System.EventHandler(this._buttonConfig_Click);
			// 
			// _buttonFiltersPanel
			// 
			this._buttonFiltersPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._buttonFiltersPanel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonFiltersPanel.Location = new System.Drawing.Point(294, 3);
			this._buttonFiltersPanel.Name = "_buttonFiltersPanel";
			this._buttonFiltersPanel.Size = new System.Drawing.Size(91, 23);
			this._buttonFiltersPanel.TabIndex = 0;
			this._buttonFiltersPanel.Text = "Show &Filters";
			this._buttonFiltersPanel.UseVisualStyleBackColor = true;
			this._buttonFiltersPanel.Click += new System.EventHandler(this._buttonFiltersPanel_Click);
			// 
			// _statusStrip
			// 
			this._statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripStatusLabel});
			this._statusStrip.Location = new System.Drawing.Point(0, 42);
			this._statusStrip.Name = "_statusStrip";
			this._statusStrip.Size = new System.Drawing.Size(584, 22);
			this._statusStrip.TabIndex = 1;
			this._statusStrip.Text = "statusStrip1";
			// 
			// _toolStripStatusLabel
			// 
			this._toolStripStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this._toolStripStatusLabel.Name = "_toolStripStatusLabel";
			this._toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
			// 
			// _contextMenuStrip
			// 
			this._contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemFilter,
            this.toolStripMenuItemHideCol,
            this.toolStripMenuItemRestore,
            this.goToLanguageProviderToolStripMenuItem,
            this.hideShowFilters});
			this._contextMenuStrip.Name = "_contextMenuStrip";
			this._contextMenuStrip.Size = new System.Drawing.Size(210, 114);
			this._contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this._contextMenuStrip_ItemClicked);
			this._contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this._contextMenuStrip_Opening);
			// 
			// toolStripMenuItemFilter
			// 
			this.toolStripMenuItemFilter.Name = "toolStripMenuItemFilter";
			this.toolStripMenuItemFilter.Size = new System.Drawing.Size(209, 22);
			this.toolStripMenuItemFilter.Text = "Filter";
			// 
			// toolStripMenuItemHideCol
			// 
			this.toolStripMenuItemHideCol.Name = "toolStripMenuItemHideCol";
			this.toolStripMenuItemHideCol.Size = new System.Drawing.Size(209, 22);
			this.toolStripMenuItemHideCol.Text = "Hide ";
			// 
			// toolStripMenuItemRestore
			// 
			this.toolStripMenuItemRestore.Name = "toolStripMenuItemRestore";
			this.toolStripMenuItemRestore.Size = new System.Drawing.Size(209, 22);
			this.toolStripMenuItemRestore.Text = "Remove all Filters";
			// 
			// goToLanguageProviderToolStripMenuItem
			// 
			this.goToLanguageProviderToolStripMenuItem.Name = "goToLanguageProviderToolStripMenuItem";
			this.goToLanguageProviderToolStripMenuItem.Size = new System.Drawing.Size(209, 22);
			this.goToLanguageProviderToolStripMenuItem.Text = "About Language Provider";
			// 
			// hideShowFilters
			// 
			this.hideShowFilters.Name = "hideShowFilters";
			this.hideShowFilters.Size = new System.Drawing.Size(209, 22);
			this.hideShowFilters.Text = "HideShowFilters";
			// 
			// _notifyIcon
			// 
			this._notifyIcon.ContextMenuStrip = this._contextMenuStripNotify;
			this._notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("_notifyIcon.Icon")));
			this._notifyIcon.Text = "A new version is available";
			this._notifyIcon.BalloonTipClicked += new System.EventHandler(this._notifyIcon_BalloonTipClicked);
			// 
			// _contextMenuStripNotify
			// 
			this._contextMenuStripNotify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDownload});
			this._contextMenuStripNotify.Name = "_contextMenuStripNotify";
			this._contextMenuStripNotify.Size = new System.Drawing.Size(201, 26);
			this._contextMenuStripNotify.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this._contextMenuStripNotify_ItemClicked);
			// 
			// toolStripMenuItemDownload
			// 
			this.toolStripMenuItemDownload.Name = "toolStripMenuItemDownload";
			this.toolStripMenuItemDownload.Size = new System.Drawing.Size(200, 22);
			this.toolStripMenuItemDownload.Text = "&Get latest online version";
			// 
			// _contextMenuStripDescription
			// 
			this._contextMenuStripDescription.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPreferences});
			this._contextMenuStripDescription.Name = "_contextMenuStripDescription";
			this._contextMenuStripDescription.Size = new System.Drawing.Size(136, 26);
			this._contextMenuStripDescription.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this._contextMenuStripDescription_ItemClicked);
			// 
			// toolStripPreferences
			// 
			this.toolStripPreferences.Name = "toolStripPreferences";
			this.toolStripPreferences.Size = new System.Drawing.Size(135, 22);
			this.toolStripPreferences.Text = "&Preferences";
			// 
			// _wizardPages
			// 
			this._wizardPages.Controls.Add(this._tabPageSelection);
			this._wizardPages.Controls.Add(this._tabPageEditPattern);
			this._wizardPages.Controls.Add(this._tabPageConfirm);
			this._wizardPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this._wizardPages.Location = new System.Drawing.Point(0, 0);
			this._wizardPages.Name = "_wizardPages";
			this._wizardPages.SelectedIndex = 0;
			this._wizardPages.SelectedPattern = null;
			this._wizardPages.Size = new System.Drawing.Size(584, 378);
			this._wizardPages.TabIndex = 1;
			this._wizardPages.TabStop = false;
			this._wizardPages.Templates = null;
			this._wizardPages.SelectedIndexChanged += new System.EventHandler(this._wizardPages_SelectedIndexChanged);
			// 
			// _tabPageSelection
			// 
			this._tabPageSelection.Controls.Add(this._splitContainerHoriz);
			this._tabPageSelection.Controls.Add(this.linkLabel1);
			this._tabPageSelection.Controls.Add(this.label1);
			this._tabPageSelection.Location = new System.Drawing.Point(4, 22);
			this._tabPageSelection.Name = "_tabPageSelection";
			this._tabPageSelection.Padding = new System.Windows.Forms.Padding(3);
			this._tabPageSelection.Size = new System.Drawing.Size(576, 352);
			this._tabPageSelection.TabIndex = 0;
			this._tabPageSelection.Text = "Select Pattern";
			this._tabPageSelection.UseVisualStyleBackColor = true;
			// 
			// _splitContainerHoriz
			// 
			this._splitContainerHoriz.Dock = System.Windows.Forms.DockStyle.Fill;
			this._splitContainerHoriz.Location = new System.Drawing.Point(3, 3);
			this._splitContainerHoriz.Name = "_splitContainerHoriz";
			this._splitContainerHoriz.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// _splitContainerHoriz.Panel1
			// 
			this._splitContainerHoriz.Panel1.Controls.Add(this._splitContainerVertical);
			this._splitContainerHoriz.Panel1MinSize = 171;
			// 
			// _splitContainerHoriz.Panel2
			// 
			this._splitContainerHoriz.Panel2.Controls.Add(this._dataGridViewPatterns);
			this._splitContainerHoriz.Size = new System.Drawing.Size(570, 346);
			this._splitContainerHoriz.SplitterDistance = 221;
			this._splitContainerHoriz.TabIndex = 2;
			// 
			// _splitContainerVertical
			// 
			this._splitContainerVertical.Dock = System.Windows.Forms.DockStyle.Fill;
			this._splitContainerVertical.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this._splitContainerVertical.Location = new System.Drawing.Point(0, 0);
			this._splitContainerVertical.Name = "_splitContainerVertical";
			// 
			// _splitContainerVertical.Panel1
			// 
			this._splitContainerVertical.Panel1.Controls.Add(this._panelnfo);
			this._splitContainerVertical.Panel1.Controls.Add(this._groupBoxFilters);
			// 
			// _splitContainerVertical.Panel2
			// 
			this._splitContainerVertical.Panel2.Controls.Add(this._tabControlTemplateDetail);
			this._splitContainerVertical.Size = new System.Drawing.Size(570, 221);
			this._splitContainerVertical.SplitterDistance = 193;
			this._splitContainerVertical.TabIndex = 0;
			// 
			// _panelnfo
			// 
			this._panelnfo.AutoSize = true;
			this._panelnfo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this._panelnfo.Controls.Add(this._lblCrtVSVer);
			this._panelnfo.Controls.Add(this._labelLang);
			this._panelnfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panelnfo.Location = new System.Drawing.Point(0, 0);
			this._panelnfo.Name = "_panelnfo";
			this._panelnfo.Size = new System.Drawing.Size(193, 50);
			this._panelnfo.TabIndex = 5;
			// 
			// _lblCrtVSVer
			// 
			this._lblCrtVSVer.AutoSize = true;
			this._lblCrtVSVer.Location = new System.Drawing.Point(3, 4);
			this._lblCrtVSVer.Name = "_lblCrtVSVer";
			this._lblCrtVSVer.Size = new System.Drawing.Size(130, 13);
			this._lblCrtVSVer.TabIndex = 3;
			this._lblCrtVSVer.Text = "The Current VS version is ";
			// 
			// _labelLang
			// 
			this._labelLang.AutoSize = true;
			this._labelLang.Location = new System.Drawing.Point(3, 28);
			this._labelLang.Name = "_labelLang";
			this._labelLang.Size = new System.Drawing.Size(111, 13);
			this._labelLang.TabIndex = 3;
			this._labelLang.Text = "The local language is ";
			// 
			// _groupBoxFilters
			// 
			this._groupBoxFilters.Controls.Add(this._comboBoxMinVSVersion);
			this._groupBoxFilters.Controls.Add(this.label5);
			this._groupBoxFilters.Controls.Add(this.label6);
			this._groupBoxFilters.Controls.Add(this._comboBoxCulture);
			this._groupBoxFilters.Controls.Add(this._comboBoxCompilerSyntax);
			this._groupBoxFilters.Controls.Add(this.label9);
			this._groupBoxFilters.Controls.Add(this._comboBoxCategory);
			this._groupBoxFilters.Controls.Add(this.label7);
			this._groupBoxFilters.Controls.Add(this._comboBoxProgrammingStyle);
			this._groupBoxFilters.Controls.Add(this.label8);
			this._groupBoxFilters.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._groupBoxFilters.Location = new System.Drawing.Point(0, 50);
			this._groupBoxFilters.Name = "_groupBoxFilters";
			this._groupBoxFilters.Size = new System.Drawing.Size(193, 171);
			this._groupBoxFilters.TabIndex = 4;
			this._groupBoxFilters.TabStop = false;
			this._groupBoxFilters.Text = "Filter the Patterns:";
			// 
			// _comboBoxMinVSVersion
			// 
			this._comboBoxMinVSVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboBoxMinVSVersion.FormattingEnabled = true;
			this._comboBoxMinVSVersion.Location = new System.Drawing.Point(92, 19);
			this._comboBoxMinVSVersion.Name = "_comboBoxMinVSVersion";
			this._comboBoxMinVSVersion.Size = new System.Drawing.Size(98, 21);
			this._comboBoxMinVSVersion.TabIndex = 2;
			this._comboBoxMinVSVersion.SelectedValueChanged += new System.EventHandler(this.FilterComboBox_SelectedValueChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(6, 27);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(76, 13);
			this.label5.TabIndex = 1;
			this.label5.Text = "MinVSVersion:";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(5, 58);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(82, 13);
			this.label6.TabIndex = 1;
			this.label6.Text = "CompilerSyntax:";
			// 
			// _comboBoxCulture
			// 
			this._comboBoxCulture.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboBoxCulture.FormattingEnabled = true;
			this._comboBoxCulture.Location = new System.Drawing.Point(92, 143);
			this._comboBoxCulture.Name = "_comboBoxCulture";
			this._comboBoxCulture.Size = new System.Drawing.Size(98, 21);
			this._comboBoxCulture.TabIndex = 2;
			this._comboBoxCulture.SelectedValueChanged += new System.EventHandler(this.FilterComboBox_SelectedValueChanged);
			// 
			// _comboBoxCompilerSyntax
			// 
			this._comboBoxCompilerSyntax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboBoxCompilerSyntax.FormattingEnabled = true;
			this._comboBoxCompilerSyntax.Location = new System.Drawing.Point(92, 50);
			this._comboBoxCompilerSyntax.Name = "_comboBoxCompilerSyntax";
			this._comboBoxCompilerSyntax.Size = new System.Drawing.Size(98, 21);
			this._comboBoxCompilerSyntax.TabIndex = 2;
			this._comboBoxCompilerSyntax.SelectedValueChanged += new System.EventHandler(this.FilterComboBox_SelectedValueChanged);
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(6, 151);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(43, 13);
			this.label9.TabIndex = 1;
			this.label9.Text = "Culture:";
			// 
			// _comboBoxCategory
			// 
			this._comboBoxCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboBoxCategory.FormattingEnabled = true;
			this._comboBoxCategory.Location = new System.Drawing.Point(92, 112);
			this._comboBoxCategory.Name = "_comboBoxCategory";
			this._comboBoxCategory.Size = new System.Drawing.Size(98, 21);
			this._comboBoxCategory.TabIndex = 2;
			this._comboBoxCategory.SelectedValueChanged += new System.EventHandler(this.FilterComboBox_SelectedValueChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(5, 89);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(58, 13);
			this.label7.TabIndex = 1;
			this.label7.Text = "ProgrStyle:";
			// 
			// _comboBoxProgrammingStyle
			// 
			this._comboBoxProgrammingStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._comboBoxProgrammingStyle.FormattingEnabled = true;
			this._comboBoxProgrammingStyle.Location = new System.Drawing.Point(92, 81);
			this._comboBoxProgrammingStyle.Name = "_comboBoxProgrammingStyle";
			this._comboBoxProgrammingStyle.Size = new System.Drawing.Size(98, 21);
			this._comboBoxProgrammingStyle.TabIndex = 2;
			this._comboBoxProgrammingStyle.SelectedValueChanged += new System.EventHandler(this.FilterComboBox_SelectedValueChanged);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(6, 120);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(52, 13);
			this.label8.TabIndex = 1;
			this.label8.Text = "Category:";
			// 
			// _tabControlTemplateDetail
			// 
			this._tabControlTemplateDetail.Controls.Add(this._tabPageDescription);
			this._tabControlTemplateDetail.Controls.Add(this._tabPageImage);
			this._tabControlTemplateDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tabControlTemplateDetail.Location = new System.Drawing.Point(0, 0);
			this._tabControlTemplateDetail.Name = "_tabControlTemplateDetail";
			this._tabControlTemplateDetail.SelectedIndex = 0;
			this._tabControlTemplateDetail.Size = new System.Drawing.Size(373, 221);
			this._tabControlTemplateDetail.TabIndex = 0;
			// 
			// _tabPageDescription
			// 
			this._tabPageDescription.Controls.Add(this._panelDescription);
			this._tabPageDescription.Controls.Add(this._linkLabelOnlineResources);
			this._tabPageDescription.Location = new System.Drawing.Point(4, 22);
			this._tabPageDescription.Name = "_tabPageDescription";
			this._tabPageDescription.Padding = new System.Windows.Forms.Padding(3);
			this._tabPageDescription.Size = new System.Drawing.Size(365, 195);
			this._tabPageDescription.TabIndex = 0;
			this._tabPageDescription.Text = "Description";
			this._tabPageDescription.UseVisualStyleBackColor = true;
			// 
			// _panelDescription
			// 
			this._panelDescription.Controls.Add(this._webBrowserDescription);
			this._panelDescription.Controls.Add(this._richTextBoxDescription);
			this._panelDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panelDescription.Location = new System.Drawing.Point(3, 3);
			this._panelDescription.Name = "_panelDescription";
			this._panelDescription.Size = new System.Drawing.Size(359, 176);
			this._panelDescription.TabIndex = 2;
			// 
			// _webBrowserDescription
			// 
			this._webBrowserDescription.ContextMenuStrip = this._contextMenuStripDescription;
			this._webBrowserDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this._webBrowserDescription.IsWebBrowserContextMenuEnabled = false;
			this._webBrowserDescription.Location = new System.Drawing.Point(0, 0);
			this._webBrowserDescription.MinimumSize = new System.Drawing.Size(20, 20);
			this._webBrowserDescription.Name = "_webBrowserDescription";
			this._webBrowserDescription.ScriptErrorsSuppressed = true;
			this._webBrowserDescription.Size = new System.Drawing.Size(359, 176);
			this._webBrowserDescription.TabIndex = 2;
			this._webBrowserDescription.Visible = false;
			this._webBrowserDescription.WebBrowserShortcutsEnabled = false;
			this._webBrowserDescription.VisibleChanged += new System.EventHandler(this._webBrowserDescription_VisibleChanged);
			// 
			// _richTextBoxDescription
			// 
			this._richTextBoxDescription.Dock = System.Windows.Forms.DockStyle.Fill;
			this._richTextBoxDescription.Location = new System.Drawing.Point(0, 0);
			this._richTextBoxDescription.Name = "_richTextBoxDescription";
			this._richTextBoxDescription.ReadOnly = true;
			this._richTextBoxDescription.Size = new System.Drawing.Size(359, 176);
			this._richTextBoxDescription.TabIndex = 1;
			this._richTextBoxDescription.Text = "";
			this._richTextBoxDescription.Visible = false;
			this._richTextBoxDescription.VisibleChanged += new System.EventHandler(this._richTextBoxDescription_VisibleChanged);
			// 
			// _linkLabelOnlineResources
			// 
			this._linkLabelOnlineResources.AutoSize = true;
			this._linkLabelOnlineResources.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._linkLabelOnlineResources.Location = new System.Drawing.Point(3, 179);
			this._linkLabelOnlineResources.Name = "_linkLabelOnlineResources";
			this._linkLabelOnlineResources.Size = new System.Drawing.Size(88, 13);
			this._linkLabelOnlineResources.TabIndex = 1;
			this._linkLabelOnlineResources.TabStop = true;
			this._linkLabelOnlineResources.Text = "OnlineResources";
			this._linkLabelOnlineResources.Click += new System.EventHandler(this._linkLabelOnlineResources_Click);
			// 
			// _tabPageImage
			// 
			this._tabPageImage.Controls.Add(this._pictureBox);
			this._tabPageImage.Location = new System.Drawing.Point(4, 22);
			this._tabPageImage.Name = "_tabPageImage";
			this._tabPageImage.Padding = new System.Windows.Forms.Padding(3);
			this._tabPageImage.Size = new System.Drawing.Size(405, 195);
			this._tabPageImage.TabIndex = 1;
			this._tabPageImage.Text = "Class Diagram";
			this._tabPageImage.UseVisualStyleBackColor = true;
			// 
			// _pictureBox
			// 
			this._pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pictureBox.Location = new System.Drawing.Point(3, 3);
			this._pictureBox.Name = "_pictureBox";
			this._pictureBox.Size = new System.Drawing.Size(399, 189);
			this._pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this._pictureBox.TabIndex = 0;
			this._pictureBox.TabStop = false;
			// 
			// _dataGridViewPatterns
			// 
			this._dataGridViewPatterns.AllowUserToAddRows = false;
			this._dataGridViewPatterns.AllowUserToDeleteRows = false;
			this._dataGridViewPatterns.AllowUserToOrderColumns = true;
			this._dataGridViewPatterns.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this._dataGridViewPatterns.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._dataGridViewPatterns.Dock = System.Windows.Forms.DockStyle.Fill;
			this._dataGridViewPatterns.Location = new System.Drawing.Point(0, 0);
			this._dataGridViewPatterns.MultiSelect = false;
			this._dataGridViewPatterns.Name = "_dataGridViewPatterns";
			this._dataGridViewPatterns.ReadOnly = true;
			this._dataGridViewPatterns.RowHeadersVisible = false;
			this._dataGridViewPatterns.RowTemplate.ReadOnly = true;
			this._dataGridViewPatterns.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this._dataGridViewPatterns.Size = new System.Drawing.Size(570, 121);
			this._dataGridViewPatterns.TabIndex = 0;
			this._dataGridViewPatterns.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this._dataGridViewPatterns_RowEnter);
			this._dataGridViewPatterns.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this._dataGridViewPatterns_CellFormatting);
			this._dataGridViewPatterns.MouseUp += new System.Windows.Forms.MouseEventHandler(this._dataGridViewPatterns_MouseUp);
			this._dataGridViewPatterns.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._dataGridViewPatterns_KeyPress);
			this._dataGridViewPatterns.DataSourceChanged += new System.EventHandler(this._dataGridViewPatterns_DataSourceChanged);
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new System.Drawing.Point(53, 144);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(55, 13);
			this.linkLabel1.TabIndex = 1;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "linkLabel1";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 7);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(35, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "label1";
			// 
			// _tabPageEditPattern
			// 
			this._tabPageEditPattern.Controls.Add(this._splitContainerEdit);
			this._tabPageEditPattern.Location = new System.Drawing.Point(4, 22);
			this._tabPageEditPattern.Name = "_tabPageEditPattern";
			this._tabPageEditPattern.Padding = new System.Windows.Forms.Padding(3);
			this._tabPageEditPattern.Size = new System.Drawing.Size(616, 352);
			this._tabPageEditPattern.TabIndex = 1;
			this._tabPageEditPattern.Text = "Edit Pattern Parameters";
			this._tabPageEditPattern.UseVisualStyleBackColor = true;
			// 
			// _splitContainerEdit
			// 
			this._splitContainerEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this._splitContainerEdit.Location = new System.Drawing.Point(3, 3);
			this._splitContainerEdit.Name = "_splitContainerEdit";
			this._splitContainerEdit.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// _splitContainerEdit.Panel1
			// 
			this._splitContainerEdit.Panel1.Controls.Add(this._dataGridViewCustomParams);
			this._splitContainerEdit.Panel1.Controls.Add(this.panel2);
			// 
			// _splitContainerEdit.Panel2
			// 
			this._splitContainerEdit.Panel2.Controls.Add(this._dataGridViewRuntimeParams);
			this._splitContainerEdit.Panel2.Controls.Add(this.panel3);
			this._splitContainerEdit.Size = new System.Drawing.Size(610, 346);
			this._splitContainerEdit.SplitterDistance = 178;
			this._splitContainerEdit.TabIndex = 0;
			// 
			// _dataGridViewCustomParams
			// 
			this._dataGridViewCustomParams.AllowUserToAddRows = false;
			this._dataGridViewCustomParams.AllowUserToDeleteRows = false;
			this._dataGridViewCustomParams.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this._dataGridViewCustomParams.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._dataGridViewCustomParams.Dock = System.Windows.Forms.DockStyle.Fill;
			this._dataGridViewCustomParams.Location = new System.Drawing.Point(0, 25);
			this._dataGridViewCustomParams.Name = "_dataGridViewCustomParams";
			this._dataGridViewCustomParams.Size = new System.Drawing.Size(610, 153);
			this._dataGridViewCustomParams.TabIndex = 2;
			this._dataGridViewCustomParams.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this._dataGridViewParams_CellEndEdit);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label2);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(610, 25);
			this.panel2.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(270, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Please edit the values for the custom parameters below:";
			// 
			// _dataGridViewRuntimeParams
			// 
			this._dataGridViewRuntimeParams.AllowUserToAddRows = false;
			this._dataGridViewRuntimeParams.AllowUserToDeleteRows = false;
			this._dataGridViewRuntimeParams.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this._dataGridViewRuntimeParams.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._dataGridViewRuntimeParams.Dock = System.Windows.Forms.DockStyle.Fill;
			this._dataGridViewRuntimeParams.Location = new System.Drawing.Point(0, 25);
			this._dataGridViewRuntimeParams.Name = "_dataGridViewRuntimeParams";
			this._dataGridViewRuntimeParams.Size = new System.Drawing.Size(610, 139);
			this._dataGridViewRuntimeParams.TabIndex = 3;
			this._dataGridViewRuntimeParams.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this._dataGridViewParams_CellEndEdit);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.label10);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(610, 25);
			this.panel3.TabIndex = 2;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(3, 0);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(105, 13);
			this.label10.TabIndex = 0;
			this.label10.Text = "Runtime Parameters:";
			// 
			// _tabPageConfirm
			// 
			this._tabPageConfirm.Controls.Add(this._tabControlFiles);
			this._tabPageConfirm.Location = new System.Drawing.Point(4, 22);
			this._tabPageConfirm.Name = "_tabPageConfirm";
			this._tabPageConfirm.Size = new System.Drawing.Size(616, 352);
			this._tabPageConfirm.TabIndex = 2;
			this._tabPageConfirm.Text = "Confirm Pattern";
			this._tabPageConfirm.UseVisualStyleBackColor = true;
			// 
			// _tabControlFiles
			// 
			this._tabControlFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tabControlFiles.Location = new System.Drawing.Point(0, 0);
			this._tabControlFiles.Name = "_tabControlFiles";
			this._tabControlFiles.SelectedIndex = 0;
			this._tabControlFiles.Size = new System.Drawing.Size(616, 352);
			this._tabControlFiles.TabIndex = 0;
			// 
			// WizardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 442);
			this.Controls.Add(this._wizardPages);
			this.Controls.Add(this._panel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "WizardForm";
			this.Text = "Design Pattern Wizard";
			this.Load += new System.EventHandler(this.WizardForm_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WizardForm_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardForm_FormClosing);
			this._panel.ResumeLayout(false);
			this._panel.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this._statusStrip.ResumeLayout(false);
			this._statusStrip.PerformLayout();
			this._contextMenuStrip.ResumeLayout(false);
			this._contextMenuStripNotify.ResumeLayout(false);
			this._contextMenuStripDescription.ResumeLayout(false);
			this._wizardPages.ResumeLayout(false);
			this._tabPageSelection.ResumeLayout(false);
			this._tabPageSelection.PerformLayout();
			this._splitContainerHoriz.Panel1.ResumeLayout(false);
			this._splitContainerHoriz.Panel2.ResumeLayout(false);
			this._splitContainerHoriz.ResumeLayout(false);
			this._splitContainerVertical.Panel1.ResumeLayout(false);
			this._splitContainerVertical.Panel1.PerformLayout();
			this._splitContainerVertical.Panel2.ResumeLayout(false);
			this._splitContainerVertical.ResumeLayout(false);
			this._panelnfo.ResumeLayout(false);
			this._panelnfo.PerformLayout();
			this._groupBoxFilters.ResumeLayout(false);
			this._groupBoxFilters.PerformLayout();
			this._tabControlTemplateDetail.ResumeLayout(false);
			this._tabPageDescription.ResumeLayout(false);
			this._tabPageDescription.PerformLayout();
			this._panelDescription.ResumeLayout(false);
			this._tabPageImage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._dataGridViewPatterns)).EndInit();
			this._tabPageEditPattern.ResumeLayout(false);
			this._splitContainerEdit.Panel1.ResumeLayout(false);
			this._splitContainerEdit.Panel2.ResumeLayout(false);
			this._splitContainerEdit.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._dataGridViewCustomParams)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._dataGridViewRuntimeParams)).EndInit();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this._tabPageConfirm.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public TabWizard _wizardPages;
		public PageWizard _tabPageSelection;
		public PageWizard _tabPageEditPattern;
		public PageWizard _tabPageConfirm;
		private System.Windows.Forms.Panel _panel;
		private System.Windows.Forms.Button _buttonCancel;
		private System.Windows.Forms.Button _buttonNext;
		private System.Windows.Forms.Button _buttonPrev;
		public System.Windows.Forms.StatusStrip _statusStrip;
		public System.Windows.Forms.ToolStripStatusLabel _toolStripStatusLabel;
		private System.Windows.Forms.SplitContainer _splitContainerHoriz;
		private System.Windows.Forms.SplitContainer _splitContainerVertical;
		private System.Windows.Forms.DataGridView _dataGridViewPatterns;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabControl _tabControlTemplateDetail;
		private System.Windows.Forms.TabPage _tabPageDescription;
		private System.Windows.Forms.TabPage _tabPageImage;
		private System.Windows.Forms.GroupBox _groupBoxFilters;
		private System.Windows.Forms.Label _lblCrtVSVer;
		private System.Windows.Forms.ComboBox _comboBoxMinVSVersion;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox _comboBoxCompilerSyntax;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox _comboBoxProgrammingStyle;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox _comboBoxCategory;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Panel _panelDescription;
		private System.Windows.Forms.LinkLabel _linkLabelOnlineResources;
		private System.Windows.Forms.Label _labelLang;
		private System.Windows.Forms.ComboBox _comboBoxCulture;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.PictureBox _pictureBox;
		private System.Windows.Forms.SplitContainer _splitContainerEdit;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.DataGridView _dataGridViewCustomParams;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.DataGridView _dataGridViewRuntimeParams;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TabControl _tabControlFiles;
		private System.Windows.Forms.Button _buttonConfig;
		private System.Windows.Forms.RichTextBox _richTextBoxDescription;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemFilter;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHideCol;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestore;
		private System.Windows.Forms.Button _buttonAbout;
		private System.Windows.Forms.WebBrowser _webBrowserDescription;
		private System.Windows.Forms.Panel _panelnfo;
		private System.Windows.Forms.ToolStripMenuItem goToLanguageProviderToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem hideShowFilters;
		private System.Windows.Forms.Button _buttonFiltersPanel;
		private System.Windows.Forms.NotifyIcon _notifyIcon;
		private System.Windows.Forms.ContextMenuStrip _contextMenuStripNotify;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDownload;
		private System.Windows.Forms.ContextMenuStrip _contextMenuStripDescription;
		private System.Windows.Forms.ToolStripMenuItem toolStripPreferences;
	}
}
