#region using

using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;

#endregion

namespace Pelmefen.Core.Logging
{
	/// <summary>
	/// Logger that logs to both supported loggers that the app has (AppCenter and PiwikPro)
	/// </summary>
	public class Logger : Interfaces.ILogger
	{
		#region Fields

		private readonly DravaRel.Utils.Logging.PiwikLogger piwikLogger;

		#endregion

		#region Constructors

		/// <summary>
		/// Create a new <see cref="Logger"/>
		/// </summary>
		public Logger(DravaRel.Utils.Logging.PiwikLogger piwikLogger)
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

		#endregion
	}
}
