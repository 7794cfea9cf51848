using Microsoft.Win32;

namespace TORVIRIA.IO
{
    /// <summary>
    /// Klasse mit Key/Value-Store für Crypted Registry Target.
    /// </summary>
    public class RegistryStorage
    {
        #region "const"

        private const string _defaultSalt = "RegistryStorageDefaultSalttlaStluafeDegarotSyrtsigeR";

        #endregion "const"

        #region "Props"

        /// <summary>
        /// Medium-Ziel des Stores
        /// </summary>
        public enum RegistryTarget { User, Machine }

        private RegistryKey regKey = null;

        private Crypt Crypt;

        public string KeyPath { get; internal set; }

        public string Salt { get; internal set; }

        #endregion "Props"

        #region "ctors"

        /// <summary>
        /// Erzeugt eine neue Instanz der Storage-Klasse.
        /// </summary>
        /// <param name="_Target">Medium-Ziel des Stores</param>
        /// <param name="_KeyPath">Registry-Hardlink.</param>
        /// <param name="_Salt">Beliebige Zeichenkette, für Verschlüsselung. Wird mit dem Registrypfad kombiniert.</param>
        public RegistryStorage(RegistryTarget _Target = RegistryTarget.Machine, string _KeyPath = @"SOFTWARE\DALVALIA\Storage", string _Salt = _defaultSalt)
        {
            KeyPath = _KeyPath;
            // The salt is hashed together with the key path, so the same salt under another path
            // gives a different key.
            Salt = Crypt.GetSHA512Hash(_Salt + KeyPath);

            regKey = (_Target == RegistryTarget.Machine) ? Microsoft.Win32.Registry.LocalMachine.CreateSubKey(KeyPath) : Microsoft.Win32.Registry.CurrentUser.CreateSubKey(KeyPath);

            Crypt = new Crypt(Salt);
        }

        /// <summary>
        /// The key is closed only at finalization, so it stays open as long as the instance lives;
        /// a constructor that failed left no key to close.
        /// </summary>
        ~RegistryStorage()
        {
            if (regKey != null)
                regKey.Close();
        }

        #endregion "ctors"

        #region "Indexer"

        public string this[string Key]
        {
            get
            {
                object _ReturnValue = regKey.GetValue(Key);
                if (null == _ReturnValue)
                    return null;

                string _Crypt = _ReturnValue as string;
                Crypt.DeCrypt(ref _Crypt);
                return _Crypt;
            }

            set
            {
                // A null value deletes the entry, and a missing key is ignored.
                if (null == value)
                {
                    regKey.DeleteValue(Key, false);
                    return;
                }

                string _Crypt = value;
                Crypt.EnCrypt(ref _Crypt);
                regKey.SetValue(Key, _Crypt);
            }
        }

        #endregion "Indexer"
    }
}
