/*
 * ExceptionHandler receives the service call as an uninvoked Func<Task> delegate.
 */
using System;
using System.Threading.Tasks;

namespace Magister.Core.Interfaces
{
	public interface IServiceCallHelper
	{
		Task ExceptionHandler(Func<Task> call);
	}
}
