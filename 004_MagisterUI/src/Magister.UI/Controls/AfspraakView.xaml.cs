/*
 * Shows appointments as a list whose rows are AfspraakCell controls of fixed height. Each cell
 * property is bound to a property of the Afspraak model shown in that row. These include subject,
 * time, lesson hours, homework, attachments, state and online participation.
 */
using Xamarin.Forms;
using Model = Magister.Api.Model;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AfspraakView : MagisterListView
    {
        public AfspraakView()
        {
            InitializeComponent();

            // Every row gets the same fixed height of 62 rather than one measured from its
            // content.
            RowHeight = 62;

            // The template creates one AfspraakCell per item, and each binding set on the template
            // below applies to every cell it creates.
            ItemTemplate = new DataTemplate(typeof(AfspraakCell));

            // nameof gives the model property name as the binding path, so renaming a model
            // property breaks the build instead of silently emptying the cell.
            ItemTemplate.SetBinding(AfspraakCell.ObjectStateProperty, nameof(Model.Afspraak.AfspraakObjectState));
            ItemTemplate.SetBinding(AfspraakCell.OnderwerpProperty, nameof(Model.Afspraak.DisplayOnderwerp));
            ItemTemplate.SetBinding(AfspraakCell.TijdProperty, nameof(Model.Afspraak.DisplayStartEndTime));
            ItemTemplate.SetBinding(AfspraakCell.LesuurProperty, nameof(Model.Afspraak.Lesuur));
            ItemTemplate.SetBinding(AfspraakCell.LesuurTMProperty, nameof(Model.Afspraak.LesuurTM));
            ItemTemplate.SetBinding(AfspraakCell.HWTypeProperty, nameof(Model.Afspraak.HWType));
            ItemTemplate.SetBinding(AfspraakCell.HasBijlageProperty, nameof(Model.Afspraak.HeeftBijlagen));
            ItemTemplate.SetBinding(AfspraakCell.DisplayStateProperty, nameof(Model.Afspraak.DisplayState));
            ItemTemplate.SetBinding(AfspraakCell.KeuzewerktijdStatusProperty, nameof(Model.Afspraak.KeuzewerktijdStatus));
            ItemTemplate.SetBinding(AfspraakCell.IsVervallenLesProperty, nameof(Model.Afspraak.IsVervallenLes));
            ItemTemplate.SetBinding(AfspraakCell.HuiswerkStateProperty, nameof(Model.Afspraak.HuiswerkState));
            ItemTemplate.SetBinding(AfspraakCell.IsOnlineDeelnameProperty, nameof(Model.Afspraak.IsOnlineDeelname));
            ItemTemplate.SetBinding(AfspraakCell.AfspraakTypeProperty, nameof(Model.Afspraak.Type));
        }
    }
}
