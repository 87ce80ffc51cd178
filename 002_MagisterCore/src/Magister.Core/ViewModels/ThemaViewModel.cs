/*
 * Wraps one Theme value together with an IsSelected flag and raises change notifications for both.
 * ThemasViewModel creates one of these for each distinct Theme value and sets its selection flag.
 */
using Magister.Api.Enum;
using Magister.Core.ViewModels.Base;

namespace Magister.Core.ViewModels
{
    public class ThemaViewModel : BaseViewModel
    {
        private Theme themeField;
        public Theme Theme
        {
            get
            {
                return themeField;
            }

            set
            {
                if (themeField != value)
                {
                    themeField = value;
                    OnPropertyChanged(nameof(Theme));
                }
            }
        }

        private bool isSelectedField;
        public bool IsSelected
        {
            get
            {
                return isSelectedField;
            }

            set
            {
                if (isSelectedField != value)
                {
                    isSelectedField = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// The assignment goes through the property, so its notification fires during construction,
        /// before any handler can be attached.
        /// </summary>
        public ThemaViewModel(Theme theme)
        {
            Theme = theme;
        }
    }
}
