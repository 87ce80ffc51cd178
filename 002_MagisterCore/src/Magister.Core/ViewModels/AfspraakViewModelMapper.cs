/*
 * Extension methods that turn appointment records (Afspraak) into agenda item view models by
 * copying the fields one to one. The list overload applies the single-item mapping to each
 * element, so both overloads give the same result per item.
 */
namespace Magister.Core.ViewModels
{
    using Magister.Api.Model;
    using System.Collections.Generic;
    using System.Linq;

    public static class AfspraakViewModelMapper
    {
        /// <summary>
        /// Most fields keep their names, with three exceptions: TerugkommmaatregelId goes into
        /// MaatregelId, and the local-time LocalBegin and LocalEinde go into Begin and Einde. Hide
        /// is not set, so it keeps its default of false.
        /// </summary>
        public static AgendaItemViewModel ToViewModel(this Afspraak obj) =>
            new AgendaItemViewModel
            {
                AfspraakId = obj.AfspraakId,
                MaatregelId = obj.TerugkommmaatregelId,
                AfspraakObjectState = obj.AfspraakObjectState,
                DisplayOnderwerp = obj.DisplayOnderwerp,
                DisplayStartEndTime = obj.DisplayStartEndTime,
                Begin = obj.LocalBegin,
                Einde = obj.LocalEinde,
                Lesuur = obj.Lesuur,
                LesuurTM = obj.LesuurTM,
                HasHW = obj.HasHW,
                HWType = obj.HWType,
                HW = obj.HW,
                HuiswerkState = obj.HuiswerkState,
                HeeftBijlagen = obj.HeeftBijlagen,
                DisplayState = obj.DisplayState,
                Afgerond = obj.Afgerond,
                KeuzewerktijdStatus = obj.KeuzewerktijdStatus,
                IsVervallenLes = obj.IsVervallenLes,
                IsVervallen = obj.IsVervallen,
                HasKeuzewerktijd = obj.HasKeuzewerktijd,
                Type = obj.Type,
                LastSynchronized = obj.LastSynchronized,
                IsOnlineDeelname = obj.IsOnlineDeelname
            };

        public static List<AgendaItemViewModel> ToViewModel(this List<Afspraak> afspraken)
        {
            // A null list gives an empty list rather than null, so callers can bind or enumerate
            // the result without checking.
            if (afspraken == null)
                return new List<AgendaItemViewModel>();
            return afspraken.Select(item => item.ToViewModel()).ToList();
        }
    }
}
