using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DesignPatterns.Tests
{
	/// <summary>
	/// Runs the product as Visual Studio does: its assemblies load from the extension folder (so MEF scans only them),
	/// its windows on one UI thread; settings live in the test host's registry (HOME set by the run settings).
	/// </summary>
	internal static class Host
	{
		public static readonly string ExtensionFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Extension");
		private static Control _invoker;
		private static readonly List<Func<Form, bool>> _answers = new List<Func<Form, bool>>();
		private static readonly HashSet<Form> _answered = new HashSet<Form>();

		/// <summary>MEF composed through the product, as the package composes it (never from the tests' own folder)</summary>
		public static Common.MEFController Mef
		{
			get
			{
				if (!_mefReady)
				{
					// Creating providers once composes MEF through the product; later reads reuse
					// the same instance.
					new TestProjectInfo(Common.CodeLangEnum.None).CreateSpecificLanguageProviders(null);
					_mefReady = true;
				}
				return Common.MEFController.Instance;
			}
		}
		private static bool _mefReady;

		/// <summary>runs the body on the UI thread</summary>
		public static void Run(Action body)
		{
			if (_invoker == null)
				StartUiThread();
			Exception error = null;
			// Invoke blocks until the body ends; an exception is carried back and rethrown on the
			// test's thread with its message kept.
			_invoker.Invoke((Action)(() =>
			{
				try
				{
					body();
				}
				catch (Exception ex)
				{
					error = ex;
				}
				finally
				{
					// Leftover answers and open forms are cleared so the next Run starts empty.
					_answers.Clear();
					// ToArray is needed because disposing a form changes OpenForms.
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
						f.Dispose();
				}
			}));
			if (error != null)
				throw new Exception(error.Message, error);
		}

		private static void StartUiThread()
		{
			var ready = new ManualResetEvent(false);
			var thread = new Thread(() =>
			{
				_invoker = new Control();
				// The handle must exist before Invoke can marshal calls to this thread.
				_invoker.CreateControl();
				// A Forms timer ticks on this thread even inside ShowDialog's modal loop, so
				// dialogs get answered while a body waits on them.
				var timer = new System.Windows.Forms.Timer { Interval = 50 };
				timer.Tick += (s, e) => AnswerDialogs();
				timer.Start();
				ready.Set();
				Application.Run();
			});
			// Windows Forms requires an STA thread; as a background thread it does not keep the
			// process alive.
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			ready.WaitOne();
		}

		/// <summary>the next modal dialog that shows is handed to the answer (which closes it)</summary>
		public static void Answer(Func<Form, bool> answer)
		{
			_answers.Add(answer);
		}

		/// <summary>answers the next message box with the result, keeping its text</summary>
		public static Func<string> AnswerMessage(DialogResult result)
		{
			string text = null;
			Answer(f =>
			{
				// A form that is not a message box is refused, so this answer stays first in the
				// queue.
				if (!f.GetType().FullName.Contains("MessageBox"))
					return false;
				text = MessageText(f);
				f.DialogResult = result;
				return true;
			});
			return () => text;
		}

		public static string MessageText(Form messageBox)
		{
			var field = messageBox.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			// Uses the private msgbox_text field when the form has one; otherwise the form's Text.
			return field == null ? messageBox.Text : (string)field.GetValue(messageBox);
		}

		private static void AnswerDialogs()
		{
			if (_answers.Count == 0)
				return;
			// At most one form is answered per tick. _answered keeps a form that is still closing
			// from taking a second answer.
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !_answered.Contains(f)).ToArray())
			{
				var answer = _answers[0];
				_answers.RemoveAt(0);
				_answered.Add(f);
				if (!answer(f))
				{
					// A refused answer goes back to the front and the form is unmarked, so a later
					// tick tries again.
					_answers.Insert(0, answer);
					_answered.Remove(f);
				}
				return;
			}
		}

		/// <summary>pumps messages until the condition holds</summary>
		public static void WaitFor(Func<bool> condition, string what, int seconds = 20)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds)
					throw new TimeoutException("Timed out waiting for " + what);
				// DoEvents keeps the UI thread handling messages, timer ticks included, while it
				// waits.
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			// Single throws when the name is missing or found more than once.
			return (T)parent.Controls.Find(name, true).Single();
		}

		public static T Field<T>(object obj, string name)
		{
			return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
		}

		/// <summary>a settings hive of our own: nothing registered, UpdateUrl at the update server's stand-in</summary>
		public static void ResetSettings()
		{
			// false: a missing key is not an error.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\DesignPatterns", false);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Common.Utils.AppHive))
				key.SetValue("UpdateUrl", new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update-server", "latest.xml")).AbsoluteUri);
		}

		/// <summary>runs the body as if the package's installed version were the one given</summary>
		internal static void Installed(Version version, Action body)
		{
			var property = typeof(Common.MEFController).GetProperty("DPEntryAssembly");
			var entry = Common.MEFController.Instance.DPEntryAssembly;
			// A dynamic assembly with the given version takes the entry assembly's place; the real
			// one is restored even if the body throws.
			property.SetValue(Common.MEFController.Instance, AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("DesignPatterns") { Version = version }, System.Reflection.Emit.AssemblyBuilderAccess.Run));
			try
			{
				body();
			}
			finally
			{
				property.SetValue(Common.MEFController.Instance, entry);
			}
		}

		/// <summary>a project folder with the project file and a source file</summary>
		public static string MakeProject(string fileName, string content)
		{
			// Each call gets its own folder, so projects never share files; Models/Order.cs is
			// always present.
			string dir = Path.Combine(Path.GetTempPath(), "dptests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "Models"));
			File.WriteAllText(Path.Combine(dir, "Models", "Order.cs"), "class Order {}");
			string path = Path.Combine(dir, fileName);
			File.WriteAllText(path, content);
			return path;
		}
	}

	/// <summary>a project as the package describes it to the wizard</summary>
	public class TestProjectInfo : DesignPatternsWizard.ProjectInfo
	{
		public TestProjectInfo(Common.CodeLangEnum lang)
			: base(lang, "/tmp/Sample/Sample.sln")
		{
			ProjectName = "Sample";
			FileName = "/tmp/Sample/Sample.csproj";
			ProjectProperties = new Dictionary<string, string> { { "RootNamespace", "Acme.Sample" } };
		}
	}
}
