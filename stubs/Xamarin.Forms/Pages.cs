// Stand-in for Xamarin.Forms (not served): pages (Page, ContentPage, NavigationPage, TabbedPage, CarouselPage,
// FlyoutPage), navigation stacks, the modal stack and Application (lifecycle, resources, theme).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page) { Page = page ?? throw new ArgumentNullException(nameof(page)); }
        public Page Page { get; }
    }

    public class PoppedToRootEventArgs : NavigationEventArgs
    {
        public PoppedToRootEventArgs(Page page, IEnumerable<Page> poppedPages) : base(page) { PoppedPages = poppedPages; }
        public IEnumerable<Page> PoppedPages { get; }
    }

    public abstract class ModalEventArgs : EventArgs
    {
        protected ModalEventArgs(Page modal) { Modal = modal; }
        public Page Modal { get; }
    }

    public class ModalPushingEventArgs : ModalEventArgs { public ModalPushingEventArgs(Page modal) : base(modal) { } }
    public class ModalPushedEventArgs : ModalEventArgs { public ModalPushedEventArgs(Page modal) : base(modal) { } }
    public class ModalPoppedEventArgs : ModalEventArgs { public ModalPoppedEventArgs(Page modal) : base(modal) { } }
    public class ModalPoppingEventArgs : ModalEventArgs
    {
        public ModalPoppingEventArgs(Page modal) : base(modal) { }
        public bool Cancel { get; set; }
    }

    public class AppThemeChangedEventArgs : EventArgs
    {
        public AppThemeChangedEventArgs(OSAppTheme appTheme) { RequestedTheme = appTheme; }
        public OSAppTheme RequestedTheme { get; }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    // Navigation of an element: pushes go to the nearest NavigationPage, modals to the application.
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element owner;
        public NavigationProxy(Element owner) { this.owner = owner; }

        NavigationPage Nav
        {
            get
            {
                for (Element e = owner; e != null; e = e.Parent) if (e is NavigationPage np) return np;
                if (owner is Application app) return FindNav(app.MainPage);
                return null;
            }
        }

        static NavigationPage FindNav(Page page)
        {
            switch (page)
            {
                case NavigationPage np: return np;
                case FlyoutPage fp: return FindNav(fp.Detail);
                case TabbedPage tp: return FindNav(tp.CurrentPage);
                default: return null;
            }
        }

        Application App
        {
            get
            {
                for (Element e = owner; e != null; e = e.Parent) if (e is Application a) return a;
                return Application.Current;
            }
        }

        NavigationPage RequireNav => Nav ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        public IReadOnlyList<Page> ModalStack => App?.ModalStackInternal.ToList() ?? new List<Page>();
        public IReadOnlyList<Page> NavigationStack => Nav?.Stack.ToList() ?? new List<Page>();
        public void InsertPageBefore(Page page, Page before) => RequireNav.InsertPageBefore(page, before);
        public Task<Page> PopAsync() => RequireNav.PopAsync();
        public Task<Page> PopAsync(bool animated) => RequireNav.PopAsync(animated);
        public Task<Page> PopModalAsync() => App.PopModalCore();
        /// <summary>
        /// The animated flag is ignored here, as in the PushModalAsync overload below, while
        /// Xamarin.Forms passes it on to control the transition.
        /// </summary>
        public Task<Page> PopModalAsync(bool animated) => App.PopModalCore();
        public Task PopToRootAsync() => RequireNav.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => RequireNav.PopToRootAsync(animated);
        public Task PushAsync(Page page) => RequireNav.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => RequireNav.PushAsync(page, animated);
        public Task PushModalAsync(Page page) => App.PushModalCore(page);
        public Task PushModalAsync(Page page, bool animated) => App.PushModalCore(page);
        public void RemovePage(Page page) => RequireNav.RemovePage(page);
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page), null);

        readonly ObservableCollection<ToolbarItem> toolbarItems = new ObservableCollection<ToolbarItem>();
        internal bool HasAppeared;

        public Page()
        {
            toolbarItems.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (ToolbarItem t in e.OldItems) RemoveLogicalChild(t);
                if (e.NewItems != null) foreach (ToolbarItem t in e.NewItems) AddLogicalChild(t);
            };
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        [Obsolete("Icon is obsolete as of 4.0.0. Please use IconImageSource instead.")]
        public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IList<ToolbarItem> ToolbarItems => toolbarItems;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        public event EventHandler LayoutChanged;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        /// <summary>
        /// This stub pops this page even when it is not the top modal and returns true even if a
        /// ModalPopping handler sets Cancel; Xamarin.Forms pops the top modal and returns false
        /// when that pop was cancelled.
        /// </summary>
        protected virtual bool OnBackButtonPressed()
        {
            if (Parent is Application app && app.ModalStackInternal.Contains(this))
            {
                app.PopModalCore(this);
                return true;
            }
            return false;
        }

        protected virtual void LayoutChildren(double x, double y, double width, double height) { LayoutChanged?.Invoke(this, EventArgs.Empty); }
        public void ForceLayout() => LayoutChildren(0, 0, Width, Height);

        internal virtual IEnumerable<Page> VisibleChildPages => Enumerable.Empty<Page>();

        public void SendAppearing()
        {
            if (HasAppeared) return;
            HasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            Application.Current?.RaisePageAppearing(this);
            foreach (var child in VisibleChildPages.ToList()) child?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!HasAppeared) return;
            foreach (var child in VisibleChildPages.ToList()) child?.SendDisappearing();
            HasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
            Application.Current?.RaisePageDisappearing(this);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        internal override IEnumerable<Element> VisualChildren => Enumerable.Empty<Element>();
    }

    public class TemplatedPage : Page
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TemplatedPage), null,
            propertyChanged: (b, o, n) => { var p = (TemplatedPage)b; p.TemplateRoot = TemplateHost.Apply(p, p.TemplateRoot, (ControlTemplate)n); });

        internal Element TemplateRoot;

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        /// <summary>
        /// Never called in this stub when ControlTemplate changes, whereas Xamarin.Forms calls it
        /// after a new template has been applied.
        /// </summary>
        protected virtual void OnApplyTemplate() { }
        protected object GetTemplateChild(string name) => TemplateRoot?.FindByName<object>(name);
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanging: (b, o, n) => ((ContentPage)b).RemoveLogicalChild(o as Element),
            propertyChanged: (b, o, n) => ((ContentPage)b).AddLogicalChild(n as Element));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        /// <summary>
        /// Only calls the base here; Xamarin.Forms also passes the new binding context to Content
        /// when a ControlTemplate is set.
        /// </summary>
        protected override void OnBindingContextChanged() => base.OnBindingContextChanged();

        internal override IEnumerable<Element> VisualChildren
            => TemplateRoot != null ? new[] { TemplateRoot } : Content != null ? new Element[] { Content } : Enumerable.Empty<Element>();
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty BackButtonTitleProperty = BindableProperty.CreateAttached("BackButtonTitle", typeof(string), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleIconImageSourceProperty = BindableProperty.CreateAttached("TitleIconImageSource", typeof(ImageSource), typeof(NavigationPage), null);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null,
            propertyChanging: (b, o, n) => { if (o is View ov && b is Element e) e.RemoveLogicalChild(ov); },
            propertyChanged: (b, o, n) => { if (n is View nv && b is Element e) e.AddLogicalChild(nv); });
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty CurrentPageProperty = BindableProperty.Create(nameof(CurrentPage), typeof(Page), typeof(NavigationPage), null);

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }

        public NavigationPage(Page root) : this() { PushCore(root); }

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Page CurrentPage => (Page)GetValue(CurrentPageProperty);
        public Page RootPage => Stack.FirstOrDefault();
        public IReadOnlyList<Page> NavigationStack => Stack.ToList();

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;
        public event EventHandler<NavigationEventArgs> PoppedToRoot;

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static string GetBackButtonTitle(BindableObject page) => (string)page.GetValue(BackButtonTitleProperty);
        public static void SetBackButtonTitle(BindableObject page, string value) => page.SetValue(BackButtonTitleProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);
        public static ImageSource GetTitleIconImageSource(BindableObject bindable) => (ImageSource)bindable.GetValue(TitleIconImageSourceProperty);
        public static void SetTitleIconImageSource(BindableObject bindable, ImageSource value) => bindable.SetValue(TitleIconImageSourceProperty, value);

        internal override IEnumerable<Page> VisibleChildPages => CurrentPage == null ? Enumerable.Empty<Page>() : new[] { CurrentPage };

        void SetCurrent() => SetValueFromBinding(CurrentPageProperty, Stack.LastOrDefault(), LocalLayer);

        void PushCore(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already be in the navigation stack");
            Stack.Add(page);
            AddLogicalChild(page);
            SetCurrent();
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// The animated flag is ignored and the returned task is already complete, while
        /// Xamarin.Forms uses the flag for the transition and completes the task only after the
        /// platform navigation.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            var old = CurrentPage;
            PushCore(page);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            if (HasAppeared) { old?.SendDisappearing(); page.SendAppearing(); }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = Stack[Stack.Count - 1];
            Stack.RemoveAt(Stack.Count - 1);
            SetCurrent();
            if (HasAppeared) page.SendDisappearing();
            RemoveLogicalChild(page);
            Popped?.Invoke(this, new NavigationEventArgs(page));
            if (HasAppeared) CurrentPage?.SendAppearing();
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.CompletedTask;
            var popped = Stack.Skip(1).ToList();
            var top = CurrentPage;
            Stack.RemoveRange(1, Stack.Count - 1);
            SetCurrent();
            if (HasAppeared) top?.SendDisappearing();
            foreach (var p in popped) RemoveLogicalChild(p);
            PoppedToRoot?.Invoke(this, new PoppedToRootEventArgs(RootPage, popped));
            if (HasAppeared) CurrentPage?.SendAppearing();
            return Task.CompletedTask;
        }

        /// <summary>
        /// A null page is not rejected here and a null before gives ArgumentException, whereas
        /// Xamarin.Forms throws ArgumentNullException for either.
        /// </summary>
        public void InsertPageBefore(Page page, Page before)
        {
            int index = Stack.IndexOf(before);
            if (index < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            if (Stack.Contains(page)) throw new ArgumentException("Cannot insert page which is already in the navigation stack");
            Stack.Insert(index, page);
            AddLogicalChild(page);
        }

        /// <summary>
        /// The current-page check runs before the root check, so removing the only page does
        /// nothing here (PopAsync returns null on a one-page stack) instead of throwing as
        /// Xamarin.Forms does; a page not in the stack is silently ignored here, while
        /// Xamarin.Forms throws ArgumentException.
        /// </summary>
        public void RemovePage(Page page)
        {
            if (ReferenceEquals(page, CurrentPage)) { PopAsync(); return; }
            if (ReferenceEquals(page, RootPage) && Stack.Count <= 1) throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            if (Stack.Remove(page)) RemoveLogicalChild(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (Stack.Count > 1) { PopAsync(); return true; }
            return base.OnBackButtonPressed();
        }
    }

    [ContentProperty(nameof(Children))]
    public abstract class MultiPage<T> : Page where T : Page
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(MultiPage<>), null, BindingMode.TwoWay);

        readonly ObservableCollection<T> children = new ObservableCollection<T>();
        T current;

        protected MultiPage()
        {
            children.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (T p in e.OldItems) RemoveLogicalChild(p);
                if (e.NewItems != null) foreach (T p in e.NewItems) AddLogicalChild(p);
                if (current == null || !children.Contains(current)) CurrentPage = children.FirstOrDefault();
            };
        }

        public IList<T> Children => children;
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public T CurrentPage
        {
            get => current;
            set
            {
                if (ReferenceEquals(current, value)) return;
                var old = current;
                OnPropertyChanging();
                current = value;
                if (HasAppeared) { old?.SendDisappearing(); value?.SendAppearing(); }
                OnPropertyChanged();
                OnCurrentPageChanged();
            }
        }

        public event EventHandler CurrentPageChanged;

        protected virtual void OnCurrentPageChanged() => CurrentPageChanged?.Invoke(this, EventArgs.Empty);

        internal override IEnumerable<Page> VisibleChildPages => current == null ? Enumerable.Empty<Page>() : new Page[] { current };

        protected override bool OnBackButtonPressed()
        {
            if (current != null && current.SendBackButtonPressed()) return true;
            return base.OnBackButtonPressed();
        }
    }

    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }
    }

    public class CarouselPage : MultiPage<ContentPage> { }

    public class FlyoutPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(FlyoutPage), false,
            propertyChanged: (b, o, n) => ((FlyoutPage)b).IsPresentedChanged?.Invoke(b, EventArgs.Empty));
        public static readonly BindableProperty IsGestureEnabledProperty = BindableProperty.Create(nameof(IsGestureEnabled), typeof(bool), typeof(FlyoutPage), true);

        Page flyout, detail;

        /// <summary>
        /// Accepts null and untitled pages, whereas Xamarin.Forms throws when a set flyout is
        /// replaced by null, when the page's Title is null or empty, or when the page already has a
        /// parent.
        /// </summary>
        public Page Flyout
        {
            get => flyout;
            set { if (flyout != null) RemoveLogicalChild(flyout); flyout = value; if (value != null) AddLogicalChild(value); OnPropertyChanged(); }
        }

        /// <summary>
        /// Xamarin.Forms throws when Detail is set back to null or to a page that already has a
        /// parent; this stub accepts both.
        /// </summary>
        public Page Detail
        {
            get => detail;
            set
            {
                var old = detail;
                if (old != null) { if (HasAppeared) old.SendDisappearing(); RemoveLogicalChild(old); }
                detail = value;
                if (value != null) { AddLogicalChild(value); if (HasAppeared) value.SendAppearing(); }
                OnPropertyChanged();
            }
        }

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public bool IsGestureEnabled { get => (bool)GetValue(IsGestureEnabledProperty); set => SetValue(IsGestureEnabledProperty, value); }

        public event EventHandler IsPresentedChanged;

        internal override IEnumerable<Page> VisibleChildPages => new[] { flyout, detail }.Where(p => p != null);

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented) { IsPresented = false; return true; }
            if (detail != null && detail.SendBackButtonPressed()) return true;
            return base.OnBackButtonPressed();
        }
    }

    public class Application : Element
    {
        static Application current;
        ResourceDictionary resources;
        Page mainPage;
        OSAppTheme userAppTheme;
        internal readonly List<Page> ModalStackInternal = new List<Page>();

        public Application()
        {
            current = this;
            Navigation = new NavigationProxy(this);
        }

        public static Application Current { get => current; set => current = value; }

        // The theme the device reports (the host may change it).
        public static OSAppTheme PlatformTheme { get; set; } = OSAppTheme.Light;

        internal INavigation Navigation { get; }

        /// <summary>
        /// Null is accepted here and clears the main page, whereas Xamarin.Forms throws
        /// ArgumentNullException.
        /// </summary>
        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (ReferenceEquals(mainPage, value)) return;
                var old = mainPage;
                OnPropertyChanging();
                if (old != null) { old.SendDisappearing(); RemoveLogicalChild(old); }
                mainPage = value;
                if (value != null) { AddLogicalChild(value); if (ModalStackInternal.Count == 0) value.SendAppearing(); }
                OnPropertyChanged();
            }
        }

        public ResourceDictionary Resources
        {
            get
            {
                if (resources == null) { resources = new ResourceDictionary(); resources.Changed += OnResourcesChanged; }
                return resources;
            }
            set
            {
                if (resources != null) resources.Changed -= OnResourcesChanged;
                resources = value;
                if (resources != null) resources.Changed += OnResourcesChanged;
                RefreshTree();
            }
        }

        internal override ResourceDictionary ResourcesOrNull => resources;

        void OnResourcesChanged() => RefreshTree();

        public OSAppTheme RequestedTheme => userAppTheme != OSAppTheme.Unspecified ? userAppTheme : PlatformTheme;

        public OSAppTheme UserAppTheme
        {
            get => userAppTheme;
            set
            {
                var before = RequestedTheme;
                userAppTheme = value;
                if (RequestedTheme != before) RequestedThemeChanged?.Invoke(this, new AppThemeChangedEventArgs(RequestedTheme));
            }
        }

        // Host helper: the device switched between light and dark.
        public void SendPlatformThemeChanged(OSAppTheme theme)
        {
            var before = RequestedTheme;
            PlatformTheme = theme;
            if (RequestedTheme != before) RequestedThemeChanged?.Invoke(this, new AppThemeChangedEventArgs(RequestedTheme));
        }

        public IReadOnlyList<Page> ModalStack => ModalStackInternal.ToList();

        public event EventHandler<AppThemeChangedEventArgs> RequestedThemeChanged;
        public event EventHandler<ModalPushingEventArgs> ModalPushing;
        public event EventHandler<ModalPushedEventArgs> ModalPushed;
        public event EventHandler<ModalPoppingEventArgs> ModalPopping;
        public event EventHandler<ModalPoppedEventArgs> ModalPopped;
        public event EventHandler<Page> PageAppearing;
        public event EventHandler<Page> PageDisappearing;

        internal void RaisePageAppearing(Page page) => PageAppearing?.Invoke(this, page);
        internal void RaisePageDisappearing(Page page) => PageDisappearing?.Invoke(this, page);

        internal Task PushModalCore(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            ModalPushing?.Invoke(this, new ModalPushingEventArgs(page));
            var below = ModalStackInternal.LastOrDefault() ?? mainPage;
            ModalStackInternal.Add(page);
            AddLogicalChild(page);
            below?.SendDisappearing();
            page.SendAppearing();
            ModalPushed?.Invoke(this, new ModalPushedEventArgs(page));
            return Task.CompletedTask;
        }

        internal Task<Page> PopModalCore(Page which = null)
        {
            if (ModalStackInternal.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = which ?? ModalStackInternal[ModalStackInternal.Count - 1];
            var args = new ModalPoppingEventArgs(page);
            ModalPopping?.Invoke(this, args);
            if (args.Cancel) return Task.FromResult<Page>(null);
            bool wasTop = ReferenceEquals(page, ModalStackInternal.Last());
            ModalStackInternal.Remove(page);
            page.SendDisappearing();
            RemoveLogicalChild(page);
            if (wasTop) (ModalStackInternal.LastOrDefault() ?? mainPage)?.SendAppearing();
            ModalPopped?.Invoke(this, new ModalPoppedEventArgs(page));
            return Task.FromResult(page);
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        public void SendStart() => OnStart();
        public void SendSleep() { OnSleep(); (ModalStackInternal.LastOrDefault() ?? mainPage)?.SendDisappearing(); }
        public void SendResume() { (ModalStackInternal.LastOrDefault() ?? mainPage)?.SendAppearing(); OnResume(); }
    }
}
