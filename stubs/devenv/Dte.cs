/*
 * Imitates the members of Visual Studio's DTE automation model that the package calls, over one
 * project file. Each model is handed out through Dispatch.As as the matching EnvDTE type. Items
 * are read from the project's folder on every access, and changes made through them refresh the
 * window's tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

namespace DevEnv
{
	/// <summary>
	/// Visual Studio's automation model (DTE2) over one project file and its folder, with only the members
	/// that the Design Patterns package calls. The project's items are the files and folders beside the project file.
	/// </summary>
	public class DteModel
	{
		private readonly MainForm _shell;
		private readonly SolutionModel _solution;
		private readonly EventsModel _events = new EventsModel();

		public DteModel(MainForm shell, string projectFile)
		{
			_shell = shell;
			DTE2 = Dispatch.As<DTE2>(this);
			Project = new ProjectModel(this, Path.GetFullPath(projectFile));
			_solution = new SolutionModel(this);
		}

		public DTE2 DTE2 { get; private set; }
		public ProjectModel Project { get; private set; }
		internal MainForm Shell { get { return _shell; } }
		/// <summary>the selected project or item, null for none</summary>
		internal object Selection { get; private set; }

		internal void Select(object projectOrItem)
		{
			Selection = projectOrItem;
			_events.RaiseOnChange();
		}

		internal void OpenSolution()
		{
			_solution.IsOpen = true;
			_events.RaiseOpened();
		}

		internal void CloseSolution()
		{
			_events.RaiseBeforeClosing();
			_solution.IsOpen = false;
		}

		#region DTE2
		public DTE Application { get { return Dispatch.As<DTE>(this); } }
		public Solution Solution { get { return Dispatch.As<Solution>(_solution); } }
		public object ActiveSolutionProjects { get { return new object[] { Project.AsProject }; } }
		public SelectedItems SelectedItems { get { return Dispatch.As<SelectedItems>(new SelectedItemsModel(this)); } }
		public Window MainWindow { get { return Dispatch.As<Window>(new WindowModel(this, _shell, null)); } }
		public Window ActiveWindow { get { return _shell.EditorWindow; } }
		public ItemOperations ItemOperations { get { return Dispatch.As<ItemOperations>(this); } }
		public Events Events { get { return Dispatch.As<Events>(_events); } }

		public void Quit()
		{
			_shell.Close();
		}

		/// <summary>ItemOperations.Navigate: shows the address</summary>
		public Window Navigate(string url, vsNavigateOptions options)
		{
			_shell.Navigated(url);
			// Returns null, where Visual Studio's ItemOperations.Navigate returns the window
			// showing the page.
			return null;
		}
		#endregion
	}

	public class SolutionModel
	{
		private readonly DteModel _dte;

		public SolutionModel(DteModel dte)
		{
			_dte = dte;
		}

		/// <summary>the project file stands for the solution</summary>
		public string FullName { get { return IsOpen ? _dte.Project.FullName : string.Empty; } }
		public bool IsOpen { get; set; }
		public Projects Projects { get { return Dispatch.As<Projects>(this); } }
		public int Count { get { return IsOpen ? 1 : 0; } }
	}

	public class SelectedItemsModel
	{
		private readonly DteModel _dte;

		public SelectedItemsModel(DteModel dte)
		{
			_dte = dte;
		}

		public int Count { get { return _dte.Selection == null ? 0 : 1; } }

		public SelectedItem Item(object index)
		{
			return Convert.ToInt32(index) == 1 && _dte.Selection != null ? Dispatch.As<SelectedItem>(this) : null;
		}

		#region SelectedItem
		public Project Project { get { return _dte.Selection == _dte.Project ? _dte.Project.AsProject : null; } }
		public ProjectItem ProjectItem { get { var item = _dte.Selection as ItemModel; return item == null ? null : item.AsProjectItem; } }
		#endregion
	}

	public class ProjectModel
	{
		private const string CSharpProject = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		private const string VBProject = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
		private const string CppProject = "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}";
		private const string MiscProject = "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}";
		private readonly DteModel _dte;
		private readonly string _language;

		public ProjectModel(DteModel dte, string fullName)
		{
			_dte = dte;
			FullName = fullName;
			AsProject = Dispatch.As<Project>(this);
			string xml = File.ReadAllText(fullName);
			switch (Path.GetExtension(fullName).ToLowerInvariant())
			{
				case ".csproj": Kind = CSharpProject; _language = CodeModelLanguageConstants.vsCMLanguageCSharp; break;
				case ".vbproj": Kind = VBProject; _language = CodeModelLanguageConstants.vsCMLanguageVB; break;
				case ".vcxproj": Kind = CppProject; _language = CodeModelLanguageConstants.vsCMLanguageVC; break;
				default: Kind = MiscProject; break;
			}
			ProjectDirectory = Path.GetDirectoryName(fullName) + Path.DirectorySeparatorChar;
			Keyword = Element(xml, "Keyword") ?? string.Empty;
			RootNamespace = Element(xml, "RootNamespace") ?? Name;
		}

		private static string Element(string xml, string name)
		{
			Match m = Regex.Match(xml, "<" + name + ">([^<]*)</" + name + ">");
			return m.Success ? m.Groups[1].Value.Trim() : null;
		}

		public Project AsProject { get; private set; }
		internal string ProjectDirectory { get; private set; }
		internal string Keyword { get; private set; }
		internal string RootNamespace { get; private set; }
		internal DteModel Dte { get { return _dte; } }

		#region Project
		public string Name { get { return Path.GetFileNameWithoutExtension(FullName); } }
		public string FullName { get; private set; }
		public string FileName { get { return FullName; } }
		public string UniqueName { get { return Path.GetFileName(FullName); } }
		public string Kind { get; private set; }
		public DTE DTE { get { return _dte.Application; } }
		public ProjectItem ParentProjectItem { get { return null; } }
		public CodeModel CodeModel { get { return _language == null ? null : Dispatch.As<CodeModel>(new CodeModelModel(_language)); } }
		public ProjectItems ProjectItems { get { return new ItemsModel(this, AsProject, ProjectDirectory).AsProjectItems; } }

		public Properties Properties
		{
			get
			{
				var props = new Dictionary<string, string>
				{
					{ "RootNamespace", RootNamespace },
					{ "ProjectDirectory", ProjectDirectory },
					{ "keyword", Keyword }
				};
				return Dispatch.As<Properties>(new PropertiesModel(props));
			}
		}
		#endregion
	}

	public class CodeModelModel
	{
		public CodeModelModel(string language)
		{
			Language = language;
		}

		public string Language { get; private set; }
	}

	public class PropertiesModel
	{
		private readonly Dictionary<string, string> _props;

		public PropertiesModel(Dictionary<string, string> props)
		{
			_props = props;
		}

		public Property Item(object index)
		{
			string name = index as string ?? _props.Keys.ElementAt(Convert.ToInt32(index) - 1);
			if (!_props.ContainsKey(name))
				throw new ArgumentException("Unknown property " + name);
			return Dispatch.As<Property>(new PropertyModel(name, _props[name]));
		}

		public IEnumerator GetEnumerator()
		{
			return _props.Select(p => Dispatch.As<Property>(new PropertyModel(p.Key, p.Value))).ToArray().GetEnumerator();
		}
	}

	public class PropertyModel
	{
		public PropertyModel(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public object Value { get; set; }
	}

	/// <summary>the items of the project or of a folder: the files and folders in its directory</summary>
	public class ItemsModel
	{
		private static readonly string[] _hidden = { "bin", "obj" };
		private readonly ProjectModel _project;
		private readonly string _dir;

		public ItemsModel(ProjectModel project, object parent, string dir)
		{
			_project = project;
			Parent = parent;
			_dir = dir;
			AsProjectItems = Dispatch.As<ProjectItems>(this);
		}

		public ProjectItems AsProjectItems { get; private set; }

		internal IEnumerable<ItemModel> Items
		{
			get
			{
				if (_dir == null)
					return new ItemModel[0];
				// Items come from the disk, without dot-named entries, bin, obj and the project
				// file, not from the project file's item list as in Visual Studio.
				var dirs = Directory.GetDirectories(_dir).Where(d => !Path.GetFileName(d).StartsWith(".") && !_hidden.Contains(Path.GetFileName(d).ToLowerInvariant()));
				var files = Directory.GetFiles(_dir).Where(f => !Path.GetFileName(f).StartsWith(".") && f != _project.FullName);
				return dirs.OrderBy(d => d).Concat(files.OrderBy(f => f)).Select(p => new ItemModel(_project, this, p)).ToArray();
			}
		}

		#region ProjectItems
		public object Parent { get; private set; }

		public IEnumerator GetEnumerator()
		{
			return Items.Select(i => i.AsProjectItem).ToArray().GetEnumerator();
		}

		/// <summary>copies the file into the folder and adds it</summary>
		public ProjectItem AddFromFileCopy(string filePath)
		{
			string dest = Path.Combine(_dir, Path.GetFileName(filePath));
			File.Copy(filePath, dest);
			_project.Dte.Shell.ProjectChanged();
			return new ItemModel(_project, this, dest).AsProjectItem;
		}

		/// <summary>adds a file of the folder</summary>
		public ProjectItem AddFromFile(string fileName)
		{
			// Nothing is recorded, so the file shows in the tree only if it lies under the project
			// folder; Visual Studio adds a file from any path.
			if (!File.Exists(fileName))
				throw new FileNotFoundException(fileName);
			_project.Dte.Shell.ProjectChanged();
			return new ItemModel(_project, this, fileName).AsProjectItem;
		}
		#endregion
	}

	public class ItemModel
	{
		private const string PhysicalFile = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
		private const string PhysicalFolder = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
		private readonly ProjectModel _project;
		private readonly ItemsModel _collection;

		public ItemModel(ProjectModel project, ItemsModel collection, string path)
		{
			_project = project;
			_collection = collection;
			FullPath = path;
			AsProjectItem = Dispatch.As<ProjectItem>(this);
		}

		public ProjectItem AsProjectItem { get; private set; }
		public string FullPath { get; private set; }
		internal bool IsFolder { get { return Directory.Exists(FullPath); } }

		#region ProjectItem
		/// <summary>setting the name renames the file</summary>
		public string Name
		{
			get { return Path.GetFileName(FullPath); }
			set
			{
				string dest = Path.Combine(Path.GetDirectoryName(FullPath), value);
				if (IsFolder)
					Directory.Move(FullPath, dest);
				else
					File.Move(FullPath, dest);
				FullPath = dest;
				_project.Dte.Shell.ProjectChanged();
			}
		}

		public string Kind { get { return IsFolder ? PhysicalFolder : PhysicalFile; } }
		public Project ContainingProject { get { return _project.AsProject; } }
		public ProjectItems Collection { get { return _collection.AsProjectItems; } }
		public ProjectItems ProjectItems { get { return new ItemsModel(_project, AsProjectItem, IsFolder ? FullPath : null).AsProjectItems; } }
		public Project SubProject { get { return null; } }

		public string get_FileNames(short index)
		{
			// The index is ignored and the item's single path is returned.
			return FullPath;
		}

		public bool get_IsOpen(string viewKind)
		{
			return _project.Dte.Shell.IsOpen(FullPath);
		}

		public Window Open(string viewKind)
		{
			return _project.Dte.Shell.OpenDocument(FullPath);
		}

		public Document Document { get { return get_IsOpen(null) ? _project.Dte.Shell.EditorWindow.Document : null; } }

		/// <summary>removes the item from the project: it is no longer shown</summary>
		public void Remove()
		{
			// This stub only closes the item's open document, and the file stays listed on the
			// next refresh. Visual Studio's Remove takes the item out of the project.
			if (get_IsOpen(null))
				_project.Dte.Shell.CloseDocument();
		}
		#endregion
	}

	/// <summary>a window: the main window, or the editor pane with its document</summary>
	public class WindowModel
	{
		private readonly DteModel _dte;
		private readonly Control _control;

		public WindowModel(DteModel dte, Control control, string documentPath)
		{
			_dte = dte;
			_control = control;
			DocumentPath = documentPath;
		}

		internal string DocumentPath { get; private set; }

		#region Window
		public IntPtr HWnd { get { return _control.Handle; } }
		public bool Visible { get { return _control.Visible; } set { _control.Visible = value; } }
		public Project Project { get { return _dte.Project.AsProject; } }
		public Document Document { get { return DocumentPath == null ? null : Dispatch.As<Document>(this); } }

		public void Activate()
		{
			_control.Focus();
		}

		public void Close(vsSaveChanges saveChanges)
		{
			// saveChanges is ignored and nothing is saved, and the editor's current document is
			// closed whatever it is.
			if (DocumentPath != null)
				_dte.Shell.CloseDocument();
		}
		#endregion

		#region Document
		public Window ActiveWindow { get { return Dispatch.As<Window>(this); } }
		#endregion
	}

	/// <summary>the solution and selection events</summary>
	public class EventsModel
	{
		public SolutionEvents SolutionEvents { get { return _solutionEvents ?? (_solutionEvents = Dispatch.As<SolutionEvents>(this)); } }
		public SelectionEvents SelectionEvents { get { return _selectionEvents ?? (_selectionEvents = Dispatch.As<SelectionEvents>(this)); } }
		private SolutionEvents _solutionEvents;
		private SelectionEvents _selectionEvents;

		public event _dispSolutionEvents_OpenedEventHandler Opened;
		public event _dispSolutionEvents_BeforeClosingEventHandler BeforeClosing;
		public event _dispSelectionEvents_OnChangeEventHandler OnChange;

		internal void RaiseOpened()
		{
			if (Opened != null)
				Opened();
		}

		internal void RaiseBeforeClosing()
		{
			if (BeforeClosing != null)
				BeforeClosing();
		}

		internal void RaiseOnChange()
		{
			if (OnChange != null)
				OnChange();
		}
	}
}
