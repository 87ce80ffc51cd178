/*
 * Holds a list of TerugkommaatregelGetDto items together with a total count, as one result.
 */
using Magister.Api.Service.Dto;
using System.Collections.Generic;

namespace Magister.Api.Service.Response
{
    public class TerugkommaatregelResponse
    {
        public List<TerugkommaatregelGetDto> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
