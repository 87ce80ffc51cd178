// Stand-in for Prism (not served): Prism.Mvvm view model auto-wiring. A page with
// ViewModelLocator.AutowireViewModel=True gets the view model found by the naming convention the app uses
// (DravaRel.Views.Pages.XPage -> DravaRel.ViewModels.XViewModel) as its BindingContext. The host sets the
// factory (the app's container) with ViewModelLocationProvider.SetDefaultViewModelFactory; without one only
// view models with a parameterless constructor are created.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) =>
            bindable.SetValue(AutowireViewModelProperty, value ?? false);

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is bool on && on)
                ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
        }
    }

    public static class ViewModelLocationProvider
    {
        private static Func<Type, Type> viewTypeToViewModelType = ResolveByConvention;
        private static Func<object, Type, object> viewModelFactory = CreateWithoutArguments;
        private static readonly Dictionary<Type, Type> registrations = new Dictionary<Type, Type>();

        public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type> resolver) =>
            viewTypeToViewModelType = resolver ?? ResolveByConvention;

        public static void SetDefaultViewModelFactory(Func<Type, object> factory) =>
            viewModelFactory = factory == null ? CreateWithoutArguments : (Func<object, Type, object>)((view, type) => factory(type));

        public static void SetDefaultViewModelFactory(Func<object, Type, object> factory) =>
            viewModelFactory = factory ?? CreateWithoutArguments;

        public static void Register<TView, TViewModel>() => registrations[typeof(TView)] = typeof(TViewModel);

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewType = view.GetType();
            var viewModelType = registrations.TryGetValue(viewType, out var registered) ? registered : viewTypeToViewModelType(viewType);
            if (viewModelType == null)
                return;
            var viewModel = viewModelFactory(view, viewModelType);
            if (viewModel != null)
                setDataContextCallback(view, viewModel);
        }

        /// <summary>
        /// A view model without a parameterless constructor gives null here, and the page is left
        /// without a BindingContext; real Prism's default factory calls Activator.CreateInstance,
        /// which throws.
        /// </summary>
        private static object CreateWithoutArguments(object view, Type viewModelType) =>
            viewModelType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(viewModelType) : null;

        /// <summary>
        /// Prism's default maps XPage to XPageViewModel in the same assembly. This drops a Page or
        /// View suffix and tries the view's namespace, then each shorter prefix, then any type of
        /// that name under the same root. Example: DravaRel.Views.Pages.XPage tries
        /// DravaRel.ViewModels.Pages.XViewModel, then DravaRel.ViewModels.XViewModel, then
        /// DravaRel.XViewModel.
        /// </summary>
        private static Type ResolveByConvention(Type viewType)
        {
            var name = viewType.Name;
            foreach (var suffix in new[] { "Page", "View" })
            {
                if (name.EndsWith(suffix, StringComparison.Ordinal) && name.Length > suffix.Length)
                {
                    name = name.Substring(0, name.Length - suffix.Length);
                    break;
                }
            }
            var viewModelName = name + "ViewModel";
            var assemblies = CandidateAssemblies(viewType.Assembly);

            var segments = (viewType.Namespace ?? string.Empty).Split('.')
                .Select(s => s == "Views" ? "ViewModels" : s).ToList();
            for (var count = segments.Count; count > 0; count--)
            {
                var fullName = string.Join(".", segments.Take(count)) + "." + viewModelName;
                foreach (var assembly in assemblies)
                {
                    var type = assembly.GetType(fullName, false);
                    if (type != null)
                        return type;
                }
            }

            var root = segments.FirstOrDefault();
            return assemblies.SelectMany(SafeTypes)
                .Where(t => t.Name == viewModelName && (t.Namespace ?? string.Empty).Split('.')[0] == root)
                .OrderBy(t => t.Namespace, StringComparer.Ordinal)
                .FirstOrDefault();
        }

        private static List<Assembly> CandidateAssemblies(Assembly viewAssembly)
        {
            var result = new List<Assembly> { viewAssembly };
            foreach (var reference in viewAssembly.GetReferencedAssemblies())
            {
                try { result.Add(Assembly.Load(reference)); }
                catch (Exception) { }
            }
            result.AddRange(AppDomain.CurrentDomain.GetAssemblies());
            return result.Distinct().ToList();
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
