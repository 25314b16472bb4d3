/*
 * Wraps a DTE project as a wizard ProjectInfo. The constructor fills the name, file and properties
 * from the project, and GetService returns the underlying Project or this object before deferring
 * to the base.
 */
using Common;
using EnvDTE;
using System;

namespace DesignPatterns
{
    internal class ProjectInfoDTE : DesignPatternsWizard.ProjectInfo, IServiceProvider
    {
        private Project _projectDTE;
        internal ProjectInfoDTE(Project pr) : base(DTEUtils.GuessProjectType(pr), 
                                                   pr.DTE.Application.Solution.FullName)
        {
            _projectDTE = pr;
            this.ProjectName = pr.Name;
            this.FileName = pr.FileName;
            this.ProjectProperties = DTEUtils.GetProjectProperties(pr);
            // A NativeCpp project whose "keyword" property is ManagedCProj is relabelled
            // ManagedCpp; when the property set is null, the check is skipped.
            if (CodeLangEnum.NativeCpp == CodeLang && ProjectProperties != null && ProjectProperties["keyword"] == "ManagedCProj")
            {
                //This an old Fashion Managed C++ project.
                CodeLang = CodeLangEnum.ManagedCpp;
            }
        }
        public override object GetService(Type serviceType)
        {
            if (serviceType == typeof(Project))
            {
                return _projectDTE;
            }
            if (serviceType == typeof(ProjectInfoDTE))
            {
                return this;
            }
            return base.GetService(serviceType);
        }
    }
}
