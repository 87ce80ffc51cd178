/*
 * Holds one signed-in account: its tokens, profile names, role groups with their privileges,
 * per-role settings, pin state and shown-hint flags, plus an embedded Medewerker. UpdateAccount
 * loads an Account DTO, replacing Groepen with copies that keep only recognized privileges.
 * HasPrivilege, HasInstelling and HasNAWPrivilege then answer permission questions from Groepen
 * and Instellingen. Setters with backing fields raise OnPropertyChanged only on a real change,
 * whereas the token auto-properties are set together by UpdateTokens without any notification.
 */
using DravaRel.Models.Entities.Personen;

using DravaRel.Utils;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Services;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DravaRel.Models.Entities.Accounts
{
    public class UserAccount : EntityBase
    {

        /// <summary>
        /// This property is get-only and created with the account, so UpdateAccount fills this same
        /// instance field by field rather than replacing it.
        /// </summary>
        [JsonProperty]
        [ExternalData]
        public Medewerker Medewerker { get; } = new Medewerker();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _username;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _givenName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _familyName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _middleName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _email;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _emailVerified;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Guid _uuid;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Groep> _groepen = new List<Groep>();

        /// <summary>
        /// Starts empty. The Instellingen property is JsonIgnore, so a deserialized account keeps
        /// this empty list until the setter is called.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IList<GroepInstellingen> _instellingen = new List<GroepInstellingen>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _pincode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _pincodeLastChanged;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Uri _zenApiBaseUri;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _failedPinAttempts;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _biometricsEnabled;

        public UserAccount()
        {
            // Needed for deserialization
        }

        /// <summary>
        /// Used by Clone: the new instance is built with the default constructor, then source
        /// copies its properties onto it.
        /// </summary>
        protected UserAccount(UserAccount source) : this()
        {
            source.CopyProperties(this, true);
        }

        [JsonProperty]
        public string Username
        {
            get => _username;
            internal set
            {
                // Every setter with a backing field in this class returns early on an equal value,
                // so PropertyChanged fires only when the value actually changes.
                if (_username == value)
                    return;

                _username = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public string AccessToken { get; internal set; }

        [JsonProperty]
        public string RefreshToken { get; internal set; }

        /// <summary>
        /// Defaults to DateTime.MaxValue until UpdateTokens sets it, so an account whose tokens
        /// were never set reports an expiry far in the future.
        /// </summary>
        [JsonProperty]
        public DateTime AccessTokenExpiryDate { get; internal set; } = DateTime.MaxValue;

        /// <summary>
        /// Builds a new IAMTokens from the three token properties on every read. Changing the
        /// returned object does not touch this account; write through UpdateTokens instead.
        /// </summary>
        [JsonProperty]
        public IAMTokens Tokens => new IAMTokens(AccessToken, RefreshToken, expiryDate: AccessTokenExpiryDate);

        [JsonProperty]
        public string TenantId { get; internal set; }

        [JsonProperty]
        public string TenantName { get; internal set; }

        [JsonProperty]
        public string GivenName
        {
            get => _givenName;
            internal set
            {
                if (_givenName == value)
                    return;

                _givenName = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public string FamilyName
        {
            get => _familyName;
            internal set
            {
                if (_familyName == value)
                    return;

                _familyName = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public string MiddleName
        {
            get => _middleName;
            internal set
            {
                if (_middleName == value)
                    return;

                _middleName = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public string Email
        {
            get => _email;
            internal set
            {
                if (_email == value)
                    return;

                _email = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public string EmailVerified
        {
            get => _emailVerified;
            internal set
            {
                if (_emailVerified == value)
                    return;

                _emailVerified = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public Guid Uuid
        {
            get => _uuid;
            internal set
            {
                if (_uuid == value)
                    return;

                _uuid = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public List<Groep> Groepen
        {
            get => _groepen;
            internal set
            {
                // Equals on two lists compares references, so assigning a new list with the same
                // items still counts as a change.
                if (Equals(Groepen, value))
                    return;

                _groepen = value;
                // HasDocentRol is computed from Groepen, so its change is raised together with
                // this one.
                OnPropertyChanged(nameof(HasDocentRol));
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        [ExternalData]
        public IList<GroepInstellingen> Instellingen
        {
            get => _instellingen;
            internal set
            {
                if (Equals(Instellingen, value))
                    return;

                _instellingen = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        [ExternalData]
        public string Pincode
        {
            get => _pincode;
            internal set
            {
                if (_pincode == value)
                    return;

                _pincode = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public DateTime PincodeLastChanged
        {
            get => _pincodeLastChanged;
            internal set
            {
                if (_pincodeLastChanged == value)
                    return;

                _pincodeLastChanged = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        public Uri ZenApiBaseUri
        {
            get => _zenApiBaseUri;
            internal set
            {
                if (_zenApiBaseUri == value)
                    return;

                _zenApiBaseUri = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        [ExternalData]
        public int FailedPinAttempts
        {
            get => _failedPinAttempts;
            internal set
            {
                if (_failedPinAttempts == value)
                    return;

                _failedPinAttempts = value;
                OnPropertyChanged();
            }
        }

        [JsonProperty]
        [ExternalData]
        public bool BiometricsEnabled
        {
            get => _biometricsEnabled;
            internal set
            {
                if (_biometricsEnabled == value)
                    return;

                _biometricsEnabled = value;
                OnPropertyChanged();
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _lastKnownAppVersion;
        [JsonProperty]
        [ExternalData]
        public string LastKnownAppVersion
        {
            get => _lastKnownAppVersion;
            internal set
            {
                if (_lastKnownAppVersion == value)
                    return;

                _lastKnownAppVersion = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts at None, with no bits set, so on a new account no hint counts as shown.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private HintTypesShown _hintTypesShown = HintTypesShown.None;
        [JsonProperty]
        [ExternalData]
        public HintTypesShown HintTypesShown
        {
            get => _hintTypesShown;
            internal set
            {
                if (_hintTypesShown == value)
                    return;

                _hintTypesShown = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Looks for a group whose Naam is exactly "Docent". Here == is case-sensitive, unlike the
        /// OrdinalIgnoreCase role match in HasPrivilege, so a group named "docent" passes that
        /// filter but not this check.
        /// </summary>
        public bool HasDocentRol => Groepen.Any(g => g.Naam == Rol.Docent.ToString());

        /// <summary>
        /// False when Medewerker is null or its Code is null or empty.
        /// </summary>
        public bool IsMedewerker => !string.IsNullOrEmpty(Medewerker?.Code);

        /// <summary>
        /// Narrows Groepen to the given roles, gathers their privileges with the requested name,
        /// and returns true if any of them lists accessType. For example,
        /// HasPrivilege(PrivilegeName.Cijfers, AccessType.Read, Rol.Ouder) looks only at groups
        /// named "Ouder" in any case. Contains asks for the requested level itself; nothing here
        /// makes All stand for Read.
        /// </summary>
        public virtual bool HasPrivilege(PrivilegeName privilegeName, AccessType accessType = AccessType.Read, params Rol[] rollen)
        {
            IQueryable<Groep> groepen = Groepen.AsQueryable();

            // A null or empty roles array leaves all groups in play; calling without roles passes
            // an empty params array.
            if (rollen?.Length > 0)
            {
                // Roles are matched by enum member name, so Rol.KlasDocent matches a group named
                // "KlasDocent" in any case.
                groepen = groepen.Where(g => rollen.Any(r => r.ToString().Equals(g.Naam, StringComparison.OrdinalIgnoreCase)));
            }

            IQueryable<Privilege> privileges = groepen
                .SelectMany(g => g.Privileges)
                .Where(p => p.Naam.Equals(privilegeName));

            bool hasPrivilege = privileges.Any(p => p.AccessType.Contains(accessType));

            return hasPrivilege;
        }

        /// <summary>
        /// With an empty roles array, every settings group is searched; otherwise only groups whose
        /// Rol string equals one of the role names, ignoring case. The result is true only when an
        /// entry with the member's key has the value true; a false entry or a missing key gives
        /// false.
        /// </summary>
        public bool HasInstelling(InstellingName instellingName, params Rol[] rollen)
        {
            IEnumerable<GroepInstellingen> instellingen = rollen?.Length == 0
                ? Instellingen.AsEnumerable()
                : Instellingen.Where(g => rollen.Any(r => r.ToString().Equals(g.Rol, StringComparison.OrdinalIgnoreCase)));

            // The key is the string GetEnumMemberName returns for the member, and it is compared
            // with ==, so case must match exactly.
            string instellingJsonName = instellingName.GetEnumMemberName();

            bool hasInstelling = instellingen
                .SelectMany(g => g.Instellingen)
                .Any(instelling => instelling.Key == instellingJsonName && instelling.Value);

            return hasInstelling;
        }

        /// <summary>
        /// Picks LeerlingNAW for a Leerling and OudersNAW for an Ouder. Any other type, including
        /// null, selects no privilege and returns true without a check.
        /// </summary>
        public bool HasNAWPrivilege(Personen.Persoon persoon)
        {
            PrivilegeName? privilege = null;

            if (persoon is Leerling)
            {
                privilege = PrivilegeName.LeerlingNAW;
            }

            if (persoon is Ouder)
            {
                privilege = PrivilegeName.OudersNAW;
            }

            // A Leerling's own GebruikerRol picks the groups to search; every other person, an
            // Ouder included, is checked against Docent groups. For example, an Ouder needs
            // OudersNAW with Read in a group named "Docent".
            Rol rol = (persoon as Leerling)?.GebruikerRol ?? Rol.Docent;
            return privilege == null || HasPrivilege(privilege.Value, AccessType.Read, rol);
        }

        public override object Clone()
        {
            return new UserAccount(this);
        }

        /// <summary>
        /// Replaces all three token values at once without raising any change notification; Tokens
        /// reflects the new values on its next read.
        /// </summary>
        public void UpdateTokens(IAMTokens update)
        {
            AccessToken = update.AccessToken;
            RefreshToken = update.RefreshToken;
            AccessTokenExpiryDate = update.ExpiryDate;
        }

        /// <summary>
        /// Stamps the change with AppDateTime.Now; the other overload takes the time explicitly.
        /// </summary>
        public void SetPincode(string pincode)
        {
            SetPincode(pincode, AppDateTime.Now);
        }

        public void SetPincode(string pincode, DateTime lastChanged)
        {
            Pincode = pincode;
            PincodeLastChanged = lastChanged;
        }

        /// <summary>
        /// A null Persoon gives Id 0, null names and a Self link of "/api/medewerkers/"; with
        /// Persoon.Id 123 the link is "/api/medewerkers/123". Because the rebuilt group list is
        /// always a new instance, changes to Groepen and HasDocentRol are raised on every call.
        /// </summary>
        internal void UpdateAccount(Account accountDTO)
        {
            Id = accountDTO.Persoon?.Id ?? 0;
            Medewerker.Id = accountDTO.Persoon?.Id ?? 0;
            Medewerker.Roepnaam = accountDTO.Persoon?.Roepnaam;
            Medewerker.Tussenvoegsel = accountDTO.Persoon?.Tussenvoegsel;
            Medewerker.Achternaam = accountDTO.Persoon?.Achternaam;
            Medewerker.Voorletters = accountDTO.Persoon?.Voorletters;
            Medewerker.Links.Self = $"/api/medewerkers/{accountDTO.Persoon?.Id}";

            Uuid = accountDTO.UuId;

            // The DTO's Groep list must not be null here, since Select would throw on it.
            Groepen = accountDTO.Groep.Select(KnownPrivileges).ToList();
        }

        /// <summary>
        /// The copy carries only Naam and the filtered Privileges; any other Groep data is not
        /// taken over.
        /// </summary>
        private static Groep KnownPrivileges(Groep groep)
        {
            return new Groep
            {
                Naam = groep.Naam,
                Privileges = groep.Privileges.Where(IsKnownPrivilege).ToList()
            };
        }

        private static bool IsKnownPrivilege(Privilege privilege)
        {
            // Privileges whose Naam is Unknown (0) are dropped, so HasPrivilege never sees them.
            return privilege.Naam != PrivilegeName.Unknown;
        }
    }
}
