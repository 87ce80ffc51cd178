/*
 * Holds two outcomes: Success is 0, so an unset value reads as Success, and Failed is 1.
 */
namespace Magister.Api.Service.Enum
{
	public enum Result
	{
		Success,
		Failed
    }
}
