/*
 * Defines a logging contract for reporting exceptions, named events and page views, each with
 * optional string properties, plus a context setter.
 */
using System;
using System.Collections.Generic;

namespace DravaRel.Utils.Logging
{
	public interface ILogger
	{
		/// <summary>
		/// Properties default to null, so implementations receive null whenever callers omit them.
		/// </summary>
		void TrackError(Exception ex, IDictionary<string, string> properties = null);
		void TrackEvent(string name, IDictionary<string, string> properties = null);
		void TrackPage(string title, string path, IDictionary<string, string> properties = null);
		void SetSchoolHost(string schoolHost, string appName, string userType);
	}
}
