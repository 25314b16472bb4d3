/*
 * Exercises Common through the default language providers: the patterns each provider loads and
 * how their arguments persist, a provider whose repository throws, registering and unregistering a
 * provider and how the composition catalog follows, file generation, argument validation, a search
 * provider's URL escaping and locations, the online version check, and message boxes raised from a
 * worker thread. UI work runs inside Host.Run, and the dialogs it opens are answered by callbacks
 * registered beforehand.
 */
using System;
using System.Collections;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Common;
using DesignPatternsWizard;
using Xunit;

namespace DesignPatterns.Tests
{
	/// <summary>Common: the language providers, their registration, generation, arguments, search providers and the version check</summary>
	public class CommonTests
	{
		/// <summary>
		/// xUnit creates a new instance for every test, so this call runs before each one.
		/// </summary>
		public CommonTests()
		{
			Host.ResetSettings();
		}

		private static ILanguageProvider Provider(CodeLangEnum lang)
		{
			// Single makes the test fail unless exactly one provider serves the language: one that
			// supports it, or, when none does, one that is compatible with it; a null filter adds
			// no further condition.
			return new TestProjectInfo(lang).CreateSpecificLanguageProviders(null).Single();
		}

		[Fact]
		public void EachDefaultProviderLoadsItsLanguagesPatterns()
		{
			foreach (var lang in new[] { CodeLangEnum.CSharp, CodeLangEnum.VB, CodeLangEnum.NativeCpp, CodeLangEnum.ManagedCpp })
			{
				var lp = Provider(lang);
				Assert.Equal(lang, lp.GetAsService<ILanguageProviderMetaData>().SupportedLangs);
				var patterns = lp.LoadTemplates(null).ToArray();
				// The names are sorted first, so the order in which the provider lists its
				// patterns does not matter.
				Assert.Equal(new[] { "Observer", "Singleton" }, patterns.Select(p => p.PatternName).OrderBy(n => n));
				Assert.All(patterns, p =>
				{
					Assert.Equal(lang, p.CodeLanguage);
					Assert.True(File.Exists(p.Description), p.Description);
					Assert.True(File.Exists(p.Picture), p.Picture);
					Assert.All(p.TemplateFiles, f => Assert.Contains("$RootNamespace$", f.FileTemplateContent));
				});
				var singleton = patterns.Single(p => p.PatternName == "Singleton");
				Assert.Equal(StorageType.FileSystem, singleton.DescriptionStoredAs);
				Assert.Equal(".rtf", Path.GetExtension(singleton.Description));
				Assert.Equal("https://en.wikipedia.org/wiki/Singleton_pattern", singleton.OnlineResources);
				var args = singleton.Arguments.ToArray();
				// The pattern carries two kinds of argument: a TemplateArgument with its default
				// value and a TemplateRuntimeArgument whose value comes from the project.
				Assert.Equal("Singleton", args.OfType<TemplateArgument>().Single(a => a.ArgumentName == "ClassName").Value);
				Assert.Equal("Acme.Sample", args.OfType<TemplateRuntimeArgument>().Single(a => a.ArgumentName == "RootNamespace").Value);

				// the pattern keeps its arguments and files: a value set is read again, runtime arguments say so
				args.OfType<TemplateArgument>().Single().Value = "AppLogger";
				Assert.Equal("AppLogger", singleton.Arguments.OfType<TemplateArgument>().Single().Value);
				Assert.Same(singleton.TemplateFiles.First(), singleton.TemplateFiles.First());
				// Sorted so the check holds whatever order the pattern lists its two arguments in.
				Assert.Equal(new[] { false, true }, singleton.Arguments.Select(a => a.IsRuntime).OrderBy(r => r));
				Assert.All(singleton.Arguments, a => Assert.Same(a, a.GetAsService<ITemplateArgument>()));
			}

			// a provider with no metadata, a pattern with nothing but its name: the description is looked up, the default arguments added
			MEFController.ProjectInfo = new TestProjectInfo(CodeLangEnum.CSharp);
			var plain = XElement.Parse("<PatternTemplate PatternName=\"Plain\" CodeLang=\"CSharp\" />");
			var pattern = new TemplatePattern();
			Host.Run(() =>
			{
				// Registered before Init, so any message box it raises is closed with OK; error()
				// stays null unless such a message was answered, so the assertion requires Init to
				// raise none.
				var error = Host.AnswerMessage(DialogResult.OK);
				pattern.Init(new UnlistedProvider(), plain);
				Assert.Null(error());
			});
			// With no description in the element, the pattern ends up with a Url description.
			Assert.Equal(StorageType.Url, pattern.DescriptionStoredAs);
			// Init writes the default argument into the element it was given, so the argument is
			// read back from plain itself.
			Assert.Equal("RootNamespace", plain.Element("TemplateArguments").Element("TemplateArgument").Attribute("ArgumentName").Value);
		}

		private sealed class UnreadableRepository : Repository
		{
			public UnreadableRepository()
			{
				// The constructor always throws, so any provider built on this repository fails
				// while creating it.
				throw new IOException("The template library can't be read");
			}
		}

