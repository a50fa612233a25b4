using System;

namespace ZenreLia.ServicesClients.Generators
{
    /// <summary>
    /// Event delegate to allow cancelation of data contract generation.
    /// </summary>
    /// <param name="dataTypeFullName"></param>
    /// <returns></returns>
    public delegate bool BeforeDataTypeGeneration(String dataTypeFullName);
}
