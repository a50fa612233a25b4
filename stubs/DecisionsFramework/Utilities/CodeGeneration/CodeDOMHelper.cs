// Stand-in for the outside framework's CodeDom helpers (DecisionsFramework.Utilities.CodeGeneration).
using System.CodeDom;

namespace DecisionsFramework.Utilities.CodeGeneration
{
    public static class CodeDOMHelper
    {
        /// <summary>
        /// Finds the generated client class of a contract: the class whose first base type is
        /// ClientBase&lt;contract&gt;.
        /// </summary>
        public static bool FindClientType(CodeCompileUnit unit, CodeTypeReference contractTypeRef, out CodeTypeDeclaration clientType)
        {
            string clientBase = typeof(System.ServiceModel.ClientBase<>).FullName;
            foreach (CodeNamespace ns in unit.Namespaces)
            {
                foreach (CodeTypeDeclaration type in ns.Types)
                {
                    if (!type.IsClass || type.BaseTypes.Count == 0)
                        continue;
                    CodeTypeReference baseType = type.BaseTypes[0];
                    if (baseType.BaseType == clientBase && baseType.TypeArguments.Count == 1
                        && baseType.TypeArguments[0].BaseType == contractTypeRef.BaseType)
                    {
                        clientType = type;
                        return true;
                    }
                }
            }
            clientType = null;
            return false;
        }
    }
}
