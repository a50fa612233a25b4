/*
 * Keeps named settings as serialized byte arrays in an in-memory dictionary and persists the whole
 * dictionary as one blob in local storage. As an application service, StartService reads the blob
 * into the dictionary and StopService writes it back. Between those calls, Load, Save and Remove
 * touch only memory, so changes made after StopService stay unpersisted unless written again. Keys
 * are either a caller-given name or a type's full name, and values are produced and read with
 * ObjectGraphSerializer. Every public accessor is marked Synchronized, so calls on the instance
 * run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

using DecisionsFramework;
using DecisionsFramework.Utilities;
using DecisionsFramework.Utilities.Runtime;
using DecisionsFramework.Design.ConfigurationStorage;

namespace Welnotec.Host.LocalServices
{
    /// <summary>
    /// LocalSettingsService manages settings storing/loading.
    /// Stored settings are serialized to IsolatedStorage and loaded when application starts (see LoadSettings method).
    /// </summary>
    public class LocalSettingsService : NorbeTix.UI.LocalServices.ILocalSettingsService, System.Windows.IApplicationService
    {
        /// <summary>
        /// Storage name under which the whole settings blob is kept; LocalStorageService maps it to
        /// a generated file name.
        /// </summary>
        const string MappingId = "LocalSettingsService";
        private LocalSettingsService ( )
        {
            settings = new Dictionary<string, byte[]>();
        }

        private static readonly Lazy<LocalSettingsService> instance = new Lazy<LocalSettingsService>(() => new LocalSettingsService());
        public static LocalSettingsService Instance { get { return instance.Value; } }

#region IApplicationService

        public void StartService ( ApplicationServiceContext context )
        {
            ReadSettings();
        }

        public void StopService ( )
        {
            WriteSettings();
        }
#endregion


        #region Load/Save Settings

        /// <summary>
        /// Loads specified type instance from local storage.
        /// </summary>
        /// <typeparam name="T">Type of instance that need to be loaded.</typeparam>
        /// <returns>Instance of type T.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public T LoadSettings<T> ( )
        {
            byte[] buffer = null;
            // Keyed by the type's full name, matching what SaveSettings(object) writes. A missing
            // key gives default(T), for example null for a class.
            if (settings.ContainsKey(typeof(T).FullName))
                buffer = settings[typeof(T).FullName];

            if (buffer == null)
                return default(T);

            return ObjectGraphSerializer.Deserialize<T>(buffer);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public T LoadSettings<T> (string name)
        {
            byte[] buffer = null;
            // A null or empty name is treated like a missing key.
            if (!string.IsNullOrEmpty(name) && settings.ContainsKey(name))
                buffer = settings[name];

            if (buffer == null)
                return default(T);

            return ObjectGraphSerializer.Deserialize<T>(buffer);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SaveSettings (object instance)
        {
            byte[] buffer = null;
            if (instance != null)
                buffer = ObjectGraphSerializer.Serialize(instance);

            // Stored under the runtime type of the instance, so a derived object saved here is
            // read back only by LoadSettings with that derived type.
            if (buffer != null)
                settings[instance.GetType().FullName] = buffer;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SaveSettings (string name, object instance)
        {
            if (string.IsNullOrEmpty(name))
                return;

            if (instance != null)
                SaveSettings(name, ObjectGraphSerializer.Serialize(instance));
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SaveSettings (string name, byte[] buffer)
        {
            if (string.IsNullOrEmpty(name))
                return;

            // Null bytes delete the entry instead of storing null, so a stored value is never null
            // when WriteSettings reads its Length.
            if (buffer != null)
                settings[name] = buffer;
            else
                settings.Remove(name);
        }

        /// <summary>
        /// Remove specified type from cache, and from IsolatedStorage.
        /// </summary>
        /// <typeparam name="T">Type that will be removed by cache and from IsolatedStorage.</typeparam>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveSettings <T>()
        {
            string name = typeof(T).FullName;

            RemoveSettings(name);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RemoveSettings (string name)
        {
            if (!string.IsNullOrEmpty(name) && settings.ContainsKey(name))
                settings.Remove(name);
        }
        /// <summary>
        /// Reads an Int32 length, then the value in chunks of at most 4096 bytes. Example: a length
        /// of 10000 reads 4096 and 4096 (readed 8192); bufferSize then becomes 1808 and the loop
        /// stops at 10000. A length of 0 reads nothing and stops at once.
        /// </summary>
        private static byte[] ReadSerializedValue(BinaryReader reader)
        {
            var serializedValue = new List<byte>();
            int length = reader.ReadInt32();
            int bufferSize = 4096;
            if (length < bufferSize)
                bufferSize = length;
            int readed = 0;
            while (true)
            {
                serializedValue.AddRange(reader.ReadBytes(bufferSize));
                readed += bufferSize;

                if (readed == length)
                    break;
                else if (readed + bufferSize > length)
                    bufferSize = length - readed;
            }

            return serializedValue.ToArray();
        }

        #endregion

        #region Private

        Dictionary<string, byte[]> settings;

        internal void ReadSettings ()
        {
            // Cleared first, so a missing or unavailable store leaves no entries from an earlier
            // read.
            settings.Clear();

            if (!LocalStorageService.Instance.IsStorageAvailable)
                return;

            byte[] buffer = LocalStorageService.Instance.Load(MappingId);
            if (buffer == null || buffer.Length == 0)
                return;

            using (var stream = new MemoryStream(buffer))
            using (var reader = new BinaryReader(stream))
            {
                // Format matches WriteSettings: an entry count, then each key as a BinaryReader
                // string and its value as an Int32 length followed by its bytes.
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    byte[] value = ReadSerializedValue(reader);

                    settings[key] = value;
                }
            }
        }
        internal void WriteSettings ()
        {
            if (!LocalStorageService.Instance.IsStorageAvailable)
                return;

            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // The count is written first because ReadSettings needs it to know how many
                // entries follow.
                writer.Write(settings.Count);
                foreach ( var item in settings)
                {
                    writer.Write(item.Key);
                    writer.Write(item.Value.Length);
                    writer.Write(item.Value);
                }
                // Passing true lets the storage delete other mapped files to make room for this
                // blob.
                LocalStorageService.Instance.Store(MappingId, stream.ToArray(), true);
            }
        }

        #endregion
    }
}
