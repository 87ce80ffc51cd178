/*
 * Holds one user's cached API data in public fields, so DataCache can serialize and restore the
 * whole object with Json.NET. Each InsertOrReplace method upserts by a key: it overwrites the
 * first entry with the same key at its current position, or otherwise appends the item. The key
 * depends on the type. Most use Id, Afspraken use AfspraakId or TerugkommmaatregelId,
 * PersoonlijkeGegevens uses a person id passed in, and Leermiddelen use EAN. Examens are only
 * appended and never looked up.
 */
using Magister.Api.Model;
using System;
using System.Collections.Generic;

namespace Magister.Api.Storage
{
    public class Data
    {
        /// <summary>
        /// The lists start empty rather than null, but a deserialized Data can still hold null
        /// lists if the JSON contains null; DataCache.Load repairs only PersoonlijkeGegevens.
        /// </summary>
        public List<Afspraak> Afspraken = new List<Afspraak>();
        public List<Bericht> Berichten = new List<Bericht>();
        public List<BerichtMap> BerichtMappen = new List<BerichtMap>();
        public List<Cijfer> Cijfers = new List<Cijfer>();
        public List<Model.Opdrachten.Opdracht> Opdrachten = new List<Model.Opdrachten.Opdracht>();
        /// <summary>
        /// MinValue means the opleiding data has not been checked yet.
        /// </summary>
        public DateTime OpleidingGegevensLastCheckedDateTime = DateTime.MinValue;
        /// <summary>
        /// Has no initializer, so it stays null until InsertOrReplaceCijferPeriode sets it.
        /// </summary>
        public List<CijferPeriode> ActieveCijferPeriode;
        public List<PersoonlijkeGegevens> PersoonlijkeGegevens = new List<PersoonlijkeGegevens>();
        public List<Studiewijzer> Studiewijzers = new List<Studiewijzer>();
        public List<Leermiddel> Leermiddelen = new List<Leermiddel>();
        public List<Afspraak> Examens = new List<Afspraak>();
        public List<Bron> Bronnen = new List<Bron>();
        public OpleidingGegevens OpleidingGegevens;
        /// <summary>
        /// Null when no cijfer period has been recorded.
        /// </summary>
        public int? LastVisitedCijferPeriode;

        public void InsertOrReplaceBericht(Bericht bericht)
        {
            // Null entries are skipped, but bericht itself must be non-null because its Id is
            // read.
            var idx = Berichten.FindIndex((ua) => ua != null && ua.Id == bericht.Id);
            if (idx >= 0)
            {
                Berichten[idx] = bericht;
            } else
            {
                Berichten.Add(bericht);
            }
        }

        /// <summary>
        /// The lookup matches by Id, while List.Remove then matches by object equality.
        /// </summary>
        public void RemoveBericht(Bericht bericht)
        {
            var idx = Berichten.FindIndex((ua) => ua != null && ua.Id == bericht.Id);
            if (idx >= 0)
            {
                Berichten.Remove(bericht);
            }
        }

        public void InsertOrReplaceBerichtMap(BerichtMap berichtMap)
        {
            var idx = BerichtMappen.FindIndex((ua) => ua != null && ua.Id == berichtMap.Id);
            if (idx >= 0)
            {
                BerichtMappen[idx] = berichtMap;
            } else
            {
                BerichtMappen.Add(berichtMap);
            }
        }

        public void RemoveBerichtMap(BerichtMap berichtMap)
        {
            // Removes by object equality, with no Id lookup.
            BerichtMappen.Remove(berichtMap);
        }

        /// <summary>
        /// Stores the caller's list reference as it is and replaces the previous list wholesale.
        /// </summary>
        public void InsertOrReplaceCijferPeriode(List<CijferPeriode> cijferPeriode)
        {
            ActieveCijferPeriode = cijferPeriode;
        }

        public void InsertOrReplaceCijfer(Cijfer cijfer)
        {
            var idx = Cijfers.FindIndex((ua) => ua != null && ua.Id == cijfer.Id);
            if (idx >= 0)
            {
                Cijfers[idx] = cijfer;
            } else
            {
                Cijfers.Add(cijfer);
            }
        }

