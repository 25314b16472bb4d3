/*
 * Shows the wizard's About dialog. On load it finds the assembly behind the owner window's
 * project-info service, stores its Major.Minor version and appends any assembly attributes that
 * are present to the read-only text box. The check button asks Utils for an online version and
 * compares the reply against that stored version. Both link labels share one handler that opens
 * their first link's data, and callers can show the form modally through IAboutWnd.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Globalization;

using Common;






namespace DesignPatternsWizard
{
	public partial class FormAbout : Form, IAboutWnd
	{
		/// <summary>
		/// Set in FormAbout_Load and read by the online check, so the check relies on the load
		/// having reached that assignment.
		/// </summary>
		Version _assemblyVer;





		public FormAbout( )
		{
			InitializeComponent( );
		}





		private void _buttonCheck4NewVersion_Click( object sender, EventArgs e )
		{
			try
			{
				// The cursor is switched on here and reset in finally, so it clears even when the
				// check throws.
				UseWaitCursor = true;
				// Pumps pending messages so the wait cursor is drawn before the blocking online
				// check starts.
				Application.DoEvents( );
				// Recorded before the check, so a failed attempt still counts as the latest check.
				Utils.LastOnlineCheck = DateTime.Today;

				string url;
				float newVersion;
				if( Utils.NewOnlineVersionExists( out url, out newVersion ) )
				{
					if( MessageBox.Show( this, 
						string.Format(CultureInfo.InvariantCulture, "Version {0} is available online.\r\nWould you like to download it?", newVersion),
						"A new version is available", 
						MessageBoxButtons.YesNo ) == DialogResult.Yes )
					{
						Process.Start( string.IsNullOrEmpty( url ) ? "http://wizard-home.example/" : url );
					}
				}
				else
					if( new Version( newVersion.ToString( "0.0##", CultureInfo.InvariantCulture ) ) > _assemblyVer || newVersion == 0.0f )
						Process.Start( "http://wizard-home.example/" );
					else
						MessageBox.Show( this, 
							"There is no new version available online.\r\nCheck back in a few days.", 
							"No new version is available" );
			}
			catch( Exception ex )
			{
				MessageBox.Show( this, ex.Message, "Unable to check online for a new version" );
			}
			finally
			{
				UseWaitCursor = false;
			}
		}






		private void _buttonDonate_Click( object sender, EventArgs e )
		{
			Process.Start( "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID" );
		}






		private void FormAbout_Load( object sender, System.EventArgs e )
		{
			this.CenterToParent( );
			try
			{
				IWizardWindow ww = Owner as IWizardWindow;
				IProjectInfo pinfo = Utils.GetAsService<IProjectInfo>( ww );
				Assembly asm = pinfo.GetType( ).Assembly;
				Version ver = asm.GetName( ).Version;
				_assemblyVer = new Version( ver.Major, ver.Minor );
				_textBoxInfo.Text += string.Format( " Assembly Version:{0}", 
					_assemblyVer );

				AssemblyFileVersionAttribute fileVersionAttr = Utils.GetAssemblyAttribute<AssemblyFileVersionAttribute>( asm );
				if( fileVersionAttr != null )
					_textBoxInfo.Text += string.Format( "{0} Assembly FileVersion:{1}", 
						Environment.NewLine, 
						fileVersionAttr.Version);
								
				AssemblyTitleAttribute ttlAttr = Utils.GetAssemblyAttribute<AssemblyTitleAttribute>( asm );
				if( ttlAttr != null )
					_textBoxInfo.Text += string.Format( "{0} Assembly Title:{1}", Environment.NewLine, ttlAttr.Title);

				AssemblyDescriptionAttribute descAttr = Utils.GetAssemblyAttribute<AssemblyDescriptionAttribute>( asm );
				if( descAttr != null )
					_textBoxInfo.Text += string.Format( "{0} Assembly Description:{1}", Environment.NewLine, descAttr.Description);

				AssemblyCopyrightAttribute cpRAttr = Utils.GetAssemblyAttribute<AssemblyCopyrightAttribute>( asm );
				if( cpRAttr != null )
					_textBoxInfo.Text += string.Format( "{0} Assembly Copyright:{1}", Environment.NewLine, cpRAttr.Copyright);

				AssemblyCompanyAttribute cpnyAttr = Utils.GetAssemblyAttribute<AssemblyCompanyAttribute>( asm );
				if( cpnyAttr != null )
					_textBoxInfo.Text += string.Format( "{0} Assembly Company:{1}", Environment.NewLine, cpnyAttr.Company);

				AssemblyTrademarkAttribute trdmAttr = Utils.GetAssemblyAttribute<AssemblyTrademarkAttribute>( asm );
				if( trdmAttr != null )
					_textBoxInfo.Text += string.Format( "{0} Assembly Trademark:{1}", Environment.NewLine, trdmAttr.Trademark);

				_textBoxInfo.Text += string.Format( "{0} The License is available at {1}", 
					Environment.NewLine, "http://wizard-home.example/license" );

				_linkHomePage.Links.Clear( );
				_linkTutorial.Links.Clear( );
				// The link data string keeps its surrounding quotes and is later passed unchanged
				// as the process file name.
				_linkHomePage.Links.Add( 13, 9, "\"http://wizard-home.example/\"" );
				_linkTutorial.Links.Add( 7, 9 , "\"http://www.youtube.com/watch?v=VIDEO_ID\"" );
			}
			catch( InvalidOperationException )
			{
			}
		}






		/// <summary>
		/// Both link labels use this handler, and it always opens the data of the sender's first
		/// link.
		/// </summary>
		private void _linkHomePage_LinkClicked( object sender, LinkLabelLinkClickedEventArgs e )
		{
			new Process( ) {
				StartInfo = { 
					FileName = ( sender as LinkLabel ).Links [ 0 ].LinkData.ToString( ) 
				}
			}.Start( );
		}






		/// <summary>
		/// The explicit interface member forwards to Form.ShowDialog, so callers holding only
		/// IAboutWnd get a modal dialog.
		/// </summary>
		DialogResult IAboutWnd.ShowDialog( IWin32Window owner )
		{
			return ShowDialog( owner );
		}
	}


}
