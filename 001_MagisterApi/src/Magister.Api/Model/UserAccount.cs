/*
 * Stored account for a signed-in user, or for a parent viewing one child. It holds identity, role,
 * privileges and the IAM token pair. The factory methods build an account from login results: the
 * pupil factory fills identity from the AccountDto and then the tokens from IAMTokens, and the
 * child factories set role Ouder and attach the child. Token expiry lives in
 * IAMAccessTokenExpiryDate. It is taken from the token response, or from the JWT exp claim when
 * that value is unset or MaxValue. A missing refresh token marks the account as logged out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Utils.Auth;
using Magister.Api.Enum;
using Magister.Api.Helper;
using Magister.Api.Service.Dto;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class UserAccount
	{
		/// <summary>
		/// Each new instance gets its own Guid. The child factory that starts from a parent account
		/// assigns a fresh Id after cloning.
		/// </summary>
		public Guid Id { get; set; } = Guid.NewGuid();

		public Guid UuId { get; set; }

		public int PersonId { get; set; }

		public string Gebruikersnaam { get; set; }

		public string Naam { get; set; }

		public string TenantId { get; set; }

		public string TenantName { get; set; }

		public string SchoolHost { get; set; }

		public Role Role { get; set; }

		public Persoon Kind { get; set; }

		public bool ZichtbaarVoorOuder { get; set; }

		public List<Privilege> Privileges { get; set; } = new List<Privilege>();

		public byte[] PhotoStream { get; set; }

		public DateTime PhotoLastSynced { get; set; }

		public DateTime LastSynchronized { get; set; }

		public string LastRegisteredPnsHandle { get; set; }

		public DateTime LastNotificationRegistration { get; set; }

		public string IAMAccessToken { get; set; }

		public string IAMRefreshToken { get; set; }

		public DateTime IAMAccessTokenExpiryDate { get; set; }

		/// <summary>
		/// Reads the token only when the delegate is invoked, so a holder of the delegate sees
		/// later refreshes.
		/// </summary>
		[JsonIgnore] public Func<string> IAMAccessTokenF => () => IAMAccessToken;

		[JsonIgnore] public bool IsOuderAccount => Role == Role.Ouder;

		/// <summary>
		/// The logged-out state depends only on the refresh token. ClearIAMTokens nulls it, while a
		/// token update without a new refresh token keeps the old one.
		/// </summary>
		[JsonIgnore] public bool IsUitgelogd => string.IsNullOrWhiteSpace(IAMRefreshToken);

		[JsonIgnore] public string SubTitle => Kind != null ? Kind.Roepnaam : Naam;

		/// <summary>
		/// A null privilege list gives false instead of throwing, through the == true on the
		/// nullable result.
		/// </summary>
		public bool HasPrivilege(PrivilegeName privilegeName)
			=> Privileges?.Any(p => p.Naam == privilegeName) == true;

		/// <summary>
		/// Matches only privileges with this name whose AccessType list is non-null and contains
		/// the requested type.
		/// </summary>
		public bool HasPrivilege(PrivilegeName privilegeName, AccessType accessType)
			=> Privileges?.Any(p => p.Naam == privilegeName && p.AccessType != null && p.AccessType.Contains(accessType)) == true;

		/// <summary>
		/// An unset expiry (default DateTime) never counts as expired; any other expiry is compared
		/// with utcNow converted to UTC.
		/// </summary>
		public bool IsIamTokenExpired(DateTime utcNow)
			=> IAMAccessTokenExpiryDate != default(DateTime) && IAMAccessTokenExpiryDate <= utcNow.ToUniversalTime();

		public bool IsRefreshTokenExpired(DateTime utcNow)
		{
			// A refresh token that is not a three-part JWT, or that has no readable exp claim,
			// gives null here and is therefore never reported as expired.
			var exp = GetJwtExpiry(IAMRefreshToken);
			return exp.HasValue && exp.Value <= utcNow.ToUniversalTime();
		}

		public void UpdateIAMPropertiesFromRefresh(IAMTokens tokens)
		{
			if (tokens == null)
				return;

			IAMAccessToken = tokens.AccessToken;
			// Keeps the existing refresh token when the response has none, so such a response does
			// not turn the account into a logged-out one.
			if (!string.IsNullOrWhiteSpace(tokens.RefreshToken))
				IAMRefreshToken = tokens.RefreshToken;
			// MaxValue passes through unchanged so CalcIAMTokens can still recognise it as unset;
			// any other expiry is stored in UTC.
			IAMAccessTokenExpiryDate = tokens.ExpiryDate == DateTime.MaxValue ? DateTime.MaxValue : tokens.ExpiryDate.ToUniversalTime();
			// Runs after the assignments, so an unset or MaxValue expiry is replaced by the new
			// access token's own exp claim when the token has one.
			CalcIAMTokens();
		}

		public void CopyIAMPropertiesFromAccount(UserAccount account)
		{
			// Copies only the three token fields and leaves identity, role and privileges alone. A
			// null account throws NullReferenceException.
			IAMAccessToken = account.IAMAccessToken;
			IAMRefreshToken = account.IAMRefreshToken;
			IAMAccessTokenExpiryDate = account.IAMAccessTokenExpiryDate;
		}

		public void CalcIAMTokens()
		{
			// Only an unset or MaxValue expiry is overwritten. If the JWT has no readable exp, ??
			// keeps the old value.
			if (IAMAccessTokenExpiryDate == default(DateTime) || IAMAccessTokenExpiryDate == DateTime.MaxValue)
				IAMAccessTokenExpiryDate = GetJwtExpiry(IAMAccessToken) ?? IAMAccessTokenExpiryDate;
		}

		public void ClearIAMTokens()
		{
			IAMAccessToken = null;
			IAMRefreshToken = null;
			// Resetting to default makes IsIamTokenExpired treat the expiry as unknown and lets
			// CalcIAMTokens fill it again.
			IAMAccessTokenExpiryDate = default(DateTime);
		}

		public void UpdateAccountWith(AccountDto account)
		{
			if (account == null)
				return;

			UuId = account.UuId;
			// PersonId and Naam change only when the dto carries a Persoon. The name is joined the
			// same way as Persoon.VolledigeNaam, skipping blank parts.
			if (account.Persoon != null)
			{
				PersonId = account.Persoon.Id;
				Naam = string.Join(" ", new[] { account.Persoon.Roepnaam, account.Persoon.Tussenvoegsel, account.Persoon.Achternaam }.Where(deel => !string.IsNullOrWhiteSpace(deel)));
			}
			// Flattens the privileges of every role whose list is non-null, keeping duplicates
			// across roles. A null Roles leaves the existing list untouched.
			if (account.Roles != null)
				Privileges = account.Roles.Where(r => r.Privileges != null).SelectMany(r => r.Privileges).ToList();
		}

		/// <summary>
		/// A null zenApiBaseUri or userInfo throws NullReferenceException; a null dto or null
		/// tokens are simply skipped by the update methods.
		/// </summary>
		public static UserAccount CreateLeerlingAccount(Uri zenApiBaseUri, UserInfo userInfo, IAMTokens iamTokens, AccountDto accountDto)
		{
			var userAccount = new UserAccount
			{
				Role = Role.Leerling,
				SchoolHost = zenApiBaseUri.OriginalString,
				Gebruikersnaam = userInfo.UserName,
				TenantId = userInfo.TenantId,
				TenantName = userInfo.TenantName,
				LastSynchronized = DateTime.UtcNow
			};
			userAccount.UpdateAccountWith(accountDto);
			userAccount.UpdateIAMPropertiesFromRefresh(iamTokens);
			return userAccount;
		}

		/// <summary>
		/// Same as the pupil factory but with role Ouder and the child attached; ZichtbaarVoorOuder
		/// is copied from the child, so a null kind throws.
		/// </summary>
		public static UserAccount CreateKindAccount(Uri zenApiBaseUri, UserInfo userInfo, IAMTokens iamTokens, AccountDto accountDto, Persoon kind)
		{
			var userAccount = CreateLeerlingAccount(zenApiBaseUri, userInfo, iamTokens, accountDto);
			userAccount.Role = Role.Ouder;
			userAccount.Kind = kind;
			userAccount.ZichtbaarVoorOuder = kind.ZichtbaarVoorOuder;
			return userAccount;
		}

		/// <summary>
		/// Derives a child account from a parent account. Photo, push-registration and sync state
		/// are reset so the new account does not reuse the parent's values.
		/// </summary>
		public static UserAccount CreateKindAccount(UserAccount ouderAccount, Persoon kind)
		{
			var userAccount = ouderAccount.Clone();
			userAccount.Id = Guid.NewGuid();
			userAccount.Kind = kind;
			userAccount.ZichtbaarVoorOuder = kind.ZichtbaarVoorOuder;
			userAccount.PhotoStream = null;
			userAccount.PhotoLastSynced = default(DateTime);
			userAccount.LastRegisteredPnsHandle = null;
			userAccount.LastNotificationRegistration = default(DateTime);
			userAccount.LastSynchronized = DateTime.UtcNow;
			return userAccount;
		}

		private static DateTime? GetJwtExpiry(string token)
		{
			// Only a token with exactly two dots, which gives three JWT segments, is decoded; any
			// other token returns null without a decode attempt.
			if (string.IsNullOrWhiteSpace(token) || token.Count(c => c == '.') != 2)
				return null;

			try
			{
				var claims = JwtDecoder.DecodeJwtPayload(token);
				// exp is read as Unix seconds: 3600 becomes one hour after the epoch, in UTC. Any
				// failure in decoding or converting is swallowed and gives null.
				if (claims != null && claims.TryGetValue("exp", out var exp) && exp != null)
					return DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(exp)).UtcDateTime;
			}
			catch (Exception)
			{
			}

			return null;
		}
	}
}
