using System.Runtime.Serialization;
using DravaRel.Utils;
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Accounts
{
    /// <summary>
    /// Fetched from GET /api/groepen
    /// </summary>
    [JsonConverter(typeof(UnknownEnumConverter), 0)]
    public enum PrivilegeName
    {
        Unknown = 0,

        [EnumMember(Value = "VerantwoordeLes")]
        VerantwoordeLes,
        [EnumMember(Value = "Leerling-NAW")]
        LeerlingNAW,
        [EnumMember(Value = "Ouders-NAW")]
        OudersNAW,
        [EnumMember(Value = "CijfersToetsen")]
        CijfersToetsen,
        [EnumMember(Value = "CijfersToetsenApp")]
        CijfersToetsenApp,
        [EnumMember(Value = "Berichten")]
        Berichten,
        [EnumMember(Value = "Mededelingen")]
        Mededelingen,
        [EnumMember(Value = "Afspraken")]
        Afspraken,
        [EnumMember(Value = "Absenties")]
        Absenties,
        [EnumMember(Value = "Cijfers")]
        Cijfers,
        [EnumMember(Value = "Studiewijzers")]
        Studiewijzers,
        [EnumMember(Value = "Projecten")]
        Projecten,
        [EnumMember(Value = "EloOpdracht")]
        EloOpdracht,
        [EnumMember(Value = "DigitaalLesmateriaal")]
        DigitaalLesmateriaal,
        [EnumMember(Value = "Instellingen")]
        Instellingen,
        [EnumMember(Value = "Aftekenen")]
        Aftekenen,
        [EnumMember(Value = "Terugkommaatregelen")]
        Terugkommaatregelen,
        [EnumMember(Value = "Keuzewerktijd")]
        Keuzewerktijd,
        [EnumMember(Value = "ProfielEmail")]
        ProfielEmail,
        [EnumMember(Value = "privemail")]
        ProfielPriveEmail,
        [EnumMember(Value = "ProfielMobiel")]
        ProfielMobiel,
        [EnumMember(Value = "LeerlingAutorisatie")]
        LeerlingAutorisatie,
        [EnumMember(Value = "Bronnen")]
        Bronnen,
        [EnumMember(Value = "ExamenTijdvak")]
        ExamenTijdvak,
        [EnumMember(Value = "AgendaLesBijwerken")]
        AgendaLesBijwerken,
        [EnumMember(Value = "Registratie")]
        Registratie,
        [EnumMember(Value = "Bericht")]
        Bericht,
        [EnumMember(Value = "Messaging")]
        Messaging,
        [EnumMember(Value = "MessageRecipients")]
        MessageRecipients,
        [EnumMember(Value = "ZieMededelingen")]
        ZieMededelingen,
        [EnumMember(Value = "Toetsen")]
        Toetsen,
        [EnumMember(Value = "MobielAdres")]
        MobielAdres,
        [EnumMember(Value = "EmailAdres")]
        EmailAdres,
        [EnumMember(Value = "PrivateEmail")]
        PrivateEmail,
        [EnumMember(Value = "OverZevenZienGegevensNietAanOuders")]
        OverZevenZienGegevensNietAanOuders,
        [EnumMember(Value = "StudiewijzerDocument")]
        StudiewijzerDocument,
        [EnumMember(Value = "ProjectDocument")]
        ProjectDocument,
        [EnumMember(Value = "Agenda")]
        Agenda,
        [EnumMember(Value = "BerichtenBasis")]
        BerichtenBasis,
        [EnumMember(Value = "HUISWERK")]
        HUISWERK,
        [EnumMember(Value = "KEUZEWERKTIJD")]
        KEUZEWERKTIJD,
        [EnumMember(Value = "Kalender")]
        Kalender,
        [EnumMember(Value = "MailboxenAanmaken")]
        MailboxenAanmaken,
        [EnumMember(Value = "Opdracht")]
        Opdracht,
        [EnumMember(Value = "OuderEersteStapRegistratieVerzorging")]
        OuderEersteStapRegistratieVerzorging,
        [EnumMember(Value = "OuderLesdagShopperForm")]
        OuderLesdagShopperForm,
        [EnumMember(Value = "OverPersoonLeerlingPersoonslijstEmail")]
        OverPersoonLeerlingPersoonslijstEmail,
        [EnumMember(Value = "OverPersoonLeerlingPersoonslijstEmailPrive")]
        OverPersoonLeerlingPersoonslijstEmailPrive,
        [EnumMember(Value = "OverPersoonLeerlingPersoonslijstMobiel")]
        OverPersoonLeerlingPersoonslijstMobiel,
        [EnumMember(Value = "OverPersoonLeerlingSchermlijstPersoonslijstActief")]
        OverPersoonLeerlingSchermlijstPersoonslijstActief,
        [EnumMember(Value = "PersoonlijkeInfo29")]
        PersoonlijkeInfo29,
        [EnumMember(Value = "PersoonlijkeInfo30")]
        PersoonlijkeInfo30,
        [EnumMember(Value = "PersoonlijkeInfo31")]
        PersoonlijkeInfo31,
        [EnumMember(Value = "PersoonlijkeInfo32")]
        PersoonlijkeInfo32,
        [EnumMember(Value = "Rooster")]
        Rooster,
        [EnumMember(Value = "Ouderavonden")]
        Ouderavonden
    }
}
