// Stand-in for Microsoft.VisualBasic.Compatibility (VB6 Support), which Mono does not ship: only
// SetItemData and GetItemData, the VB6 ItemData of list and combo boxes. The data is kept with
// the item object itself, so it follows its item when the list sorts or reorders.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.Compatibility.VB6
{
	public static class Support
	{
		class SameItem : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		// Per list: each item object's data, one entry per occurrence of that same object in the list.
		static readonly ConditionalWeakTable<Control, Dictionary<object, List<int>>> data = new ConditionalWeakTable<Control, Dictionary<object, List<int>>>();

		static System.Collections.IList Items(Control lst)
		{
			ComboBox cbo = lst as ComboBox;
			return cbo != null ? (System.Collections.IList)cbo.Items : ((ListBox)lst).Items;
		}

		// Which occurrence of its item object the row at index is (0 for the first).
		static int Rank(System.Collections.IList items, int index)
		{
			int rank = 0;
			for (int i = 0; i < index; i++) if (ReferenceEquals(items[i], items[index])) rank++;
			return rank;
		}

		public static void SetItemData(Control lst, int index, int itemData)
		{
			System.Collections.IList items = Items(lst);
			Dictionary<object, List<int>> map = data.GetValue(lst, k => new Dictionary<object, List<int>>(new SameItem()));
			List<int> values;
			if (!map.TryGetValue(items[index], out values)) map[items[index]] = values = new List<int>();
			int rank = Rank(items, index);
			while (values.Count <= rank) values.Add(0);
			values[rank] = itemData;
		}

		/// <summary>The item's data, 0 when none was set (as in VB6).</summary>
		public static int GetItemData(Control lst, int index)
		{
			System.Collections.IList items = Items(lst);
			Dictionary<object, List<int>> map;
			List<int> values;
			int rank = Rank(items, index);
			return data.TryGetValue(lst, out map) && map.TryGetValue(items[index], out values) && rank < values.Count ? values[rank] : 0;
		}
	}
}
