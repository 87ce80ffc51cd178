/*
 * Maps each TaakType member to an expression that reads its localized name from AppResources, so
 * callers receive a lambda rather than the text itself.
 */
using System;
using System.Linq.Expressions;
using DravaRel.Models.Entities.Agenda;


namespace DravaRel.ViewModels.Localization
{
    public static class TaakTypeLocalization
    {
        public static Expression<Func<string>> TranslationResource(this TaakType taakType)
        {
            switch (taakType)
            {
                case TaakType.Proefwerk:
                    return () => AppResources.TaakType_Proefwerk;
                case TaakType.Tentamen:
                    return () => AppResources.TaakType_Tentamen;
                case TaakType.SchriftelijkeOverhoring:
                    return () => AppResources.TaakType_SchriftelijkeOverhoring;
                case TaakType.MondelingeOverhoring:
                    return () => AppResources.TaakType_MondelingeOverhoring;
                case TaakType.Huiswerk:
                    return () => AppResources.TaakType_Huiswerk;
                case TaakType.Onbekend:
                    return () => AppResources.TaakType_Onbekend;
                default:
                    // Any value not listed, such as an integer cast to TaakType, throws an
                    // ArgumentException whose message names the type and the value.
                    throw new ArgumentException($"Unknown {typeof(TaakType)}: {taakType}");
            }
        }
    }
}
