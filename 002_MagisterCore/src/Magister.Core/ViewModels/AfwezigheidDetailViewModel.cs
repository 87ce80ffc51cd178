/*
 * Holds the state of one entry for display, notifying listeners on every real change, including
 * the derived display values that depend on it. Setters store plain values: start and end time, a
 * lesson-hour range, a description, a justification type, appointment subject and location, and
 * pairs of Has/Geoorloofd flags. Getters turn these into strings and checks for the view. The list
 * view model in AfwezigheidViewModel.cs groups instances by month after merging entries that share
 * a start time and lesson hour.
 */
using System;
using Magister.Api.Enum;
using Magister.Api.Helper;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using DravaRel.Utils;

namespace Magister.Core.ViewModels  
{
	public class AfwezigheidDetailViewModel : ExtendedBindableObject
	{
		private ObjectState _objectState;
		private DateTime _start;
		private DateTime _eind;
		private int? _lesuur;
		private int? _lesuurTM;
		private string _omschrijving;
		private VerantwoordingType _verantwoordingType;
		private bool _geoorloofd;
		private string _afspraakOnderwerp;
		private string _afspraakLokatie;
		private bool _hasAB;
	    private bool _hasTL;
	    private bool _hasZI;
	    private bool _hasUI;
	    private bool _hasVR;
	    private bool _hasMV;
	    private bool _hasHV;
	    private bool _aBGeoorloofd;
	    private bool _tLGeoorloofd;
	    private bool _zIGeoorloofd;
	    private bool _uIGeoorloofd;
	    private bool _vRGeoorloofd;
	    private bool _mVGeoorloofd;
	    private bool _hVGeoorloofd;

		/// <summary>
		/// Each setter returns early when the new value equals the stored one, so bindings get no
		/// change notification for an unchanged value.
		/// </summary>
		public ObjectState ObjectState
		{
			get { return _objectState; }
			set
			{
				if (_objectState == value)
					return;

				_objectState = value;
				OnPropertyChanged(nameof(ObjectState));
			}
		}

		public DateTime Start
		{
			get { return _start; }
			set
			{
				// LocalBegin and DatumTijdDisplay are computed from Start and have no field of
				// their own. They are notified here so views bound to them refresh.
				if (DateTime.Equals(_start, value))
					return;

				_start = value;
				OnPropertyChanged(nameof(LocalBegin));
				OnPropertyChanged(nameof(DatumTijdDisplay));
				OnPropertyChanged(nameof(Start));
			}
		}

		public DateTime Eind
		{
			get { return _eind; }
			set
			{
				if (DateTime.Equals(_eind, value))
					return;

				_eind = value;
				OnPropertyChanged(nameof(LocalEinde));
				OnPropertyChanged(nameof(Eind));
			}
		}

		/// <summary>
		/// Lesuur also notifies IsLesuurTM, because that check compares LesuurTM against Lesuur.
		/// </summary>
		public int? Lesuur
		{
			get { return _lesuur; }
			set
			{
				if (_lesuur == value)
					return;

				_lesuur = value;
				OnPropertyChanged(nameof(IsLesuur));
				OnPropertyChanged(nameof(IsLesuurTM));
				OnPropertyChanged(nameof(Lesuur));
			}
		}

		public int? LesuurTM
		{
			get { return _lesuurTM; }
			set
			{
				if (LesuurTM == value)
					return;

				_lesuurTM = value;
				OnPropertyChanged(nameof(IsLesuurTM));
				OnPropertyChanged(nameof(LesuurTM));
			}
		}

		public string Omschrijving
		{
			get { return _omschrijving; }
			set
			{
				// The comparison is ordinal, so a change in letter case alone is a real change and
				// raises notifications.
				if (string.Equals(_omschrijving, value, StringComparison.Ordinal))
					return;

				_omschrijving = value;
				OnPropertyChanged(nameof(DisplayOmschrijving));
				OnPropertyChanged(nameof(Omschrijving));
			}
		}

