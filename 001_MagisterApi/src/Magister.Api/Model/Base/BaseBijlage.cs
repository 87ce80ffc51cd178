/*
 * Plain attachment data with no logic: identity, name, location as a URL plus a separate query
 * string, source kind, content type, size (Grootte), module kind, and its placement through
 * Referentie, ParentId and VolgNr. BaseBijlageExtension derives display text and download state
 * from these values, so changing their meaning changes those results.
 */
using Magister.Api.Enum;
using System.Runtime.CompilerServices;

namespace Magister.Api.Model.Base
{
    public class BaseBijlage : BaseModel
    {
        public int Id
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// The url query string parameters, contains all parameters but without the ?
        /// </summary>
        public string UrlQueryStringParameters
        {
            get;
            set;
        }

        public string Naam
        {
            get;
            set;
        }

        public BronSoort BronSoort
        {
            get;
            set;
        }

        public string ContentType
        {
            get;
            set;
        }

        public long Grootte
        {
            get;
            set;
        }

        public ModuleSoort ModuleSoort
        {
            get;
            set;
        }

        public int Referentie
        {
            get;
            set;
        }

        public int ParentId
        {
            get;
            set;
        }

        public int VolgNr
        {
            get;
            set;
        }
    }
}
