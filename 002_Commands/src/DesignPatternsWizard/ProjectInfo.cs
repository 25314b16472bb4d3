using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Common;

namespace DesignPatternsWizard
{
	/// <summary>
	/// The project the wizard generates code into: its language and properties, the language providers
	/// that serve it, and the events through which the host validates and adds the generated files.
	/// </summary>
	public class ProjectInfo : IProjectInfo
	{
		public ProjectInfo(CodeLangEnum codeLang, string solutionFileName)
		{
			CodeLang = codeLang;
			SolutionFileName = solutionFileName;
			ProjectProperties = new Dictionary<string, string>();
		}

		#region IProjectInfo Members
		public string ProjectName { get; protected set; }

		public string FileName { get; protected set; }

		public string SolutionFileName { get; protected set; }

		public CodeLangEnum CodeLang { get; protected set; }

		public Dictionary<string, string> ProjectProperties { get; protected set; }

		public TimeSpan LoadingTime { get; private set; }

		public IWizardWindow WizardWindow { get; internal set; }

		public event CanUpdateVSProjectDelegate CanUpdateVSProject;

		public event UpdateVSProjectDelegate UpdateVSProject;

		public void OnValidatePattern(object sender, EventValidaton e)
		{
			if (CanUpdateVSProject != null)
				CanUpdateVSProject(sender as IServiceProvider ?? this, e);
		}

		public void OnUpdateVSProject(object sender, EventGeneration e)
		{
			if (UpdateVSProject != null)
				UpdateVSProject(sender as IServiceProvider ?? this, e);
		}

		/// <summary>
		/// Instantiates the providers that support the project's language (else those compatible with it) and pass the filter.
		/// </summary>
		public IEnumerable<ILanguageProvider> CreateSpecificLanguageProviders(Predicate<ILanguageProviderMetaData> filter)
		{
			var watch = Stopwatch.StartNew();
			MEFController.ProjectInfo = this;
			var providers = MEFController.Instance.GetLPInstatntiated(md => (md.SupportedLangs & CodeLang) != 0 && (filter == null || filter(md)));
			if (providers.Count == 0)
				providers = MEFController.Instance.GetLPInstatntiated(md => (md.CompatibleLangs & CodeLang) != 0 && (filter == null || filter(md)));
			LoadingTime = watch.Elapsed;
			return providers.Values.ToArray();
		}
		#endregion

		public static void RefreshLangProviders()
		{
			MEFController.Instance.ReComposeParts();
		}

		#region IServiceProvider
		public virtual object GetService(Type serviceType)
		{
			if (serviceType == typeof(IProjectInfo) || serviceType == typeof(ProjectInfo) || serviceType == typeof(IServiceProvider))
				return this;
			if (serviceType == typeof(IWizardWindow))
				return WizardWindow;
			return WizardWindow == null ? null : WizardWindow.GetService(serviceType);
		}
		#endregion
	}
}
