/*
 * Builds template arguments from a <TemplateArgument> XML element. Both kinds are service
 * providers that answer for their own types and pass other requests to the parent template.
 * TemplateArgument takes its value from the element's text. TemplateRuntimeArgument ignores the
 * text and looks up ArgumentName in the project properties of the IProjectInfo obtained from the
 * parent template.
 */
using System;
using System.Xml.Linq;
using System.Windows.Forms;

namespace Common
{
    
public class TemplateArgument : ITemplateArgument, IServiceProvider
{
    private ITemplatePattern _iParentTemplate;
    public TemplateArgument(ITemplatePattern iparentTemplate, XElement xmlArgument)
    {
        _iParentTemplate = iparentTemplate;
        // A null element or one with another name leaves ArgumentName, Description and Value null;
        // the name check includes the namespace, so a namespaced element does not match.
        if (xmlArgument == null || xmlArgument.Name != "TemplateArgument") return;
        if (xmlArgument.Attribute("ArgumentName") != null) ArgumentName = xmlArgument.Attribute("ArgumentName").Value;
        if (xmlArgument.Attribute("Description") != null) Description = xmlArgument.Attribute("Description").Value;
        // XElement.Value joins the text of the element and all its descendants.
        Value = xmlArgument.Value;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ITemplateArgument) || serviceType == typeof(IServiceProvider))
                return this;
            // Requests for other types go to the parent template, or yield null when there is
            // none.
            return _iParentTemplate==null ? null : _iParentTemplate.GetService(serviceType);
        }

        #region ITemplateArgument Members

        public string ArgumentName { get; private set; }
        public string Description { get; private set; }
        public string Value { get; set; }
        /// <summary>
        /// Never assigned here, so it stays false for this type.
        /// </summary>
        public bool IsRuntime {get;private set;}
    
    #endregion
    
}

public class TemplateRuntimeArgument : ITemplateArgument, IServiceProvider
{
    private ITemplatePattern _parentTemplate;
    private IProjectInfo _projectInfo;
    
        public TemplateRuntimeArgument(ITemplatePattern parentTemplate, XElement xmlArgument)
        {
            _parentTemplate = parentTemplate;
            // Set before the element checks, so even a runtime argument built without a valid
            // element reports true.
            IsRuntime = true;
            // Resolved from the parent template's services before the element checks; it is
            // dereferenced only when a valid element is given.
            _projectInfo = Utils.GetAsService<IProjectInfo>(_parentTemplate);
            if (xmlArgument == null || xmlArgument.Name != "TemplateArgument") return;
            if (xmlArgument.Attribute("ArgumentName") != null) ArgumentName = xmlArgument.Attribute("ArgumentName").Value;
            if (xmlArgument.Attribute("Description") != null) Description = xmlArgument.Attribute("Description").Value;
            string val;
            // Value stays null when the project has no property with this name.
            if (_projectInfo.ProjectProperties.TryGetValue(ArgumentName, out val))
            {
                Value = val;
            }
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(TemplateRuntimeArgument) || serviceType == typeof(ITemplateArgument) || serviceType == typeof(IServiceProvider))
                return this;
            object obj = null;
            if (serviceType == typeof(IProjectInfo))
            {
                // IProjectInfo requests go to the project info first; when it yields null, and for
                // every other type, the parent template answers.
                obj =_projectInfo == null ? null : _projectInfo.GetService(serviceType);
            }
            return (obj != null) ? obj : (_parentTemplate == null ? null : _parentTemplate.GetService(serviceType));
        }

        #region ITemplateArgument Members

        public string ArgumentName { get; private set; }
        public string Description { get; private set; }
        public string Value { get; set; }
        public bool IsRuntime { get; private set; }

        #endregion
    }
}
