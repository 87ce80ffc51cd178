/*
 * Icon label whose font is Icons.CustomFont.
 */
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Controls
{
    public class CustomIconLabel : IconLabel
    {
        public CustomIconLabel() : base(Icons.CustomFont)
        {
        }
    }
}
