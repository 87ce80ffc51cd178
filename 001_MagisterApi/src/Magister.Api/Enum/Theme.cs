/*
 * Implicit numbering gives Light 0 and Dark 1, and Regular has the same value as Light. OSTheme
 * numbers Light and Dark 1 and 2, so casting between the two enums through an int does not map
 * them.
 */
namespace Magister.Api.Enum
{
    public enum Theme
    {
        Light,
        Dark,
        Regular = Light
    }
}