		private sealed class UnreadableProvider : BaseLanguageProvider<UnreadableRepository, TemplatePattern>
		{
		}

		private sealed class UnlistedProvider : BaseLanguageProvider<Repository, TemplatePattern>
		{
		}

		[Fact]
		public void ProviderWhoseRepositoryFailsIsNotCreated()
		{
			var error = Assert.ThrowsAny<Exception>(() => new UnreadableProvider());
			// The exception may arrive wrapped in another one, so the inner message is checked
			// when there is one.
			Assert.Equal("The template library can't be read", (error.InnerException ?? error).Message);
		}

		[Fact]
		public void ProviderRegistersSwitchesInUseAndUnregisters()
		{
			var lp = Provider(CodeLangEnum.VB);
			// Before any registration the Plugins hive is absent, and the names come back null
			// rather than empty.
			Assert.Null(Utils.LangProviderRegistration.GetRegisteredLPNames());

			// a new registration is in use, an existing one takes the InUse asked for
			Assert.True(lp.RegisterLP(false, null, null, null));
			var registration = Utils.LangProviderRegistration.GetLanguageProviderRegistration("Default VB");
			Assert.True(registration.InUse);
			// Location is the assembly file holding Utils, which the catalog loads later.
			Assert.Equal(typeof(Utils).Assembly.Location, registration.Location);
			Assert.Equal("Default VB", Utils.LangProviderRegistration.GetRegisteredLPNames().Single(), ignoreCase: true);
			Assert.True(WizardUtils.IsProviderInUse(lp.GetAsService<ILanguageProviderMetaData>()));
			lp.RegisterLP(false, null, null, null);
			// The registration read earlier sees the change because InUse reads the registry on
			// every access.
			Assert.False(registration.InUse);
			Assert.False(WizardUtils.IsProviderInUse(lp.GetAsService<ILanguageProviderMetaData>()));
			registration.InUse = true;
			Assert.True(Utils.LangProviderRegistration.GetLanguageProviderRegistration("Default VB").InUse);

			// the catalog follows the registrations: the registered assemblies, else the extension folder
			ProjectInfo.RefreshLangProviders();
			// Reads the container's private field to see which catalogs were composed; the same
			// Catalogs collection is inspected again after the second refresh, so the aggregate
			// catalog changes its list in place.
			var catalogs = ((AggregateCatalog)Host.Field<CompositionContainer>(MEFController.Instance, "_container").Catalog).Catalogs;
			Assert.Contains(catalogs.OfType<AssemblyCatalog>(), c => c.Assembly.Location == registration.Location);
			Assert.Empty(catalogs.OfType<DirectoryCatalog>());
			// Four providers load either way, one for each language checked in the first test.
			Assert.Equal(4, MEFController.Instance.LoadedLangProviders.Count());

			Assert.True(lp.UnregisterLP(new Hashtable()));
			// The second call finds no registration left and returns false.
			Assert.False(lp.UnregisterLP(new Hashtable()));
			Assert.Null(Utils.LangProviderRegistration.GetLanguageProviderRegistration("Default VB"));
			// The Plugins hive outlives its last provider key, so the names are now empty rather
			// than null.
			Assert.Empty(Utils.LangProviderRegistration.GetRegisteredLPNames());
			ProjectInfo.RefreshLangProviders();
			// With no registration left the catalog falls back to the extension folder; a trailing
			// '/' is trimmed before the paths are compared.
			Assert.Equal(Host.ExtensionFolder, catalogs.OfType<DirectoryCatalog>().Single().FullPath.TrimEnd('/'));
			Assert.Equal(4, MEFController.Instance.LoadedLangProviders.Count());
		}

		[Fact]
		public void GenerateCodeFilesWritesLogoAndSubstitutedTemplates()
		{
			var lp = Provider(CodeLangEnum.CSharp);
			var observer = lp.LoadTemplates(null).Single(p => p.PatternName == "Observer");
			var args = observer.Arguments.ToArray();
			args.OfType<TemplateArgument>().Single().Value = "WeatherStation";
			observer.Arguments = args;

			var files = lp.GenerateCodeFiles(observer).ToArray();

			// One file is generated for each template file, with the item names in this order.
			Assert.Equal(new[] { "IObserver.cs", "Subject.cs" }, files.Select(f => f.itemName));
			string text = File.ReadAllText(files[1].fileNameCopy);
			// The header ends its lines with CRLF, while the substituted template keeps its own LF
			// line ends, as the next checks show.
			Assert.StartsWith("//This source code was generated using Visual Studio Design Patterns add-in\r\n//You can find", text);
			Assert.Contains("namespace Acme.Sample\n", text);
			Assert.Contains("public class WeatherStation\n", text);
			// No '$' left means every placeholder in the template had a matching argument.
			Assert.DoesNotContain("$", text);
			Assert.Contains("void Update(WeatherStation subject);", File.ReadAllText(files[0].fileNameCopy));
		}

