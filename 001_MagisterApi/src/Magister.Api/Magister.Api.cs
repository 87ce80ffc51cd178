/*
 * Defines small event-argument and period types, a set of IEqualityComparer implementations for
 * the Magister model classes, and the saved state of a refresh-token exchange. The comparers
 * decide when a fresh value counts as changed: most compare a chosen subset of fields, several
 * wrap a static Equals so the same rule can be called without an instance, and the container
 * comparers hand each element pair to an element comparer through SequenceEqual. PeriodUTC
 * normalises a begin/end pair to UTC and renders it either as round-trip timestamps or as local
 * calendar dates. TokenState records how far a token exchange got and exposes a SHA-256 hash of
 * the refresh token.
 */
using Magister.Api.Model;
using Magister.Api.Model.Opdrachten;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Magister.Api.Enum;
using DravaRel.Utils;

namespace Magister.Api.EventArgs
{
    /// <summary>
    /// Progress data for a file download. All properties are plain setters, so Percentage is not
    /// computed here from DownloadedFileSize and TotalFileSize; whoever fills the object sets each
    /// value.
    /// </summary>
    public class DownloadEventArgs
    {
        public string Url { get; set; }

        public string FileName { get; set; }

        public long Percentage { get; set; }

        public long TotalFileSize { get; set; }

        public long DownloadedFileSize { get; set; }
    }


    /// <summary>
    /// Een periode in UTC, Local kan automatisch geconverteerd worden
    /// </summary>
    public class PeriodUTC
    {
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }

        /// <summary>
        /// Round-trip ("O") text of Begin in UTC. A Local value set through the public setter is
        /// converted first, while Utc and Unspecified values are formatted as they are, so an
        /// Unspecified value yields no offset suffix.
        /// </summary>
        public string BeginISO8601
        {
            get {
                if(Begin.Kind == DateTimeKind.Local)
                    return Begin.ToUniversalTime().ToString("O");
                return Begin.ToString("O");
            }
        }
        public string EndISO8601
        {
            get
            {
                if (End.Kind == DateTimeKind.Local)
                    return End.ToUniversalTime().ToString("O");
                return End.ToString("O");
            }
        }
        /// <summary>
        /// Calendar date of Begin as seen locally. A Utc value is converted to local time before
        /// formatting, so 23:30 UTC in a UTC+2 zone becomes 01:30 local and prints the next day's
        /// date. Local and Unspecified values are formatted unchanged.
        /// </summary>
        public string BeginISO8601DateOnly
        {
            get
            {
                if (Begin.Kind == DateTimeKind.Utc)
                    return Begin.ToLocalTime().ToString("yyyy-MM-dd");
                return Begin.ToString("yyyy-MM-dd");
            }
        }
        public string EndISO8601DateOnly
        {
            get
            {
                if (End.Kind == DateTimeKind.Utc)
                    return End.ToLocalTime().ToString("yyyy-MM-dd");
                return End.ToString("yyyy-MM-dd");
            }
        }


        /// <summary>
        /// Copies Begin and End from a Period and applies the same UTC conversion and ordering rule
        /// as the two-argument constructor.
        /// </summary>
        public PeriodUTC(Period period) : this(period.Begin, period.End ) { }

        /// <summary>
        /// ToUniversalTime treats an Unspecified kind as local time and leaves a Utc value
        /// unchanged.
        /// </summary>
        public PeriodUTC(DateTime begin, DateTime end)
        {
            Begin = begin.ToUniversalTime();
            // The order check uses the raw ticks of the inputs before conversion, so it only
            // orders them correctly when begin and end share a kind. When begin is later, End is
            // set to Begin, giving an empty period: begin 14:00 with end 09:00 yields Begin = End
            // = 14:00 converted to UTC.
            if (begin.Ticks > end.Ticks)
                End = begin.ToUniversalTime();
            else
                End = end.ToUniversalTime();

        }
    }

    /// <summary>
    /// Een event args class die gebruikt wordt wanneer er een cache waarde aangepast wordt in Magister.Api
    /// </summary>
    /// <typeparam name="T">Het model van de gewijzigde cache waarde</typeparam>
    public class RefreshItemEventArgs<T> : System.EventArgs
    {
        public T Item { get; set; }
    }
}

