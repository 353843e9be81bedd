/*
 * Keeps a tree of named on/off items, where each item can hold child items and knows its parent.
 * Turning an item on or off also sets the same state on all its descendants. Turning an item on
 * also turns on each of its ancestors, but not their other children. Each item raises
 * VisibilityChanged when its own state actually flips. The IsVisible setter also raises
 * PropertyChanged, for that one item only.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Drasavo.Data.S52 {
    public class VisibilityControl : INotifyPropertyChanged {
        //description of the control item
        protected string description;
        protected bool isVisible;
        protected VisibilityControl parent;
        /// <summary>
        /// The field initializer gives items built with the parameterless constructor a usable
        /// child list too.
        /// </summary>
        protected List<VisibilityControl> children = new List<VisibilityControl>();
        public VisibilityControl() {
        }
        /// <summary>
        /// Passing a parent adds this item to that parent's Children, so a tree can be built from
        /// constructor calls alone. The initial visibility is stored directly, with no cascade and
        /// no events.
        /// </summary>
        public VisibilityControl(string name, string description, bool isVisible, bool canChangeVisibility = true, bool canChangeDescription = false, VisibilityControl parent = null) {
            Name = name;
            this.description = description;
            this.isVisible = isVisible;
            CanChangeVisibility = canChangeVisibility;
            CanEditDescription = canChangeDescription;
            children = new List<VisibilityControl>();
            this.parent = parent;
            if (parent != null) {
                parent.Children.Add(this);
            }
        }
        //name of the control item
        public string Name {
            get;protected set;
        }
        //description of the control item.
        //For some items, its possible to define custom descriptions by editing it
        public string Description {
            get {
                return description;
            }
            // The constructor writes the field directly, so an item gets its initial description
            // even when editing is not allowed.
            set {
                if (!CanEditDescription) {
                    throw new InvalidOperationException("Cannot edit description of this control item");
                }
                description = value;
            }
        }
        //Determines if this visibility control item is visible
        public virtual bool IsVisible {
            get {
                return isVisible;
            }
            set {
                // PropertyChanged fires on every set, even when the value is unchanged. Relatives
                // changed by the cascade raise no PropertyChanged.
                SetVisibility(value, true);
                NotifyPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// For example, take P with children A and B. SetVisibility(true, true) on A turns on A and
        /// all of A's descendants, then turns on P, and leaves B unchanged. CanChangeVisibility is
        /// not checked here.
        /// </summary>
        public virtual void SetVisibility(bool visible, bool applyToChildren) {
            bool wasVisible = isVisible;
            isVisible = visible;
            if (wasVisible != isVisible) {
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
            //Also set visibility of child controls
            if (applyToChildren) {
                foreach (VisibilityControl child in children) {
                    child.SetVisibility(visible, true);
                }
            }
            //Also make sure the parent is visible
            if (visible && parent != null) {
                parent.SetVisibility(visible, false);
            }
        }
        /// <summary>
        /// Occurs after visibility has been set
        /// </summary>
        public event EventHandler VisibilityChanged;
        public bool Visible() {
            return IsVisible;
        }
        public bool CanEditDescription {
            get;protected set;
        }
        public bool CanChangeVisibility {
            get;protected set;
        }
        public List<VisibilityControl> Children {
            get {
                return children;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string info) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