		public VerantwoordingType VerantwoordingType
		{
			get { return _verantwoordingType; }
			set
			{
				if (_verantwoordingType == value)
					return;

				_verantwoordingType = value;
				OnPropertyChanged(nameof(VerantwoordingType));
			}
		}

		public bool Geoorloofd
		{
			get { return _geoorloofd; }
			set
			{
				if (_geoorloofd == value)
					return;
				
				_geoorloofd = value;
				OnPropertyChanged(nameof(Geoorloofd));
			}
		}


		public string AfspraakOnderwerp
		{
			get { return _afspraakOnderwerp; }
			set
			{
				if (string.Equals(_afspraakOnderwerp, value, StringComparison.Ordinal))
					return;

				_afspraakOnderwerp = value;
				// The combined subject/location text is computed from both fields, so changing
				// either one notifies it.
				OnPropertyChanged(nameof(AfspraakOnderwerpLokatie));
				OnPropertyChanged(nameof(AfspraakOnderwerp));
			}
		}

		public string AfspraakLokatie
		{
			get { return _afspraakLokatie; }
			set
			{
				if (string.Equals(_afspraakLokatie, value, StringComparison.Ordinal))
					return;

				_afspraakLokatie = value;
				OnPropertyChanged(nameof(AfspraakOnderwerpLokatie));
				OnPropertyChanged(nameof(AfspraakLokatie));
			}
		}

		public string DisplayOmschrijving
		{
			// Upper-cases only the first character with char.ToUpper, which uses the current
			// culture, and keeps the rest unchanged. For example, "ziek" becomes "Ziek". A null or
			// empty description gives an empty string rather than null.
			get { return string.IsNullOrEmpty(Omschrijving) ? string.Empty : char.ToUpper(Omschrijving[0]) + Omschrijving.Substring(1); }
		}

		

		public string AfspraakOnderwerpLokatie
		{
			get
			{
				// With subject "Overleg" and location "L1" this returns "Overleg (L1) ", which
				// ends in a trailing space. With no location it returns the subject alone, and
				// that can be null.
				if (!string.IsNullOrEmpty(AfspraakLokatie))
				{
					return AfspraakOnderwerp + " (" + AfspraakLokatie + ") ";
				}

				return AfspraakOnderwerp;
			}
		}

		public DateTime LocalBegin
		{
			// DateTime.ToLocalTime leaves a Local value unchanged and treats both Utc and
			// Unspecified kinds as UTC when converting.
			get { return Start.ToLocalTime(); }
		}

		public DateTime LocalEinde
		{
			get { return Eind.ToLocalTime(); }
		}

		/// <summary>
		/// False when the hour is null, zero or negative.
		/// </summary>
		public bool IsLesuur => Lesuur != null && Lesuur > 0;

		/// <summary>
		/// True only for a range that ends after its start, for example Lesuur 2 with LesuurTM 4.
		/// LesuurTM 2 with Lesuur 2 gives false. A null Lesuur also makes the lifted comparison
		/// false.
		/// </summary>
		public bool IsLesuurTM => LesuurTM != null && LesuurTM > 0 && LesuurTM > Lesuur;

		public string DatumTijdDisplay
		{
		    get
		    {
                // The label is relative to DateTime.Today at the moment it is read. Nothing
                // re-notifies it when the day changes, only when Start changes.
                if (LocalBegin.Date == DateTime.Today)
		        {
		            return "vandaag";
                }

                if(LocalBegin.Date == DateTime.Today.AddDays(-1))
                {
                    return "gisteren";
                }

			    // Dates before yesterday and any later dates fall through to a day-month-year
			    // string with two-digit day and month.
			    return LocalBegin.ToString("dd-MM-yyyy");
			}
			
		}

	    /// <summary>
	    /// Each of these getters returns its own member name as a string, for example AB gives
	    /// "AB".
	    /// </summary>
	    public string AB => nameof(AB);

