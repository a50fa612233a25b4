/*
 * Holds the identity of an element open in a designer: its name, registration id, folder id,
 * element type and subtype. All five values are set once by the constructor and are read-only
 * outside the class.
 */
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace NorbeTix.UI.Contexts
{
    public class DesignerInformation
    {
        public string Name { get; private set; }
        public string ElementRegistrationId { get; private set; }
        public string FolderId { get; private set; }
        public ElementType ElementType { get; private set; }
        public string ElementSubType { get; private set; }

        public DesignerInformation(string name, string elementRegistrationId, string folderId, ElementType elementType, string elementSubType)
        {
            Name = name;
            ElementRegistrationId = elementRegistrationId;
            FolderId = folderId;
            ElementType = elementType;
            ElementSubType = elementSubType;
        }
    }
}
