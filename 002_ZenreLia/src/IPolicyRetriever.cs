/*
 * Declares a WCF contract whose one operation answers HTTP GET on /clientaccesspolicy.xml with a
 * stream.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace ZenreLia
{
    [ServiceContract]
    public interface IPolicyRetriever
    {
        [OperationContract]
        [WebGet(UriTemplate = @"/clientaccesspolicy.xml")]
        System.IO.Stream GetPolicy();
    }
}