		[Fact]
		public void IsValidArgumentAllowsDotsOnlyInsideRuntimeArguments()
		{
			var lp = Provider(CodeLangEnum.CSharp);
			var args = lp.LoadTemplates(null).Single(p => p.PatternName == "Singleton").Arguments.ToArray();
			ITemplateArgument custom = args.OfType<TemplateArgument>().Single(), runtime = args.OfType<TemplateRuntimeArgument>().Single();
			// The value is set on the argument object itself before validating it, so every case
			// reuses the same two arguments.
			Func<ITemplateArgument, string, bool> valid = (a, value) =>
			{
				a.Value = value;
				return lp.IsValidArgument(a);
			};

			// A custom argument must be one identifier: no dots, no leading digit, not blank and
			// not null.
			Assert.True(valid(custom, "Logger2"));
			Assert.False(valid(custom, "Acme.Logger"));
			Assert.False(valid(custom, "2Logger"));
			Assert.False(valid(custom, "  "));
			Assert.False(valid(custom, null));
			// A runtime argument may be a dotted name, but with no empty part at either end and no
			// other punctuation.
			Assert.True(valid(runtime, "Acme.Sample2"));
			Assert.False(valid(runtime, "Acme.Sample."));
			Assert.False(valid(runtime, ".Acme"));
			Assert.False(valid(runtime, "Acme-Sample"));
		}

		[Fact]
		public void SearchProviderEscapesTheSelectionAndKeepsItsLocationsSupported()
		{
			var google = Host.Mef.SearchProviders.Single(s => s.Metadata.ProviderName == "Google");
			var context = google.CreateContext(null);
			// The surrounding spaces are trimmed and reserved characters are percent-encoded, with
			// a space as %20 rather than '+'.
			context.SelectedText = " C# a/b+c ";
			Assert.Equal("http://www.google.com/search?q=C%23%20a%2Fb%2Bc", google.GetNavigationUrl(context));
			context.SelectedText = "a && b?c=d";
			Assert.Equal("http://www.google.com/search?q=a%20%26%26%20b%3Fc%3Dd", google.GetNavigationUrl(context));

			Assert.Equal(WindowPopupEnum.CodeWindow | WindowPopupEnum.XAMLEditor | WindowPopupEnum.ErrorList | WindowPopupEnum.HTML, google.SearchLocations);
			// Only supported locations are kept: the extra bit is dropped and ReferenceItem stays.
			google.SearchLocations = WindowPopupEnum.ReferenceItem | (WindowPopupEnum)0x100;
			Assert.Equal(WindowPopupEnum.ReferenceItem, google.SearchLocations);
		}

		[Fact]
		public void VersionCheckReportsOnlyANewerReadableVersion()
		{
			string url;
			float version;
			Assert.True(Utils.NewOnlineVersionExists(out url, out version));
			// The document configured at the start names 1.1, which is newer than the installed
			// version.
			Assert.Equal(1.1f, version);
			Assert.Equal("http://wizard-updates.example/DesignPatterns-1.1.vsix", url);
			Assert.Equal("1.1", Utils.LastOnlineVer);

			string doc = Path.GetTempFileName();
			File.WriteAllText(doc, "<LatestVersion Version=\"1.0\" Url=\"http://wizard-updates.example/DesignPatterns-1.0.vsix\" />");
			// A file URI works because WebClient reads local files as well as http addresses.
			Utils.SetSetting("UpdateUrl", new Uri(doc).AbsoluteUri);
			// 1.0 is read and returned in version, but it is not newer, so the result is false.
			Assert.False(Utils.NewOnlineVersionExists(out url, out version));
			Assert.Equal(1.0f, version);

			File.Delete(doc);
			// Once the file is gone the download throws, and both out values keep the values
			// cleared at the start.
			Assert.False(Utils.NewOnlineVersionExists(out url, out version));
			Assert.Equal(0f, version);
			Assert.Null(url);

			// with 1.1 installed, the version written as 1.1 is not newer, 1.2 is
			Host.Installed(new Version(1, 1), () =>
			{
				Assert.False(Utils.IsNewerThanCurrent(1.1f));
				Assert.True(Utils.IsNewerThanCurrent(1.2f));
			});
		}

		[Fact]
		public void ShowMessageBoxShowsOnTheOwnersThread()
		{
			Host.Run(() =>
			{
				var owner = new Form();
				owner.Show();
				bool? onOwnersThread = null;
				string text = null;
				Host.Answer(f =>
				{
					// Runs inside the dialog: InvokeRequired false means the box is on the thread
					// that owns its handle.
					onOwnersThread = !f.InvokeRequired;
					text = Host.MessageText(f);
					f.DialogResult = DialogResult.OK;
					return true;
				});
				// The box is raised from a pool thread; blocking on worker.Result right away would
				// keep the owner's thread from running the marshalled call, so the test waits with
				// Host.WaitFor instead.
				var worker = Task.Run(() => Utils.ShowMessageBox(owner, "from a worker", "Caption"));
				Host.WaitFor(() => worker.IsCompleted, "the message box");
				Assert.Equal(DialogResult.OK, worker.Result);
				Assert.True(onOwnersThread);
				Assert.Equal("from a worker", text);
			});
		}
	}
}