namespace Magister.Api.Enum
{
    /// <typeparam name="T">Het type van het bericht model</typeparam>
   public class MessageEventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// Het oude object van de cache aanroep
        /// </summary>
        public T ObjectOld;

        /// <summary>
        /// Het nieuwe object van de cache aanroep
        /// </summary>
        public T ObjectNew;

        /// <summary>
        /// Initialiseert een nieuwe instance van de <seealso cref="MessageEventArgs{T}"/> class.
        /// </summary>
        /// <param name="item">
        /// Het item waar het bericht betrekking op heeft
        /// </param>
        public MessageEventArgs(T item)
        {
            // With this constructor ObjectOld keeps its default value, null for reference types.
            ObjectNew = item;
        }

        public MessageEventArgs(T oldItem, T newItem)
        {
            ObjectNew = newItem;
            ObjectOld = oldItem;
        }
    }
}

namespace Magister.Api.Comparer
{
    public static class AbsentiesComparerStatic
    {
        /// <summary>
        /// Two null containers match. Otherwise both must be present, share the same
        /// AbsentieMeldenHref and hold the same absences in the same order, each pair checked field
        /// by field with AbsentieComparer, so reordered items count as a difference.
        /// </summary>
        public static bool Equals(Absenties x, Absenties y)
        {
            return (x == null && y == null) || (x != null && y != null
                && x.AbsentieMeldenHref == y.AbsentieMeldenHref
                && x.Items.SequenceEqual(y.Items, new AbsentieComparer()));
        }
    }

    public class AbsentiesComparer : IEqualityComparer<Absenties>
    {
        public bool Equals(Absenties x, Absenties y)
        {
            return AbsentiesComparerStatic.Equals(x, y);
        }

        public int GetHashCode(Absenties obj)
        {
            return obj.GetHashCode();
        }
    }

    public static class AbsentieComparerStatic
    {
        /// <summary>
        /// Compares the absence Id and the fields that describe how it was justified. Unlike the
        /// container rule, two nulls are not equal here: any null argument gives false.
        /// </summary>
        public static bool Equals(Absentie x, Absentie y)
        {
            return x != null && y != null
                    && x.Id == y.Id
                    && x.Geoorloofd == y.Geoorloofd
                    && x.Lesuur == y.Lesuur
                    && x.VerantwoordingType == y.VerantwoordingType
                    && x.Code == y.Code;
        }
    }
    public class AbsentieComparer : IEqualityComparer<Absentie>
    {
        public bool Equals(Absentie x, Absentie y)
        {
            return AbsentieComparerStatic.Equals(x, y);
        }

        public int GetHashCode(Absentie obj)
        {
            return obj.GetHashCode();
        }
    }

    public static class AbsentieIdComparerStatic
    {
        public static bool Equals(Absentie x, Absentie y)
        {
            // Matches on Id alone, so the same absence matches even when its other fields differ.
            // The paired comparer also hashes on Id, keeping equal items in the same hash bucket.
            return x != null && y != null && x.Id == y.Id;
        }
    }

    public class AbsentieIdComparer : IEqualityComparer<Absentie>
    {
        public bool Equals(Absentie x, Absentie y)
        {
            return AbsentieIdComparerStatic.Equals(x, y);
        }

        public int GetHashCode(Absentie obj)
        {
            return obj.Id.GetHashCode();
        }
    }

