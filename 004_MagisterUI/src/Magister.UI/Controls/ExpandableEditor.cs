/*
 * Editor that asks layout to measure it again after every text change.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class ExpandableEditor : Editor
    {
        public ExpandableEditor()
        {
            TextChanged += (sender, e) =>
            {
                InvalidateMeasure();    
            };
        }
    }
}
