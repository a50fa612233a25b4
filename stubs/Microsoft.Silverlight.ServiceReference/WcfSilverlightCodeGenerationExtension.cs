// Stand-in for Microsoft.Silverlight.ServiceReference (the Silverlight service client code generation extension).
// A Silverlight client is asynchronous only: this removes the synchronous operations from the
// generated contract interfaces and client classes, keeping the Begin/End pairs.
using System.CodeDom;
using System.Collections.Generic;
using System.ServiceModel.Description;

namespace Microsoft.Silverlight.ServiceReference
{
    public class WcfSilverlightCodeGenerationExtension
    {
        public void ClientGenerated(ServiceContractGenerator generator)
        {
            foreach (CodeNamespace ns in generator.TargetCompileUnit.Namespaces)
            {
                foreach (CodeTypeDeclaration type in ns.Types)
                {
                    if (!type.IsInterface && !type.IsClass)
                        continue;
                    HashSet<string> asyncOperations = new HashSet<string>();
                    foreach (CodeTypeMember member in type.Members)
                        if (member is CodeMemberMethod && member.Name.StartsWith("Begin"))
                            asyncOperations.Add(member.Name.Substring("Begin".Length));

                    List<CodeTypeMember> syncMethods = new List<CodeTypeMember>();
                    foreach (CodeTypeMember member in type.Members)
                        if (member.GetType() == typeof(CodeMemberMethod) && asyncOperations.Contains(member.Name))
                            syncMethods.Add(member);
                    foreach (CodeTypeMember member in syncMethods)
                        type.Members.Remove(member);
                }
            }
        }
    }
}
