// Stand-in for Prism (not served): Prism.Behaviors. BehaviorBase keeps AssociatedObject and follows the
// element's BindingContext (so bindings on the behavior resolve against the page's view model);
// EventToCommandBehavior hooks the named event by reflection and runs Command with CommandParameter, or the
// converted event args, or the value at EventArgsParameterPath (e.g. "Item" of ItemTappedEventArgs).
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// EventToCommandBehavior builds on BehaviorBase and depends on call order. Its event is hooked
    /// only after base.OnAttachedTo has set AssociatedObject, and unhooked before
    /// base.OnDetachingFrom clears it, because Hook returns early and Unhook removes nothing when
    /// AssociatedObject is null.
    /// </summary>
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            if (bindable.BindingContext != null)
                BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            AssociatedObject = null;
        }

        private void OnAssociatedBindingContextChanged(object sender, EventArgs e) =>
            BindingContext = AssociatedObject?.BindingContext;
    }

    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
                propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Rehook((string)o, (string)n));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterParameterProperty =
            BindableProperty.Create(nameof(EventArgsConverterParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsParameterPathProperty =
            BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        private Delegate handler;
        private EventInfo hookedEvent;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IValueConverter EventArgsConverter { get => (IValueConverter)GetValue(EventArgsConverterProperty); set => SetValue(EventArgsConverterProperty, value); }
        public object EventArgsConverterParameter { get => GetValue(EventArgsConverterParameterProperty); set => SetValue(EventArgsConverterParameterProperty, value); }
        public string EventArgsParameterPath { get => (string)GetValue(EventArgsParameterPathProperty); set => SetValue(EventArgsParameterPathProperty, value); }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            Hook(EventName);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            Unhook();
            base.OnDetachingFrom(bindable);
        }

        private void Rehook(string oldName, string newName)
        {
            if (AssociatedObject == null)
                return;
            Unhook();
            Hook(newName);
        }

        private void Hook(string eventName)
        {
            if (string.IsNullOrEmpty(eventName) || AssociatedObject == null)
                return;
            var eventInfo = AssociatedObject.GetType().GetRuntimeEvent(eventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: {AssociatedObject.GetType().Name} has no event '{eventName}'.");
            var method = typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.Instance | BindingFlags.NonPublic);
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, method);
            eventInfo.AddEventHandler(AssociatedObject, handler);
            hookedEvent = eventInfo;
        }

        private void Unhook()
        {
            if (hookedEvent != null && AssociatedObject != null)
                hookedEvent.RemoveEventHandler(AssociatedObject, handler);
            hookedEvent = null;
            handler = null;
        }

        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            var command = Command;
            if (command == null)
                return;
            var parameter = CommandParameter;
            if (parameter == null)
            {
                // With both a converter and EventArgsParameterPath set, the converter wins in this
                // stub and the path is ignored; Prism's behavior reads the path first and converts
                // only when that leaves the parameter null.
                if (EventArgsConverter != null)
                    parameter = EventArgsConverter.Convert(eventArgs, typeof(object), EventArgsConverterParameter, CultureInfo.CurrentUICulture);
                else if (!string.IsNullOrEmpty(EventArgsParameterPath))
                    parameter = ValueAtPath(eventArgs, EventArgsParameterPath);
                else
                    parameter = eventArgs;
            }
            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }

        private static object ValueAtPath(object source, string path)
        {
            var value = source;
            foreach (var name in path.Split('.'))
            {
                if (value == null)
                    return null;
                var property = value.GetType().GetRuntimeProperty(name)
                    ?? throw new ArgumentException($"EventToCommandBehavior: {value.GetType().Name} has no property '{name}'.");
                value = property.GetValue(value);
            }
            return value;
        }
    }
}
