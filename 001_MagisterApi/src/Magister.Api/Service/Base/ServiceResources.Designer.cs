namespace Magister.Api.Service.Base {
    /// <summary>
    ///   Een sterk getypt resourceklasse, bijvoorbeeld voor het opzoeken van gelokaliseerde tekenreeksen enzovoort.
    /// </summary>
    // Deze klasse is automatisch gegenereerd door de klasse StronglyTypedResourceBuilder
    // met gebruikmaking van een hulpprogramma zoals ResGen of Visual Studio.
    // Als u een lid wilt toevoegen of verwijderen, bewerkt u het .ResX-bestand en voert u ResGen
    // opnieuw uit, met de optie /str, of u bouwt uw VS-project opnieuw.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ServiceResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ServiceResources() {
        }
        
        /// <summary>
        ///   Retourneert de in cache opgeslagen ResourceManager-instantie die door deze klasse wordt gebruikt.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Magister.Api.Service.Base.ServiceResources", typeof(ServiceResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overschrijft de CurrentCulture-eigenschap van de huidige thread voor alle
        ///   resourceopzoekingen met behulp van deze sterk getypte resourceklasse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_BERICHT_OPSLAAN.
        /// </summary>
        public static string ERROR_BERICHT_OPSLAAN {
            get {
                return ResourceManager.GetString("ERROR_BERICHT_OPSLAAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_ALGEMEEN.
        /// </summary>
        public static string ERROR_ALGEMEEN {
            get {
                return ResourceManager.GetString("ERROR_ALGEMEEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_BERICHT_VERWIJDEREN.
        /// </summary>
        public static string ERROR_BERICHT_VERWIJDEREN {
            get {
                return ResourceManager.GetString("ERROR_BERICHT_VERWIJDEREN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_BERICHT_GELEZENSTATUS.
        /// </summary>
        public static string ERROR_BERICHT_GELEZENSTATUS {
            get {
                return ResourceManager.GetString("ERROR_BERICHT_GELEZENSTATUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_BERICHT_AANPASSEN.
        /// </summary>
        public static string ERROR_BERICHT_AANPASSEN {
            get {
                return ResourceManager.GetString("ERROR_BERICHT_AANPASSEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_BERICHTEN_OPHALEN.
        /// </summary>
        public static string ERROR_BERICHTEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_BERICHTEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_BERICHT_OPHALEN.
        /// </summary>
        public static string ERROR_BERICHT_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_BERICHT_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_MAPPEN_OPHALEN.
        /// </summary>
        public static string ERROR_MAPPEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_MAPPEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_MAPPEN_OPSLAAN.
        /// </summary>
        public static string ERROR_MAPPEN_OPSLAAN {
            get {
                return ResourceManager.GetString("ERROR_MAPPEN_OPSLAAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_MAP_AANPASSEN.
        /// </summary>
        public static string ERROR_MAP_AANPASSEN {
            get {
                return ResourceManager.GetString("ERROR_MAP_AANPASSEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_MAP_VERWIJDEREN.
        /// </summary>
        public static string ERROR_MAP_VERWIJDEREN {
            get {
                return ResourceManager.GetString("ERROR_MAP_VERWIJDEREN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AFSPRAAK_AANPASSEN.
        /// </summary>
        public static string ERROR_AFSPRAAK_AANPASSEN {
            get {
                return ResourceManager.GetString("ERROR_AFSPRAAK_AANPASSEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AFSPRAAK_OPSLAAN.
        /// </summary>
        public static string ERROR_AFSPRAAK_OPSLAAN {
            get {
                return ResourceManager.GetString("ERROR_AFSPRAAK_OPSLAAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AFSPRAAK_VERWIJDEREN.
        /// </summary>
        public static string ERROR_AFSPRAAK_VERWIJDEREN {
            get {
                return ResourceManager.GetString("ERROR_AFSPRAAK_VERWIJDEREN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AFSPRAKEN_OPHALEN.
        /// </summary>
        public static string ERROR_AFSPRAKEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_AFSPRAKEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AFSPRAAK_OPHALEN.
        /// </summary>
        public static string ERROR_AFSPRAAK_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_AFSPRAAK_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_SESSIE_VERWIJDEREN.
        /// </summary>
        public static string ERROR_SESSIE_VERWIJDEREN {
            get {
                return ResourceManager.GetString("ERROR_SESSIE_VERWIJDEREN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_SESSIE_OPSLAAN.
        /// </summary>
        public static string ERROR_SESSIE_OPSLAAN {
            get {
                return ResourceManager.GetString("ERROR_SESSIE_OPSLAAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_SESSIE_OPHALEN.
        /// </summary>
        public static string ERROR_SESSIE_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_SESSIE_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_VERANTWOORDINGEN_OPHALEN.
        /// </summary>
        public static string ERROR_VERANTWOORDINGEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_VERANTWOORDINGEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_FOTO_OPHALEN.
        /// </summary>
        public static string ERROR_FOTO_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_FOTO_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AANMELDINGEN_OPHALEN.
        /// </summary>
        public static string ERROR_AANMELDINGEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_AANMELDINGEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_OPDRACHT_OPHALEN.
        /// </summary>
        public static string ERROR_OPDRACHT_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_OPDRACHT_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_OPDRACHTEN_OPHALEN.
        /// </summary>
        public static string ERROR_OPDRACHTEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_OPDRACHTEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_CONTACTEN_OPHALEN.
        /// </summary>
        public static string ERROR_CONTACTEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_CONTACTEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_COMMUNICATIEGEGEVENS_OPHALEN.
        /// </summary>
        public static string ERROR_COMMUNICATIEGEGEVENS_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_COMMUNICATIEGEGEVENS_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_COMMUNICATIEGEGEVENS_BEWERKEN.
        /// </summary>
        public static string ERROR_COMMUNICATIEGEGEVENS_BEWERKEN {
            get {
                return ResourceManager.GetString("ERROR_COMMUNICATIEGEGEVENS_BEWERKEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_CIJFERS_OPHALEN.
        /// </summary>
        public static string ERROR_CIJFERS_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_CIJFERS_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_MEDEDELING_OPHALEN.
        /// </summary>
        public static string ERROR_MEDEDELING_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_MEDEDELING_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_TERUGKOMMAATREGELEN_OPHALEN.
        /// </summary>
        public static string ERROR_TERUGKOMMAATREGELEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_TERUGKOMMAATREGELEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_ADRESSEN_OPHALEN.
        /// </summary>
        public static string ERROR_ADRESSEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_ADRESSEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_KINDEREN_OPHALEN.
        /// </summary>
        public static string ERROR_KINDEREN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_KINDEREN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_KINDEREN_OPHALEN_18GEENRECHT.
        /// </summary>
        public static string ERROR_KINDEREN_OPHALEN_18GEENRECHT {
            get {
                return ResourceManager.GetString("ERROR_KINDEREN_OPHALEN_18GEENRECHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_MENTOREN_OPHALEN.
        /// </summary>
        public static string ERROR_MENTOREN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_MENTOREN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_MENTOR_OPHALEN.
        /// </summary>
        public static string ERROR_MENTOR_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_MENTOR_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_OPLEIDINGSGEGEVENS_OPHALEN.
        /// </summary>
        public static string ERROR_OPLEIDINGSGEGEVENS_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_OPLEIDINGSGEGEVENS_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_OUDERAUTORISATIE_OPHALEN.
        /// </summary>
        public static string ERROR_OUDERAUTORISATIE_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_OUDERAUTORISATIE_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_OUDERAUTORISATIE_BEWERKEN.
        /// </summary>
        public static string ERROR_OUDERAUTORISATIE_BEWERKEN {
            get {
                return ResourceManager.GetString("ERROR_OUDERAUTORISATIE_BEWERKEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_VAKKEN_OPHALEN.
        /// </summary>
        public static string ERROR_VAKKEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_VAKKEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_SCHOLEN_OPHALEN.
        /// </summary>
        public static string ERROR_SCHOLEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_SCHOLEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_ACCOUNT_OPHALEN.
        /// </summary>
        public static string ERROR_ACCOUNT_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_ACCOUNT_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_ACCOUNT_CONTACTOPNEMEN.
        /// </summary>
        public static string ERROR_ACCOUNT_CONTACTOPNEMEN {
            get {
                return ResourceManager.GetString("ERROR_ACCOUNT_CONTACTOPNEMEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_CIJFERS_GERELATEERDEKOLOMMEN.
        /// </summary>
        public static string ERROR_CIJFERS_GERELATEERDEKOLOMMEN {
            get {
                return ResourceManager.GetString("ERROR_CIJFERS_GERELATEERDEKOLOMMEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_KEUZEWERKTIJD_OPHALEN.
        /// </summary>
        public static string ERROR_KEUZEWERKTIJD_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_KEUZEWERKTIJD_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_KEUZEWERKTIJD_OPSLAAN.
        /// </summary>
        public static string ERROR_KEUZEWERKTIJD_OPSLAAN {
            get {
                return ResourceManager.GetString("ERROR_KEUZEWERKTIJD_OPSLAAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_KEUZEWERKTIJD_VERWIJDEREN.
        /// </summary>
        public static string ERROR_KEUZEWERKTIJD_VERWIJDEREN {
            get {
                return ResourceManager.GetString("ERROR_KEUZEWERKTIJD_VERWIJDEREN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_STUDIEWIJZERS_OPHALEN.
        /// </summary>
        public static string ERROR_STUDIEWIJZERS_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_STUDIEWIJZERS_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_PROJECTEN_OPHALEN.
        /// </summary>
        public static string ERROR_PROJECTEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_PROJECTEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_PROJECT_OPHALEN.
        /// </summary>
        public static string ERROR_PROJECT_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_PROJECT_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_PROJECTONDERDEEL_OPHALEN.
        /// </summary>
        public static string ERROR_PROJECTONDERDEEL_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_PROJECTONDERDEEL_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_STUDIEWIJZER_OPHALEN.
        /// </summary>
        public static string ERROR_STUDIEWIJZER_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_STUDIEWIJZER_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_LEERMIDDELEN_OPHALEN.
        /// </summary>
        public static string ERROR_LEERMIDDELEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_LEERMIDDELEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_NONCE_CREEREN.
        /// </summary>
        public static string ERROR_NONCE_CREEREN {
            get {
                return ResourceManager.GetString("ERROR_NONCE_CREEREN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_STUDIEWIJZERONDERDEEL_OPHALEN.
        /// </summary>
        public static string ERROR_STUDIEWIJZERONDERDEEL_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_STUDIEWIJZERONDERDEEL_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_BRONMAPPEN_OPHALEN.
        /// </summary>
        public static string ERROR_BRONMAPPEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_BRONMAPPEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_BRONNEN_OPHALEN.
        /// </summary>
        public static string ERROR_BRONNEN_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_BRONNEN_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_LAATSTECIJFERS_OPHALEN.
        /// </summary>
        public static string ERROR_LAATSTECIJFERS_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_LAATSTECIJFERS_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AFWEZIGHEID_OPHALEN.
        /// </summary>
        public static string ERROR_AFWEZIGHEID_OPHALEN {
            get {
                return ResourceManager.GetString("ERROR_AFWEZIGHEID_OPHALEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AFWEZIGHEID_MELDEN.
        /// </summary>
        public static string ERROR_AFWEZIGHEID_MELDEN {
            get {
                return ResourceManager.GetString("ERROR_AFWEZIGHEID_MELDEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AZURE_REGISTRATION_REGISTER.
        /// </summary>
        public static string ERROR_AZURE_REGISTRATION_REGISTER {
            get {
                return ResourceManager.GetString("ERROR_AZURE_REGISTRATION_REGISTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Retourneert de opgemaakte tekenreeks voor ERROR_AZURE_REGISTRATION_UNREGISTER.
        /// </summary>
        public static string ERROR_AZURE_REGISTRATION_UNREGISTER {
            get {
                return ResourceManager.GetString("ERROR_AZURE_REGISTRATION_UNREGISTER", resourceCulture);
            }
        }
    }
}
