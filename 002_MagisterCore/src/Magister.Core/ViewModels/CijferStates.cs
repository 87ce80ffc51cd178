/*
 * Plain container for four independent true/false flags describing one entry's state.
 */
namespace Magister.Core.ViewModels
{
    public class CijferStates
    {
        public bool IsVoldoende { get; set; }

        public bool TeltMee { get; set; }

        public bool MoetInhalen { get; set; }

        public bool HeeftVrijstelling { get; set; }
    }
}
