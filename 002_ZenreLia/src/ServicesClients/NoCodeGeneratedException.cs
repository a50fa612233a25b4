/*
 * Marks a build where generation produced no source files.
 */
using System;

namespace ZenreLia.ServicesClients
{
    public class NoCodeGeneratedException : Exception
    {
        public NoCodeGeneratedException()
            : base() { }
    }
}
