/*
 * Extends TreeView so that several items can be marked at once: the built-in single selection
 * serves only as a click signal, and the real selection lives in SelectedItems, with each member
 * flagged IsMultiSelected. On each click, OnSelectedItemChanged toggles the item, replaces the
 * selection or extends it by a Shift range over siblings, while holding Ctrl keeps the existing
 * set. Scans can accumulate together, but clicking any other item type starts a fresh selection.
 * When a plain click lands inside a selection of two or more items, clearing is put off until
 * mouse-up, and a left double-click on a single item opens it according to its type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZENRITIX.Data.Model;
using Milabex.Collections;
using ZENRITIX.CoreModules.Controls.Validation;
using ZENRITIX.CoreModules.ViewModels;
using System.Collections.Generic;

namespace ZENRITIX.CoreModules.Controls
{
    public class MultiSelectTreeView : TreeView
    {
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems",
            typeof(RangeObservableCollection<TreeViewItemViewModel>), typeof(MultiSelectTreeView), new PropertyMetadata(new RangeObservableCollection<TreeViewItemViewModel>()));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(bool), typeof(MultiSelectTreeView), new PropertyMetadata(false));

        /// <summary>
        /// The item that stays selected when OnMouseUp completes a plain click made inside a
        /// selection of two or more items.
        /// </summary>
        TreeViewItemViewModel retainSelected;

        bool clearSelectionOnMouseUp = false;

        public RangeObservableCollection<TreeViewItemViewModel> SelectedItems
        {
            get { return (RangeObservableCollection<TreeViewItemViewModel>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public MultiSelectTreeView()
        {
            // Gives each control its own collection, because the metadata default is one instance
            // shared by every MultiSelectTreeView; SetCurrentValue keeps any binding on
            // SelectedItems in place.
            SetCurrentValue(SelectedItemsProperty, new RangeObservableCollection<TreeViewItemViewModel>());
            SelectedItemChanged += OnSelectedItemChanged;
            MouseUp += OnMouseUp;
            MouseDown += OnMouseDown;
            MouseDoubleClick += OnMouseDoubleClick;
        }

        /// <summary>
        /// Acts only when exactly one item is selected; the type checks run in order, so a view
        /// model that matches several of them takes the first matching branch.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (SelectedItems.Count == 1)
                {
                    if (SelectedItems[0] is ScanViewModel)
                        (SelectedItems[0] as ScanViewModel).ViewScanCommand.Execute(null);
                    else if (SelectedItems[0] is LayoutViewModel)
                        (SelectedItems[0] as LayoutViewModel).ViewLayoutCommand.Execute(null);
                    else if (SelectedItems[0] is ViewViewModel)
                        (SelectedItems[0] as ViewViewModel).ViewLayoutCommand.Execute(null);
                    else if (SelectedItems[0] is DocumentViewModel)
                        (SelectedItems[0] as DocumentViewModel).OpenDocumentCommand.Execute(null);
                    else if (SelectedItems[0] is IHasDocument)
                        (SelectedItems[0] as IHasDocument).OpenDocument();
                }
            }
        }
    
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Finishes a plain click made inside a selection of two or more items: the whole set is
        /// dropped and only the clicked item remains selected.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (clearSelectionOnMouseUp)
            {
                ClearSelection();

                retainSelected.IsMultiSelected = true;
                SelectedItems.Add(retainSelected);
            }
        }

        private TreeViewItem ItemFromUIElement(UIElement uiElement)
        {
            var elem = uiElement;

            while (elem != null && !(elem is TreeViewItem))
                elem = VisualTreeHelper.GetParent(elem) as UIElement;

            return elem as TreeViewItem;
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            clearSelectionOnMouseUp = false;
            retainSelected = null;

            if (this.SelectedItem != null)
            {
                // The cast requires every tree item to be a TreeViewItemViewModel.
                var treeViewItem = (TreeViewItemViewModel)SelectedItem;

                // Resets the view model's own IsSelected at once; membership is tracked only
                // through IsMultiSelected and SelectedItems.
                treeViewItem.IsSelected = false;

                // Clicking a non-scan always clears the set, while clicking a scan clears it only
                // when it holds a non-scan, so scans can accumulate with each other.
                if (!(treeViewItem is ScanViewModel))
                {
                    ClearSelection();
                }
                else if(HasNonScans()) // Deselect any document if one is already selected
                    ClearSelection();

                // Only the left Ctrl and Shift keys are checked; with neither held, one selected
                // scan plus a plain click on another scan leaves only the new one, because the set
                // of one is cleared here and the click then adds the new item.
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.LeftShift))
                {
                    if (SelectedItems.Count > 1)
                    {
                        clearSelectionOnMouseUp = true;
                        retainSelected = treeViewItem;
                    }
                    else
                    {
                        ClearSelection();
                    }
                }

                // Shift extends from the first selected item, the anchor, only when that anchor is
                // a scan; otherwise Shift falls through to the toggle below.
                if(Keyboard.IsKeyDown(Key.LeftShift) && SelectedItems.Count > 0 && SelectedItems[0] is ScanViewModel)
                {
                    SelectRange(SelectedItems[0], treeViewItem);
                }
                else
                {
                    // Skips the toggle when the item already belongs to a set of two or more, so a
                    // Ctrl-click there keeps it, while a Ctrl-click on the only selected item
                    // removes it.
                    if (!((treeViewItem.IsMultiSelected) && SelectedItems.Count > 1))
                    {
                        ChangeSelectedState(treeViewItem);
                    }

                }

                // Re-flags every member so that IsMultiSelected agrees with SelectedItems after
                // the branches above.
                foreach (var i in SelectedItems)
                    i.IsMultiSelected = true;
            }
        }

        /// <summary>
        /// Selects the siblings from start to end inclusive, in Children order and in either
        /// direction; if the two items have different parents, the range stays empty and the
        /// current selection is left unchanged.
        /// </summary>
        private void SelectRange(TreeViewItemViewModel start, TreeViewItemViewModel end)
        {
            List<TreeViewItemViewModel> range = new List<TreeViewItemViewModel>();

            if (start.Parent == end.Parent)
            {
                ClearSelection();

                bool reachedEnd = false;
                foreach (TreeViewItemViewModel tvi in start.Parent.Children)
                {
                    // The flag flips at either endpoint and the closing endpoint is not added in
                    // the loop; for example, with children A,B,C,D, start D and end B, the loop
                    // adds B and C, and the check below appends D.
                    if (tvi == start || tvi == end)
                        reachedEnd = !reachedEnd;

                    if (reachedEnd)
                        range.Add(tvi);
                }

                if (!range.Contains(start))
                    range.Add(start);
                if (!range.Contains(end))
                    range.Add(end);
            }

            foreach (var i in range)
                i.IsMultiSelected = true;

            SelectedItems.AddRange(range);
        }

        private bool HasNonScans()
        {
            foreach (var c in SelectedItems)
            {
                if (!(c is ScanViewModel))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unflags the members before emptying the collection, so no view model keeps
        /// IsMultiSelected set after it leaves SelectedItems.
        /// </summary>
        private void ClearSelection()
        {
            foreach (var i in this.SelectedItems)
            {
                i.IsMultiSelected = false;
            }

            SelectedItems.Clear();
        }

        private void DeselectItem(TreeViewItemViewModel treeViewItem)
        {
            treeViewItem.IsMultiSelected = false;
            SelectedItems.Remove(treeViewItem);
        }

        private void SelectItem(TreeViewItemViewModel treeViewItem)
        {
            treeViewItem.IsMultiSelected = true;
            SelectedItems.Add(treeViewItem);
        }

        /// <summary>
        /// Toggles membership, keeping the flag and the collection in step through SelectItem and
        /// DeselectItem.
        /// </summary>
        private void ChangeSelectedState(TreeViewItemViewModel treeViewItem)
        {
            if (!SelectedItems.Contains(treeViewItem))
            {
                SelectItem(treeViewItem);
                return;
            }

            DeselectItem(treeViewItem);
        }
    }
}
