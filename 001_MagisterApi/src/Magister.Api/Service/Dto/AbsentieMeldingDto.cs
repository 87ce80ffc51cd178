/*
 * An absence report with a start, an end and a remark, all set through the constructor and
 * serialized under their own names.
 */
using System;

namespace Magister.Api.Service.Dto
{
    public class AbsentieMeldingDto
    {
        public DateTime Begin { get; set; }
        public DateTime Einde { get; set; }
        public string Opmerking { get; set; }

        public AbsentieMeldingDto(DateTime begin, DateTime einde, string opmerking)
        {
            Begin = begin;
            Einde = einde;
            Opmerking = opmerking;
        }
    }
}
