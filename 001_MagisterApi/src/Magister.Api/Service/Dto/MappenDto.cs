using System.Collections.Generic;

namespace Magister.Api.Service.Dto
{
    /// <summary>
    /// Een lijst van mappen als object voor dataoverdracht
    /// </summary>
    public class MappenDto
    {
        /// <summary>
        /// De mappen die deze collectie bevat
        /// </summary>
        public List<MapDto> Items { get; set; }

        /// <summary>
        /// Totaal aantal mappen
        /// </summary>
        public int TotalCount { get; set; }
    }
}
