// Stand-in for NGUI: BetterList<T>, a list with both `size` (NGUI) and `Count`.
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
	readonly List<T> _items = new List<T>();

	/// <summary>
	/// Read-only here; NGUI's size is a public field that code may assign.
	/// </summary>
	public int size => _items.Count;
	public int Count => _items.Count;

	public T this[int i]
	{
		get => _items[i];
		set => _items[i] = value;
	}

	public void Add(T item) => _items.Add(item);
	public void RemoveAt(int index) => _items.RemoveAt(index);
	public void Clear() => _items.Clear();

	public T Pop()
	{
		if (_items.Count == 0)
			return default(T);
		T item = _items[_items.Count - 1];
		_items.RemoveAt(_items.Count - 1);
		return item;
	}

	public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
}
