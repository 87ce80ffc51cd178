/*
 * Wraps a Kolom with a selectable flag and a text that counts the participants who have a grade.
 */
using System.Diagnostics;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Utils;

namespace DravaRel.ViewModels
{
	public class KolomViewModel : ExtendedBindableObject
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isSelected;

		public KolomViewModel(Kolom kolom, bool isSelected)
		{
			Kolom = kolom;
			IsSelected = isSelected;
		}

		public Kolom Kolom { get; }
		/// <summary>
		/// A null Kolom or a count of zero gives an empty string. A count of 12 gives "12 "
		/// followed by the localized label.
		/// </summary>
		public string DisplayAantalBeoordeeld => Kolom?.AantalDeelnemersMetCijfer > 0 ? $"{Kolom.AantalDeelnemersMetCijfer} {Localization.AppResources.ToetsBeoordeeldLabel}" : string.Empty;
		public bool HasBeoordelingen => Kolom.HasBeoordelingen;

		public bool IsSelected
		{
			get => _isSelected;
			internal set
			{
				if (_isSelected == value) return;
				_isSelected = value;
				OnPropertyChanged();
			}
		}
	}
}
