/*
 * Models one message folder as a bindable tree node whose setters store values and raise
 * notifications for themselves and for the computed properties that read them. Parent, ParentId,
 * Children and HasChildren are stored separately and never update one another, so the code that
 * builds the tree must keep them consistent. The computed members give a display name with the
 * unread count, a left indent from the nesting level, and a selection state that reads as selected
 * only while the folder is selectable.
 */
using System;
using System.Collections.Generic;
using Magister.Api.Enum;
using Magister.Api.Model.Base;
using Newtonsoft.Json;
using ReactiveUI;

namespace Magister.Api.Model
{
    /// <summary>
    /// Implements IReactiveObject by hand so ReactiveUI's RaisePropertyChanged extension can fire
    /// these events. The constructor registers the instance with ReactiveUI's change tracking.
    /// </summary>
    public class BerichtMap : BaseModel, IReactiveObject
    {
        public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        void IReactiveObject.RaisePropertyChanging(System.ComponentModel.PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);
        void IReactiveObject.RaisePropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
        public BerichtMap() => this.SubscribePropertyChangedEvents();

        private int _id;
        private string _naam;
        private int _ongelezenBerichten;
        private int _level;
        private BerichtMap _parent;
        private List<BerichtMap> _children;
        private int _parentId;
        private bool _hasChildren;
        private bool _selectable;
        private bool _isSelected;

        public int Id
        {
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        public string Naam
        {
            get { return _naam; }
            set
            {
                if (string.Equals(_naam, value, StringComparison.Ordinal)) return;
                _naam = value;
                this.RaisePropertyChanged("DisplayNaam");
                this.RaisePropertyChanged("Naam");
            }
        }

        public int OngelezenBerichten
        {
            get { return _ongelezenBerichten; }
            set
            {
                if (_ongelezenBerichten == value) return;
                _ongelezenBerichten = value;
                // DisplayNaam appends this count and HasOngelezenBerichten tests it, so both are
                // refreshed along with it.
                this.RaisePropertyChanged("HasOngelezenBerichten");
                this.RaisePropertyChanged("DisplayNaam");
                this.RaisePropertyChanged("OngelezenBerichten");
            }
        }

        public int Level
        {
            get { return _level; }
            set
            {
                if (_level == value) return;
                _level = value;
                this.RaisePropertyChanged("MapPadding");
                this.RaisePropertyChanged("Level");
            }
        }

        public BerichtMap Parent
        {
            get { return _parent; }
            set
            {
                if (Equals(_parent, value)) return;
                _parent = value;
                this.RaisePropertyChanged("Parent");
            }
        }

        public List<BerichtMap> Children
        {
            get { return _children; }
            set
            {
                // Reference comparison, because List<T> does not override Equals, so changing the
                // list in place raises no notification.
                if (Equals(Children, value)) return;
                _children = value;
                this.RaisePropertyChanged("Children");
            }
        }

        public int ParentId
        {
            get { return _parentId; }
            set
            {
                if (_parentId == value) return;
                _parentId = value;
                this.RaisePropertyChanged("ParentId");
            }
        }

        public bool HasChildren
        {
            get { return _hasChildren; }
            set
            {
                if (_hasChildren == value) return;
                _hasChildren = value;
                this.RaisePropertyChanged("HasChildren");
            }
        }

        #region Calculated
        /// <summary>
        /// A selectable folder gets no indent; otherwise each level adds 20, so Level 2 gives 40
        /// and Level 0 gives 0. Level and IsSelectable both raise this property for that reason.
        /// </summary>
        [JsonIgnore]
        public int MapPadding => IsSelectable ? 0 : 20 * Level;

        [JsonIgnore]
        public bool HasOngelezenBerichten => OngelezenBerichten > 0;

        /// <summary>
        /// Appends the count in parentheses, with no space, only when it is above zero. A folder
        /// named X with 3 unread shows X(3), with 0 unread it shows X, and a null Naam yields just
        /// (3) or an empty string.
        /// </summary>
        [JsonIgnore]
        public string DisplayNaam => Naam + (HasOngelezenBerichten ? "(" + OngelezenBerichten + ")" : "");
        #endregion Calculated

        #region Selection

        [JsonIgnore]
        public bool IsSelectable
        {
            get { return _selectable; }
            set
            {
                // Changing selectability can change the indent and flip IsSelected, which ANDs
                // with this flag, so all three are refreshed.
                if (_selectable == value) return;
                _selectable = value;
                this.RaisePropertyChanged("MapPadding");
                this.RaisePropertyChanged("IsSelected");
                this.RaisePropertyChanged("SelectedState");
                this.RaisePropertyChanged("IsSelectable");
            }
        }

        [JsonIgnore]
        public bool IsSelected
        {
            // The stored flag and selectability must both be true. A true value stored while the
            // folder is unselectable takes effect once IsSelectable becomes true.
            get { return _isSelected && IsSelectable; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                this.RaisePropertyChanged("SelectedState");
                this.RaisePropertyChanged("IsSelected");
            }
        }

        [JsonIgnore]
        public SelectedState SelectedState => IsSelected ? SelectedState.Selected : SelectedState.NotSelected;
       
        #endregion Selection
    }
}
