/*
 * Answers each policy request with an XML document read from an embedded resource in the assembly
 * that defines IAccountService. The constructor loads that resource once into a byte buffer,
 * logging and rethrowing any failure so the host reports it. GetPolicy then sets the XML content
 * type and wraps the buffer in a new stream for each call.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Text;
using DecisionsFramework;
using DecisionsFramework.ServiceLayer.Services.Accounts;
using DecisionsFramework.Utilities.AOP;

namespace ZenreLia
{
    [LogBeforeMethod]
    [LogAfterMethod]
    public class PolicyRetriever : IPolicyRetriever
    {
        /// <summary>
        /// Filled by the constructor; GetPolicy only reads it and never reloads it.
        /// </summary>
        byte[] policyFileData = null;

        public PolicyRetriever()
        {
            try
            {
                this.policyFileData = GetPolicyFile();
            }
            catch (Exception err)
            {
                // log any errors
                Log log = new Log("Server");
                log.LogError(null, err, "error getting policy file");

                // rethrow them or we won't ever get any error page to report them
                throw;
            }
        }

        public Stream GetPolicy()
        {
            WebOperationContext.Current.OutgoingResponse.ContentType =
                "application/xml";

            // A new MemoryStream per call gives each reply its own read position over the same
            // buffer.
            return new MemoryStream(policyFileData);
        }

        private byte[] GetPolicyFile()
        {
            byte[] contentsBuf = new byte[0];

            string resourceName =
                "DecisionsFramework.Utilities.CodeGeneration.Templates.clientaccesspolicy.services.xml";

            Stream resourceStream =
                typeof(IAccountService).Assembly.
                    GetManifestResourceStream(resourceName);

            // A missing resource gives null rather than an exception, so this turns it into an
            // error that the constructor logs.
            if (resourceStream == null)
                throw new Exception(
                    string.Format("resource '{0}' was not found",
                        resourceName));

            using (var reader = new StreamReader(
                resourceStream))
            {
                string fileContents = reader.ReadToEnd();
                contentsBuf = Encoding.ASCII.GetBytes(fileContents);
            }
            return contentsBuf;
        }
    }
}
