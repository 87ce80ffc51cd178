/*
 * A single-method contract for hiding the on-screen keyboard.
 */
namespace Magister.Core.Interfaces
{
    public interface IKeyBoardHelper
    {
        void HideKeyboard();
    }
}
