/*
 * Declares learning-material listing, either from the cache or asynchronously for a person, and a
 * call that resolves a link string to a redirect Uri.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
    public interface ILeermiddelenProvider
    {
        List<Leermiddel> GetLeermiddelenFromCache();
        Task<List<Leermiddel>> GetLeermiddelenAsync(int personId);
        Task<Uri> GetRedirectUrlAsync(string link);
    }
}
