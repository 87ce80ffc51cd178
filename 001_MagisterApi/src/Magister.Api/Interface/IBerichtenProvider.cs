/*
 * Contract for message folders and messages. Reads take a Source value, and every call except
 * GetBerichtFromCache and MapNaam carries the id of the person it acts for. Sending, changing,
 * deleting and marking as read or unread report their outcome as a Task<bool>, and folders can be
 * created, renamed and deleted.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.Enum;
    using global::Magister.Api.Model;
    using global::System.Collections.Generic;
    using global::System.Threading.Tasks;

    public interface IBerichtProvider
    {
        /// <summary>
        /// parentMapId is nullable, so a caller can pass no parent folder.
        /// </summary>
        Task<List<BerichtMap>> GetMappenAsync(int? parentMapId, Source source, int persoonId);

        Task<List<Bericht>> GetBerichtenAsync(int mapId, Source source, int persoonId);

        /// <summary>
        /// The only synchronous message read: it is keyed by the message id alone, with no Source
        /// or person id.
        /// </summary>
        Bericht GetBerichtFromCache(int id);

        /// <summary>
        /// Needs both the message id and its folder id.
        /// </summary>
        Task<Bericht> GetBerichtAsync(int id, int mapId, Source source, int personId);

        Task<bool> VerstuurBerichtAsync(Bericht bericht, int personId);

        Task<bool> WijzigBerichtAsync(Bericht bericht, int personId);

        Task<bool> DeleteBerichtAsync(Bericht bericht, int personId);

        /// <summary>
        /// The status flag selects whether the message is marked read or unread.
        /// </summary>
        Task<bool> SetGelezenStatusBerichtAsync(Bericht bericht, bool status, int personId);

        Task<List<BerichtMap>> GetMappenInternalWithExternalOngelezenAantalForPostvakIn(int persoonId);

        /// <summary>
        /// Returns a list of folders rather than just the created one.
        /// </summary>
        Task<List<BerichtMap>> CreateMapWithNameAsync(string name, int personId);

        Task<bool> WijzigMapAsync(BerichtMap map, int personId);

        Task<bool> DeleteMapAsync(BerichtMap map, int personId);

        /// <summary>
        /// Synchronous folder-name lookup by id.
        /// </summary>
        string MapNaam(int mapId);
    }
}