        public string TL => nameof(TL);

        public string ZI => nameof(ZI);

        public string UI => nameof(UI);

        public string VR => nameof(VR);

        public string MV => nameof(MV);

        public string HV => nameof(HV);

        /// <summary>
        /// The Has flags and the Geoorloofd flags below are plain notifying booleans with no logic
        /// between them. Any value they carry is set from outside this class.
        /// </summary>
        public bool HasAB
        {
            get { return _hasAB; }
            set
            {
                if (_hasAB == value)
                    return;

                _hasAB = value;
                OnPropertyChanged(nameof(HasAB));
            }
        }

        public bool HasTL
        {
            get { return _hasTL; }
            set
            {
                if (_hasTL == value)
                    return;

                _hasTL = value;
                OnPropertyChanged(nameof(HasTL));
            }
        }

        public bool HasZI
        {
            get { return _hasZI; }
            set
            {
                if (_hasZI == value)
                    return;

                _hasZI = value;
                OnPropertyChanged(nameof(HasZI));
            }
        }

        public bool HasUI
        {
            get { return _hasUI; }
            set
            {
                if (_hasUI == value)
                    return;

                _hasUI = value;
                OnPropertyChanged(nameof(HasUI));
            }
        }

        public bool HasVR
        {
            get { return _hasVR; }
            set
            {
                if (_hasVR == value)
                    return;

                _hasVR = value;
                OnPropertyChanged(nameof(HasVR));
            }
        }

        public bool HasMV
        {
            get { return _hasMV; }
            set
            {
                if (_hasMV == value)
                    return;

                _hasMV = value;
                OnPropertyChanged(nameof(HasMV));
            }
        }

        public bool HasHV
        {
            get { return _hasHV; }
            set
            {
                if (_hasHV == value)
                    return;

                _hasHV = value;
                OnPropertyChanged(nameof(HasHV));
            }
        }

        public bool ABGeoorloofd
        {
            get { return _aBGeoorloofd; }
            set
            {
                if (_aBGeoorloofd == value)
                    return;

                _aBGeoorloofd = value;
                OnPropertyChanged(nameof(ABGeoorloofd));
            }
        }

        public bool TLGeoorloofd
        {
            get { return _tLGeoorloofd; }
            set
            {
                if (_tLGeoorloofd == value)
                    return;

                _tLGeoorloofd = value;
                OnPropertyChanged(nameof(TLGeoorloofd));
            }
        }

        public bool ZIGeoorloofd
        {
            get { return _zIGeoorloofd; }
            set
            {
                if (_zIGeoorloofd == value)
                    return;

                _zIGeoorloofd = value;
                OnPropertyChanged(nameof(ZIGeoorloofd));
            }
        }

        public bool UIGeoorloofd
        {
            get { return _uIGeoorloofd; }
            set
            {
                if (_uIGeoorloofd == value)
                    return;

                _uIGeoorloofd = value;
                OnPropertyChanged(nameof(UIGeoorloofd));
            }
        }

        public bool VRGeoorloofd
        {
            get { return _vRGeoorloofd; }
            set
            {
                if (_vRGeoorloofd == value)
                    return;

                _vRGeoorloofd = value;
                OnPropertyChanged(nameof(VRGeoorloofd));
            }
        }

        public bool MVGeoorloofd
        {
            get { return _mVGeoorloofd; }
            set
            {
                if (_mVGeoorloofd == value)
                    return;

                _mVGeoorloofd = value;
                OnPropertyChanged(nameof(MVGeoorloofd));
            }
        }

        public bool HVGeoorloofd
        {
            get { return _hVGeoorloofd; }
            set
            {
                if (_hVGeoorloofd == value)
                    return;

                _hVGeoorloofd = value;
                OnPropertyChanged(nameof(HVGeoorloofd));
            }
        }
    }
}
