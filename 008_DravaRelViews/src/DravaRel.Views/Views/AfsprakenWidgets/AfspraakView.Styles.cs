/*
 * Connects the ToetsType label of this Grid-based view to its data through Xamarin.Forms bindings.
 * Styles builds Binding objects whose paths resolve against the view's binding context and applies
 * one of them, so the label's text follows Huiswerk.ToetsTypeOmschrijving once Styles has run.
 */
using System.ComponentModel;
using DravaRel.Views.Controls;
using Xamarin.Forms;

namespace DravaRel.Views.Views.AfsprakenWidgets
{
    [DesignTimeVisible(true)]
    public partial class AfspraakView : Grid
    {
        /// <summary>
        /// Styles
        /// </summary>
        public void Styles()
        {
            var periodBindingIsInThePast = new Binding("Period.IsInThePast");
            var hasLesuurBinding = new Binding("HasLesuur");
            // TwoWay means a change on the target control is also written back to Lesuur.Begin,
            // not only read from it.
            var lesuurbeginBinding = new Binding("Lesuur.Begin", BindingMode.TwoWay);
            var isBlokUurBinding = new Binding("Lesuur.IsBlokUur");
            var lesuurEindeBinding = new Binding("Lesuur.Einde", BindingMode.TwoWay);
            var isWholeDayBinding = new Binding("Period.IsWholeDay");
            var beginsAtBinding = new Binding("Period.Begin", BindingMode.TwoWay);
            var endAtBinding = new Binding("Period.End", BindingMode.TwoWay);
            var normalTitleBinding = new Binding("KorteOmschrijving");
            var isPriveB = new Binding("IsPrive", BindingMode.TwoWay);
            var isInThePastAndNeedsVerantwoording = new Binding("IsInThePastAndNeedsVerantwoording");
            var locatieBinding = new Binding("Locaties.BindableProperty");
            var toetsTypeBinding = new Binding("Huiswerk.ToetsTypeOmschrijving");
            var hasHuiswerkNoTestBinding = new Binding("HasHuiswerkNoTest");
            // The "." path resolves to the binding context object itself rather than to one of its
            // properties.
            var afspraakBinding = new Binding(".");
            var isExamen = new Binding("IsExamen");

            // The path resolves from ToetsType's own binding context, which it inherits from this
            // view unless set on the label.
            ToetsType.SetBinding(RoundedBorderLabel.TextProperty, toetsTypeBinding);
        }
    }
}
