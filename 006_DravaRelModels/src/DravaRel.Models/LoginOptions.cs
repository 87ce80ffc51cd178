using DravaRel.Models.Entities.Accounts;

namespace DravaRel.Models
{
    /// <summary>
    /// Options to use with e.g. origin Magister, Microsoft or Google login.
    /// </summary>
    public class LoginOptions
    {
        /// <summary>
        /// Parameterless construct for XML serialization.
        /// </summary>
        public LoginOptions()
        { }

        /// <summary>
        /// Only the factory methods below call this, so an instance carries either tenant and user
        /// name or pincode and biometrics, never both. The properties have no setters, so these
        /// values are fixed once constructed.
        /// </summary>
        private LoginOptions(string tenantId = null, string userName = null,
            string pincode = null, bool biometricsEnabled = false)
        {
            TenantId = tenantId;
            UserName = userName;
            Pincode = pincode;
            BiometricsEnabled = biometricsEnabled;
        }

        /// <summary>
        /// If authenticating an origin Magister account, the school of a recent login may be provided.
        /// </summary>
        public string TenantId { get; }

        /// <summary>
        /// If authenticating an origin Magister account, the username of a recent login may be provided.
        /// </summary>
        public string UserName { get; }

        /// <summary>
        /// Apply a pincode.
        /// </summary>
        public string Pincode { get; }

        /// <summary>
        /// Enables biometrics.
        /// </summary>
        public bool BiometricsEnabled { get; }

        /// <summary>
        /// Parameters used to re-use an account.
        /// </summary>
        public static LoginOptions ReuseAccount(UserAccount account) => new LoginOptions(account.TenantId, account.Username);

        /// <summary>
        /// Parameters used to keep current pin-code authentication.
        /// </summary>
        public static LoginOptions KeepPincodeAndBiometrics(UserAccount account) => new LoginOptions(pincode: account.Pincode, biometricsEnabled: account.BiometricsEnabled);
    }
}
