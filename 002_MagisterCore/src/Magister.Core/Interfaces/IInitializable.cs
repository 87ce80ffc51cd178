/*
 * Initialization with one untyped parameter, offered in both an async and a synchronous form.
 */
using System.Threading.Tasks;

namespace Magister.Core.Interfaces
{
	public interface IInitializable
	{
		Task InitializeAsync(object parameter);

		void Initialize(object parameter);
	}
}
