using System.Reactive.Linq;

using Xamarin.Forms;
using FFImageLoading.Forms;
using CarouselView.FormsPlugin.Abstractions;

using Magister.Api.Rest.Models;

using DravaRel.ViewModels;
using DravaRel.Models;
using DravaRel.Utils;
using Magister.UI.Views.Gegevens;
using Magister.UI.Views.Cijfers;
using Magister.UI.Views.Studiewijzer;
using Magister.UI.Views.Agenda;
using Magister.UI.Controls;
using Magister.UI.Views.Base;
using Magister.UI.Helpers;

namespace Magister.UI.Views
{
    public partial class MijnGegevensPage : BasePage, IMagisterPage
    {

    }

}