    public class AfspraakComparer : IEqualityComparer<Afspraak>
    {
        public bool Equals(Afspraak x, Afspraak y)
        {
            // Null and empty Lokatie or Inhoud are treated as the same text. Begin and Einde
            // compare as DateTime values, which compare ticks and ignore Kind.
            return x.AfspraakId == y.AfspraakId &&
                x.TerugkommmaatregelId == y.TerugkommmaatregelId &&
                (x.Lokatie ?? String.Empty) == (y.Lokatie ?? String.Empty) &&
                x.Lesuur == y.Lesuur &&
                x.LesuurTM == y.LesuurTM &&
                x.Begin == y.Begin &&
                x.Einde == y.Einde &&
                (x.Inhoud ?? String.Empty) == (y.Inhoud ?? String.Empty) &&
                CompareDocenten(x, y) &&
                CompareVakken(x, y);
        }

        public int GetHashCode(Afspraak obj)
        {
            return obj.GetHashCode();
        }

        /// <summary>
        /// Teachers are compared as sorted Id sequences, so list order does not matter but counts
        /// do: Ids [3, 1] match [1, 3], while [1, 1, 2] does not match [1, 2]. Two lists that are
        /// both IsNullOrEmpty match; when only one of them is, they differ.
        /// </summary>
        private bool CompareDocenten(Afspraak x, Afspraak y)
        {
            if (x.Docenten.IsNullOrEmpty() && y.Docenten.IsNullOrEmpty())
                return true;
            else
                if ((x.Docenten.IsNullOrEmpty() && !y.Docenten.IsNullOrEmpty()) || (!x.Docenten.IsNullOrEmpty() && y.Docenten.IsNullOrEmpty()))
                return false;
            else
                return x.Docenten.Select(docentx => docentx.Id).OrderBy(i => i)
                    .SequenceEqual(y.Docenten.Select(docenty => docenty.Id).OrderBy(i => i));
        }

        /// <summary>
        /// Applies the same rule to Vakken as CompareDocenten applies to teachers.
        /// </summary>
        private bool CompareVakken(Afspraak x, Afspraak y)
        {
            if (x.Vakken.IsNullOrEmpty() && y.Vakken.IsNullOrEmpty())
                return true;
            else
                if ((x.Vakken.IsNullOrEmpty() && !y.Vakken.IsNullOrEmpty()) || (!x.Vakken.IsNullOrEmpty() && y.Vakken.IsNullOrEmpty()))
                return false;
            else
                return x.Vakken.Select(vakx => vakx.Id).OrderBy(i => i)
                    .SequenceEqual(y.Vakken.Select(vaky => vaky.Id).OrderBy(i => i));
        }
    }

    public class BerichtComparer : IEqualityComparer<Bericht>
    {
        public bool Equals(Bericht x, Bericht y)
        {
            // Only read status, folder and body are compared; a change to any other field is not
            // detected.
            return x.IsGelezen == y.IsGelezen &&
                x.MapId == y.MapId &&
                x.Inhoud == y.Inhoud;
        }

        public int GetHashCode(Bericht obj)
        {
            return obj.GetHashCode();
        }
    }

    public class BerichtMapComparer : IEqualityComparer<BerichtMap>
    {
        public bool Equals(BerichtMap x, BerichtMap y)
        {
            // Compares folder identity, name, position in the tree and unread count, so a change
            // in the unread count alone makes two otherwise identical folders differ.
            return x.Id == y.Id &&
                x.Naam == y.Naam &&
                x.ParentId == y.ParentId &&
                x.OngelezenBerichten == y.OngelezenBerichten &&
                x.Level == y.Level;
        }

        public int GetHashCode(BerichtMap obj)
        {
            return obj.GetHashCode();
        }
    }

    public class BronComparer : IEqualityComparer<Bron>
    {
        public bool Equals(Bron x, Bron y)
        {
            // Compares every listed metadata field, including both timestamps, so a change to
            // GewijzigdOp alone makes two items differ.
            return x.Id == y.Id &&
                x.Self == y.Self &&
                x.Naam == y.Naam &&
                x.GewijzigdOp == y.GewijzigdOp &&
                x.GeplaatstOp == y.GeplaatstOp &&
                x.GeplaatstDoor == y.GeplaatstDoor &&
                x.Privilege == y.Privilege &&
                x.ParentId == y.ParentId &&
                x.ParentGUID == y.ParentGUID &&
                x.VolgNr == y.VolgNr;
        }

