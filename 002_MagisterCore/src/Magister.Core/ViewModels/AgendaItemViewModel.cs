/*
 * A plain bindable data holder for one agenda entry. Its values are filled from an Afspraak by
 * AfspraakViewModelMapper.ToViewModel, and the only logic in it is property storage.
 */
namespace Magister.Core.ViewModels
{
    using System;
    using Magister.Api.Enum;
    using Magister.Api.Model;

    public class AgendaItemViewModel
    {
        public int AfspraakId { get; set; }

        /// <summary>
        /// Filled from the appointment's TerugkommmaatregelId by the mapper, not from a field with
        /// the same name.
        /// </summary>
        public int MaatregelId { get; set; }

        /// <summary>
        /// Nullable, and so is LesuurTM; the mapper copies them as they come, so an appointment
        /// without a lesson hour stays null here.
        /// </summary>
        public int? Lesuur { get; set; }

        /// <summary>
        /// Holds the appointment's local begin time (LocalBegin); Einde likewise holds LocalEinde.
        /// </summary>
        public DateTime Begin { get; set; }

        public DateTime Einde { get; set; }

        public int? LesuurTM { get; set; }

        public ObjectState AfspraakObjectState { get; set; }

        public string DisplayOnderwerp { get; set; }

        public string DisplayStartEndTime { get; set; }

        public bool HasHW { get; set; }

        public string HWType { get; set; }

        public string HW { get; set; }

        public HuiswerkState HuiswerkState { get; set; }

        public bool HeeftBijlagen { get; set; }

        public DisplayState DisplayState { get; set; }

        public bool Afgerond { get; set; }

        public string KeuzewerktijdStatus { get; set; }

        public bool IsVervallenLes { get; set; }

        public bool IsVervallen { get; set; }

        public bool HasKeuzewerktijd { get; set; }

        /// <summary>
        /// The mapper never sets this, so a freshly mapped item always starts with Hide false.
        /// </summary>
        public bool Hide { get; set; }

        public AfspraakType Type { get; set; }

        public DateTime LastSynchronized { get; set; }

        public bool IsOnlineDeelname { get; set; }
    }
}
