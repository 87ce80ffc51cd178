/*
 * Implemented by AgendaPage, which re-runs its view model's InitializeAsync(true).
 */
using System.Threading.Tasks;

namespace Magister.UI.Views
{
    public interface IMagisterPage
    {
        Task RefreshOnResume();
    }
}