        /// <summary>
        /// A positive AfspraakId takes precedence as the key. TerugkommmaatregelId is used only
        /// when AfspraakId is 0 or less. If both are 0 or less, idx stays -1 and the item is
        /// appended. Example: AfspraakId 0 and TerugkommmaatregelId 7 overwrite the first entry
        /// whose TerugkommmaatregelId is 7.
        /// </summary>
        public void InsertOrReplaceAfspraak(Afspraak afspraak)
        {
            var idx = -1;
            if (afspraak.AfspraakId > 0)
            {
                idx = Afspraken.FindIndex((ua) => ua != null && ua.AfspraakId == afspraak.AfspraakId);
            } else
            {
                if (afspraak.TerugkommmaatregelId > 0)
                {
                    idx = Afspraken.FindIndex((ua) => ua != null && ua.TerugkommmaatregelId == afspraak.TerugkommmaatregelId);
                }
            }

            if (idx >= 0)
            {
                Afspraken[idx] = afspraak;
            } else
            {
                Afspraken.Add(afspraak);
            }
        }

        public void InsertOrReplaceOpdracht(Model.Opdrachten.Opdracht opdracht)
        {
            // Every entry in Opdrachten must be non-null, because o.Id is read without a null
            // check.
            var idx = Opdrachten.FindIndex((o) => o.Id == opdracht.Id);
            if (idx >= 0)
            {
                Opdrachten[idx] = opdracht;
            } else
            {
                Opdrachten.Add(opdracht);
            }
        }

        public void InsertOrReplacePersoonlijkeGegevens(int personId, PersoonlijkeGegevens persoonLijkeGegevens)
        {
            // The key is the personId argument, compared with each stored item's
            // PersoonIdPersoonlijkeGegevens; the id of the incoming item is not consulted.
            var idx = PersoonlijkeGegevens.FindIndex((item) => item.PersoonIdPersoonlijkeGegevens == personId);
            if (idx >= 0)
            {
                PersoonlijkeGegevens[idx] = persoonLijkeGegevens;
            } else
            {
                PersoonlijkeGegevens.Add(persoonLijkeGegevens);
            }
        }

        public void InsertOrReplaceStudiewijzer(Studiewijzer studiewijzer)
        {
            var idx = Studiewijzers.FindIndex((x) => x != null && x.Id == studiewijzer.Id);
            if (idx >= 0)
            {
                Studiewijzers[idx] = studiewijzer;
            } else
            {
                Studiewijzers.Add(studiewijzer);
            }
        }

        /// <summary>
        /// Acts only when the studiewijzer is already stored, and never adds one. The onderdeel
        /// replaces a matching Id inside the caller's studiewijzer object, and a new onderdeel is
        /// not added. The passed object then takes the stored one's position.
        /// </summary>
        public void InsertOrReplaceStudiewijzerOnderdeel(Studiewijzer studiewijzer, StudiewijzerOnderdeel onderdeel)
        {
            var idxStudiewijzer = Studiewijzers.FindIndex((x) => x != null && x.Id == studiewijzer.Id);
            if (idxStudiewijzer >= 0)
            {
                var idxOnderdeel = studiewijzer.Onderdelen.FindIndex((x) => x != null && x.Id == onderdeel.Id);
                if (idxOnderdeel >= 0)
                {
                    studiewijzer.Onderdelen[idxOnderdeel] = onderdeel;
                }
                Studiewijzers[idxStudiewijzer] = studiewijzer;
            }
        }

        public void InsertOrReplaceLeermiddel(Leermiddel leermiddel)
        {
            // Leermiddelen are keyed by EAN rather than by an Id.
            var idx = Leermiddelen.FindIndex((x) => x != null && x.EAN == leermiddel.EAN);
            if (idx >= 0)
            {
                Leermiddelen[idx] = leermiddel;
            } else
            {
                Leermiddelen.Add(leermiddel);
            }
        }

        public void InsertOrReplaceBron(Bron bron)
        {
            var idx = Bronnen.FindIndex((x) => x != null && x?.Id == bron.Id);
            if (idx >= 0)
            {
                Bronnen[idx] = bron;
            } else
            {
                Bronnen.Add(bron);
            }
        }

        public void InsertExamen(Afspraak examen)
        {
            // Appended without any lookup, so inserting the same examen twice keeps both copies.
            Examens.Add(examen);
        }
    }
}
