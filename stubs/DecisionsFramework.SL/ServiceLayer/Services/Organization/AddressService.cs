// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contract of the server's
// AddressService (the operations the client calls) and its client, which reaches the implementation registered
// with ServiceClientFactory (no server here).
using DecisionsFramework.SL;
using DecisionsFramework.ServiceLayer.Utilities;
using System;

namespace DecisionsFramework.ServiceLayer.Services.Organization
{
    public partial interface IAddressServiceContract
    {
        AddressDetailOwner GetAddressDetailLists(AbstractUserContext userContext);
        void AddAddressCheckAutoAdd(AbstractUserContext userContext, Address address, string ownerId);
        Address AddAddressFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId);
        Address[] GetPermittedAddressesForOwner(AbstractUserContext userContext, string ownerId, bool readOnly);
    }

    public partial class AddressServiceClient : ServiceClientBase<IAddressServiceContract>
    {
        public AddressDetailOwner GetAddressDetailLists(AbstractUserContext userContext)
        {
            return Invoke("GetAddressDetailLists", s => s.GetAddressDetailLists(userContext));
        }

        public void AddAddressCheckAutoAdd(AbstractUserContext userContext, Address address, string ownerId)
        {
            Invoke("AddAddressCheckAutoAdd", s => s.AddAddressCheckAutoAdd(userContext, address, ownerId));
        }

        public Address AddAddressFromEditorContext(AbstractUserContext userContext, string editorId, string ownerId)
        {
            return Invoke("AddAddressFromEditorContext", s => s.AddAddressFromEditorContext(userContext, editorId, ownerId));
        }

        public Address[] GetPermittedAddressesForOwner(AbstractUserContext userContext, string ownerId, bool readOnly)
        {
            return Invoke("GetPermittedAddressesForOwner", s => s.GetPermittedAddressesForOwner(userContext, ownerId, readOnly));
        }
    }
}