        public int GetHashCode(Bron obj)
        {
            return obj.GetHashCode();
        }
    }

    public class CijferComparer : IEqualityComparer<Cijfer>
    {
        public bool Equals(Cijfer x, Cijfer y)
        {
            // Two grades match when their CijferStr text is equal, whatever their other fields
            // hold.
            return x.CijferStr == y.CijferStr;
        }

        public int GetHashCode(Cijfer obj)
        {
            return obj.GetHashCode();
        }
    }

    public class DagdeelComparer : IEqualityComparer<Dagdeel>
    {
        public bool Equals(Dagdeel x, Dagdeel y)
        {
            // Equality includes Id and GetHashCode returns Id, so equal items always hash alike
            // and the comparer works in hash-based collections.
            return x.Id == y.Id &&
                x.Beginmoment == y.Beginmoment &&
                x.Eindmoment == y.Eindmoment &&
                x.Laatmoment == y.Laatmoment &&
                x.Vroegmoment == y.Vroegmoment &&
                x.Omschrijving == y.Omschrijving;
        }

        public int GetHashCode(Dagdeel obj)
        {
            return obj.Id;
        }
    }

    public class DocentIdComparer : IEqualityComparer<Docent>
    {
        public bool Equals(Docent x, Docent y)
        {
            // Teachers match on Id only, and the hash is the Id itself, which keeps Equals and
            // GetHashCode consistent.
            return x.Id == y.Id;
        }

        public int GetHashCode(Docent obj)
        {
            return obj.Id;
        }
    }

    public static class LaatsteCijfersCacheComparerStatic
    {
        public static bool Equals(LaatsteCijfers x, LaatsteCijfers y)
        {
            // Follows the same shape as the absences container rule: two nulls match, otherwise
            // VoortgangscijfersHref must be equal and the grade lists must match in order, element
            // by element, under LaatsteCijferSequenceEqualComparer.
            return (x == null && y == null) || (x != null && y != null
                && x.VoortgangscijfersHref == y.VoortgangscijfersHref
                && x.Items.SequenceEqual(y.Items, new LaatsteCijferSequenceEqualComparer()));
        }
    }

    public class LaatsteCijfersCacheComparer : IEqualityComparer<LaatsteCijfers>
    {
        public bool Equals(LaatsteCijfers x, LaatsteCijfers y)
        {
            return LaatsteCijfersCacheComparerStatic.Equals(x, y);
        }

        public int GetHashCode(LaatsteCijfers obj)
        {
            return obj.GetHashCode();
        }
    }

    public static class LaatsteCijferSequenceEqualComparerStatic
    {
        public static bool Equals(LaatsteCijfer x, LaatsteCijfer y)
        {
            // Full field comparison applied to each grade by the cached-list comparer: column,
            // dates, value, description, weight, subject and the status flags. Two nulls match; a
            // single null does not.
            return (x == null && y == null) || (
                x != null && y != null
                    && x.KolomId == y.KolomId &&
                    x.BehaaldOp == y.BehaaldOp &&
                    x.Waarde == y.Waarde &&
                    x.Omschrijving == y.Omschrijving &&
                    x.IngevoerdOp == y.IngevoerdOp &&
                    x.Weegfactor == y.Weegfactor &&
                    x.VakOmschrijving == y.VakOmschrijving &&
                    x.IsVoldoende == y.IsVoldoende &&
                    x.TeltMee == y.TeltMee &&
                    x.MoetInhalen == y.MoetInhalen &&
                    x.HeeftVrijstelling == y.HeeftVrijstelling
            );
        }
    }

    public class LaatsteCijferSequenceEqualComparer : IEqualityComparer<LaatsteCijfer>
    {
        public bool Equals(LaatsteCijfer x, LaatsteCijfer y)
        {
            return LaatsteCijferSequenceEqualComparerStatic.Equals(x, y);
        }

        public int GetHashCode(LaatsteCijfer obj)
        {
            return obj.GetHashCode();
        }
    }

