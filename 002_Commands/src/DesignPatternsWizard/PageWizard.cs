/*
 * Lets a tab page act as a service provider inside a wizard tab control and checks whether the
 * wizard's selected pattern is ready for generation. OnParentChanged caches the parent ITabWizard,
 * which both GetService and Validate read, so a page must sit in such a control before Validate is
 * called. Validate stops at the first failing check; otherwise it passes the filled event to the
 * project info service.
 */
using Common;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Linq;
namespace DesignPatternsWizard
{
	/// <summary>
	/// Derive your PageWizard from this base class. Only ParentChanged and Validation events are overriden .
	/// </summary>
	public class PageWizard : TabPage, IPageWizard
	{
		private ITabWizard _parentTabWizard = null;
            public object GetService(Type serviceType)
            {
                // Services resolve in order: the page itself, then the parent wizard, then the
                // component's own site.
                if (serviceType == typeof(IPageWizard) || serviceType == typeof(IServiceProvider))
                {
                    return this;
                }
                object o = _parentTabWizard == null ? null : _parentTabWizard.GetService(serviceType);
                if (o != null)
                    return o;
                return base.GetService(serviceType);
            }

		protected override void OnParentChanged(EventArgs e)
		{
			_parentTabWizard = this.Parent as ITabWizard;
			base.OnParentChanged(e);
		}

		public EventValidaton Validate(int index, ILanguageProvider ilp)
		{
			EventValidaton ev = new EventValidaton()
			{
				SelIndex = index,
				Files = null,
				LangProvider = ilp
			};
			ITemplatePattern crtPattern = _parentTabWizard.SelectedPattern;
			if (crtPattern == null)
			{
				ev.Result = ResultEnum.UnknownError;
				ev.ErrorMsg = "Corrupted pattern template";
				return ev;
			}
			if (crtPattern.TemplateFiles == null)
			{
				try
				{
					// Result is set before the try, so it still holds if the licence check throws;
					// only the message then differs.
					ev.Result = ResultEnum.UnlicensedLanguageProvider;
					IWizardWindow wz = _parentTabWizard.GetAsService<IWizardWindow>();
					ev.ErrorMsg = crtPattern.CanGeneratePattern(wz) ? "Unlicensed pattern template.Restarting Visual Studio might fix it." : "Unlicensed pattern template";
				}
				catch
				{
					ev.ErrorMsg = "Unlicensed pattern template";
				}
				return ev;
			}

			if (crtPattern.TemplateFiles.Any(t => t.FileTemplateContent == null))
			{
				var missingFile = crtPattern.TemplateFiles.FirstOrDefault(t => t.FileTemplateContent == null);
				if (missingFile == null)
					ev.ErrorMsg = "Some File templates are missing";
				else
					ev.ErrorMsg = string.Format("'{0}' template file is missing", missingFile.FileTemplate);
				ev.Result = ResultEnum.MissingFileTemplate;
				return ev;
			}
			// This line is reached only when every template has content; Select is deferred, so
			// the item names are read each time Files is enumerated.
			ev.Files = crtPattern.TemplateFiles.Select(t => t.FileItemName);

			ilp.GetAsService<IProjectInfo>().OnValidatePattern(this, ev);
			return ev;
		}
	}
}
