// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): contact details of an
// owner (addresses, phones, e-mail and messenger addresses, other contacts), the lists that address
// fields are picked from, and the events sent when details change.
namespace DecisionsFramework.ServiceLayer.Services.Organization
{
    public enum AddressType
    {
        Global
    }

    public partial class Address : AbstractContactEntity
    {
        public string AddressId { get; set; }
        public AddressType AddressType { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum PhoneType
    {
        Phone,
        Pager,
        Fax,
        Work
    }

    /// <summary>The built-in kinds of contact detail an editor offers.</summary>
    public enum ContactDetailType
    {
        Phone,
        Pager,
        Fax,
        Email,
        MSN,
        GoogleTalk,
        IMOther,
        Blog,
        Link,
        Website
    }

    /// <summary>A contact detail that can be ranked among the owner's others.</summary>
    public abstract partial class AbstractContactEntity
    {
        public string ContactPriorityID { get; set; }
        public int ContactPriorityOrder { get; set; }
    }

    public partial class Phone : AbstractContactEntity
    {
        public string PhoneId { get; set; }
        public string PhoneNumber { get; set; }
        public bool AcceptSMS { get; set; }
        public bool HasExtension { get; set; }
        public string Extension { get; set; }
        public PhoneType TypeOfPhone { get; set; }
    }

    public partial class EmailAddress : AbstractContactEntity
    {
        public string EmailId { get; set; }
        public string Address { get; set; }
    }

    public enum InstantMessengerNetwork
    {
        Other,
        MSN,
        GoogleTalk
    }

    public partial class InstantMessengerAddress : AbstractContactEntity
    {
        public string InstantMessengerId { get; set; }
        public string InstantMessengerUserName { get; set; }
        public InstantMessengerNetwork Network { get; set; }
    }

    /// <summary>A kind of contact detail defined on the server.</summary>
    public partial class OtherContactType
    {
        public string OtherContactTypeId { get; set; }
        public string EntityName { get; set; }
    }

    public partial class OtherContact : AbstractContactEntity
    {
        public string OtherContactId { get; set; }
        public string OtherContactTypeId { get; set; }
        public string OtherContactTypeName { get; set; }
        public string Account { get; set; }
    }

    /// <summary>All contact details of one owner.</summary>
    public partial class ContactInfoOwner
    {
        public Address[] Addresses { get; set; }
        public Phone[] Phones { get; set; }
        public EmailAddress[] EmailAddresses { get; set; }
        public InstantMessengerAddress[] InstantMessengerAddresses { get; set; }
        public OtherContact[] OtherContacts { get; set; }
    }

    public partial class CountryInfo
    {
        public string EntityName { get; set; }
    }

    public partial class StateInfo
    {
        public string EntityName { get; set; }
        public CountryInfo CountryInfo { get; set; }
    }

    public partial class CountyInfo
    {
        public string EntityName { get; set; }
        public StateInfo StateInfo { get; set; }
    }

    public partial class CityInfo
    {
        public string EntityName { get; set; }
        public CountyInfo CountyInfo { get; set; }
    }

    /// <summary>The countries, states, counties and cities address fields are picked from.</summary>
    public partial class AddressDetailOwner
    {
        public CountryInfo[] CountryInfos { get; set; }
        public StateInfo[] StateInfos { get; set; }
        public CountyInfo[] CountyInfos { get; set; }
        public CityInfo[] CityInfos { get; set; }
    }

    public partial class AddressChangedEvent
    {
    }

    public partial class PhoneChangedEvent
    {
    }

    public partial class EmailAddressChangedEvent
    {
    }

    public partial class InstantMessengerChangedEvent
    {
    }

    public partial class OtherContactChangedEvent
    {
    }

    public partial class ContactDetailAutoAddedEvent
    {
    }
}
