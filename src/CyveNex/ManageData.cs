/*
 * Holds a list of items that subclasses fill by overriding Load and write out by overriding Save.
 * LoadData clears the list under a lock on the list, then runs Load, and stores Load's result as
 * both Error and its own return value. Get and the indexer getter return null instead of throwing
 * for an out-of-range index when T is a reference type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyveNex
{
	public class ManageData<T> : IEnumerable
	{
		public bool Error { get; set; }

		public ManageData()
		{
			Items = new List<T>();
		}

		protected List<T> Items;

		public T this[int index]
		{
			get { return Get(index); }
			// Unlike the getter, the setter does not range-check, so an index outside 0..Count-1
			// throws.
			set { Items[index] = value; }
		}

		public T Get(int index)
		{
			if (Items.Count > index && index >= 0)
				return Items[index];
			else
				return Cast<T>(null);
		}

		protected static T Cast<T2>(object o)
		{
			return (T)o;
		}

		public virtual bool LoadData()
		{
			return LoadData(null);
		}

		public virtual bool LoadData(object obj)
		{
			try
			{
				lock (Items)
				{
					Items.Clear();
					Error = Load(obj);
				}
			}
			catch (Exception)
			{
				throw;
			}

			return Error;
		}

		protected virtual bool Load(object obj)
		{
			throw new Exception("Overide method");
		}

		public virtual bool SaveData(object obj)
		{
			return Save(obj);
		}

		protected virtual bool Save(object obj)
		{
			throw new Exception("Overide method");
		}


		/// <summary>
		/// Implementation for the IEnumerable interface
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this.Items.GetEnumerator();
		}

		public int Count
		{
			get { return Items.Count; }
		}

		public void Clear()
		{
			Items.Clear();
		}

		public void Add(T t)
		{
			Items.Add(t);
		}

		public void RemoveAt(int i)
		{
			Items.RemoveAt(i);
		}

		public void Sort()
		{
			Items.Sort();
		}
	}
}
