#region using

using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;

#endregion

namespace DravaRel.Utils.Logging
{
	/// <summary>
	/// Logger that logs to both supported loggers that the app has (AppCenter and PiwikPro)
	/// </summary>
	public class Logger : ILogger
	{
		#region Fields

		private readonly PiwikLogger piwikLogger;

		#endregion

		#region Constructors

		/// <summary>
		/// Create a new <see cref="Logger"/>
		/// </summary>
		public Logger(PiwikLogger piwikLogger)
		{
			this.piwikLogger = piwikLogger ?? throw new ArgumentNullException(nameof(piwikLogger));
		}

		#endregion

		#region Methods

		/// <summary>
		/// Track an error
		/// </summary>
		public void TrackError(Exception ex, IDictionary<string, string> properties = null)
		{
			piwikLogger.TrackError(ex, properties);
			Crashes.TrackError(ex, properties);
		}

		/// <summary>
		/// Track an event
		/// </summary>
		public void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			piwikLogger.TrackEvent(name, properties);
			Analytics.TrackEvent(name, properties);
		}

		/// <summary>
		/// Track a page
		/// </summary>
		public void TrackPage(string title, string path, IDictionary<string, string> properties = null)
		{
			piwikLogger.TrackPage(title, path, properties);
		}

		/// <summary>
		/// Set the school host, app and user type that are sent along with every hit
		/// </summary>
		public void SetSchoolHost(string schoolHost, string appName, string userType)
		{
			piwikLogger.SetSchoolHost(schoolHost, appName, userType);
		}

		#endregion
	}
}
