/*
 * Display states in which names share values: 0 is Default or Normal, 1 has three names, 2 is
 * Deleted or Vervallen, and only Huiswerk has 3.
 */
namespace Magister.Api.Enum
{
    public enum DisplayState
    {
        Default = 0,
        Hightlighted = 1,
        Deleted = 2,
        Normal = 0,
        Highlighted = 1,
        Selected = 1,
        Vervallen = 2,
        Huiswerk = 3
    }
}
