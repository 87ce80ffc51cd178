/*
 * Declares UITestHelper, an empty class with only a parameterless constructor.
 */
namespace Magister.Core.Helper.Backdoor
{
    public class UITestHelper
    {
        public UITestHelper()
        {
        }
    }
}
