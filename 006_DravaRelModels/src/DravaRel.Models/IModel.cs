/*
 * Top-level model contract with ten get-only, interface-typed properties, one per data area,
 * running from Accounts to Mededelingen.
 */
using DravaRel.Models.Providers;

namespace DravaRel.Models
{
    public interface IModel
    {
        IAccounts Accounts { get; }
        IAfspraken Afspraken { get; }
        IVerantwoordingen Verantwoordingen { get; }
        IPersonen Personen { get; }
        ICijfers Cijfers { get; }
        IToetsen Toetsen { get; }
        IBerichten Berichten { get; }
        IContacten Contacten { get; }
        ISchoolstructuur Schoolstructuur { get; }
        IMededelingen Mededelingen { get; }
    }
}
