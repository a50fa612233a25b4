/*
 * Declares loading, saving and removing of settings, either by type parameter alone or under an
 * explicit name. Named settings can also be saved as raw byte buffers.
 */
using System;
using System.IO.IsolatedStorage;
using DecisionsFramework.ServiceLayer;

namespace NorbeTix.UI.LocalServices
{
    public interface ILocalSettingsService
    {
        T LoadSettings<T>();
        T LoadSettings<T>(String name);
        void SaveSettings(object instance);
        void SaveSettings(string name, object instance);
        void SaveSettings(string name, byte[] buffer);
        void RemoveSettings<T>();
        void RemoveSettings(string name);
    }
}
