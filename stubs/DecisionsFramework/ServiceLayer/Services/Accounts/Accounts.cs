// Stand-in for the outside framework's account service (DecisionsFramework.ServiceLayer.Services.Accounts).
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace DecisionsFramework.ServiceLayer.Services.Accounts
{
    [DataContract]
    public class Account
    {
        [DataMember] public string EmailAddress { get; set; }
        /// <summary>Time zone id as TimeZoneInfo knows it; empty means the server's zone.</summary>
        [DataMember] public string TimeZoneId { get; set; }

        public TimeZoneInfo GetUserTimeZone()
        {
            return string.IsNullOrEmpty(TimeZoneId) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(TimeZoneId);
        }
    }

    [ServiceContract]
    public interface IAccountService
    {
        [OperationContract]
        bool IsInstanceUsingDefaultSettings();
    }

    public class AccountService : IAccountService
    {
        public static AccountService Instance { get; } = new AccountService();

        /// <summary>True until the installation's default administrator credentials are changed.</summary>
        public bool UsingDefaultCredentials { get; set; } = true;

        public bool IsInstanceUsingDefaultSettings() { return UsingDefaultCredentials; }
    }
}
