/*
 * Persists arbitrary values as XML in an encrypted RegistryStorage, each under a value name built
 * from a prefix and the caller's key. The prefix comes from the data context passed in: its type's
 * namespace and name, with the string itself in front when the context is a string. The
 * parameterless constructor uses the entry assembly's name instead. The static helpers build a
 * fresh instance with default settings on each call.
 */
using System;
using System.Reflection;

namespace TORVIRIA.IO
{
    public class ObjectBrain
    {
        private const string _defaultSalt = @"OjbectBrainDefaultKeyyeKtluafeDniarBtcebjO";
        private RegistryStorage currentStorage;
        private string KeyPath;

        /// <summary>
        /// nen't schönen Konstruktor, für XML kompatible Settings in der HKCU-Registry
        /// </summary>
        public ObjectBrain()
        {
            this.KeyPath = Assembly.GetEntryAssembly().GetName().Name;

            this.currentStorage = new RegistryStorage(RegistryStorage.RegistryTarget.User, @"SOFTWARE\DALVALIA\ObjectBrain", _defaultSalt);
        }

        public static T GetValue<T>(object DataContext, string Key)
        {
            ObjectBrain ob = new ObjectBrain(DataContext, RegistryStorage.RegistryTarget.User, @"SOFTWARE\DALVALIA\ObjectBrain", _defaultSalt);
            return ob.Value<T>(Key);
        }

        public static T GetValue<T>(object DataContext, string Key, T DefaultValue)
        {
            ObjectBrain ob = new ObjectBrain(DataContext, RegistryStorage.RegistryTarget.User, @"SOFTWARE\DALVALIA\ObjectBrain", _defaultSalt);
            return ob.Value<T>(Key, DefaultValue);
        }

        public static void SetValue(object DataContext, string Key, object value)
        {
            ObjectBrain ob = new ObjectBrain(DataContext, RegistryStorage.RegistryTarget.User, @"SOFTWARE\DALVALIA\ObjectBrain", _defaultSalt);
            ob[Key] = value;
        }

        public ObjectBrain(object _DataContext, RegistryStorage.RegistryTarget _Target = RegistryStorage.RegistryTarget.User, string _KeyPath = @"SOFTWARE\DALVALIA\ObjectBrain", string _Salt = _defaultSalt)
        {
            Type _ObjType = _DataContext.GetType();
            // Example: an object of type App.Views.Settings gives App.Views_Settings, and the
            // string "Main" gives Main_System_String. The context must not be null, since GetType
            // is called on it.
            this.KeyPath = string.Format("{0}_{1}", _ObjType.Namespace, _ObjType.Name);
            if (_DataContext is string)
                this.KeyPath = string.Format("{0}_{1}", _DataContext as string, this.KeyPath);
            this.currentStorage = new RegistryStorage(_Target, _KeyPath, _Salt);
        }

        private string getIntKey(string extKey)
        {
            // Example: prefix App.Views_Settings and key Width give App.Views_Settings_Width.
            return string.Format("{0}_{1}", this.KeyPath, extKey);
        }

        public T Value<T>(string Key)
        {
            return Value(Key, default(T));
        }

        public T Value<T>(string Key, T DefaultValue)
        {
            var _raw = this.currentStorage[getIntKey(Key)];

            // A missing value returns the default without deserializing.
            if (null == _raw)
                return DefaultValue;

            return Xml.SerializeFromString<T>(_raw);
        }

        public object this[string Key]
        {
            get
            {
                var _raw = this.currentStorage[getIntKey(Key)];

                if (null == _raw)
                    return null;

                return Xml.SerializeFromString<object>(_raw);
            }

            set
            {
                // Assigning null removes the stored value rather than storing an empty one.
                this.currentStorage[getIntKey(Key)] = (null == value) ? null : Xml.SerializeObject(value);
            }
        }
    }
}
