/*
 * Builds dialog texts from ProviderResources and puts a trimmed name into the named variant when a
 * name is given.
 */
using Magister.Api.Providers.Base;
using System;

namespace Magister.Api.Helper
{
    public static class DialogMessageTextHelper
    {
        public static string GetOuderGeenToestemmingText(string naam)
        {
            // Null, empty or whitespace names fall back to the text without a name.
            if (string.IsNullOrWhiteSpace(naam))
            {
                return ProviderResources.MELDING_KIND_OUDER_DAN_18;
            }
            // Trimming both ends keeps stray spaces out of the formatted message.
            var name = naam.TrimStart().TrimEnd();
            return string.Format(ProviderResources.MELDING_KIND_OUDER_DAN_18_NAAM, name);
        }

        public static string GetKindAccountVerwijderenText()
        {
            return ProviderResources.MELDING_KINDACCOUNT_VERWIJDEREN;
        }
    }
}
