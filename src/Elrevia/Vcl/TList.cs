/*
 * A growable list of object references over a List<object>. Indices go straight to the inner list,
 * so reading, writing, inserting or deleting outside it throws as List does, and nulls and
 * duplicates are allowed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A list of object references.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TList
	{
		internal List<object> FList;

		static TList()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TList()
		{
			FList = new List<object>();
		}

		/// <summary>Setting it cuts the list or fills it up with nulls.</summary>
		public int Count
		{
			get
			{
				int Result = FList.Count;
				return Result;
			}
			set
			{
				// Example: with 5 items, Count = 2 removes the last 3; Count = 4 then appends two
				// nulls.
				if (value < FList.Count)
				{
					FList.RemoveRange(value, FList.Count - value);
				}
				else
				{
					while (FList.Count < value)
					{
						FList.Add(null);
					}
				}
			}
		}

		public int Capacity
		{
			get
			{
				int Result = FList.Capacity;
				return Result;
			}
			set
			{
				FList.Capacity = value;
			}
		}

		[IndexerName("Items")]
		public object this[int Index]
		{
			get
			{
				object Result = FList[Index];
				return Result;
			}
			set
			{
				FList[Index] = value;
			}
		}

		public int Add(object Item)
		{
			// The count before adding is the new item's index.
			int Result = FList.Count;
			FList.Add(Item);
			return Result;
		}

		public void Insert(int Index, object Item)
		{
			FList.Insert(Index, Item);
		}

		public void Delete(int Index)
		{
			FList.RemoveAt(Index);
		}

		public int IndexOf(object Item)
		{
			int Result = FList.IndexOf(Item);
			return Result;
		}

		/// <summary>Removes the first occurrence; the index it had, or -1.</summary>
		public int Remove(object Item)
		{
			// Found by equality, as IndexOf does; only the first match is removed.
			int Result = FList.IndexOf(Item);
			if (Result >= 0)
			{
				FList.RemoveAt(Result);
			}
			return Result;
		}

		public void Clear()
		{
			FList.Clear();
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}
	}
}
