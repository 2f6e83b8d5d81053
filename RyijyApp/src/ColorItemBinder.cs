/*
 * Presents a palette's colors as a bindable, sortable list whose row edits are written through to
 * that palette. Each reload or sort rebuilds the rows from the palette's Colors, optionally sorts
 * them, drops any color also found in the exclude palette and raises a reset. Removing a row
 * removes its color from the palette, and inserting a row adds the color to the palette when it is
 * missing. Setting either palette reloads the list, which also drops the current sort.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

namespace RyijyApp
{
    /// <summary>
    /// List of colors that's bound to an associated palette
    /// </summary>
    class ColorItemBinder : BindingList<CustomPalette.ColorItem>
    {
        /// <summary>
        /// Source of every row and target of every edit; RemoveItem, InsertItem and ApplySortCore
        /// dereference it without a null check.
        /// </summary>
        private CustomPalette palette = null;
        /// <summary>
        /// Colors this palette contains are left out of the rows; null leaves nothing out.
        /// </summary>
        private CustomPalette excludedPalette = null;

        public CustomPalette Palette
        {
            get { return palette; }
            set
            {
                // Reload already raises a reset, so listeners see a second reset from the next
                // call.
                palette = value;
                Reload();
                OnListChanged(this.resetEventArgs);
            }
        }

        public CustomPalette ExcludePalette
        {
            get { return excludedPalette; }
            set
            {
                excludedPalette = value;
                Reload();
                OnListChanged(this.resetEventArgs);
            }
        }


        /// <summary>
        /// One shared reset event, reused by every rebuild.
        /// </summary>
        private ListChangedEventArgs resetEventArgs = new ListChangedEventArgs(ListChangedType.Reset, 0);

        public ColorItemBinder(CustomPalette customPalette)
        {
            palette = customPalette;
            Reload();
        }

        /// <summary>
        /// Re-reads the palette under the current sort property and direction, for when the palette
        /// changed outside this list.
        /// </summary>
        public void RefreshColors()
        {
            ApplySortCore(sortProp, sortDir);
        }

        private void Reload()
        {
            // Passing a null property also clears sortProp, so the rows return to palette order
            // and any active sort is lost.
            ApplySortCore(null, ListSortDirection.Ascending);
        }

        #region Overridden list methods to force the palette to sync change for us
        protected override void RemoveItem(int index)
        {
            // The palette is updated first, while Items[index] still refers to the row being
            // removed.
            palette.RemoveColor(this.Items[index].Color);
            base.RemoveItem(index);
        }
        protected override void OnAddingNew(AddingNewEventArgs e)
        {
            base.OnAddingNew(e);
        }
        protected override void InsertItem(int index, CustomPalette.ColorItem item)
        {
            // Only colours the palette lacks are added, so reinserting an existing colour leaves
            // the palette unchanged. The row is the palette's own new item.
            if( !palette.Contains(item.Color) )
            {
                item = palette.AddColor(item.Color, item.Name, item.Text);
            }
            base.InsertItem(index, item);
        }
        #endregion

        #region Sorting
        protected override ListSortDirection SortDirectionCore
        {
            get { return sortDir; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return sortProp; }
        }

        protected override bool IsSortedCore
        {
            get
            {
                return (sortProp != null);
            }
        }

        /// <summary>
        /// Maps the bound property name to a comparer; a null or unrecognized property gives null,
        /// and the rows keep palette order.
        /// </summary>
        private IComparer<CustomPalette.ColorItem> GetComparer(PropertyDescriptor prop, ListSortDirection direction)
        {
            IComparer<CustomPalette.ColorItem> comparer = null;
            if (prop == null)
            {
                return null;
            }
            if (prop.Name == "Name")
            {
                comparer = new CustomPalette.ItemComparer(CustomPalette.ItemComparer.Mode.Name, direction == ListSortDirection.Descending);
            }
            else if (prop.Name == "Text")
            {
                comparer = new CustomPalette.ItemComparer(CustomPalette.ItemComparer.Mode.Text, direction == ListSortDirection.Descending);
            }
            else if (prop.Name == "Color")
            {
                comparer = new CustomPalette.ItemComparer(CustomPalette.ItemComparer.Mode.Color, direction == ListSortDirection.Descending);
            }
            return comparer;
        }
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            // Sorting a copy leaves the palette's own order untouched.
            List<CustomPalette.ColorItem> items = new List<CustomPalette.ColorItem>();
            items.AddRange(palette.Colors);

            IComparer<CustomPalette.ColorItem> comparer = GetComparer(prop, direction);
            if (comparer != null)
            {
                items.Sort(comparer);
            }

            sortProp = prop;
            sortDir = direction;

            // Items.Clear bypasses RemoveItem, so the palette keeps its colors; Add goes through
            // InsertItem, which finds each color already in the palette and adds only the row.
            this.Items.Clear();
            foreach (var item in items)
            {
                if (excludedPalette == null || !excludedPalette.Contains(item.Color))
                {
                    this.Add(item);
                }
            }

            OnListChanged(resetEventArgs);
        }


        protected override void RemoveSortCore()
        {
            sortProp = null;
            Reload();
            OnListChanged(resetEventArgs);
        }

        protected override bool SupportsSortingCore
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Null means unsorted; IsSortedCore reports sorted exactly when this is set.
        /// </summary>
        private PropertyDescriptor sortProp = null;
        private ListSortDirection sortDir = ListSortDirection.Ascending;
        #endregion
    }
}
