// Stand-in for the Behaviors library (corcav Xamarin.Behaviors, assembly Behaviors; not served):
// DataChangedBehavior follows its element's BindingContext, compares its bound Binding value with Value and, when
// the condition holds, runs its Actions; FadeAction sets the target's Opacity (no animation runs headless).
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Behaviors
{
    public interface IAction
    {
        Task<bool> Execute(object sender, object parameter);
    }

    public enum ComparisonCondition
    {
        Equal,
        NotEqual,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual
    }

    [ContentProperty(nameof(Actions))]
    public class DataChangedBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty BindingProperty =
            BindableProperty.Create(nameof(Binding), typeof(object), typeof(DataChangedBehavior), null,
                propertyChanged: (b, o, n) => ((DataChangedBehavior)b).Evaluate());

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(DataChangedBehavior), null,
                propertyChanged: (b, o, n) => ((DataChangedBehavior)b).Evaluate());

        public static readonly BindableProperty ComparisonConditionProperty =
            BindableProperty.Create(nameof(ComparisonCondition), typeof(ComparisonCondition), typeof(DataChangedBehavior), ComparisonCondition.Equal);

        private VisualElement associated;

        public object Binding { get => GetValue(BindingProperty); set => SetValue(BindingProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public ComparisonCondition ComparisonCondition { get => (ComparisonCondition)GetValue(ComparisonConditionProperty); set => SetValue(ComparisonConditionProperty, value); }

        public ObservableCollection<IAction> Actions { get; } = new ObservableCollection<IAction>();

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            associated = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            associated = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = associated?.BindingContext;

        private async void Evaluate()
        {
            if (associated == null || !ConditionHolds())
                return;
            foreach (var action in Actions)
                await action.Execute(associated, Binding);
        }

        private bool ConditionHolds()
        {
            var actual = Binding;
            var expected = Value;
            if (actual != null && expected != null && actual.GetType() != expected.GetType())
            {
                try { expected = Convert.ChangeType(expected, actual.GetType(), CultureInfo.InvariantCulture); }
                catch (Exception e) when (e is FormatException || e is InvalidCastException) { expected = expected.ToString(); actual = actual.ToString(); }
            }
            var comparison = actual is IComparable comparable && expected != null && actual.GetType() == expected.GetType()
                ? comparable.CompareTo(expected)
                : (Equals(actual, expected) ? 0 : 1);
            switch (ComparisonCondition)
            {
                case ComparisonCondition.Equal: return Equals(actual, expected);
                case ComparisonCondition.NotEqual: return !Equals(actual, expected);
                case ComparisonCondition.LessThan: return comparison < 0;
                case ComparisonCondition.LessThanOrEqual: return comparison <= 0;
                case ComparisonCondition.GreaterThan: return comparison > 0;
                default: return comparison >= 0;
            }
        }
    }

    public class FadeAction : BindableObject, IAction
    {
        public VisualElement TargetObject { get; set; }
        public double FinalOpacity { get; set; }
        public int Duration { get; set; }
        public bool Await { get; set; }

        /// <summary>
        /// Duration and Await are ignored: Opacity jumps to FinalOpacity and the returned task is
        /// already complete, while the library fades the element over Duration milliseconds.
        /// </summary>
        public Task<bool> Execute(object sender, object parameter)
        {
            var target = TargetObject ?? sender as VisualElement;
            if (target == null)
                return Task.FromResult(false);
            target.Opacity = FinalOpacity;
            return Task.FromResult(true);
        }
    }
}
