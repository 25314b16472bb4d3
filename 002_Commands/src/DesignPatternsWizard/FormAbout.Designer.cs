namespace DesignPatternsWizard
{
	partial class FormAbout
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button _buttonExit;
		private System.Windows.Forms.Button _buttonCheck4NewVersion;
		private System.Windows.Forms.Button _buttonDonate;
		private System.Windows.Forms.LinkLabel _linkHomePage;
		private System.Windows.Forms.TextBox _textBoxInfo;
		private System.Windows.Forms.LinkLabel _linkTutorial;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose( );
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent( )
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( FormAbout ) );
			this._buttonExit = new System.Windows.Forms.Button( );
			this._buttonCheck4NewVersion = new System.Windows.Forms.Button( );
			this._buttonDonate = new System.Windows.Forms.Button( );
			this._linkHomePage = new System.Windows.Forms.LinkLabel( );
			this._textBoxInfo = new System.Windows.Forms.TextBox( );
			this._linkTutorial = new System.Windows.Forms.LinkLabel( );
			this.SuspendLayout( );
			// 
			// _buttonExit
			// 
			this._buttonExit.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._buttonExit.Location = new System.Drawing.Point( 55, 227 );
			this._buttonExit.Name = "_buttonExit";
			this._buttonExit.Size = new System.Drawing.Size( 97, 23 );
			this._buttonExit.TabIndex = 0;
			this._buttonExit.Text = "&Exit";
			this._buttonExit.UseVisualStyleBackColor = true;
			// 
			// _buttonCheck4NewVersion
			// 
			this._buttonCheck4NewVersion.Location = new System.Drawing.Point( 272, 180 );
			this._buttonCheck4NewVersion.Name = "_buttonCheck4NewVersion";
			this._buttonCheck4NewVersion.Size = new System.Drawing.Size( 195, 23 );
			this._buttonCheck4NewVersion.TabIndex = 0;
			this._buttonCheck4NewVersion.Text = "&Check online for new version";
			this._buttonCheck4NewVersion.UseVisualStyleBackColor = true;
			this._buttonCheck4NewVersion.Click += new System.EventHandler( this._buttonCheck4NewVersion_Click );
			// 
			// _buttonDonate
			// 
			this._buttonDonate.BackgroundImage = ( (System.Drawing.Image)( resources.GetObject( "_buttonDonate.BackgroundImage" ) ) );
			this._buttonDonate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this._buttonDonate.Location = new System.Drawing.Point( 333, 227 );
			this._buttonDonate.Name = "_buttonDonate";
			this._buttonDonate.Size = new System.Drawing.Size( 54, 23 );
			this._buttonDonate.TabIndex = 0;
			this._buttonDonate.Tag = "Donate";
			this._buttonDonate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this._buttonDonate.UseVisualStyleBackColor = true;
			this._buttonDonate.Click += new System.EventHandler( this._buttonDonate_Click );
			// 
			// _linkHomePage
			// 
			this._linkHomePage.AutoSize = true;
			this._linkHomePage.Location = new System.Drawing.Point( 0, 186 );
			this._linkHomePage.Name = "_linkHomePage";
			this._linkHomePage.Size = new System.Drawing.Size( 130, 17 );
			this._linkHomePage.TabIndex = 1;
			this._linkHomePage.TabStop = true;
			this._linkHomePage.Text = "Home Page on Codeplex";
			this._linkHomePage.UseCompatibleTextRendering = true;
			this._linkHomePage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this._linkHomePage_LinkClicked );
			// 
			// _textBoxInfo
			// 
			this._textBoxInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this._textBoxInfo.Location = new System.Drawing.Point( 0, 0 );
			this._textBoxInfo.Multiline = true;
			this._textBoxInfo.Name = "_textBoxInfo";
			this._textBoxInfo.ReadOnly = true;
			this._textBoxInfo.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this._textBoxInfo.Size = new System.Drawing.Size( 467, 168 );
			this._textBoxInfo.TabIndex = 2;
			// 
			// _linkTutorial
			// 
			this._linkTutorial.AutoSize = true;
			this._linkTutorial.Location = new System.Drawing.Point( 161, 186 );
			this._linkTutorial.Name = "_linkTutorial";
			this._linkTutorial.Size = new System.Drawing.Size( 78, 17 );
			this._linkTutorial.TabIndex = 1;
			this._linkTutorial.TabStop = true;
			this._linkTutorial.Text = "Online Tutorial";
			this._linkTutorial.UseCompatibleTextRendering = true;
			this._linkTutorial.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this._linkHomePage_LinkClicked );
			// 
			// FormAbout
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 467, 262 );
			this.Controls.Add( this._textBoxInfo );
			this.Controls.Add( this._linkTutorial );
			this.Controls.Add( this._linkHomePage );
			this.Controls.Add( this._buttonDonate );
			this.Controls.Add( this._buttonCheck4NewVersion );
			this.Controls.Add( this._buttonExit );
			this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.Name = "FormAbout";
			this.ShowInTaskbar = false;
			this.Text = "About";
			this.Load += new System.EventHandler( this.FormAbout_Load );
			this.ResumeLayout( false );
			this.PerformLayout( );
		}
	}
}
