// Stand-in for Prism (not served): Prism.AppModel lifecycle interfaces and the enums of IPageDialogService.
namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }

    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }

    public enum FlowDirection
    {
        LeftToRight,
        RightToLeft,
        MatchParent
    }

    public enum KeyboardType
    {
        Default,
        Email,
        Numeric,
        Telephone,
        Text,
        Url
    }
}