    public static class LaatsteCijferIdComparerStatic
    {
        public static bool Equals(LaatsteCijfer x, LaatsteCijfer y)
        {
            // Matches on KolomId alone. By C# precedence && binds tighter than ||, so the
            // expression reads as both null, or both present with equal KolomId.
            return x == null && y == null || x != null && y != null && x.KolomId == y.KolomId;
        }
    }

    public class LaatsteCijferIdComparer : IEqualityComparer<LaatsteCijfer>
    {
        public bool Equals(LaatsteCijfer x, LaatsteCijfer y)
        {
            return LaatsteCijferIdComparerStatic.Equals(x, y);
        }

        public int GetHashCode(LaatsteCijfer obj)
        {
            // A null item hashes to 0 and any other item to its KolomId hash, consistent with
            // Equals for use in hash-based collections.
            return obj == null ? 0 : obj.KolomId.GetHashCode();
        }
    }

    public static class LaatsteCijferWaardeComparerStatic
    {
        public static bool Equals(LaatsteCijfer x, LaatsteCijfer y)
        {
            // Matches on Waarde alone, so two different columns holding the same value compare
            // equal.
            return x == null && y == null || x != null && y != null && x.Waarde == y.Waarde;
        }
    }

    public class LaatsteCijferWaardeComparer : IEqualityComparer<LaatsteCijfer>
    {
        public bool Equals(LaatsteCijfer x, LaatsteCijfer y)
        {
            return LaatsteCijferWaardeComparerStatic.Equals(x, y);
        }

        public int GetHashCode(LaatsteCijfer obj)
        {
            return obj.GetHashCode();
        }
    }

    public class LeermiddelComparer : IEqualityComparer<Leermiddel>
    {
        public bool Equals(Leermiddel x, Leermiddel y)
        {
            // Learning materials match on EAN, subject and title only.
            return x.EAN == y.EAN &&
                x.Vak == y.Vak &&
                x.Titel == y.Titel;
        }

        public int GetHashCode(Leermiddel obj)
        {
            return obj.GetHashCode();
        }
    }

    public class OpdrachtComparer : IEqualityComparer<Opdracht>
    {
        public bool Equals(Opdracht x, Opdracht y)
        {
            // The same Id is required. Status is checked in one direction only: the pair differs
            // when x is not Beoordeeld and y is, so argument order matters. A not-yet-Beoordeeld x
            // with a Beoordeeld y gives false, while the swapped pair gives true. Any other status
            // change is not detected.
            return x.Id == y.Id &&
                IsNietGewijzigdNaarBeoordeeld(x.OpdrachtStatusGroep, y.OpdrachtStatusGroep);
        }

        public int GetHashCode(Opdracht obj)
        {
            return obj.GetHashCode();
        }

        private bool IsNietGewijzigdNaarBeoordeeld(OpdrachtStatusGroep x, OpdrachtStatusGroep y)
        {
            if (x != OpdrachtStatusGroep.Beoordeeld && y == OpdrachtStatusGroep.Beoordeeld)
                return false;
            else
                return true;
        }
    }

    public class StudiewijzerComparer : IEqualityComparer<Studiewijzer>
    {
        public bool Equals(Studiewijzer x, Studiewijzer y)
        {
            // Study guides match on Id and title only.
            return x.Id == y.Id &&
                x.Titel == y.Titel;
        }

        public int GetHashCode(Studiewijzer obj)
        {
            return obj.GetHashCode();
        }
    }

    public class StudiewijzerOnderdeelComparer : IEqualityComparer<StudiewijzerOnderdeel>
    {
        public bool Equals(StudiewijzerOnderdeel x, StudiewijzerOnderdeel y)
        {
            // Includes the date range and visibility, so hiding an item or moving its dates counts
            // as a change.
            return x.Id == y.Id &&
                x.Titel == y.Titel &&
                x.Van == y.Van &&
                x.TotEnMet == y.TotEnMet &&
                x.IsZichtbaar == y.IsZichtbaar;
        }

