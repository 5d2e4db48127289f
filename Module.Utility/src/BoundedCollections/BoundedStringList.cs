/*
 * Holds strings up to a capacity fixed at construction, allowing positional inserts only while
 * room remains and index reads that give null past the end.
 */
using System.Collections.Generic;

namespace BoundedCollections
{
	internal class BoundedStringList
	{
		private readonly int _maxCount;

		private readonly List<string> _items;

		public BoundedStringList(int maxCount)
		{
			this._items = new List<string>(maxCount);
			this._maxCount = maxCount;
		}

		public int Count
		{
			get { return this._items.Count; }
		}

		public string this[int index]
		{
			get
			{
				bool flag = index >= this._items.Count;
				string result;
				if (flag)
				{
					result = null;
				}
				else
				{
					result = this._items[index];
				}
				return result;
			}
		}

		/// <summary>
		/// Fails when full or when index &gt;= _maxCount; with _maxCount 3 and Count 1, index 2
		/// passes the check and List.Insert throws.
		/// </summary>
		public bool TryInsert(int index, string value)
		{
			bool flag = index >= this._maxCount || this._items.Count >= this._maxCount;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				this._items.Insert(index, value);
				result = true;
			}
			return result;
		}
	}
}
