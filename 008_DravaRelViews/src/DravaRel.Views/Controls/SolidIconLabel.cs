/*
 * Label whose constructor passes Icons.SolidFont to the base IconLabel and adds nothing else.
 */
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Controls
{
    public class SolidIconLabel : IconLabel
    {
        public SolidIconLabel() : base(Icons.SolidFont)
        {
        }
    }
}
