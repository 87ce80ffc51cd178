/*
 * Holds the HTTP verbs GET, DELETE, POST, PUT and PATCH, numbered 0 to 4, so an unset value means
 * GET.
 */
namespace Magister.Api.Service.Enum
{
	public enum Method
	{
		GET,
		DELETE,
		POST,
		PUT,
		PATCH
	}
}
