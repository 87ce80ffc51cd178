/*
 * Wraps CrossSettings key-value storage: each property reads or writes one entry whose key is the
 * name of a Key enum member and supplies a default when nothing is stored. The static properties
 * give app-wide access, and the instance members implement IAppSettings, some of them by
 * forwarding to the static ones. TokenState is kept as JSON text, LastKnownAppVersion as a version
 * string and ActieveThema as an int. DeviceUDID is created and saved on its first read, so later
 * reads return the same value.
 */
using System;
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Newtonsoft.Json;
using Magister.Api.Auth;
using Magister.Api.Enum;
using Magister.Api.Interface;

namespace Magister.Api.Helper
{
    /// <summary>
    /// Obtains the current <see cref="ISettings"/> implementation for the active platform.
    /// </summary>
    public class Settings : IAppSettings
    {
        /// <summary>
        /// Obtains & stores the cross plugin settings storage implementation
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Converts the Enum to a usable key for user by <see cref="ISettings"/>
        /// </summary>
        /// <param name="key">The Enum meant to be used as <see cref="ISettings"/></param>
        /// <returns>The key as a string</returns>
        private static string Keyname (Key key)
        {
            // The enum member name is the storage key, so renaming a Key member makes the value
            // stored under the old name unreachable.
            return key.ToString ();
        }

        public static int AccountId
        {
            // Reads as 0 when nothing has been stored.
            get { return AppSettings.GetValueOrDefault(Keyname(Key.AccountId), 0); }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.AccountId), value); }
        }

        public static int DetailId
        {
            // Like AccountId, this reads as 0 when unset.
            get { return AppSettings.GetValueOrDefault(Keyname(Key.DetailId), 0); }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.DetailId), value); }
        }

        public static string DetailView
        {
            // Missing values read as an empty string, not null.
            get { return AppSettings.GetValueOrDefault(Keyname(Key.DetailView), string.Empty); }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.DetailView), value); }
        }

        public static Guid DeviceUDID
        {
            get
            {
                var deviceUDID = AppSettings.GetValueOrDefault(Keyname(Key.DeviceUDID), Guid.Empty);
                // The first read creates a new Guid and saves it, and that same Guid is returned
                // afterwards until the storage is cleared.
                if (deviceUDID.Equals(Guid.Empty))
                {
                    deviceUDID = Guid.NewGuid();
                    AppSettings.AddOrUpdateValue(Keyname(Key.DeviceUDID), deviceUDID);
                }

                return deviceUDID;
            }
        }

        public static string MasterView
        {
            get { return AppSettings.GetValueOrDefault(Keyname(Key.MasterView), string.Empty); }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.MasterView), value); }
        }

        public static Guid UserAccountId
        {
            get
            {
                try
                {
                    // Any failure while reading the stored value gives Guid.Empty and does not
                    // throw.
                    return AppSettings.GetValueOrDefault(Keyname(Key.UserAccountId), Guid.Empty);
                }
                catch
                {
                    return Guid.Empty;
                }
            }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.UserAccountId), value); }
        }

        public static bool ZiekMeldenGezien
        {
            get
            {
                try
                {
                    // A read error counts as not seen.
                    return AppSettings.GetValueOrDefault(Keyname(Key.ZiekMeldenGezien), false);
                }
                catch
                {
                    return false;
                }
            }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.ZiekMeldenGezien), value); }
        }

        public string PNSHandle
        {
            // An instance property, unlike the static ones above, so it is reached through an
            // IAppSettings object.
            get { return AppSettings.GetValueOrDefault(Keyname(Key.PNSHandle), string.Empty); }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.PNSHandle), value); }
        }

        public TokenState TokenState {
            get {
                // With nothing stored, the JSON text "{}" is parsed, so the result comes from an
                // empty JSON object and not from missing text.
                var loginjson = AppSettings.GetValueOrDefault(Keyname(Key.TokenState), @"{}");
                var token = JsonConvert.DeserializeObject<TokenState>(loginjson);
                return token;
            }
            set {
                // The whole object is serialized; a null value stores the text "null", which reads
                // back as null.
                var loginjson = JsonConvert.SerializeObject(value);
                AppSettings.AddOrUpdateValue(Keyname(Key.TokenState), loginjson);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can supply another id; this one returns the persistent
        /// DeviceUDID.
        /// </summary>
        public virtual Guid DeviceID 
        {
            get => DeviceUDID;
        }

        public Guid NSUserAccountId 
        {
            // Forwards to the static UserAccountId, so both names share one stored entry.
            get => UserAccountId;
            set => UserAccountId = value;
        }

        public Version LastKnownAppVersion
        {
            get
            {
                var appVersion = AppSettings.GetValueOrDefault(Keyname(Key.LastKnownAppVersion), string.Empty);

                if (!string.IsNullOrWhiteSpace(appVersion))
                {
                    return new Version(appVersion);
                }
                else
                {
                    return new Version("0.0.0.0");
                }
            }
            set
            {
                // Stored as its ToString text, which the getter parses back with the Version
                // constructor.
                var version = value.ToString();
                AppSettings.AddOrUpdateValue(Keyname(Key.LastKnownAppVersion), version);
            }
        }
        public bool LeermiddelLoginWarning
        {
            get
            {
                try
                {
                    // Defaults to true when unset, but a read error gives false.
                    return AppSettings.GetValueOrDefault(Keyname(Key.LeermiddelLoginWarning), true);
                }
                catch
                {
                    return false;
                }
            }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.LeermiddelLoginWarning), value); }
        }

        public Theme ActieveThema
        {
            // Stored as the int of the enum; unset reads as 0 cast to Theme.
            get { return (Theme)AppSettings.GetValueOrDefault(Keyname(Key.ActieveThema), 0); }
            set { AppSettings.AddOrUpdateValue(Keyname(Key.ActieveThema), (int)value); }
        }

        public bool GetThemeFromDevice
        {
            // Defaults to true when nothing is stored.
            get { return AppSettings.GetValueOrDefault(Keyname(Key.GetThemeFromDevice), true); }
            set {AppSettings.AddOrUpdateValue(Keyname(Key.GetThemeFromDevice), value); }
        }
    }
}
