/*
 * Internal enum numbered from 1: PostvakIn is 1, VerzondenItems 2 and VerwijderdeItems 3; no
 * member is 0.
 */
namespace DravaRel.Models.Entities.Berichten
{
    internal enum SysteemMappen
    {
        PostvakIn = 1,
        VerzondenItems,
        VerwijderdeItems
    }
}
