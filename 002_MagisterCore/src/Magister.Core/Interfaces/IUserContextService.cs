/*
 * A read-only view of the current user context: ids, tenant, role, school host and IAM token, with
 * the token also offered as a Func<string>. The link handlers compare its UuId with an account's
 * UuId to decide whether they must switch user first.
 */
using System;
using Magister.Api.Enum;
using Magister.Api.Model;
using DravaRel.Models.Entities.Accounts;

namespace Magister.Core.Interfaces
{
	public interface IUserContextService
	{
		int MijnPersoonId { get; }

		int HuidigKindPersoonId { get; }

		string TenantId { get; }

		Guid AccountId { get; }

		Role Rol { get; }

		string RoepnaamKind { get; }

		Guid Id { get; }

		string IAMAccessToken { get; }

		Func<string> IAMAccessTokenF { get; }

		bool IsIamTokenExpired(DateTime pointInTime);

		string SchoolHost { get; }

		LOUserInfo UserInfo { get; }

		Guid UuId { get; }

		bool HasPrivilege(PrivilegeName name, AccessType type);
	}
}
