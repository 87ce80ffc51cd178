/*
 * Attachment of an appointment, adding an AfspraakId that notifies listeners only when its value
 * actually changes.
 */
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class AfspraakBijlage : BaseBijlageExtension
	{
		int _afspraakId;

		public int AfspraakId
		{
			get { return _afspraakId; }
			set
			{
				if (_afspraakId == value) return;
				_afspraakId = value;
				RaisePropertyChanged(nameof(AfspraakId));
			}
		}
	}
}
