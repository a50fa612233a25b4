// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the configuration storage
// operations and registration data the form designer uses (loading and saving a form with its history and the
// elements it links to, templates, reports in a folder); the client reaches the implementation registered with
// ServiceClientFactory (no server here).
using DecisionsFramework.Design;
using DecisionsFramework.ServiceLayer.Utilities;

namespace DecisionsFramework.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementRegistration
    {
        /// <summary>The designer kind within the element type (e.g. the form's sub type).</summary>
        public string SubElementType { get; set; }

        /// <summary>The registration id of the form background a form is drawn on.</summary>
        public string BackgroundElementID { get; set; }
    }

    public partial interface IConfigurationStorageServiceContract
    {
        byte[] GetConfigurationData(AbstractUserContext userContext, string componentRegistrationId);
        byte[] GetAnyConfigurationData(AbstractUserContext userContext, string componentRegistrationId);
        void SaveWithHistory(AbstractUserContext userContext, ElementRegistration registration, byte[] data, byte[] preview, byte[] thumbnail);
        void StoreElementUsageDatas(AbstractUserContext userContext, string componentRegistrationId, ElementUsageData[] usages);
        string CreateDesignerElementTemplate(AbstractUserContext userContext, string folderId, ElementType elementType, string subElementType, string templateName, byte[] data);
        string CreateReport(AbstractUserContext userContext, string folderId, string reportName);
        ElementRegistration[] FindConfigurationsInFolder(AbstractUserContext userContext, string folderId, ElementType elementType);
    }

    public partial class ConfigurationStorageServiceClient
    {
        public byte[] GetConfigurationData(AbstractUserContext userContext, string componentRegistrationId)
        {
            return Invoke("GetConfigurationData", s => s.GetConfigurationData(userContext, componentRegistrationId));
        }

        public byte[] GetAnyConfigurationData(AbstractUserContext userContext, string componentRegistrationId)
        {
            return Invoke("GetAnyConfigurationData", s => s.GetAnyConfigurationData(userContext, componentRegistrationId));
        }

        public void SaveWithHistory(AbstractUserContext userContext, ElementRegistration registration, byte[] data, byte[] preview, byte[] thumbnail)
        {
            Invoke("SaveWithHistory", s => s.SaveWithHistory(userContext, registration, data, preview, thumbnail));
        }

        public void StoreElementUsageDatas(AbstractUserContext userContext, string componentRegistrationId, ElementUsageData[] usages)
        {
            Invoke("StoreElementUsageDatas", s => s.StoreElementUsageDatas(userContext, componentRegistrationId, usages));
        }

        public string CreateDesignerElementTemplate(AbstractUserContext userContext, string folderId, ElementType elementType, string subElementType, string templateName, byte[] data)
        {
            return Invoke("CreateDesignerElementTemplate", s => s.CreateDesignerElementTemplate(userContext, folderId, elementType, subElementType, templateName, data));
        }

        public string CreateReport(AbstractUserContext userContext, string folderId, string reportName)
        {
            return Invoke("CreateReport", s => s.CreateReport(userContext, folderId, reportName));
        }

        public ElementRegistration[] FindConfigurationsInFolder(AbstractUserContext userContext, string folderId, ElementType elementType)
        {
            return Invoke("FindConfigurationsInFolder", s => s.FindConfigurationsInFolder(userContext, folderId, elementType));
        }
    }
}
