/*
 * Sorts its items in place when a bound grid asks, and exposes T's public properties as the list's
 * columns through ITypedList.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DesignPatternsWizard
{
	/// <summary>
	/// A binding list the DataGridView can sort by any of its columns; its columns are the properties of T.
	/// </summary>
	public class SortableBindingList<T> : BindingList<T>, ITypedList
	{
		private bool _isSorted;
		private ListSortDirection _sortDirection;
		private PropertyDescriptor _sortProperty;

		public SortableBindingList(IEnumerable<T> items)
			: base(new List<T>(items))
		{
		}

		protected override bool SupportsSortingCore { get { return true; } }

		protected override bool IsSortedCore { get { return _isSorted; } }

		protected override ListSortDirection SortDirectionCore { get { return _sortDirection; } }

		protected override PropertyDescriptor SortPropertyCore { get { return _sortProperty; } }

		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			// The sign reverses the comparison for descending order. Comparer.Default compares the
			// property values through IComparable, puts nulls first when ascending, and throws
			// ArgumentException for values that cannot be compared. The Reset event then makes the
			// bound grid reload every row.
			var sign = direction == ListSortDirection.Ascending ? 1 : -1;
			((List<T>)Items).Sort((x, y) => sign * Comparer.Default.Compare(prop.GetValue(x), prop.GetValue(y)));
			_sortProperty = prop;
			_sortDirection = direction;
			_isSorted = true;
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		protected override void RemoveSortCore()
		{
			_isSorted = false;
			_sortProperty = null;
		}

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return TypeDescriptor.GetProperties(typeof(T));
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return typeof(T).Name;
		}
	}
}
