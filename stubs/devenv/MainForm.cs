/*
 * Hosts the package in a window made of a folder tree and an editor. It builds a DteModel, loads
 * the package, fills the tree and raises the solution's Opened event. Menus are built from the
 * package's command table, each command's status is queried when its menu opens, and a click
 * invokes the command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevEnv
{
	/// <summary>
	/// The Visual Studio stand-in's main window: the project's folder as a tree and an editor pane.
	/// It loads the package from the extension folder, adds its DTE as the SDTE service, calls Initialize,
	/// builds its menus from the package's command table, asks each command's status before a menu shows
	/// and invokes the command on click.
	/// </summary>
	public class MainForm : Form
	{
		private static readonly XNamespace _vsct = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";
		private readonly TreeView _tree = new TreeView { Name = "_tree", Dock = DockStyle.Left, Width = 240, HideSelection = false };
		private readonly RichTextBox _editor = new RichTextBox { Name = "_editor", Dock = DockStyle.Fill, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9F) };
		private readonly ToolStripStatusLabel _status = new ToolStripStatusLabel { Name = "_status", Spring = true, TextAlign = ContentAlignment.MiddleLeft };
		private readonly MenuStrip _menu = new MenuStrip { Name = "_menu" };
		private readonly Dictionary<string, ToolStripDropDown> _menus = new Dictionary<string, ToolStripDropDown>();
		private string _documentPath;

		public MainForm(string extensionFolder, string projectFile)
		{
			Text = Path.GetFileName(projectFile) + " - devenv (Visual Studio stand-in)";
			Size = new Size(900, 600);
			Controls.Add(_editor);
			Controls.Add(new Splitter { Dock = DockStyle.Left });
			Controls.Add(_tree);
			Controls.Add(_menu);
			Controls.Add(new StatusStrip { Items = { _status } });
			MainMenuStrip = _menu;

			_menu.Items.Add(new ToolStripMenuItem("&Project") { DropDown = Menu("IDM_VS_MENU_PROJECT", new ContextMenuStrip()) });
			_menu.Items.Add(new ToolStripMenuItem("&Tools") { DropDown = Menu("IDM_VS_MENU_TOOLS", new ContextMenuStrip()) });
			Menu("IDM_VS_CTXT_PROJNODE", new ContextMenuStrip { Name = "IDM_VS_CTXT_PROJNODE" });
			Menu("IDM_VS_CTXT_FOLDERNODE", new ContextMenuStrip { Name = "IDM_VS_CTXT_FOLDERNODE" });
			Menu("IDM_VS_CTXT_ITEMNODE", new ContextMenuStrip { Name = "IDM_VS_CTXT_ITEMNODE" });
			_editor.ContextMenuStrip = (ContextMenuStrip)Menu("IDM_VS_CTXT_CODEWIN", new ContextMenuStrip { Name = "IDM_VS_CTXT_CODEWIN" });
			_tree.MouseDown += (s, e) => { if (e.Button == MouseButtons.Right && _tree.GetNodeAt(e.Location) != null) _tree.SelectedNode = _tree.GetNodeAt(e.Location); };
			_tree.AfterSelect += (s, e) => Dte.Select(e.Node.Tag);
			_tree.NodeMouseDoubleClick += (s, e) => { var item = e.Node.Tag as ItemModel; if (item != null && !item.IsFolder) OpenDocument(item.FullPath); };

			Dte = new DteModel(this, projectFile);
			LoadPackage(extensionFolder);
			ProjectChanged();
			Dte.OpenSolution();
			_tree.SelectedNode = _tree.Nodes[0];
		}

		public DteModel Dte { get; private set; }
		public Package Package { get; private set; }
		public OleMenuCommandService CommandService { get; private set; }
		public string StatusText { get { return _status.Text; } }
		public string EditorText { get { return _editor.Text; } }
		public string DocumentPath { get { return _documentPath; } }

		/// <summary>the menus by their Visual Studio ids</summary>
		public IDictionary<string, ToolStripDropDown> Menus { get { return _menus; } }

		/// <summary>the editor pane as the active window</summary>
		public Window EditorWindow { get { return Dispatch.As<Window>(new WindowModel(Dte, _editor, _documentPath)); } }

		private ToolStripDropDown Menu(string id, ToolStripDropDown menu)
		{
			menu.Opening += (s, e) => QueryStatus(menu);
			_menus[id] = menu;
			return menu;
		}

		private void LoadPackage(string extensionFolder)
		{
			Assembly asm = Assembly.LoadFrom(Path.Combine(Path.GetFullPath(extensionFolder), "DesignPatterns.dll"));
			Type pkgType = asm.GetTypes().First(t => !t.IsAbstract && typeof(Package).IsAssignableFrom(t));
			Package = (Package)Activator.CreateInstance(pkgType);
			((IServiceContainer)Package).AddService(typeof(SDTE), Dte.DTE2);
			// Visual Studio sites a package through SetSite, which calls Initialize. Here no site
			// is set: SDTE is added to the package's own container and Initialize is invoked by
			// reflection.
			typeof(Package).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Package, null);
			CommandService = ((IServiceProvider)Package).GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

			// the command table, under the resource name the package gives
			var menuResource = pkgType.GetCustomAttributes(typeof(ProvideMenuResourceAttribute), true).Cast<ProvideMenuResourceAttribute>().First();
			XDocument table;
			using (Stream st = asm.GetManifestResourceStream(menuResource.ResourceID))
				table = XDocument.Load(st);
			var guids = table.Descendants(_vsct + "GuidSymbol").ToDictionary(g => (string)g.Attribute("name"));
			Func<XElement, XElement> symbol = e => guids[(string)e.Attribute("guid")].Elements(_vsct + "IDSymbol").First(s => (string)s.Attribute("name") == (string)e.Attribute("id"));
			foreach (XElement button in table.Descendants(_vsct + "Button"))
			{
				XElement parent = button.Element(_vsct + "Parent");
				XElement group = table.Descendants(_vsct + "Group").First(g => (string)g.Attribute("guid") == (string)parent.Attribute("guid") && (string)g.Attribute("id") == (string)parent.Attribute("id"));
				ToolStripDropDown menu;
				// Buttons whose group isn't placed on one of the five menus built in the
				// constructor are skipped and never shown, unlike in Visual Studio.
				if (!_menus.TryGetValue((string)group.Element(_vsct + "Parent").Attribute("id"), out menu))
					continue;
				var id = new CommandID(new Guid((string)guids[(string)button.Attribute("guid")].Attribute("value")),
					Convert.ToInt32((string)symbol(button).Attribute("value"), 16));
				var item = new ToolStripMenuItem(button.Descendants(_vsct + "ButtonText").First().Value) { Name = (string)button.Attribute("id"), Tag = id };
				item.Click += (s, e) => CommandService.FindCommand(id).Invoke();
				menu.Items.Add(item);
			}
		}

		/// <summary>asks each command's status (OleStatus raises BeforeQueryStatus) before the menu shows</summary>
		public void QueryStatus(ToolStrip menu)
		{
			foreach (ToolStripItem item in menu.Items)
			{
				var cmd = CommandService.FindCommand((CommandID)item.Tag) as OleMenuCommand;
				if (cmd == null)
					continue;
				var status = cmd.OleStatus;
				item.Visible = cmd.Visible;
				item.Enabled = cmd.Enabled;
			}
		}

		/// <summary>refills the tree from the project's items</summary>
		public void ProjectChanged()
		{
			_tree.BeginUpdate();
			_tree.Nodes.Clear();
			var root = new TreeNode(Dte.Project.Name) { Tag = Dte.Project, ContextMenuStrip = (ContextMenuStrip)_menus["IDM_VS_CTXT_PROJNODE"] };
			AddItems(root, new ItemsModel(Dte.Project, Dte.Project.AsProject, Dte.Project.ProjectDirectory));
			_tree.Nodes.Add(root);
			root.Expand();
			_tree.EndUpdate();
		}

		private void AddItems(TreeNode node, ItemsModel items)
		{
			foreach (ItemModel item in items.Items)
			{
				var child = new TreeNode(item.Name) { Tag = item, ContextMenuStrip = (ContextMenuStrip)_menus[item.IsFolder ? "IDM_VS_CTXT_FOLDERNODE" : "IDM_VS_CTXT_ITEMNODE"] };
				if (item.IsFolder)
					AddItems(child, new ItemsModel(Dte.Project, item.AsProjectItem, item.FullPath));
				node.Nodes.Add(child);
			}
		}

		public Window OpenDocument(string path)
		{
			_documentPath = path;
			_editor.Text = File.ReadAllText(path);
			return EditorWindow;
		}

		public bool IsOpen(string path)
		{
			return _documentPath != null && string.Compare(Path.GetFullPath(_documentPath), Path.GetFullPath(path), true) == 0;
		}

		public void CloseDocument()
		{
			_documentPath = null;
			_editor.Clear();
		}

		/// <summary>ItemOperations.Navigate: no browser here, the address shows in the status bar</summary>
		public void Navigated(string url)
		{
			_status.Text = "Navigate: " + url;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			Dte.CloseSolution();
			base.OnFormClosing(e);
		}
	}
}
