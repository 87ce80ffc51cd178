/*
 * The contract the app-link handlers implement. Handle receives the whole link URL and completes
 * when handling ends.
 */
using System.Threading.Tasks;

namespace Magister.Core.Interfaces
{
	public interface IApplinkHandler
	{
		Task Handle(string url);
	}
}
