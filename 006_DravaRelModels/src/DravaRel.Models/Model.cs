/*
 * Bundles the ten data providers into one object behind IModel, taking each from the constructor
 * and exposing it unchanged through a get-only property. Every argument is checked as it is
 * stored, so a constructed Model never holds a null provider.
 */
using System;
using DravaRel.Models.Providers;

namespace DravaRel.Models
{
    internal class Model : IModel
    {
        public Model(IAccounts accounts, IAfspraken afspraken, IVerantwoordingen verantwoordingen,
            IPersonen personen, ICijfers cijfers, IToetsen toetsen, IBerichten berichten, IContacten contacten,
            ISchoolstructuur schoolstructuur, IMededelingen mededelingen)
        {
            // A null argument throws ArgumentNullException naming that parameter; the checks run
            // in parameter order, so the first null one is reported and no object is created.
            Accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
            Afspraken = afspraken ?? throw new ArgumentNullException(nameof(afspraken));
            Verantwoordingen = verantwoordingen ?? throw new ArgumentNullException(nameof(verantwoordingen));
            Personen = personen ?? throw new ArgumentNullException(nameof(personen));
            Cijfers = cijfers ?? throw new ArgumentNullException(nameof(cijfers));
            Toetsen = toetsen ?? throw new ArgumentNullException(nameof(toetsen));
            Berichten = berichten ?? throw new ArgumentNullException(nameof(berichten));
            Contacten = contacten ?? throw new ArgumentNullException(nameof(contacten));
            Schoolstructuur = schoolstructuur ?? throw new ArgumentNullException(nameof(schoolstructuur));
            Mededelingen = mededelingen ?? throw new ArgumentNullException(nameof(mededelingen));
        }

        /// <summary>
        /// The properties have no setter, so the providers stay fixed for the Model's lifetime.
        /// </summary>
        public IAccounts Accounts { get; }
        public IAfspraken Afspraken { get; }
        public IVerantwoordingen Verantwoordingen { get; }
        public IPersonen Personen { get; }
        public ICijfers Cijfers { get; }
        public IToetsen Toetsen { get; }
        public IBerichten Berichten { get; }
        public IContacten Contacten { get; }
        public ISchoolstructuur Schoolstructuur { get; }
        public IMededelingen Mededelingen { get; }
    }
}
