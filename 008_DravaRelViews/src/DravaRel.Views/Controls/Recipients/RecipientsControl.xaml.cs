/*
 * A Xamarin.Forms control that shows a collection of contacts as tappable Tag views in a wrap
 * layout, next to a search entry. ItemsSource is watched through CollectionChanged: additions
 * append tags, while removals and resets rebuild every tag from the collection. Tapping a tag
 * removes both the tag and the first contact with matching text, which in turn fires the rebuild.
 * The entry and an overlay swap visibility: the overlay is shown only while contacts exist and the
 * entry is empty.
 */
using DravaRel.Models.Entities.Contacten;
using DravaRel.ViewModels;
using DravaRel.ViewModels.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using TextAlignment = Xamarin.Forms.TextAlignment;

namespace DravaRel.Views.Controls {
	public partial class RecipientsControl : StackLayout {
		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: nameof(Text),
			returnType: typeof(string),
			declaringType: typeof(RecipientsControl),
			defaultValue: string.Empty,
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: null);

		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			propertyName: nameof(ItemsSource),
			returnType: typeof(ObservableCollection<IContact>),
			declaringType: typeof(RecipientsControl),
			defaultValue: new ObservableCollection<IContact>(),
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnItemSourceChanged);

		/// <summary>
		/// These reuse Entry's bindable keys, so ReturnType, ReturnCommand and
		/// ReturnCommandParameter are stored on this control under the same keys Entry uses.
		/// </summary>
		public static readonly BindableProperty ReturnTypeProperty = Entry.ReturnTypeProperty;
		public static readonly BindableProperty ReturnCommandProperty = Entry.ReturnCommandProperty;
		public static readonly BindableProperty ReturnCommandParameterProperty = Entry.ReturnCommandParameterProperty;

		public RecipientsControl() {
			this.InitializeComponent();
			// Losing focus tries to collapse the entry back to the overlay; DisableAanEntry
			// decides whether that happens.
			this.AanEntry.Unfocused += (object sender, FocusEventArgs e) => {
				this.DisableAanEntry();
			};
			// With typed text, the control re-measures and refocuses so the entry stays active.
			// With empty text, nothing happens.
			this.AanEntry.Completed += (object sender, EventArgs e) => {
				if(!string.IsNullOrEmpty(this.AanEntry.Text)) {
					this.InvalidateMeasure();
					this.AanEntry.Focus();
				}
			};
		}

		#region Properties
		public ICommand CancelSearchCommand {
			get => Commands.GetLogCommand(() => this.CancelSearch());
		}

		public ICommand ActivateSearchCommand {
			get => Commands.GetLogCommand(() => this.ActivateSearch());
		}

		public string Text {
			get {
				return (string)this.GetValue(TextProperty);
			}
			set {
				this.SetValue(TextProperty, value);
			}
		}

		public ObservableCollection<IContact> ItemsSource {
			get {
				return (ObservableCollection<IContact>)this.GetValue(ItemsSourceProperty);
			}
			set {
				this.SetValue(ItemsSourceProperty, value);
			}
		}

		public ReturnType ReturnType {
			get => (ReturnType)this.GetValue(Entry.ReturnTypeProperty);
			set => this.SetValue(Entry.ReturnTypeProperty, value);
		}

		public ICommand ReturnCommand {
			get => (ICommand)this.GetValue(ReturnCommandProperty);
			set => this.SetValue(ReturnCommandProperty, value);
		}

		public object ReturnCommandParameter {
			get => this.GetValue(Entry.ReturnCommandParameterProperty);
			set => this.SetValue(Entry.ReturnCommandParameterProperty, value);
		}
		#endregion

		public bool SetFocus() {
			return this.EnableAanEntry();
		}

		public void UnsetFocus() {
			this.AanEntry.Unfocus();
		}

		/// <summary>
		/// Moves the CollectionChanged handler from the old collection to the new one and adds tags
		/// for the new collection's contacts. The overlay is shown only if the new collection is
		/// non-empty and the entry is empty.
		/// </summary>
		private static void OnItemSourceChanged(BindableObject bindable, object oldValue, object newValue) {
			var control = bindable as RecipientsControl;
			if(control != null) {
				var oldCollection = oldValue as INotifyCollectionChanged;
				if(oldCollection != null) {
					oldCollection.CollectionChanged -= control.OnCollectionChanged;
				}

				var newCollection = newValue as INotifyCollectionChanged;
				if(newCollection != null) {
					newCollection.CollectionChanged += control.OnCollectionChanged;

					foreach(IContact item in control.ItemsSource) {
						control.AddChild(item.ToString());
					}
					if(control.ItemsSource.Any()) {
						control.DisableAanEntry();
					}
				}
			}
		}

		/// <summary>
		/// Add appends only the new tags. Remove and Reset drop every Tag child and re-add one per
		/// remaining contact; other children of the wrap layout are kept.
		/// </summary>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if(e.Action == NotifyCollectionChangedAction.Add) {
				foreach(var item in e.NewItems) {
					this.AddChild(item.ToString());
				}
				this.EnableAanEntry();
				this.InvalidateMeasure();
			} else if(e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset) {
				// ToList snapshots the tags so the children collection is not modified while it is
				// being enumerated.
				foreach(var tag in this.ContactsWrapLayout.Children.OfType<Tag>().ToList()) {
					this.ContactsWrapLayout.Children.Remove(tag);
				}
				foreach(IContact item in this.ItemsSource) {
					this.AddChild(item.ToString());
				}
				this.InvalidateMeasure();
			}
		}

		private Task CancelSearch() {
			this.AanEntry.Text = string.Empty;
			this.AanEntry.Focus();
			return Task.CompletedTask;
		}

		private Task ActivateSearch() {
			this.EnableAanEntry();
			return Task.CompletedTask;
		}

		/// <summary>
		/// Each tag carries its own tap handler, which captures that tag so tapping removes exactly
		/// this view.
		/// </summary>
		private void AddChild(string value) {
			var child = new Tag {
				Text = value,
			};
			var gestureRecognizer = new TapGestureRecognizer();
			gestureRecognizer.Tapped += (s, e) => {
				this.RemoveChild(child);
				this.EnableAanEntry();
			};
			child.GestureRecognizers.Add(gestureRecognizer);
			this.ContactsWrapLayout.Children.Add(child);
		}

		/// <summary>
		/// The match is by display text, so with two contacts that share a ToString value, the
		/// first one is removed. Removing it raises Remove on the collection, which rebuilds the
		/// tags.
		/// </summary>
		private void RemoveChild(Tag value) {
			this.ContactsWrapLayout.Children.RemoveAt(this.ContactsWrapLayout.Children.IndexOf(value));
			var remove = ItemsSource.FirstOrDefault(x => x.ToString() == value.Text);
			this.ItemsSource.Remove(remove);
		}

		/// <summary>
		/// The UI change is queued on the main thread and runs later; true is returned at once,
		/// before it takes effect.
		/// </summary>
		private bool EnableAanEntry() {
			Device.BeginInvokeOnMainThread(() => {
				this.ContactWrapLayoutOverlay.IsVisible = false;
				this.SearchContainer.IsVisible = true;
				this.AanEntry.Focus();
			});
			return true;
		}

		/// <summary>
		/// Returns true only when it switched to the overlay. For example, with one contact and
		/// empty text the overlay appears; with text "ab" the entry stays visible and false is
		/// returned.
		/// </summary>
		private bool DisableAanEntry() {
			if(this.ItemsSource.Count > 0 && string.IsNullOrEmpty(this.AanEntry.Text)) {
				this.ContactWrapLayoutOverlay.IsVisible = true;
				this.SearchContainer.IsVisible = false;
				return true;
			}
			return false;
		}
	}
}
