/*
 * Immutable holders for list query parameters, where Skip and Top are nullable and BerichtenQuery
 * adds keywords and a read status on top of them.
 */
using DravaRel.Models.Entities.Berichten;

namespace DravaRel.Models.Repos
{
    public class BerichtenQuery : ZenApiQueryParameters
    {
        /// <summary>
        /// Pages default to 25 messages with all read statuses, while skip has no default and must
        /// be passed, even as null.
        /// </summary>
        public BerichtenQuery(int? skip, int? top = 25, string? trefwoorden = null, GelezenStatus status = GelezenStatus.Alle)
            : base(skip, top)
        {
            Trefwoorden = trefwoorden;
            Status = status;
        }

        public string? Trefwoorden { get; }
        public GelezenStatus Status { get; }
    }
    
    public class ZenApiQueryParameters
    {
        public ZenApiQueryParameters(int? skip = null, int? top = null)
        {
            Skip = skip;
            Top = top;
        }

        public int? Skip { get; }
        public int? Top { get; }
    }

    /// <summary>
    /// This type does not derive from ZenApiQueryParameters, so it repeats Skip and Top next to the
    /// required Search text.
    /// </summary>
    public class ZenApiSearchQueryParameters
    {
        public ZenApiSearchQueryParameters(string search, int? skip = null, int? top = null)
        {
            Search = search;
            Skip = skip;
            Top = top;
        }

        public string Search { get; }
        public int? Skip { get; }
        public int? Top { get; }
    }
}
