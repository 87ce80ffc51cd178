/*
 * Holds the bindable state of one main-menu entry: its Id and parent link, display texts, an icon,
 * badge and update flags, a page target with its parameter, tree flags and a privilege. Every
 * property follows one pattern. The setter compares the incoming value with the backing field and
 * returns without doing anything when they match; otherwise it stores the value and calls
 * OnPropertyChanged from ExtendedBindableObject. No property reads or changes another, so they can
 * be set in any order, and ParentId is the only one given a starting value (-1).
 */
using System;
using DravaRel.Models.Entities.Accounts;

namespace Magister.Core.Model
{
    public class HoofdMenuDetailViewModel : DravaRel.Utils.ExtendedBindableObject
    {
        private int _id;
        /// <summary>
        /// Starts at -1 from the constructor until a parent Id is assigned; any int is accepted,
        /// and nothing checks it against Id or against the IsChild flag.
        /// </summary>
        private int _parentId;
        private string _omschrijving;
        private bool _hasUpdates;
        private int _badgeCount;
        private string _subOmschrijving;
        private string _action;
        private string _image;
        private bool _isCustomIcon;
        /// <summary>
        /// Target and TargetParameter are the same pair of types (a Pages value plus an object)
        /// that NavigationService.NavigateToPageAsync takes in AfspraakStudiewijzersViewModel.
        /// </summary>
        private Core.Enums.Pages _target;
        private object _targetParameter;
        private bool _hasChilds;
        private bool _isChild;
        /// <summary>
        /// Only stored and reported here; this class does no privilege check of its own.
        /// </summary>
        private PrivilegeName _privilege;

        public int Id
        {
            get { return _id; }
            set
            {
                // Equal values return early, so assigning the same Id twice raises one
                // notification, not two; the same guard in every setter keeps bound views from
                // refreshing for nothing.
                if (_id == value)
                {
                    return;
                }

                _id = value;
                OnPropertyChanged();
            }
        }

        public int ParentId
        {
            get { return _parentId; }
            set
            {
                if (_parentId == value)
                {
                    return;
                }

                _parentId = value;
                OnPropertyChanged();
            }
        }

        public string Omschrijving
        {
            get
            {
                return _omschrijving;
            }
            set
            {
                // Ordinal comparison goes character by character and is case-sensitive, so
                // changing "Cijfers" to "cijfers" counts as a change and notifies. Two nulls are
                // equal, so assigning null over null does nothing.
                if (string.Equals(_omschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }

                _omschrijving = value;
                OnPropertyChanged();
            }
        }

        public bool HasUpdates
        {
            get { return _hasUpdates; }
            set
            {
                if (_hasUpdates == value)
                {
                    return;
                }

                _hasUpdates = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// No range check: zero and negative counts are stored and notified like any other value.
        /// </summary>
        public int BadgeCount
        {
            get { return _badgeCount; }
            set
            {
                if (_badgeCount == value)
                {
                    return;
                }

                _badgeCount = value;
                OnPropertyChanged();
            }
        }

        public string SubOmschrijving
        {
            get
            {
                return _subOmschrijving;
            }
            set
            {
                if (string.Equals(_subOmschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }

                _subOmschrijving = value;
                OnPropertyChanged();
            }
        }

        public string Action
        {
            get
            {
                return _action;
            }
            set
            {
                if (string.Equals(_action, value, StringComparison.Ordinal))
                {
                    return;
                }

                _action = value;
                OnPropertyChanged();
            }
        }

        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                if (string.Equals(_image, value, StringComparison.Ordinal))
                {
                    return;
                }

                _image = value;
                OnPropertyChanged();
            }
        }

        public bool IsCustomIcon
        {
            get { return _isCustomIcon; }
            set
            {
                if (_isCustomIcon == value)
                {
                    return;
                }

                _isCustomIcon = value;
                OnPropertyChanged();
            }
        }

        public Core.Enums.Pages Target
        {
            get { return _target; }
            set
            {
                if (_target == value)
                {
                    return;
                }

                _target = value;
                OnPropertyChanged();
            }
        }

        public object TargetParameter
        {
            get
            {
                return _targetParameter;
            }
            set
            {
                // The static object.Equals handles null on either side and otherwise uses the
                // stored object's own Equals. A boxed 5 replaced by another boxed 5 therefore does
                // not notify, while two distinct objects of a class without an Equals override do.
                if (Equals(_targetParameter, value))
                {
                    return;
                }

                _targetParameter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// HasChilds and IsChild are plain stored flags; nothing here derives them from ParentId or
        /// keeps the two consistent with each other.
        /// </summary>
        public bool HasChilds
        {
            get { return _hasChilds; }
            set
            {
                if (_hasChilds == value)
                {
                    return;
                }

                _hasChilds = value;
                OnPropertyChanged();
            }
        }

        public bool IsChild
        {
            get { return _isChild; }
            set
            {
                if (_isChild == value)
                {
                    return;
                }

                _isChild = value;
                OnPropertyChanged();
            }
        }

        public PrivilegeName Privilege
        {
            get { return _privilege; }
            set
            {
                if (_privilege == value)
                {
                    return;
                }

                _privilege = value;
                OnPropertyChanged();
            }
        }

        public HoofdMenuDetailViewModel()
        {
            // Goes through the setter: the field starts at 0, which differs from -1, so a change
            // notification fires during construction, before any listener can be attached.
            ParentId = -1;
        }
    }
}