        public int GetHashCode(StudiewijzerOnderdeel obj)
        {
            return obj.GetHashCode();
        }
    }

    public class VakIdComparer : IEqualityComparer<Vak>
    {
        public bool Equals(Vak x, Vak y)
        {
            // Subjects match on Id only, and the hash is the Id.
            return x.Id == y.Id;
        }

        public int GetHashCode(Vak obj)
        {
            return obj.Id;
        }
    }

    public class VerantwoordingComparer : IEqualityComparer<Verantwoording>
    {
        public bool Equals(Verantwoording x, Verantwoording y)
        {
            // Compares the same fields for Verantwoording as the absence comparer compares for
            // Absentie.
            return x.Id == y.Id &&
                x.Geoorloofd == y.Geoorloofd &&
                x.Lesuur == y.Lesuur &&
                x.VerantwoordingType == y.VerantwoordingType &&
                x.Code == y.Code;
        }

        public int GetHashCode(Verantwoording obj)
        {
            return obj.GetHashCode();
        }
    }
}

namespace Magister.Api.Auth
{
    /// <summary>
    /// Serializable record of one refresh-token exchange. The internal setters carry JsonProperty
    /// so Newtonsoft.Json can restore them when a saved state is deserialized, while code outside
    /// the assembly can only set ExceptionMessage.
    /// </summary>
    public class TokenState
    {
        public TokenState()
        {
        }

        /// <summary>
        /// Starts a state for a token about to be exchanged. Only RefreshToken is set, so for a
        /// non-blank token SendButNotReceived stays true until a response or an exception message
        /// is recorded.
        /// </summary>
        public TokenState(string tokenToExchange)
        {
            RefreshToken = tokenToExchange;
        }

        [JsonProperty]
        public string RefreshToken { get; internal set; }

        [JsonProperty]
        public IDictionary<string, string> Response { get; internal set; }

        [JsonProperty]
        public string ExceptionMessage { get; set; }

        [JsonProperty]
        public bool IsPersisted { get; internal set; }
        [JsonProperty]
        public bool IsLogged { get; internal set; }
        [JsonProperty]
        public bool IsInvalidToken { get; internal set; }

        [JsonIgnore]
        public bool HasExceptionMessage => !String.IsNullOrEmpty(ExceptionMessage);

        /// <summary>
        /// Derived states are skipped by JSON and recomputed from the stored fields. This one holds
        /// when a non-blank token is present yet neither a response nor an error message was
        /// recorded.
        /// </summary>
        [JsonIgnore]
        public bool SendButNotReceived => !HasExceptionMessage && Response == null && !String.IsNullOrWhiteSpace(RefreshToken);

        /// <summary>
        /// Holds when a response arrived for a non-blank token but IsPersisted is still false.
        /// </summary>
        [JsonIgnore]
        public bool SendRecivedNotPersisted => Response != null && !String.IsNullOrWhiteSpace(RefreshToken) && !IsPersisted;

        /// <summary>
        /// Hash of RefreshToken under the "refresh_token" label, so the same token value always
        /// gives the same identifier.
        /// </summary>
        [JsonIgnore]
        public string RefreshTokenHash => GetTokenHash(RefreshToken, "refresh_token");


        /// <summary>
        /// Hashes "token:tokenType" as UTF-8 with SHA-256 and returns it Base64-encoded, 44
        /// characters for the 32-byte digest. Including the type means one token string hashes
        /// differently under different labels. A null or empty token returns the literal text
        /// "null" rather than a null reference, while a whitespace-only token is still hashed.
        /// </summary>
        internal static string GetTokenHash(string token, string tokenType)
        {
            if (!String.IsNullOrEmpty(token))
            {
                var combined = token + ":" + tokenType;
                using (var sha256 = SHA256.Create())
                {
                    var inputBytes = System.Text.Encoding.UTF8.GetBytes(combined);
                    return Convert.ToBase64String(sha256.ComputeHash(inputBytes));
                }
            }
            else
                return "null";
        }

        
    }
}
