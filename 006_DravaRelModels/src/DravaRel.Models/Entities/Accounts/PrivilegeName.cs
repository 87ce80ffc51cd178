/*
 * Privilege names as they appear in a group's privilege list; each EnumMember value is the wire
 * string for its member. The converter gets 0, the value of Unknown, and UserAccount.UpdateAccount
 * drops privileges named Unknown. Members after Unknown take implicit values 1 to 46 in order, so
 * inserting one mid-list renumbers every later member, while the aliases at the end follow their
 * targets by name. An alias equals its target, so ToString on such a value may return either name.
 */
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
        /// <summary>
        /// These member names drop the hyphen of the wire strings "Leerling-NAW" and "Ouders-NAW".
        /// These two are the privileges that HasNAWPrivilege asks for.
        /// </summary>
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
        /// <summary>
        /// The wire string "privemail" differs from the member name ProfielPriveEmail (20).
        /// </summary>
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
        /// <summary>
        /// HUISWERK (40) and KEUZEWERKTIJD (41) are separate from Keuzewerktijd (18); their wire
        /// strings differ only in case.
        /// </summary>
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
        [EnumMember(Value = "Rooster")]
        Rooster,
        [EnumMember(Value = "Ouderavonden")]
        Ouderavonden,

        // The names the gegevens checks use for the wire privileges above (same value, same privilege)
        OuderEersteStapRegistratieVerzorging = EmailAdres,
        /// <summary>
        /// MobielAdres is 32, so this alias and PersoonlijkeInfo31 both equal 32.
        /// </summary>
        OuderLesdagShopperForm = MobielAdres,
        /// <summary>
        /// EmailAdres is 33. This alias and OuderEersteStapRegistratieVerzorging both hold that
        /// value and cannot be told apart at runtime.
        /// </summary>
        PersoonlijkeInfo29 = EmailAdres,
        PersoonlijkeInfo30 = PrivateEmail,
        PersoonlijkeInfo31 = MobielAdres,
        /// <summary>
        /// ProfielEmail (19), ProfielPriveEmail (20) and ProfielMobiel (21) each get a second name
        /// here.
        /// </summary>
        OverPersoonLeerlingPersoonslijstEmail = ProfielEmail,
        OverPersoonLeerlingPersoonslijstEmailPrive = ProfielPriveEmail,
        OverPersoonLeerlingPersoonslijstMobiel = ProfielMobiel,
        /// <summary>
        /// Both this alias and PersoonlijkeInfo32 equal LeerlingAutorisatie (22).
        /// </summary>
        OverPersoonLeerlingSchermlijstPersoonslijstActief = LeerlingAutorisatie,
        PersoonlijkeInfo32 = LeerlingAutorisatie
    }
}
