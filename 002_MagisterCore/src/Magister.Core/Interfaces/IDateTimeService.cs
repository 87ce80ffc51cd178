/*
 * Exposes the current date through a Today property that can be injected.
 */
using System;

namespace Magister.Core.Interfaces
{
	public interface IDateTimeService
	{
		DateTime Today { get; }
	}
}
