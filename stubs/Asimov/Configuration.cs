// Stand-in for the Asimov configuration: settings read from and written to the registry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using Torritix.Asimov.Configuration.Provider;
using Torritix.Asimov.Configuration.Storage;

namespace Torritix.Asimov.Configuration
{
    /// <summary>
    /// Holds the storage of each configuration class. A class that is not configured
    /// keeps its values under HKCU\SOFTWARE\TORRITIX\UpdateService\&lt;class name&gt;.
    /// </summary>
    public static class ConfigManager
    {
        private static readonly Dictionary<Type, FirstReadLastWriteSelector> _selectors = new Dictionary<Type, FirstReadLastWriteSelector>();

        /// <summary>
        /// Sets the storage of a configuration class.
        /// </summary>
        public static void Configure(Type configType, FirstReadLastWriteSelector selector, bool replace)
        {
            lock (_selectors)
            {
                _selectors[configType] = selector;
            }
        }

        internal static T Read<T>(Type configType, string name, T defaultValue)
        {
            object raw = Selector(configType).Read(name);
            if (raw == null)
            {
                return defaultValue;
            }
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), raw.ToString());
            }
            if (typeof(T) == typeof(bool) && raw is int number)
            {
                return (T)(object)(number != 0);
            }
            return (T)System.Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
        }

        internal static void Write(Type configType, string name, object value)
        {
            Selector(configType).Write(name, value);
        }

        private static FirstReadLastWriteSelector Selector(Type configType)
        {
            lock (_selectors)
            {
                FirstReadLastWriteSelector selector;
                return _selectors.TryGetValue(configType, out selector)
                    ? selector
                    : new FirstReadLastWriteSelector(new RegistryStorage("HKCU\\SOFTWARE\\TORRITIX\\UpdateService\\" + configType.Name));
            }
        }
    }
}

namespace Torritix.Asimov.Configuration.Provider
{
    /// <summary>
    /// Reads a value from the first storage that holds it and writes to the last storage.
    /// </summary>
    public class FirstReadLastWriteSelector
    {
        private readonly ConfigStorage[] _storages;

        /// <summary>
        /// Creates the selector over the storages, in reading order.
        /// </summary>
        public FirstReadLastWriteSelector(params ConfigStorage[] storages)
        {
            _storages = storages;
        }

        internal object Read(string name)
        {
            return _storages.Select(storage => storage.Read(name)).FirstOrDefault(value => value != null);
        }

        internal void Write(string name, object value)
        {
            _storages.Last().Write(name, value);
        }
    }
}

namespace Torritix.Asimov.Configuration.Storage
{
    /// <summary>
    /// A place where configuration values are kept.
    /// </summary>
    public abstract class ConfigStorage
    {
        internal abstract object Read(string name);

        internal abstract void Write(string name, object value);
    }

    /// <summary>
    /// Configuration values kept in one registry key, such as "HKLM\SOFTWARE\...".
    /// </summary>
    public class RegistryStorage : ConfigStorage
    {
        private readonly RegistryKey _root;
        private readonly string _subKey;

        /// <summary>
        /// Creates the storage for the key; the path starts with HKLM or HKCU.
        /// </summary>
        public RegistryStorage(string path)
        {
            int separator = path.IndexOf('\\');
            string hive = path.Substring(0, separator).ToUpperInvariant();
            _root = hive == "HKLM" || hive == "HKEY_LOCAL_MACHINE" ? Registry.LocalMachine : Registry.CurrentUser;
            _subKey = path.Substring(separator + 1);
        }

        internal override object Read(string name)
        {
            using (RegistryKey key = _root.OpenSubKey(_subKey))
            {
                return key?.GetValue(name);
            }
        }

        internal override void Write(string name, object value)
        {
            using (RegistryKey key = _root.CreateSubKey(_subKey))
            {
                if (value is bool || value is Enum)
                {
                    key.SetValue(name, System.Convert.ToInt32(value), RegistryValueKind.DWord);
                }
                else
                {
                    key.SetValue(name, System.Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}

namespace Torritix.Asimov.ServiceShell.Configuration
{
    using Torritix.Asimov.Configuration;

    /// <summary>
    /// Settings of the update service.
    /// </summary>
    public static class ServiceCfg
    {
        /// <summary>
        /// When prescribed updates scheduled a restart; DateTime.MinValue when none did.
        /// </summary>
        public static DateTime PrescribedUpdateRebootPending
        {
            get { return ConfigManager.Read(typeof(ServiceCfg), nameof(PrescribedUpdateRebootPending), DateTime.MinValue); }
        }
    }
}
