/*
 * A ViewCell subclass adding no members, usable as its own cell type.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
	public class NoClickViewCell : ViewCell {
	}
}
