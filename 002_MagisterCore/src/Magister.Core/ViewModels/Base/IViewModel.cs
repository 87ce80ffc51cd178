/*
 * A generic view-model contract limited to reference types, exposing a settable IsConnected flag.
 */
using DravaRel.ViewModels;

namespace Magister.Core.ViewModels.Base
{
	public interface IViewModel<T> where T : class
	{
		bool IsConnected { get; set; }
	}
}
