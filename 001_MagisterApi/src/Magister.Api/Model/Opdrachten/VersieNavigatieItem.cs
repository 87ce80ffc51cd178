/*
 * Data holder for one entry in an assignment's version navigation: an id, description and links.
 */
using System.Collections.Generic;
using Magister.Api.Model.Common;

namespace Magister.Api.Model.Opdrachten
{
    public class VersieNavigatieItem
    {
        public int Id { get; set; }

        public string Omschrijving { get; set; }

        public List<Common.Link> Links { get; set; }
    }
}
