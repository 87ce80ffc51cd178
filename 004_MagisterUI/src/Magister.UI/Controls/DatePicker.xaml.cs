/*
 * Holds one calendar day for display, bolding it when selected.
 */
using Xamarin.Forms;

using System;

namespace Magister.UI.Controls {
	public class Dag {
		public DateTime Date { get; set; }
		public bool Selected { get; set; }

		public FontAttributes Attributes {
			get {
				if (Selected)
					return FontAttributes.Bold;

				return FontAttributes.None;
			}
		}

		public int DateNumber {
			get {
				return Date.Day;
			}
		}

		/// <summary>
		/// Compares date parts only, so the time of day is ignored.
		/// </summary>
		public bool IsVandaag => Date.Date == DateTime.Now.Date;
	}
}
