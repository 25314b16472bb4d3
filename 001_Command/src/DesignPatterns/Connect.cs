/*
 * Implements an IDE add-in that offers one command to open a pattern-generation wizard for a
 * project and then adds the wizard's generated files to that project. QueryStatus shows the
 * command only while no wizard is open and the selected project has a recognized language. Exec,
 * and in one narrow case the selection-change handler, open the wizard through ShowWizardWindow,
 * which keeps it in _wizWindow and wires its callbacks. The wizard calls
 * wizForm_CanGeneratePattern and wizForm_GeneratePattern, which both check files through
 * CanAddToProject, and wizForm_WizardWindowClosed unhooks and disposes it. _solClosing and a
 * current-user registry value holding the solution path carry state across an elevated restart of
 * the IDE.
 */
using System;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using System.Collections.Generic;
using Microsoft.VisualStudio.CommandBars;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Common;
using DesignPatternsWizard;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Globalization;
using Microsoft.Win32;
using System.Security.Principal;
using System.Reflection;
using System.Security.AccessControl;

namespace DesignPatterns
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
        public partial class Connect : IDTExtensibility2, IDTCommandTarget, IWin32Window
		{
			/// <summary>
			/// Starts true so selection changes are ignored until the solution-opened handler
			/// clears it. The before-closing handler sets it again.
			/// </summary>
			private bool _solClosing = true;
			private const vsCommandStatus STATUS_INVISIBLE = (vsCommandStatus)vsCommandStatus.vsCommandStatusSupported |
															 (vsCommandStatus)vsCommandStatus.vsCommandStatusInvisible;

			private const vsCommandStatus STATUS_UNSUPPORTED = (vsCommandStatus)vsCommandStatus.vsCommandStatusUnsupported;
			private const vsCommandStatus STATUS_DISABLED =   (vsCommandStatus)vsCommandStatus.vsCommandStatusSupported;

			private const vsCommandStatus STATUS_ENABLED =    (vsCommandStatus)vsCommandStatus.vsCommandStatusSupported |
					                                         (vsCommandStatus)vsCommandStatus.vsCommandStatusEnabled;
			
			 /// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
		public Connect()
		{
			
			// _addInName is a field initializer, so it is already set when the constructor body
			// runs. The log goes in the user's Documents folder as "DesignPatternsRun_12.0.log".
			string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), _addInName + "Run_12.0.log");
			
			Logging.Instance.Init(Logging.LEVELALL, 1048576L, directory);

			// Writes one startup record with the assembly version, an invariant-culture timestamp,
			// the OS and CLR versions and the process id, so later log lines can be matched to
			// this load.
			Logging.Instance.Log(Logging.LEVELALL, "Addin version {0} loaded at {1}, Win ver = {2}, Crt dir: '{3}', CLR version ={4}, Is64BitProcess = {5}, Process ID = {6}", new Version(Assembly.GetExecutingAssembly().GetName().Version.ToString()).ToString(),
					DateTime.Now.ToString(CultureInfo.InvariantCulture),
					Environment.OSVersion.Version,
					Environment.CurrentDirectory,
					RuntimeEnvironment.GetSystemVersion(),
					true,
					System.Diagnostics.Process.GetCurrentProcess().Id
					);
		}

		
			/// <summary>
			/// Sets the flag so selection changes raised while the solution tears down do not try
			/// to reopen the wizard.
			/// </summary>
			private void _solutionEvents_BeforeClosing()
			{
				_solClosing = true;
				Logging.Instance.Log(Logging.LEVELALL, "In _solutionEvents_BeforeClosing: entererd _solClosing :{0}", _solClosing);

			
			}

			/// <summary>
			/// Runs on every selection change and only reopens the wizard in the elevated instance
			/// started by wizForm_WizardWindowClosed, when the registry value names the current
			/// solution. Any exception is swallowed so a selection change never fails because of
			/// this check.
			/// </summary>
			void _selectionEvents_OnChange()
			{
				Logging.Instance.Log(Logging.LEVELALL, "In _selectionEvents_OnChange: entererd _solClosing :{0}", _solClosing);

				#region resetaddin hack
				// Both conditions are needed: the relaunch uses "runas", so only an
				// Administrator-role process that has an open solution should act.
				if (_solClosing || !WizardUtils.HasEscalatedPrivileges(WindowsBuiltInRole.Administrator))
					return;
					

				try
				{
					Project currentProject = DTEUtils.GetActiveSolutionProject(_applicationObject);
					if (currentProject == null)
						return;

					using(RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\DesignPatterns\\VS2013", RegistryKeyPermissionCheck.Default))
					{
						if (key != null )
						{
							string slnName = key.GetValue("SolutionName", null, RegistryValueOptions.None) as string;
													
							// Compared case-insensitively against the full path saved before the
							// restart. The "nothing" value written for an unsaved solution does
							// not match a real solution path.
							if (string.Compare(_addInInstance.DTE.Application.Solution.FullName, slnName, /*ignore case*/true) == 0)
							{
								// ShowWizardWindow returns false while a wizard is already open,
								// so repeated selection changes do not stack windows.
								bool ret = ShowWizardWindow();

								if (ret)
									Logging.Instance.Log(Logging.LEVELALL, "In _selectionEvents_OnChange: ShowWizardWindow returned :{0}", ret);
							}
						}
					}

				}
				catch
				{
				}
				#endregion resetaddin hack
			}

			void _solutionEvents_Opened()
			{
				_solClosing = false;
				Logging.Instance.Log(Logging.LEVELALL, "In _solutionEvents_Opened: entererd _solClosing :{0}", _solClosing);
			}

			/// <summary>
			/// Registers a named command whose button reads "Add &lt;name&gt;..." with a matching
			/// tooltip, starts enabled and supported, and shows as a picture-and-text button.
			/// </summary>
			private EnvDTE.Command CreateCommand(string cmdName, object[] contextGUIDS)
			{
				Commands2 commands = (Commands2)_applicationObject.Commands;
				Command cmd = commands.AddNamedCommand2(_addInInstance, cmdName, "Add " + cmdName + "...",
					"Executes the command for " + cmdName, true, 645/*pnguint value of the ..\Res\Pattern.ico*/ ,
					ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
					(int)vsCommandStyle.vsCommandStylePictAndText,
                    vsCommandControlType.vsCommandControlTypeButton);

				return cmd;
			}

			/// <summary>
			/// Returns the selected text in a form that depends on the window. Error List gives the
			/// first selected item's description and Solution Explorer the first selected item's
			/// name or null. A document gives its selected text, or an empty string when there is
			/// no text selection, and any other window gives null. Callers can tell "not a
			/// document" (null) from "document with no selection" (empty).
			/// </summary>
			private string GetSelectedText(Window window)
			{
				if (window == null)
					return null;

				if (window.Caption.Equals("Error List"))
				{
					dynamic res = _applicationObject.ActiveWindow.Object;
                    dynamic sel = res.SelectedItems[0];
					return sel.Description;
				}

				if (window.Caption.Contains("Solution Explorer"))
				{
					UIHierarchy slnExp = window.Object as UIHierarchy;
					if (slnExp != null)
					{

						Array selItems = slnExp.SelectedItems as System.Array;
						
						// Only the first element is ever looked at, because the loop breaks after
						// it whether or not it is a hierarchy item.
						foreach (object item in selItems)
						{
							var it = item as UIHierarchyItem;
							if (it != null)
								return it.Name;
							break;
						}

					}
					
					return null;
				}

				if (window.Kind == "Document")
				{
					Document doc = _applicationObject.ActiveDocument;
					if (doc != null)
					{
						TextSelection sel = doc.Selection as TextSelection;
						if (sel != null)
							return sel.Text;
					}

					return string.Empty;
				}

				return (null);
			}

            /// <summary>
            /// This lifecycle callback and the three after it only log their arguments. The
            /// try/catch keeps a logging failure from reaching the host.
            /// </summary>
            public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
			try
			{
				Logging.Instance.Log(Logging.LEVELALL, "In OnDisconnection: disconnectMode = {0}, is custom null:{1}", disconnectMode, custom == null);

			}
			catch (Exception ex)
			{
				Logging.Instance.Log(Logging.LEVELERROR, "Exception thrown in OnDisconnection :{0}" , ex.Message);
			}
		}
            public void OnAddInsUpdate (ref Array custom)
		{
			try
			{
				Logging.Instance.Log(Logging.LEVELALL, "In OnAddInsUpdate: is custom null:{0}", custom == null);

			}
			catch (Exception ex)
			{
				Logging.Instance.Log(Logging.LEVELERROR, "Exception thrown in  OnAddInsUpdate:{0}", ex.Message);
			}
		}
            public void OnStartupComplete(ref Array custom)
		{
			try
			{
				Logging.Instance.Log(Logging.LEVELALL, "In OnStartupComplete: is custom null:{0}", custom == null);

			}
			catch (Exception ex)
			{
				Logging.Instance.Log(Logging.LEVELERROR, "Exception thrown in OnStartupComplete :{0}" , ex.Message);
			}
		}
            public void OnBeginShutdown (ref Array custom)
		{
			try
			{
				Logging.Instance.Log(Logging.LEVELALL, "In OnBeginShutdown: is custom null:{0}", custom == null);

			}
			catch (Exception ex)
			{
				Logging.Instance.Log(Logging.LEVELERROR, "Exception thrown in OnBeginShutdown :{0}" , ex.Message);
			}
		}
            /// <summary>
            /// Answers only status queries that want no text. The matched name is
            /// "DesignPatterns.Connect.DesignPatterns", and other commands keep the status the host
            /// passed in.
            /// </summary>
            public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			try
			{
				if(neededText==vsCommandStatusTextWanted.vsCommandStatusTextWantedNone )
				{
					if (commandName == "DesignPatterns.Connect." + _addInName)
					{
						Project selection = DTEUtils.GetSelectedProject(_applicationObject);
                        // Enabled only when no wizard is open and the selected project's guessed
                        // language is not NOLANG. Otherwise the command is unsupported and
                        // invisible, which hides it while a wizard is showing.
                        if (_wizWindow == null && selection != null && selection.GuessProjectType() != CodeLangEnum.NOLANG)
                        {
                            status = vsCommandStatus.vsCommandStatusEnabled |
                                     vsCommandStatus.vsCommandStatusSupported;
                        }
                        else
                        {
                            status = vsCommandStatus.vsCommandStatusUnsupported |
                                   vsCommandStatus.vsCommandStatusInvisible;
                        }
					}
				
					return;
				}
					
			}
			catch (Exception ex)
			{
				Logging.Instance.Log(Logging.LEVELERROR, "Exception thrown in QueryStatus :{0}" , ex.Message);
			}
		}

            /// <summary>
            /// Any command name starting with the add-in's ProgID plus a dot opens the wizard, and
            /// only the default execute option is handled.
            /// </summary>
            public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			try
			{
				Logging.Instance.Log(Logging.LEVELALL, "In Exec: commandName:{0}, executeOption: {1}, varIn= {2}, varOut={3}, handled ={4}", commandName, executeOption, varIn==null?"null":varIn.ToString(), varOut==null?"null":varOut.ToString(), handled);

				handled = false;
				if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
				{
                    if (commandName.StartsWith(_addInInstance.ProgID + "."))
					{
                        
                        bool ret = ShowWizardWindow();
						handled = true;
						Logging.Instance.Log(Logging.LEVELALL, "In Exec: ShowWizardWindow returned :{0}", ret);

					}
				
				}
			}
			catch (Exception ex)
			{
				Logging.Instance.Log(Logging.LEVELERROR, "Exception thrown in  Exec:{0}", ex.Message);
				// After any exception the wizard is disposed and cleared, so the next QueryStatus
				// can enable the command again.
				if (_wizWindow != null)
					_wizWindow.Dispose();

				_wizWindow = null;
			}
		}

		/// <summary>
		/// Keeps one wizard at a time and returns true only once it has been shown. Each read of
		/// TargetProject repeats the project lookup, including the error messages below.
		/// </summary>
		private bool ShowWizardWindow()
		{
			if (_wizWindow != null)
				return false;

			_wizWindow = TargetProject.CreateWizardWindowFromProject(this);

			if (_wizWindow == null)
			{
				MessageBox.Show(this, string.Format("Unable to create the wizard for project{0} and the {1} language", TargetProject.Name, TargetProject.GuessProjectType()));
				return false;
			}
                                            
			// A wizard without the IProjectInfo service cannot raise the generation callbacks, so
			// it is disposed and _wizWindow is reset to allow another attempt.
			IProjectInfo service = _wizWindow.GetAsService<IProjectInfo>();
			if (service == null)
			{
				MessageBox.Show(this, string.Format("The wizard for project {0} and the {1} language\r\n did not implemented correctly the IServiceProvider interface", TargetProject.Name, TargetProject.GuessProjectType()));
				_wizWindow.Dispose();
				_wizWindow = null;
				return false;
			}



			// Handlers are attached before ShowWizardWindow so they are in place when the wizard
			// starts. wizForm_WizardWindowClosed detaches the same two.
			service.UpdateVSProject += new UpdateVSProjectDelegate(wizForm_GeneratePattern);
			service.CanUpdateVSProject += new CanUpdateVSProjectDelegate(wizForm_CanGeneratePattern);

			_wizWindow.WizardWindowClosed += new WizardWindowClosedDelegate(wizForm_WizardWindowClosed);
			
			_wizWindow.ShowWizardWindow(this);
		
			return true;
		}

		/// <summary>
		/// Detaches the generation callbacks and disposes the wizard. When the wizard asks to
		/// restart, the IDE is relaunched elevated instead, and the registry value lets the new
		/// instance reopen the wizard from _selectionEvents_OnChange.
		/// </summary>
		private void wizForm_WizardWindowClosed(object sender, EventWizardWindowClosed evclosed)
		{
			if (_wizWindow != null)
			{
				IProjectInfo service = _wizWindow.GetAsService<IProjectInfo>();

				if (service != null)
				{
					service.UpdateVSProject -= new UpdateVSProjectDelegate(wizForm_GeneratePattern);
					service.CanUpdateVSProject -= new CanUpdateVSProjectDelegate(wizForm_CanGeneratePattern);

					#region resetaddin hack
					if (_wizWindow.IsRestarting)
						{
							_wizWindow.Dispose();
							_wizWindow = null;

							// The solution path is read before Quit, which shuts down the IDE this
							// add-in is driving.
							string fullSlnName = _addInInstance.DTE.Application.Solution.FullName;
							_addInInstance.DTE.Quit();
							
							RegistryKey subKey = Registry.CurrentUser.CreateSubKey("Software\\DesignPatterns\\VS2013", RegistryKeyPermissionCheck.Default);
							if (subKey != null)
							{
								// A missing or unsaved solution is stored as "nothing", which
								// _selectionEvents_OnChange will not match to an open solution.
								subKey.SetValue("SolutionName", fullSlnName == null || !File.Exists(fullSlnName) ? "nothing" : fullSlnName, RegistryValueKind.String);
								subKey.Close();
							}

							ProcessStartInfo startInfo = new ProcessStartInfo();
							startInfo.UseShellExecute = true;
							startInfo.WorkingDirectory = Environment.CurrentDirectory;
							startInfo.FileName = Utils.VSPath;
							string typeName = this.GetType().FullName;
							// Gives the quoted solution path, /resetaddin and this type's full
							// name, e.g. "\"C:\\src\\App.sln\" /resetaddin
							// DesignPatterns.Connect".
							startInfo.Arguments = "\"" + fullSlnName + "\" /resetaddin  " + typeName;
							// With UseShellExecute true, the "runas" verb asks Windows to start
							// the process elevated, which is why the selection handler checks the
							// Administrator role.
							startInfo.Verb = "runas";
							Process.Start(startInfo);
							
							return;
						}
					#endregion resetaddin hack
				}
				_wizWindow.Dispose();
			}
			
			_wizWindow = null;
		}

		/// <summary>
		/// Works in phases: resolve the project and language provider from the wizard, validate
		/// every file, open evgen.Url on success, add the files, roll back on failure, then open
		/// each added file. Each failure path sets ErrorMsg and leaves Result as the caller should
		/// see it.
		/// </summary>
		void wizForm_GeneratePattern(IServiceProvider isp, EventGeneration evgen )
		{
			evgen.ErrorMsg = null;
			evgen.Result = ResultEnum.NONE;
			
			if (isp == null)
			{
				evgen.ErrorMsg = "The Sender is null or not a IServiceProvider";
				return;
			}

			IProjectInfo iProjInfo = isp.GetAsService<IProjectInfo>();
			
			Project proj = iProjInfo.GetAsService<Project>();
			if (proj == null)
			{
				evgen.ErrorMsg = "Can not get the project reference for " + (iProjInfo == null?"null IprojectInfo":iProjInfo.FileName);
				return;
			}

			ILanguageProvider iLangProvider = isp.GetAsService<ILanguageProvider>();
			if (iLangProvider == null)
			{
				evgen.ErrorMsg = "Can not get the the language Provider reference for " + proj.Name;
				return;
			}
			
			
			bool conflict = false;

			if (evgen.Files == null)
			{
				evgen.ErrorMsg = "No files found";
				return;
			}
				
				// Stops at the first file that fails. Retry maps to RETRY, and Cancel maps to
				// SUCCESS so the wizard treats the attempt as finished.
				foreach (string itemFile in from x in evgen.Files select x.itemName)
				{
					
					evgen.Result = CanAddToProject(proj, itemFile, iLangProvider, out evgen.ErrorMsg);
					if (evgen.Result != ResultEnum.SUCCESS)
					{
						conflict = true;
						Logging.Instance.Log(Logging.LEVELALL, "Can not add '{0}' to project because {1}",
							itemFile, evgen.ErrorMsg);
						DialogResult dialResult = MessageBox.Show(this,
							evgen.ErrorMsg + "\r\nYou can atempt to resolve the conflicts before generating again.\r\nDo you want to retry?",
							"DesignPatterns conflict",
							MessageBoxButtons.RetryCancel, MessageBoxIcon.Question);

						if (dialResult == DialogResult.Retry)
							evgen.Result = ResultEnum.RETRY;
						else
							evgen.Result = ResultEnum.SUCCESS;

						break;
					}

				}

				if (evgen.Result == ResultEnum.SUCCESS)
				{
					// Opens the URL in an external browser or inside the IDE, depending on the
					// configured destination. Other values open nothing.
					switch (Utils.OnlineResourcesDestination)
					{
						case Utils.OnlineDestination.ExternalBrowser:
						Process proc = new Process();
						proc.StartInfo = new ProcessStartInfo(evgen.Url);
						proc.Start();

						break;
					case Utils.OnlineDestination.MSIDE:
						ItemOperations io =  _applicationObject.DTE.ItemOperations;
						if (io != null)
							io.Navigate(evgen.Url, vsNavigateOptions.vsNavigateOptionsDefault);
						break;
					}
				}

				// After any validation conflict no file is added, whatever the user chose.
				if (conflict)
					return;

				bool retryAdd = false;
				List<string> filesAdded = new List<string>();


				// Each file is added in turn. A failure stops the loop, and the finally block
				// records what has to be rolled back.
				foreach (FileData itemF in evgen.Files)
				{
					ProjectItem pi = null;
					try
					{
						// C# and VB files are moved into the project directory under itemName and
						// linked in place. Other languages are added as a copy and renamed to
						// itemName below.
						if (iProjInfo.CodeLang == CodeLangEnum.CS || iProjInfo.CodeLang ==  CodeLangEnum.VB)
						{
							string destFileName = System.IO.Path.Combine(proj.GetProjectProperties()["ProjectDirectory"], itemF.itemName);
							File.Move(itemF.fileNameCopy, destFileName);
							pi = proj.ProjectItems.AddFromFile(destFileName);
						}
						else
						{
                            pi = proj.ProjectItems.AddFromFileCopy(itemF.fileNameCopy);
						}
					
						// A null item counts as a failed add. Retry maps to RESTART and Cancel to
						// SUCCESS, and retryAdd triggers the rollback after the loop.
						if (pi == null)
						{
							Logging.Instance.Log(Logging.LEVELALL, "Unable to add ProjectItem");
							retryAdd = true;

							DialogResult dialResult = MessageBox.Show(this,
								"Unable to add ProjectItem\r\nYou can atempt to resolve the conflicts before generating again.\r\nDo you want to retry?",
								"DesignPatterns generation error",
								MessageBoxButtons.RetryCancel, MessageBoxIcon.Question);

							if (dialResult == DialogResult.Retry)
								evgen.Result = ResultEnum.RESTART;
							else
								evgen.Result = ResultEnum.SUCCESS;

							evgen.ErrorMsg = "Unable to add ProjectItem";

							evgen.ErrorMsg = "Can not AddNewItem to _applicationObject.ItemOperations";

							if (File.Exists(itemF.fileNameCopy))
								File.Delete(itemF.fileNameCopy);

							break;
						}

						if (iProjInfo.CodeLang != CodeLangEnum.CS && iProjInfo.CodeLang != CodeLangEnum.VB)
						{
							pi.Name = itemF.itemName;
						}
						// The temporary copy is removed once the item is in the project. For moved
						// files it no longer exists, so the delete is skipped.
						if (File.Exists(itemF.fileNameCopy))
							File.Delete(itemF.fileNameCopy);

						evgen.Result = ResultEnum.SUCCESS;
					}

					catch (Exception ex)
					{
						Logging.Instance.Log(Logging.LEVELALL, "pi.Name thrown exception :{0}", ex.Message);
						DialogResult dialResult = MessageBox.Show(this,
							ex.Message + "\r\nYou can atempt to resolve the conflicts before generating again.\r\nDo you want to retry?",
							"DesignPatterns conflict",
							MessageBoxButtons.RetryCancel, MessageBoxIcon.Question);

						if (dialResult == DialogResult.Retry)
							evgen.Result = ResultEnum.RESTART;
						else
							evgen.Result = ResultEnum.SUCCESS;
							
						evgen.ErrorMsg = ex.Message;

						retryAdd = true;

						if (File.Exists(itemF.fileNameCopy))
							File.Delete(itemF.fileNameCopy);

						break;
					}	

					finally
					{
						// Runs after a success, a null item and an exception. On failure a created
						// item is removed at once, and a missing one is recorded by name so the
						// rollback also tries to delete it. On success the item's final name is
						// recorded.
						if (evgen.Result != ResultEnum.SUCCESS)
						{
							if (pi != null)
							{
								pi.ContainingProject.DeleteProjectItem(pi.Name);
								pi = null;
							}
							else
							{
								filesAdded.Add(itemF.itemName);
							}
						}
						else if (pi != null)
						{
							filesAdded.Add(pi.Name);
						}
					}

					if (evgen.Result != ResultEnum.SUCCESS)
					{
						// del last unsuccessfully added file
						if (File.Exists(itemF.fileNameCopy))
							File.Delete(itemF.fileNameCopy);

						break; // for each
					}

				}// for each file

			
				// On either failure path every recorded item is deleted from the project by name,
				// whatever the user chose, and no file is opened.
				if (retryAdd)
				{
					// delete succesfully added project items
					
					filesAdded.ForEach(x => proj.DeleteProjectItem(x));
					return;
				}

				// Opens each added file in the code view, or activates it if already open. Errors
				// are logged per file so one failure does not stop the rest.
				filesAdded.ForEach(delegate(string itemName)
				{
					try
					{
						ProjectItem pi = proj.ProjectItems.FindProjectItemByName(itemName);
						if (!pi.get_IsOpen(Constants.vsViewKindCode))
						{
							Window wnd = pi.Open(Constants.vsViewKindCode);
							wnd.Visible = true;
							wnd.Activate();
						}
						else
						{
							pi.Document.Activate();
						}
					}
					catch (Exception ex)
					{
						Logging.Instance.Log(Logging.LEVELALL, "Exception thrown while showing '{0}':{1}", itemName, ex.Message);
					}
				});
		}
	  #region IWIN32WINDOW_IMPEMENTATION
		/// <summary>
		/// Prefers the selected project, then the active solution project. Otherwise it adds a
		/// throwaway text file named "&lt;guid&gt;.txt" to see which project receives new items,
		/// and deletes it in the finally block. Returns null when none is found, and each read can
		/// create and remove that temporary item.
		/// </summary>
		private Project TargetProject
		{
			get
			{
				//try to find a selected project ignoring the _wizWindow appearance, to allow user to switch to a different proeject and see if the current generation can be done
				Project proj  = DTEUtils.GetSelectedProject(_applicationObject);

				if (proj != null)
					return proj;

				proj = DTEUtils.GetActiveSolutionProject(_applicationObject);
				if (proj != null)
					return proj;


				ProjectItem pi = null;
				try
				{
					string tempFilename = Guid.NewGuid().ToString() + ".txt";
					pi = _applicationObject.ItemOperations.AddNewItem(@"General\Text File", tempFilename);
					if (pi != null)
						proj = pi.ContainingProject;
				}

				finally
				{
					if (pi != null && proj != null)
					{
						proj.DeleteProjectItem(pi.Name);
					}
				}
					
				return proj;
			}
		}
		
		/// <summary>
		/// Validates only when the wizard is on tab 2, and other tabs pass at once. A null sender
		/// or project leaves Result as NONE with a message. A null file list passes, and the loop
		/// stops at the first failing file, keeping its Result and ErrorMsg.
		/// </summary>
		void wizForm_CanGeneratePattern(IServiceProvider isp, EventValidaton evval)
		{
			evval.ErrorMsg = null;
			evval.Result = ResultEnum.NONE;
			
			if (evval.SelIndex != 2 /*the generate file tab*/)
			{
				evval.Result = ResultEnum.SUCCESS;
				return;
			}

			if (isp == null)
			{
				evval.ErrorMsg = "The Sender is null or not a IServiceProvider";
				Logging.Instance.Log(2, "In Connect.wizForm_CanGeneratePattern " + evval.ErrorMsg);
				return;
			}

            IProjectInfo iProjInfo = Utils.GetAsService<IProjectInfo>(isp);
            Project proj = Utils.GetAsService<Project>(iProjInfo);

			if (proj == null)
			{
				evval.ErrorMsg = "Can not get the project reference for " + (iProjInfo == null?"null IprojectInfo":iProjInfo.FileName);
                Logging.Instance.Log(2, "In Connect.wizForm_CanGeneratePattern " + evval.ErrorMsg);
				return;
			}

            // A language provider carried on the event takes precedence over the one the project
            // info service supplies.
            ILanguageProvider iLangProvider = evval.LangProvider != null ? evval.LangProvider : Utils.GetAsService<ILanguageProvider>(iProjInfo);


			if (evval.Files == null)
			{
				evval.Result = ResultEnum.SUCCESS;
				Logging.Instance.Log(2, "In Connect.wizForm_CanGeneratePattern No Files found");

				return;
			}

			#region Generation and Validation
			foreach (string itemFile in evval.Files)
			{
                evval.Result = CanAddToProject(proj, itemFile, iLangProvider, out evval.ErrorMsg);
		
				if (evval.Result != ResultEnum.SUCCESS)
				{
					Logging.Instance.Log(2, "In Connect.wizForm_CanGeneratePattern failed to add file" + itemFile);
					break;
				}
			}
			#endregion
		}
		
		/// <summary>
		/// Maps each check to a result: null project gives RESTART, null provider NONE, a HasFile
		/// hit FAILURE, a rejected extension NONE, an existing project item CONFLICT, otherwise
		/// SUCCESS. An exception gives NONE with its message. E.g. "C:\\tmp\\Foo.cs" is reduced to
		/// "Foo.cs" and its extension ".cs" is checked.
		/// </summary>
		static ResultEnum CanAddToProject(Project proj,string newfile, ILanguageProvider lp, out string ErrorMsg)
		{
			ResultEnum ret = ResultEnum.NONE;
			ErrorMsg = null;

			try
			{
				if (proj == null)
				{
					ErrorMsg = "The Project reference is null";
					Logging.Instance.Log(Logging.LEVELERROR, ErrorMsg + " in Connect.CanAddToProject");
					return ResultEnum.RESTART;
				}

				if (lp == null)
				{
					ErrorMsg = "The Language Provider is null";
					Logging.Instance.Log(Logging.LEVELERROR, ErrorMsg + " in Connect.CanAddToProject");
					return ResultEnum.NONE;
				}

				newfile = Path.GetFileName(newfile);
				bool hasIt = proj.HasFile(newfile);

				if (hasIt)
				{
					ErrorMsg =string.Format("The file '{0}' already exists in '{1}' project's folder",
										 newfile, proj.Name);

					Logging.Instance.Log(Logging.LEVELERROR, "In Connect.CanAddToProject" + ErrorMsg);
					return ResultEnum.FAILURE;
				}
				
				string extension = Path.GetExtension(newfile);
				if (!lp.IsValidExtension(extension))
				{
					ErrorMsg = string.Format("The  '{0}' extension is incompatible with project's Language provider'{1}'",
										 extension, lp);

					Logging.Instance.Log(Logging.LEVELERROR, "In Connect.CanAddToProject" + ErrorMsg);
					return ResultEnum.NONE;

				}
				Logging.Instance.Log(Logging.LEVELALL, "In Connect.CanAddToProject proj.Kind :{0}, proj.Name = {1}, lang = {2}",
					 proj.Kind, proj.Name, lp);



				// An item already in the project is opened or activated before returning CONFLICT,
				// so the user sees the clashing file.
				ProjectItem pi = proj.FindProjectItemByName(newfile);
				
				if (pi != null)
				{
					if (!pi.get_IsOpen(Constants.vsViewKindCode))
					{
						Window wnd = pi.Open(Constants.vsViewKindCode);
						wnd.Visible = true;
						wnd.Activate();
					}
					else
					{
						pi.Document.Activate();
					}
					ErrorMsg =string.Format("FileItem '{0}' already exists in the '{1}' project",
										 newfile,proj.Name);

					Logging.Instance.Log(Logging.LEVELERROR, "In Connect.CanAddToProject" + ErrorMsg);
					return ResultEnum.CONFLICT;
				}

				ret = ResultEnum.SUCCESS;
			}
			catch (Exception ex)
			{
				Logging.Instance.Log(Logging.LEVELERROR, "In Connect.CanAddToProject exception thrown:" + ex.Message);
				ErrorMsg = ex.Message;
			}

			return ret;
			
		}

		/// <summary>
		/// Exposes the IDE main window handle so MessageBox.Show(this, ...) and the wizard are
		/// parented to the IDE window.
		/// </summary>
		public IntPtr Handle
		{
			get { return new IntPtr(_applicationObject.MainWindow.HWnd); }
		}

		#endregion
		
		/// <summary>
		/// Used in both the log file name and the command name that QueryStatus matches.
		/// </summary>
		private   readonly    string        _addInName = "DesignPatterns";

		#region IDTExtensibility2 Members

		private DTE2                _applicationObject;
		private AddIn               _addInInstance;
		/// <summary>
		/// Holds the single open wizard. Null means none is open, which lets QueryStatus enable the
		/// command and ShowWizardWindow create a new one.
		/// </summary>
		private IWizardWindow       _wizWindow;
		private SolutionEvents      _solutionEvents;
		private SelectionEvents     _selectionEvents;
		private Dictionary<string, CommandBarButton> _commandBarButtons;

		#endregion
		}
}
