/*
 * Turns a flat grade list into one row per subject per period, each row holding that subject's
 * latest grade and its average. Grades first pass through CijferFilter, are then grouped by period
 * name and, within each period, by subject Id. Each subject group becomes a row. Finally every row
 * of a period gets the same average column width, depending on whether any subject in that period
 * has an average.
 */
using Magister.Api.Helper;
using Magister.Api.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Core.Mapper
{
    public class CijferListMapper
    {
        public List<VakGemiddeldeEnLaatsteCijfer> Map(List<Cijfer> cijferList)
        {
            List<VakGemiddeldeEnLaatsteCijfer> vakGemiddeldeEnLaatsteCijferList = new List<VakGemiddeldeEnLaatsteCijfer>();
            // Grades without a period are dropped here, and grades without a subject are dropped
            // during the subject grouping.
            Dictionary<CijferPeriode, List<Cijfer>> periodesEnCijfers = GetPeriodesMetCijfers(CijferFilter.FilterLaatsteEnGemiddeldePerPeriode(cijferList));
            foreach (var periodeCijfers in periodesEnCijfers)
            {
                var vakkenEnCijfers = GetVakkenMetCijfers(periodeCijfers.Value);
                // Widths are set per period, so averages in one period do not widen the column of
                // another period.
                vakGemiddeldeEnLaatsteCijferList.AddRange(SetCollectionHasNotOneGemiddelde(GetVakGemiddeldeEnLaatsteCijferList(vakkenEnCijfers)));
            }

            return vakGemiddeldeEnLaatsteCijferList;
        }

        private Dictionary<CijferPeriode, List<Cijfer>> GetPeriodesMetCijfers(List<Cijfer> cijferList)
        {
            // Grouping is by name, so two period objects with the same name merge into one group.
            // The first grade's period object becomes the key, and the same applies to subjects by
            // Id below.
            return cijferList
                .Where(cijfer => cijfer.CijferPeriode != null)
                .GroupBy(cijfer => cijfer.CijferPeriode.Naam)
                .ToDictionary(periode => periode.Select(cijfer => cijfer).First().CijferPeriode, periode => periode.Select(cijfer => cijfer).ToList());
        }

        private Dictionary<CijferVak, List<Cijfer>> GetVakkenMetCijfers(List<Cijfer> cijferList)
        {
            return cijferList
                .Where(cijfer => cijfer.Vak != null)
                .GroupBy(cijfer => cijfer.Vak.Id)
                .ToDictionary(vak => vak.Select(cijfer => cijfer).First().Vak, vak => vak.Select(cijfer => cijfer).ToList());
        }

        private List<VakGemiddeldeEnLaatsteCijfer> GetVakGemiddeldeEnLaatsteCijferList(Dictionary<CijferVak, List<Cijfer>> vakkenEnCijfers)
        {
            List<VakGemiddeldeEnLaatsteCijfer> vakGemiddeldeEnLaatsteCijferList = new List<VakGemiddeldeEnLaatsteCijfer>(vakkenEnCijfers.Count);

            foreach (var vakCijfers in vakkenEnCijfers)
            {
                vakGemiddeldeEnLaatsteCijferList.Add(GetVakGemiddeldeEnLaatsteCijfer(vakCijfers));
            }

            return vakGemiddeldeEnLaatsteCijferList;
        }

        private VakGemiddeldeEnLaatsteCijfer GetVakGemiddeldeEnLaatsteCijfer(KeyValuePair<CijferVak, List<Cijfer>> vakCijfers)
        {
            VakGemiddeldeEnLaatsteCijfer vakGemiddeldeEnLaatsteCijfer = new VakGemiddeldeEnLaatsteCijfer();

            // Set vak
            vakGemiddeldeEnLaatsteCijfer.Vak = vakCijfers.Key;

            // The first non-average grade in list order is taken as the latest. For a group of
            // [average 7.2, 8, 6], the latest is 8 and the average is 7.2.
            vakGemiddeldeEnLaatsteCijfer.LaatsteCijfer = vakCijfers.Value.FirstOrDefault(cijfer => !cijfer.CijferKolom.IsGemiddeldeKolom);

            // Set Gemiddelde
            vakGemiddeldeEnLaatsteCijfer.GemiddeldeCijfer = vakCijfers.Value.FirstOrDefault(cijfer => cijfer.CijferKolom.IsGemiddeldeKolom);

            // Set CijferPeriode
            if (vakGemiddeldeEnLaatsteCijfer.LaatsteCijfer != null)
            {
                // Period and sync time come from the latest grade when there is one, otherwise
                // from the average. Every group holds at least one grade and each grade is either
                // an average or not, so one of the two is present.
                vakGemiddeldeEnLaatsteCijfer.CijferPeriode = vakGemiddeldeEnLaatsteCijfer.LaatsteCijfer.CijferPeriode;
                vakGemiddeldeEnLaatsteCijfer.LastSynchronized = vakGemiddeldeEnLaatsteCijfer.LaatsteCijfer.LastSynchronized;
            }
            else
            {
                vakGemiddeldeEnLaatsteCijfer.CijferPeriode = vakGemiddeldeEnLaatsteCijfer.GemiddeldeCijfer.CijferPeriode;
                vakGemiddeldeEnLaatsteCijfer.LastSynchronized = vakGemiddeldeEnLaatsteCijfer.GemiddeldeCijfer.LastSynchronized;
            }

            return vakGemiddeldeEnLaatsteCijfer;
        }

        private List<VakGemiddeldeEnLaatsteCijfer> SetCollectionHasNotOneGemiddelde(List<VakGemiddeldeEnLaatsteCijfer> vakGemiddeldeEnLaasteCijferList)
        {
            bool hasGemiddelde = vakGemiddeldeEnLaasteCijferList.Any(vakGemiddeldeEnLaasteCijfer => vakGemiddeldeEnLaasteCijfer.GemiddeldeCijfer != null);

            foreach (VakGemiddeldeEnLaatsteCijfer vakGemiddeldeEnLaasteCijfer in vakGemiddeldeEnLaasteCijferList)
            {
                // The width is 60 when any row has an average, otherwise 0. A period with one
                // averaged subject gives every row 60; a period with none gives every row 0.
                vakGemiddeldeEnLaasteCijfer.GemiddeldeKolomBreedte = hasGemiddelde ? 60 : 0;
            }

            return vakGemiddeldeEnLaasteCijferList;
        }
    }
}
