/*
 * Represents one file definition of an expansion pattern, read from a <FileTemplate> element. The
 * storage type defaults to the parent's language-provider metadata, or to the file system when
 * there is none, and the element's StoredAs attribute can override it. After parsing, the file
 * hands itself to the repository obtained from the parent template to load its content. GetService
 * answers for its own types and delegates everything else to the parent template.
 */
using System;
using System.Xml.Linq;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Representing one file definition in the XML.
    /// This is part of a single expansion pattern
    /// </summary>
public class TemplateFile : ITemplateFile, IServiceProvider {
    private ITemplatePattern _iParentTemplate;
    private IRepository _iRepository;

    public TemplateFile(ITemplatePattern iParentTemplate, XElement fileElement) {
        _iParentTemplate = iParentTemplate;
        _iRepository = Utils.GetAsService<IRepository>(_iParentTemplate);
        ILanguageProviderMetaData iMetadata = Utils.GetAsService<ILanguageProviderMetaData>(_iParentTemplate);
        StoredAs = iMetadata == null? StorageType.FileSystem : iMetadata.SavedAs;
        // With no element only StoredAs is set, and the repository is not called.
        if(fileElement==null)return;
        
        // LocalName ignores the namespace, unlike the name check in TemplateArgument.
        string name = fileElement.Name.LocalName;
        if (name == "FileTemplate")
        {
            
                // The FileItemName attribute is required; reading Value on a missing attribute
                // throws.
                FileItemName = fileElement.Attribute("FileItemName").Value;
                FileTemplate = fileElement.Value;
                StoredAs = Utils.Attr2Enum(fileElement, "StoredAs", StoredAs);
        }
        else 
        {
            return;
        }
        // Reached only for FileTemplate elements, after the name, template text and storage type
        // are set.
        _iRepository.LoadTFContent(this);
    }
	
    private FileData GeneratePatternFile (IProjectInfo projectInfo, TemplateFile templateFile)
    {
        return null;
    }

    #region ITemplateFile Members

    public string FileItemName {get;set;}
    public string FileTemplate { get; set; }
    public StorageType StoredAs { get; private set; }
    public string FileTemplateContent { get; set; }


    #endregion
    #region IServiceProvider Members

    public object GetService(Type serviceType)
    {
        if (serviceType == typeof(ITemplateFile) || serviceType == typeof(IServiceProvider)) return this;
        // Requests for other types go to the parent template, or yield null when there is none.
        return _iParentTemplate==null ? null : _iParentTemplate.GetService(serviceType);
    }

    #endregion
}
}
