/*
 * Hosts wizard pages in a tab control, tracks the selected page and resolves services along the
 * chain of page, tab control and wizard window. Parent and selection changes update the cached
 * window and current page, except in design mode, where base behaviour is kept. At run time it
 * suppresses the native tab-strip rectangle adjustment and the Selecting event, and ignores
 * Ctrl+Tab. Flag enums, dialog control IDs, message values and the page interface used by the
 * wizard sit alongside it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using Common;
using System.Collections.Generic;
namespace DesignPatternsWizard
{
	/// <summary>
	/// Wizard TabControl
	/// </summary>
	public class TabWizard : TabControl, ITabWizard
	{
		/// <summary>
		/// Gets/Sets the current selected page.
		/// </summary>
		IPageWizard _crtPage = null;
                /// <summary>
                /// Returns the list of all ITemplatePattern that exists in this wizard pages.
                /// </summary>
                /// <returns>Collection of ITemplatePattern</returns>
                public IEnumerable<ITemplatePattern> Templates { get; set; }

                public ITemplatePattern SelectedPattern { get; set; }

		protected IWizardWindow _parentWnd = null;
		public TabWizard()
		{
		}
		protected override void OnParentChanged(EventArgs e)
		{
			if (DesignMode)
			{
				base.OnParentChanged(e);
				return;
			}
			_parentWnd = this.Parent as IWizardWindow;
			base.OnParentChanged(e);
		}
		/// <summary>
		/// Outside design mode, base is not called, so the Selecting event is never raised at run
		/// time.
		/// </summary>
		protected override void OnSelecting(TabControlCancelEventArgs e)
		{
			if (DesignMode)
			{
				base.OnSelecting(e);
			}
		}
		protected override void OnSelected(TabControlEventArgs e)
		{
			if (DesignMode)
			{
				base.OnSelected(e);
				return;
			}
			_crtPage = e.TabPage as IPageWizard;
			base.OnSelected(e);
		}
                        

		protected override void WndProc(ref Message m)
		{
			switch(m.Msg)
			{
				// At run time the message is answered with 1 instead of reaching the native
				// control, so the page area is not adjusted for the tab strip; the designer keeps
				// normal handling so tabs stay selectable.
				case 4904/* TCM_ADJUSTRECT*/:
				    if (!DesignMode)
				    {
				    	m.Result = (IntPtr)1;
					return;
				    }
					break;
			}
			base.WndProc(ref m);
		}

		protected override void OnKeyDown(KeyEventArgs ke)
		{
			if (ke.Control && ke.KeyCode == Keys.Tab)
			{
				// Ctrl+Tab should do nothing. It is Windows business.
				return;
			}
			base.OnKeyDown(ke);
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);
		}

#region Common.ITabWizard Members


                public object GetService(Type serviceType)
                {
                    if (serviceType == typeof(ITabWizard) || serviceType == typeof(IServiceProvider))
                            return this;
                    object o = _parentWnd == null ? null : _parentWnd.GetService(serviceType);
                    // For IPageWizard, the selected tab answers instead, overriding whatever the
                    // parent window returned; with no selected tab, the lookup falls through to
                    // base.
                    if (serviceType == typeof(IPageWizard))
                    {
                            o = SelectedTab == null ? null :
                                (SelectedTab as IServiceProvider).GetService(serviceType);
                    }
                    if (o == null)
                        o = base.GetService(serviceType);
                    return o;
                }

#endregion

	}

	/// <summary>
	/// Values are distinct powers of two, so columns can be combined with bitwise OR.
	/// </summary>
	[Flags]
	public enum ColumnsEnum : ulong
	{
#pragma warning disable 1591
		PatternAlias = 1,
		MinVSVersion = 2,
		CompilerSyntax = 4,
		ProgrammingStyle = 8,
		Category = 0x010,
		Culture = 0x020
#pragma warning restore 1591
	}

	[Flags]
	public enum LocationsEnum : uint
	{
#pragma warning disable 1591
		/// <summary>
		/// None is zero, so an empty combination tests as None.
		/// </summary>
		None = 0x00000000,
		ContextProject = 0x00000001,
		Item = 0x00000002,
		Folder = 0x00000004,
		Tools = 0x00000008,
		Code = 0x00000010,
		MenuProject = 0x00000020
#pragma warning restore 1591
	}

        internal enum ControlsId
        {
#pragma warning disable 1591
                ButtonOk = 0x0001,
                ButtonCancel = 0x0002,
                ButtonHelp = 0x040E,
                GroupFolder = 0x0440,
                LabelFileType = 0x0441,
                LabelFileName = 0x0442,
                LabelLookIn = 0x0443,
                DefaultView = 0x0461, // SHELLDLL_DefView
                LeftToolBar = 0x04A0,
                ComboFileName = 0x047c,
                ComboFileType = 0x0470,
                ComboFolder = 0x0471,
                CheckBoxReadOnly = 0x0410, // ReadOnly, in save file dialog.
#pragma warning restore 1591
        }

	/// <summary>
	/// The Win32 messages the wizard window looks at.
	/// </summary>
	internal enum Msg
	{
		WM_CREATE = 0x0001,
		WM_DESTROY = 0x0002,
		WM_ACTIVATE = 0x0006,
		WM_CLOSE = 0x0010,
		WM_QUIT = 0x0012,
		WM_NCDESTROY = 0x0082,
		WM_COMMAND = 0x0111,
		WM_SYSCOMMAND = 0x0112
	}

	/// <summary>
	/// Standard page interface that must be implemeted b each page.
	/// </summary>
	internal interface IPageWizard : IServiceProvider
	{
#pragma warning disable 1591
		EventValidaton Validate(int index, ILanguageProvider ilp);
#pragma warning restore 1591
	}

    /// <summary>
    /// GetDlgCtrlID returns the dialog control identifier of a child window handle, the kind of
    /// value listed in ControlsId.
    /// </summary>
    internal static class NativeMethods
    {
        [System.Runtime.InteropServices.DllImport("User32.Dll", EntryPoint = "GetDlgCtrlID")]
        public static extern int GetDlgCtrlID(IntPtr hWndCtl);
    }


}
