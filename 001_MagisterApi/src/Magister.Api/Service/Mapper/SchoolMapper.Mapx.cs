/*
 * Maps school DTOs to School models, taking the model's Url directly from the DTO's HostName. A
 * null list maps to an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Service.Dto;

namespace Magister.Api.Service.Mapper
{
    public static class SchoolMapper
    {
        public static List<Model.School> ToModel(this List<SchoolDto> scholen)
        {
            if (scholen == null)
            {
                return new List<Model.School>();
            }

            return scholen.Select(item => item.ToModel()).ToList();
        }

        /// <summary>
        /// HostName is stored unchanged; no scheme or path is added.
        /// </summary>
        public static Model.School ToModel(this SchoolDto school)
        {
            return new Model.School
            {
                Id = school.Id,
                Naam = school.Naam,
                Url = school.HostName
            };
        }
    }
}
