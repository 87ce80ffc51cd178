/*
 * Reduces a flat grade list to a compact summary: for each period and then each subject, it keeps
 * the most recently entered regular grade and one average-column grade.
 * FilterLaatsteEnGemiddeldePerPeriode groups grades by period name and passes each group to
 * FilterLaatsteEnGemiddeldePerVak. That method groups by subject Id and lets
 * GetVakGemiddeldeEnLaatsteCijfer choose the grades to keep. Grades without a period, subject or
 * column are dropped along the way. The helpers keep no state and build new lists, so the input
 * list is left as it was.
 */
using Magister.Api.Model;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Helper
{
    public static class CijferFilter
    {
        /// <summary>
        /// Unlike FilterLaatsteEnGemiddeldePerVak, this keeps one result set per period, so a
        /// subject graded in two periods contributes up to two regular grades; grades with no
        /// period are dropped.
        /// </summary>
        public static List<Cijfer> FilterLaatsteEnGemiddeldePerPeriode(List<Cijfer> cijferList)
        {
            List<Cijfer> filteredCijfers = new List<Cijfer>();

            foreach (KeyValuePair<CijferPeriode, List<Cijfer>> periodeCijfers in GetPeriodesMetCijfers(cijferList))
            {
                filteredCijfers.AddRange(FilterLaatsteEnGemiddeldePerVak(periodeCijfers.Value));
            }

            return filteredCijfers;
        }

        public static List<Cijfer> FilterLaatsteEnGemiddeldePerVak(List<Cijfer> cijferList)
        {
            List<Cijfer> filteredCijfers = new List<Cijfer>();

            foreach (KeyValuePair<CijferVak, List<Cijfer>> vakCijfers in GetVakkenMetCijfers(cijferList))
            {
                filteredCijfers.AddRange(GetVakGemiddeldeEnLaatsteCijfer(vakCijfers));
            }

            return filteredCijfers;
        }

        /// <summary>
        /// Groepeer de cijfers op hun period
        /// </summary>
        private static Dictionary<CijferPeriode, List<Cijfer>> GetPeriodesMetCijfers(List<Cijfer> cijferList)
        {
            // Groups by Naam rather than by object, so different period objects that share a name
            // merge, and the first grade's period object becomes the key.
            return cijferList
                .Where(cijfer => cijfer.CijferPeriode != default(CijferPeriode))
                .GroupBy(cijfer => cijfer.CijferPeriode.Naam)
                .ToDictionary(periode => periode.Select(cijfer => cijfer).First().CijferPeriode,
                    periode => periode.Select(cijfer => cijfer).ToList());
        }

        /// <summary>
        /// Groepeer de cijfers op hun vak
        /// </summary>
        private static Dictionary<CijferVak, List<Cijfer>> GetVakkenMetCijfers(List<Cijfer> cijferList)
        {
            // Same pattern keyed on Vak.Id: the first grade's subject object stands for the whole
            // group.
            return cijferList
                .Where(cijfer => cijfer.Vak != default(CijferVak))
                .GroupBy(cijfer => cijfer.Vak.Id)
                .ToDictionary(vak => vak.Select(cijfer => cijfer).First().Vak,
                    vak => vak.Select(cijfer => cijfer).ToList());
        }

        /// <summary>
        /// Filtert op Gemiddeldekolom of niet en haalt hieruit de laatste cijfers / laatste gemiddeldes op.
        /// </summary>
        /// <param name="vakCijfers"></param>
        private static List<Cijfer> GetVakGemiddeldeEnLaatsteCijfer(KeyValuePair<CijferVak, List<Cijfer>> vakCijfers)
        {
            var cijfers = new List<Cijfer>();
            var cijferList = vakCijfers.Value.Where(cijfer => cijfer.CijferKolom != default(CijferKolom)).ToList();

            var gewoneCijfers = cijferList.Where(cijfer => cijfer.CijferKolom.IsGemiddeldeKolom == false).ToList();
            var gemiddeldenCijfers = cijferList.Where(cijfer => cijfer.CijferKolom.IsGemiddeldeKolom).ToList();

            var filteredGewoneCijfers = GetLaatsteCijferByDatumIngevoerd(gewoneCijfers);
            cijfers.AddRange(filteredGewoneCijfers);

            //Wanneer er een cijfer voor een vak is, moet dit gemiddelde bijbehorend bij het cijfer worden gevonden.
            if (filteredGewoneCijfers.Count() == 1)
            {
                // GetLaatsteCijferByDatumIngevoerd returns zero or one grade, so this runs
                // whenever a regular grade exists. Example: the latest grade is in P1 and P1
                // averages have KolomNummer 3 and 5, so the KolomNummer 5 average is kept.
                cijfers.AddRange(GetBijbehorendeGemiddelde(filteredGewoneCijfers[0], gemiddeldenCijfers));
            }
            else
            {
                // Only reached with no regular grades; the average with the highest
                // KolomVolgNummer wins, across all periods.
                var filteredGemiddeldeCijfers = GetLaatsteCijferByKolomVolgNummer(gemiddeldenCijfers);
                cijfers.AddRange(filteredGemiddeldeCijfers);
            }

            return cijfers;
        }

        /// <summary>
        /// OrderBy is stable, so among equal DatumIngevoerd values the grade later in the input
        /// wins; empty input gives an empty list.
        /// </summary>
        private static List<Cijfer> GetLaatsteCijferByDatumIngevoerd(List<Cijfer> cijferList)
        {
            var resultList = new List<Cijfer>();
            var orderedCijferList = cijferList.OrderBy(cijfer => cijfer.DatumIngevoerd);
            if (orderedCijferList.Any())
            {
                resultList.Add(orderedCijferList.Last());
            }
            return resultList;
        }

        private static List<Cijfer> GetLaatsteCijferByKolomVolgNummer(List<Cijfer> cijferList)
        {
            var resultList = new List<Cijfer>();
            var orderedCijferList = cijferList.OrderBy(item => item.CijferKolom.KolomVolgNummer);
            if (orderedCijferList.Any())
            {
                resultList.Add(orderedCijferList.Last());
            }
            return resultList;
        }

        /// <summary>
        /// Filter de gemiddelden op de periode van het meegegeven cijfer en pak het gemiddelde met het hoogste KolomNummer.
        /// </summary>
        private static List<Cijfer> GetBijbehorendeGemiddelde(Cijfer cijfer, List<Cijfer> gemiddelden)
        {
            var bijbehorendeGemiddeldenZonderPeriode = GetZonderAnderePeriodes(gemiddelden, cijfer.CijferPeriode);
            return GetLaatsteGemiddeldeBijVolgnummer(bijbehorendeGemiddeldenZonderPeriode);
        }

        /// <summary>
        /// Haalt alle cijfers weg waarvan de periode niet overeen komt met de meegegeven periode.
        /// </summary>
        private static List<Cijfer> GetZonderAnderePeriodes(List<Cijfer> cijferList, CijferPeriode cijferPeriode)
        {
            // Matches by Naam, like GetPeriodesMetCijfers; the given period must be non-null,
            // since its Naam is read for each remaining grade.
            return cijferList
                .Where(cijfer => cijfer.CijferPeriode != default(CijferPeriode)).ToList()
                .Where(cijfer => cijfer.CijferPeriode.Naam == cijferPeriode.Naam).ToList();
        }

        /// <summary>
        /// Ranks by KolomNummer, not KolomVolgNummer; ties go to the later input item.
        /// </summary>
        private static List<Cijfer> GetLaatsteGemiddeldeBijVolgnummer(List<Cijfer> cijferList)
        {
            var resultList = new List<Cijfer>();
            var orderedCijferList = cijferList.OrderBy(gemiddeldeCijfer => gemiddeldeCijfer.CijferKolom.KolomNummer);
            if (orderedCijferList.Any())
            {
                resultList.Add(orderedCijferList.Last());
            }
            return resultList;
        }
    }
}
