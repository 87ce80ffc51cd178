namespace Magister.Core.Resource
{
    public class ViewModelResourceStrings
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal ViewModelResourceStrings()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("Magister.Core.Resource.ViewModelResourceStrings", typeof(ViewModelResourceStrings).Assembly));

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string ALERT_ACCOUNT_GEEN_TOEGANG => ResourceManager.GetString("ALERT_ACCOUNT_GEEN_TOEGANG", Culture);
        public static string ALERT_DIALOG_DEFAULT_MESSAGE => ResourceManager.GetString("ALERT_DIALOG_DEFAULT_MESSAGE", Culture);
        public static string ALERT_DIALOG_TITLE_DEFAULT => ResourceManager.GetString("ALERT_DIALOG_TITLE_DEFAULT", Culture);
        public static string ALERT_KINDACCOUNTS_VERWIJDEREN => ResourceManager.GetString("ALERT_KINDACCOUNTS_VERWIJDEREN", Culture);
        public static string ALERT_KINDACCOUNT_VERWIJDEREN => ResourceManager.GetString("ALERT_KINDACCOUNT_VERWIJDEREN", Culture);
        public static string DIALOG_TITLE_ACCESS => ResourceManager.GetString("DIALOG_TITLE_ACCESS", Culture);
        public static string DIALOG_TITLE_DEAFULT => ResourceManager.GetString("DIALOG_TITLE_DEAFULT", Culture);
        public static string DIALOG_TITLE_INTERNET => ResourceManager.GetString("DIALOG_TITLE_INTERNET", Culture);
        public static string DIALOG_TITLE_ZIEKMELDEN => ResourceManager.GetString("DIALOG_TITLE_ZIEKMELDEN", Culture);
        public static string ERROR_ACCOUNT_PROBLEEM => ResourceManager.GetString("ERROR_ACCOUNT_PROBLEEM", Culture);
        public static string ERROR_BERICHTEN_VERWIJDEREN => ResourceManager.GetString("ERROR_BERICHTEN_VERWIJDEREN", Culture);
        public static string ERROR_NO_INTERNET => ResourceManager.GetString("ERROR_NO_INTERNET", Culture);
        public static string ERROR_PRIVILEGES => ResourceManager.GetString("ERROR_PRIVILEGES", Culture);
        public static string LASTSYNCHRONIZED_NO_DATA_FOUND => ResourceManager.GetString("LASTSYNCHRONIZED_NO_DATA_FOUND", Culture);
        public static string LASTSYNCHRONIZED_UPDATED_ON => ResourceManager.GetString("LASTSYNCHRONIZED_UPDATED_ON", Culture);
        public static string MESSAGE_ZIEKMELDEN_AVAILABLE => ResourceManager.GetString("MESSAGE_ZIEKMELDEN_AVAILABLE", Culture);
        public static string OUDERAVOND_AFGEMELD_INHOUD => ResourceManager.GetString("OUDERAVOND_AFGEMELD_INHOUD", Culture);
        public static string OUDERAVOND_AFGEMELD_TITLE => ResourceManager.GetString("OUDERAVOND_AFGEMELD_TITLE", Culture);
        public static string OUDERAVOND_BELANGRIJKE_INFORMATIE_DUBBELE_AFSPRAAK_MOGELIJK => ResourceManager.GetString("OUDERAVOND_BELANGRIJKE_INFORMATIE_DUBBELE_AFSPRAAK_MOGELIJK", Culture);
        public static string OUDERAVOND_BELANGRIJKE_INFORMATIE_GESPREKSDUUR => ResourceManager.GetString("OUDERAVOND_BELANGRIJKE_INFORMATIE_GESPREKSDUUR", Culture);
        public static string OUDERAVOND_BELANGRIJKE_INFORMATIE_GESPREKSVERZOEKEN => ResourceManager.GetString("OUDERAVOND_BELANGRIJKE_INFORMATIE_GESPREKSVERZOEKEN", Culture);
        public static string OUDERAVOND_BELANGRIJKE_INFORMATIE_HEADING => ResourceManager.GetString("OUDERAVOND_BELANGRIJKE_INFORMATIE_HEADING", Culture);
        public static string OUDERAVOND_BELANGRIJKE_INFORMATIE_MAX_GESPREKKEN_TOTAAL => ResourceManager.GetString("OUDERAVOND_BELANGRIJKE_INFORMATIE_MAX_GESPREKKEN_TOTAAL", Culture);
        public static string OUDERAVOND_BELANGRIJKE_INFORMATIE_MAX_KIND_GESPREKKEN_TOTAAL => ResourceManager.GetString("OUDERAVOND_BELANGRIJKE_INFORMATIE_MAX_KIND_GESPREKKEN_TOTAAL", Culture);
        public static string OUDERAVOND_BELANGRIJKE_INFORMATIE_TIJDWENS_MOGELIJK => ResourceManager.GetString("OUDERAVOND_BELANGRIJKE_INFORMATIE_TIJDWENS_MOGELIJK", Culture);
        public static string OUDERAVOND_BELANGRIJKE_INFORMATIE_VOORKEUR_DAGDEEL_MOGELIJK => ResourceManager.GetString("OUDERAVOND_BELANGRIJKE_INFORMATIE_VOORKEUR_DAGDEEL_MOGELIJK", Culture);
        public static string OUDERAVOND_DAGDEEL_NIET_VERPLICHT => ResourceManager.GetString("OUDERAVOND_DAGDEEL_NIET_VERPLICHT", Culture);
        public static string OUDERAVOND_DAGDELEN_BESCHIKBAARHEID_TITLE => ResourceManager.GetString("OUDERAVOND_DAGDELEN_BESCHIKBAARHEID_TITLE", Culture);
        public static string OUDERAVOND_DUBBEL_GESPREK_INDICATIE => ResourceManager.GetString("OUDERAVOND_DUBBEL_GESPREK_INDICATIE", Culture);
        public static string OUDERAVOND_GEEN_BESCHIKBAARHEID_GESELECTEERD => ResourceManager.GetString("OUDERAVOND_GEEN_BESCHIKBAARHEID_GESELECTEERD", Culture);
        public static string OUDERAVOND_GEEN_VOORKEUR_DAGDEEL => ResourceManager.GetString("OUDERAVOND_GEEN_VOORKEUR_DAGDEEL", Culture);
        public static string OUDERAVOND_GLOBALETIJDWENS_GEEN => ResourceManager.GetString("OUDERAVOND_GLOBALETIJDWENS_GEEN", Culture);
        public static string OUDERAVOND_GLOBALETIJDWENS_LAAT => ResourceManager.GetString("OUDERAVOND_GLOBALETIJDWENS_LAAT", Culture);
        public static string OUDERAVOND_GLOBALETIJDWENS_VROEG => ResourceManager.GetString("OUDERAVOND_GLOBALETIJDWENS_VROEG", Culture);
        public static string OUDERAVOND_HINT_DUBBELE_DUUR_OPTIE => ResourceManager.GetString("OUDERAVOND_HINT_DUBBELE_DUUR_OPTIE", Culture);
        public static string OUDERAVOND_HINT_INSCHRIJVEN_KLIK => ResourceManager.GetString("OUDERAVOND_HINT_INSCHRIJVEN_KLIK", Culture);
        public static string OUDERAVOND_HINT_SWIPE_MULTI_OUDERAVOND => ResourceManager.GetString("OUDERAVOND_HINT_SWIPE_MULTI_OUDERAVOND", Culture);
        public static string OUDERAVOND_STATUS_MESSAGE_AFGEMELD => ResourceManager.GetString("OUDERAVOND_STATUS_MESSAGE_AFGEMELD", Culture);
        public static string OUDERAVOND_STATUS_MESSAGE_AFGEMELD_VERLOPEN => ResourceManager.GetString("OUDERAVOND_STATUS_MESSAGE_AFGEMELD_VERLOPEN", Culture);
        public static string OUDERAVOND_STATUS_MESSAGE_GEROOSTERD => ResourceManager.GetString("OUDERAVOND_STATUS_MESSAGE_GEROOSTERD", Culture);
        public static string OUDERAVOND_STATUS_MESSAGE_INGESCHREVEN => ResourceManager.GetString("OUDERAVOND_STATUS_MESSAGE_INGESCHREVEN", Culture);
        public static string OUDERAVOND_STATUS_MESSAGE_INGESCHREVEN_VERLOPEN => ResourceManager.GetString("OUDERAVOND_STATUS_MESSAGE_INGESCHREVEN_VERLOPEN", Culture);
        public static string OUDERAVOND_STATUS_MESSAGE_UITGENODIGD => ResourceManager.GetString("OUDERAVOND_STATUS_MESSAGE_UITGENODIGD", Culture);
        public static string OUDERAVOND_STATUS_MESSAGE_VERLOPEN => ResourceManager.GetString("OUDERAVOND_STATUS_MESSAGE_VERLOPEN", Culture);
        public static string OUDERAVOND_VERSTUURD_INHOUD => ResourceManager.GetString("OUDERAVOND_VERSTUURD_INHOUD", Culture);
        public static string OUDERAVOND_VERSTUURD_TITLE => ResourceManager.GetString("OUDERAVOND_VERSTUURD_TITLE", Culture);
        public static string OUDERAVOND_VOORKEUR => ResourceManager.GetString("OUDERAVOND_VOORKEUR", Culture);
        public static string PERMISSION_PHONE_MESSAGE => ResourceManager.GetString("PERMISSION_PHONE_MESSAGE", Culture);
    }
}
