/*
 * Icon label whose font is Icons.RegularFont.
 */
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Controls
{
    public class RegularIconLabel : IconLabel
    {
        public RegularIconLabel() : base(Icons.RegularFont)
        {
        }
    }
}
