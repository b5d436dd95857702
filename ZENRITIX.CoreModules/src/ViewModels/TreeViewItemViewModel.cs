/*
 * Base for every node in the location explorer tree. Each node keeps a fixed parent and an
 * observable Children collection. Lazy nodes start with one shared placeholder child, and the
 * first expand, or an explicit LazyLoadChildren call, swaps it for whatever the subclass's
 * LoadChildren adds. Expanding a node also expands all its ancestors, and closing documents walks
 * the loaded subtree. The selection, multi-selection and search-match flags raise change
 * notifications only when their value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Milabex.WPF.Services;
using ZENRITIX.Core.Services;
using ZENRITIX.CoreModules.Services;
using Milabex.WPF.Core;
using ZENRITIX.Core.ViewModels;
using System.Windows;
using ZENRITIX.Data.Model;
using Milabex.Collections;
using Milabex.WPF.Core.Logging.Performance;

namespace ZENRITIX.CoreModules.ViewModels
{
	public abstract class TreeViewItemViewModel : ViewModelBase {
		private DocumentItemViewModel viewDocument;
		private readonly RangeObservableCollection<TreeViewItemViewModel> children;
		private readonly TreeViewItemViewModel parent;
		private bool isExpanded;
		private bool isSelected;
		private bool isMatched;
		private bool isMatchedParent;
		private bool isMultiSelected;
		/// <summary>
		/// One static placeholder shared by all nodes; HasDummyChild relies on reference equality
		/// with it.
		/// </summary>
		private static readonly TreeViewItemViewModel DummyChild = new DummyTreeViewItem();

        public abstract int Id { get;  }
        public abstract ObjectType ObjectType { get; }

        /// <summary>
        /// Built through the private parameterless constructor, so it has no parent and no
        /// children. Its Id throws because it stands for no record.
        /// </summary>
        private class DummyTreeViewItem : TreeViewItemViewModel {
			public override int Id {
				get {
					throw new NotSupportedException();
				}
			}

			public override ObjectType ObjectType {
				get { return ObjectType.Unknown; }
			}
		}

        /// <summary>
        /// The parent cannot change after construction. With lazyLoadChildren set, the placeholder
        /// lets the tree show an expander before any data is read.
        /// </summary>
        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            this.parent = parent;
            children = new RangeObservableCollection<TreeViewItemViewModel>();
            if (lazyLoadChildren) {
                children.Add(DummyChild);
            }
        }

        /// <summary>
        /// Sets SaveOnClose before asking the window manager to close, then recurses into the
        /// children. Only children already loaded are visited, and the placeholder has no document.
        /// </summary>
        public void CloseDocuments(bool save) {
            if (ViewDocument != null) {
                ViewDocument.SaveOnClose = save;
                ServiceManager.GetService<IWindowManagerService>().CloseDocument(ViewDocument);
            }
            if (Children != null) {
                foreach (TreeViewItemViewModel item in Children) {
                    item.CloseDocuments(save);
                }
            }
        }

        public void CloseDocuments() {
            CloseDocuments(true);
        }

        /// <summary>
        /// method to find this instance's parent view model of a specific type
        /// we're not using the standard .Parent since sometimes we introduce utility
        /// view models that can complicate our "null" parent and other parent detection routines.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public TreeViewItemViewModel FindParentModel(System.Type type)
        {
            // If we've reached the top of the tree then the parent was not found.
            if (parent == null)
            {
                return null;
            }


            // Matches the exact runtime type, so a subclass of the requested type is not returned
            // and the search carries on upward.
            if (parent.GetType() == type)
            {
                return parent;
            }

            // Recurses one level up; this node itself is never tested, only its ancestors.
            return parent.FindParentModel(type);
        }

        private TreeViewItemViewModel()
        {
        }

        /// <summary>
        /// Plain field access with no change notification; ScanViewModel sets it when opening a
        /// document and clears it when that document closes.
        /// </summary>
        public DocumentItemViewModel ViewDocument {
            get { return viewDocument; }
            set { viewDocument = value; }
        }

        public RangeObservableCollection<TreeViewItemViewModel> Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// True only while the placeholder is the sole child, meaning the children have never been
        /// loaded.
        /// </summary>
        public bool HasDummyChild {
            get { return Children.Count == 1 && Children[0] == DummyChild; }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    this.RaisePropertyChanged("IsExpanded");
                }

                // Find and Replace ignores contents of collapsed tree nodes.
                // If the tree item is being expanded then we need to expand all of this nodes ancestors.
                if (isExpanded && parent != null) {
                    // The ancestor's setter repeats this step, so expansion climbs to the root,
                    // and each ancestor lazy-loads along the way.
                    parent.IsExpanded = true;
                }

                // Runs on every set, including collapse; it does nothing once the placeholder has
                // been removed.
                this.LazyLoadChildren();
            }
        }

        public void LazyLoadChildren() {
            if (HasDummyChild) {
                RemoveDummyChild();
                this.LoadChildren();
            }
        }
        /// <summary>
        /// Only reloads nodes that were already loaded; a node that was never loaded keeps its
        /// placeholder and loads on expand.
        /// </summary>
        public void ReloadChildren() {
            if (!HasDummyChild) {
                Children.Clear();
                this.LoadChildren();
            }
        }

        public void RemoveDummyChild() {
            if (Children.Contains(DummyChild)) {
                Children.Remove(DummyChild);
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }

        public bool IsMatched
        {
            get { return isMatched; }
            set
            {
                if (value == isMatched)
                {
                    return;
                }

                isMatched = value;
                this.RaisePropertyChanged("IsMatched");
            }
        }

        public bool IsMatchedParent
        {
            get { return isMatchedParent; }
            set
            {
                if (value == isMatchedParent)
                {
                    return;
                }

                isMatchedParent = value;
                this.RaisePropertyChanged("IsMatchedParent");
            }
        }

        public bool IsMultiSelected
        {
            get { return isMultiSelected; }
            set
            {
                if (value != isMultiSelected)
                {
                    isMultiSelected = value;
                    this.RaisePropertyChanged("IsMultiSelected");
                }
            }
        }

        /// <summary>
        /// Empty by default; subclasses add children here. It is called only after the placeholder
        /// is removed or the list is cleared.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }


        /// <summary>
        /// This property represents the visual name of the TreeView Item.
        /// </summary>
        public virtual string Name {
            get;
            set;
        }

        public TreeViewItemViewModel Parent
        {
            get { return this.parent; }
        }
    }
}
