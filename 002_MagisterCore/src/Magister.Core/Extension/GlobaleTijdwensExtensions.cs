/*
 * Converts GlobaleTijdwens values to and from their localized display texts in
 * ViewModelResourceStrings. Formatted gives the text for one value. ToOptions gives the texts of
 * the other two values. TryConvertToGlobaleTijdwens maps one of those texts back to its value.
 */
using Magister.Api.Model.Ouderavonden;
using Magister.Core.Resource;
using System;

namespace Magister.Core.Extension
{
    public static class GlobaleTijdwensExtensions
    {
        /// <summary>
        /// Any value other than Geen, Vroeg and Laat throws ArgumentException, for example an
        /// integer cast to the enum.
        /// </summary>
        public static string Formatted(this GlobaleTijdwens tijdwens)
        {
            switch(tijdwens)
            {
                case GlobaleTijdwens.Geen:
                    return ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_GEEN;
                case GlobaleTijdwens.Vroeg:
                    return ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_VROEG;
                case GlobaleTijdwens.Laat:
                    return ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_LAAT;
                default:
                    throw new ArgumentException("Invalid GlobaleTijdwens");
            }
        }

        /// <summary>
        /// Returns the other two texts in the fixed order Geen, Vroeg, Laat, leaving out the
        /// current value. For Vroeg that is {Geen text, Laat text}. Unknown values throw, as in
        /// Formatted.
        /// </summary>
        public static string[] ToOptions(this GlobaleTijdwens tijdwens)
        {
            switch (tijdwens)
            {
                case GlobaleTijdwens.Geen:
                    return new string[2]
                    {
                        ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_VROEG,
                        ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_LAAT
                    };
                case GlobaleTijdwens.Vroeg:
                    return new string[2]
                    {
                        ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_GEEN,
                        ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_LAAT
                    };
                case GlobaleTijdwens.Laat:
                    return new string[2]
                    {
                        ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_GEEN,
                        ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_VROEG
                    };
                default:
                    throw new ArgumentException("Invalid GlobaleTijdwens");
            }
        }

        /// <summary>
        /// Reverses Formatted by ordinal, case-sensitive string equality against the resource
        /// texts, so the input must match the text the resources currently return exactly. Any
        /// other string gives null.
        /// </summary>
        public static GlobaleTijdwens? TryConvertToGlobaleTijdwens(this string tijdwens)
        {
            if(tijdwens == ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_GEEN)
            {
                return GlobaleTijdwens.Geen;
            }
            else if (tijdwens == ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_VROEG)
            {
                return GlobaleTijdwens.Vroeg;
            }
            else if (tijdwens == ViewModelResourceStrings.OUDERAVOND_GLOBALETIJDWENS_LAAT)
            {
                return GlobaleTijdwens.Laat;
            }

            return null;
        }
    }
}
