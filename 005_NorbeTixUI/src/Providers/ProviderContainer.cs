using System;

namespace NorbeTix.UI.Providers
{
    /// <summary>
    /// Hands out one object of type T.
    /// </summary>
    public interface IProvider<T>
    {
        T GetProvidedStuff();
    }
    /// <summary>
    /// Looks up objects by type, so callers should call HasProvidedObject before asking.
    /// </summary>
    public interface IProviderContainer
    {
        /// <summary>
        /// Queries if the container contains an object of passed in type.
        /// </summary>
        bool HasProvidedObject(Type type);

        /// <summary>
        /// Returns the object for the corresponding type.
        /// </summary>
        T GetProvidedObject<T>();

        /// <summary>
        /// Returns the object for the corresponding type.
        /// </summary>
        object GetProvidedObject(Type type);

    }



}
