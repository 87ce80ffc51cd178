/*
 * Contract for a per-user cache: four typed properties, generic Load and Save keyed by user id,
 * Invalidate with no arguments, and Delete for one user.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.Model;
    using global::Magister.Api.Model.Ouderavonden;
    using global::Magister.Api.Model.Toestemmingen;
    using global::System;

    public interface ICache
    {
        LaatsteCijfers LaatsteCijfers { get; set; }

        Absenties Absenties { get; set; }

        Uitnodigingen Uitnodigingen { get; set; }

        Toestemmingen Toestemmingen { get; set; }

        /// <summary>
        /// The class constraint on T lets an implementation return null.
        /// </summary>
        T Load<T>(Guid userId) where T : class;

        /// <summary>
        /// Save receives only a type and a user id, so the data to store must come from the
        /// implementation's own state.
        /// </summary>
        void Save<T>(Guid userId);

        void Invalidate();

        void Delete(Guid userId);
    }
}
