/*
 * Keeps ordered lists of items that join and leave their list themselves: an item's constructor
 * inserts it and stamps it with the list's next ID, and its Dispose takes it out again.
 * TCollection makes items through a class reference, whose Create builds the named type through
 * its constructor that takes a collection. It reports each insertion, extraction and deletion to
 * Notify. Changes reach Update only while the update count is zero, so BeginUpdate and EndUpdate
 * bracket batch work such as Clear and Assign, and EndUpdate sends one Update(null) at the end.
 * TOwnedCollection adds an owner that GetOwner returns, and TCollectionEnumerator walks the items
 * by index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// An item of a collection. Made with a collection it joins it, taking the next ID; freed it
	/// leaves it.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TCollectionItem : MarshalByRefObject, IPersistStream, IDisposable
	{
		/// <summary>The class reference of collection items: Create makes an item of its class in a collection.</summary>
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				// The type Create builds; a descendant's class reference puts its own type handle
				// here.
				FInstanceTypeHandle = typeof(TCollectionItem).TypeHandle;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TCollectionItem).TypeHandle);
			}

			/// <summary>A new item of the class this reference names, in Collection.</summary>
			public virtual object Create(TCollection Collection)
			{
				// Activator runs the named type's constructor that takes one TCollection; that
				// constructor already joins Collection, so the result is in the list with its ID.
				// A type without such a public constructor makes Activator throw.
				object Result = Activator.CreateInstance(TObjectHelper.ClassInfo(this), new object[] { Collection });
				return Result;
			}
		}

		/// <summary>
		/// Null while the item is in no collection.
		/// </summary>
		internal TCollection FCollection;
		/// <summary>
		/// Taken from the collection's counter on insertion; moving the item within the list leaves
		/// it as it is.
		/// </summary>
		internal int FID;
		protected internal bool Disposed_;

		static TCollectionItem()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TCollectionItem(TCollection Collection)
		{
			TPersistentHelper.Create(this);
			// Joining here runs the collection's Notify and Update before a descendant's
			// constructor body, though after its field initializers.
			SetCollection(Collection);
		}

		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				// Leaving raises cnExtracting and, outside an update, an Update; Disposed_ makes a
				// second Dispose do nothing.
				SetCollection(null);
				Disposed_ = true;
			}
		}

		internal void SetCollection(TCollection Value)
		{
			// The same collection is a no-op. A different one first removes the item from the old
			// list (its cnExtracting and Update), then inserts it into the new one, which gives it
			// a new ID.
			if (!object.Equals(FCollection, Value))
			{
				if (FCollection != null)
				{
					FCollection.RemoveItem(this);
				}
				if (Value != null)
				{
					Value.InsertItem(this);
				}
			}
		}

		/// <summary>Tells the collection: of this item, or of all items when AllItems; not while it is updating.</summary>
		protected internal void Changed(bool AllItems)
		{
			// Inside an update nothing is sent here; the EndUpdate that brings the count back to
			// zero sends Update(null) for all items.
			if (FCollection != null && FCollection.FUpdateCount == 0)
			{
				FCollection.Update(AllItems ? null : this);
			}
		}

		protected internal virtual string GetDisplayName()
		{
			string Result = GetType().Name;
			return Result;
		}

		protected internal virtual void SetDisplayName(string Value)
		{
			Changed(false);
		}

		protected internal virtual int GetIndex()
		{
			// A linear search; -1 when the item is in no collection.
			int Result = FCollection != null ? FCollection.FItems.IndexOf(this) : -1;
			return Result;
		}

		/// <summary>Moves the item to Value in its collection.</summary>
		protected internal virtual void SetIndex(int Value)
		{
			int CurIndex = GetIndex();
			// Example: items A, B, C and B.Index = 2; removing at 1 gives A, C, and inserting at 2
			// gives A, C, B. Value is checked against the count before removal, and List.Insert
			// accepts the end position.
			if (CurIndex >= 0 && CurIndex != Value)
			{
				if (Value < 0 || Value >= FCollection.FItems.Count)
				{
					throw new ArgumentOutOfRangeException(nameof(Value));
				}
				FCollection.FItems.RemoveAt(CurIndex);
				FCollection.FItems.Insert(Value, this);
				// All items are reported, since every item between the two positions changes
				// index.
				Changed(true);
			}
		}

		public TCollection Collection
		{
			get
			{
				TCollection Result = FCollection;
				return Result;
			}
			set
			{
				SetCollection(value);
			}
		}

		public int ID
		{
			get
			{
				int Result = FID;
				return Result;
			}
		}

		public int Index
		{
			get
			{
				int Result = GetIndex();
				return Result;
			}
			set
			{
				SetIndex(value);
			}
		}

		public string DisplayName
		{
			get
			{
				string Result = GetDisplayName();
				return Result;
			}
			set
			{
				SetDisplayName(value);
			}
		}

		protected internal virtual void AssignTo(MarshalByRefObject Dest)
		{
			TPersistentHelper.AssignTo(this, Dest);
		}

		void IPersistStream.AssignTo(MarshalByRefObject Dest)
		{
			AssignTo(Dest);
		}

		protected internal virtual void DefineProperties(TFiler Filer)
		{
			TPersistentHelper.DefineProperties(this, Filer);
		}

		void IPersistStream.DefineProperties(TFiler Filer)
		{
			DefineProperties(Filer);
		}

		protected internal virtual MarshalByRefObject GetOwner()
		{
			MarshalByRefObject Result = FCollection;
			return Result;
		}

		MarshalByRefObject IPersistStream.GetOwner()
		{
			return GetOwner();
		}

		public virtual void Assign(MarshalByRefObject Source)
		{
			TPersistentHelper.Assign(this, Source);
		}

		/// <summary>The collection's name path and the index in brackets; the class name out of a collection.</summary>
		public virtual string GetNamePath()
		{
			string Result;
			if (FCollection != null)
			{
				// For example, a collection path P and index 2 give "P[2]".
				Result = SysUtils.Format("%s[%d]", new object[] { FCollection.GetNamePath(), Index });
			}
			else
			{
				Result = GetType().Name;
			}
			return Result;
		}

		public virtual IDesignerNotify GetRootDesigner()
		{
			return TPersistentHelper.GetRootDesigner(this);
		}
	}

	/// <summary>
	/// A list of items of one class, which it makes (Add, Insert) and frees (Delete, Clear, its own
	/// Dispose). Notify hears of each item added, extracted and deleted; Update of each change when
	/// no update is pending.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TCollection : MarshalByRefObject, IPersistStream, IDisposable
	{
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TCollection).TypeHandle;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TCollection).TypeHandle);
			}
		}

		internal TCollectionItem.MetaClass FItemClass;
		/// <summary>
		/// Owns its items: they leave it only through RemoveItem.
		/// </summary>
		internal List<TCollectionItem> FItems;
		/// <summary>
		/// Greater than zero while an update is open; Changed and the items' Changed(bool) send
		/// nothing then.
		/// </summary>
		internal int FUpdateCount;
		/// <summary>
		/// Only grows, so IDs stay unique within the collection.
		/// </summary>
		internal int FNextID;
		protected internal bool Disposed_;

		static TCollection()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TCollection([TAliasType(typeof(TCollectionItem.MetaClass))] TCollectionItem.MetaClass ItemClass)
		{
			TPersistentHelper.Create(this);
			FItemClass = ItemClass;
			FItems = new List<TCollectionItem>();
		}

		/// <summary>Frees the items, without Update calls for each.</summary>
		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				// Set to 1, so Clear's BeginUpdate raises it to 2 and its EndUpdate brings it back
				// to 1. Changed then sees a nonzero count, and the dying collection sends no
				// Update at all, though Notify still hears each item leave.
				FUpdateCount = 1;
				if (FItems != null)
				{
					Clear();
				}
				Disposed_ = true;
			}
		}

		internal void InsertItem(TCollectionItem Item)
		{
			FItems.Add(Item);
			Item.FCollection = this;
			// Example: A gets 0 and B gets 1; after A is deleted, a new item C gets 2, not 0.
			Item.FID = FNextID;
			FNextID++;
			// FCollection and FID are set before Notify and Changed, so handlers already see the
			// item as a member.
			Notify(Item, TCollectionNotification.cnAdded);
			Changed();
		}

		internal void RemoveItem(TCollectionItem Item)
		{
			Notify(Item, TCollectionNotification.cnExtracting);
			// Clear always removes the last item, and this path drops it without searching the
			// list.
			if (FItems.Count > 0 && object.ReferenceEquals(FItems[FItems.Count - 1], Item))
			{
				FItems.RemoveAt(FItems.Count - 1);
			}
			else
			{
				// List.Remove searches the list; an item not in it leaves the list unchanged.
				FItems.Remove(Item);
			}
			Item.FCollection = null;
			Changed();
		}

		protected internal void Changed()
		{
			if (FUpdateCount == 0)
			{
				Update(null);
			}
		}

		/// <summary>One item changed, or all of them when Item is null.</summary>
		protected internal virtual void Update(TCollectionItem Item)
		{
		}

		protected internal virtual void Notify(TCollectionItem Item, TCollectionNotification Action)
		{
		}

		protected internal TCollectionItem GetItem(int Index)
		{
			TCollectionItem Result = FItems[Index];
			return Result;
		}

		protected internal void SetItem(int Index, TCollectionItem Value)
		{
			// Copies Value into the item already at Index; the list keeps the same object.
			FItems[Index].Assign(Value);
		}

		/// <summary>The number of attributes a designer shows for each item.</summary>
		protected internal virtual int GetAttrCount()
		{
			int Result = 0;
			return Result;
		}

		protected internal virtual string GetAttr(int Index)
		{
			string Result = "";
			return Result;
		}

		/// <summary>Attribute Index of item ItemIndex: its display name for 0.</summary>
		protected internal virtual string GetItemAttr(int Index, int ItemIndex)
		{
			// Attributes other than 0 are empty unless a descendant overrides this.
			string Result = Index == 0 ? GetItem(ItemIndex).DisplayName : "";
			return Result;
		}

		public int Count
		{
			get
			{
				int Result = FItems.Count;
				return Result;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TCollectionItem this[int Index]
		{
			get
			{
				TCollectionItem Result = GetItem(Index);
				return Result;
			}
			set
			{
				SetItem(Index, value);
			}
		}

		public TCollectionItem.MetaClass ItemClass
		{
			get
			{
				TCollectionItem.MetaClass Result = FItemClass;
				return Result;
			}
		}

		public TCollectionItem Add()
		{
			// The item has joined the collection, with its ID and Notify call, by the time Create
			// returns.
			TCollectionItem Result = FItemClass.Create(this) as TCollectionItem;
			return Result;
		}

		/// <summary>A new item, moved to Index.</summary>
		public TCollectionItem Insert(int Index)
		{
			// Outside an update this gives two Updates: Update(null) from the append and one from
			// the move. Index equal to Count - 1 leaves the item where it is. An Index out of
			// range throws only after the item has been appended.
			TCollectionItem Result = Add();
			Result.Index = Index;
			return Result;
		}

		public void Delete(int Index)
		{
			// Notify gets cnDeleting while the item is still in the list; an Index out of range
			// throws here, before any call.
			Notify(FItems[Index], TCollectionNotification.cnDeleting);
			FItems[Index].Free();
		}

		/// <summary>Frees all items, last first, with one Update at the end.</summary>
		public void Clear()
		{
			if (FItems.Count > 0)
			{
				BeginUpdate();
				try
				{
					// The loop ends only because freeing an item takes it out of FItems.
					while (FItems.Count > 0)
					{
						FItems[FItems.Count - 1].Free();
					}
				}
				finally
				{
					EndUpdate();
				}
			}
		}

		public virtual void BeginUpdate()
		{
			FUpdateCount++;
		}

		public virtual void EndUpdate()
		{
			// Nested updates send one Update: with two BeginUpdate calls, only the second
			// EndUpdate, which brings the count to zero, calls Update(null).
			FUpdateCount--;
			Changed();
		}

		public TCollectionItem FindItemID(int ID)
		{
			// A linear search, in list order; null when no item has the ID.
			foreach (TCollectionItem Item in FItems)
			{
				if (Item.FID == ID)
				{
					return Item;
				}
			}
			return null;
		}

		public TCollectionEnumerator GetEnumerator()
		{
			TCollectionEnumerator Result = new TCollectionEnumerator(this);
			return Result;
		}

		public MarshalByRefObject Owner()
		{
			MarshalByRefObject Result = GetOwner();
			return Result;
		}

		/// <summary>A collection takes a collection's items: its own are freed and one is added and assigned for each.</summary>
		public virtual void Assign(MarshalByRefObject Source)
		{
			if (Source is TCollection LSource)
			{
				BeginUpdate();
				try
				{
					// Clear's own Begin and End pair nests inside this one, so it sends nothing.
					// Each Add below is also silent, and one Update(null) follows in the finally.
					Clear();
					for (int I = 0; I < LSource.Count; I++)
					{
						Add().Assign(LSource[I]);
					}
				}
				finally
				{
					EndUpdate();
				}
				return;
			}
			// A source that is not a collection goes to the shared persistent assign.
			TPersistentHelper.Assign(this, Source);
		}

		protected internal virtual void AssignTo(MarshalByRefObject Dest)
		{
			TPersistentHelper.AssignTo(this, Dest);
		}

		void IPersistStream.AssignTo(MarshalByRefObject Dest)
		{
			AssignTo(Dest);
		}

		protected internal virtual void DefineProperties(TFiler Filer)
		{
			TPersistentHelper.DefineProperties(this, Filer);
		}

		void IPersistStream.DefineProperties(TFiler Filer)
		{
			DefineProperties(Filer);
		}

		protected internal virtual MarshalByRefObject GetOwner()
		{
			return TPersistentHelper.GetOwner(this);
		}

		MarshalByRefObject IPersistStream.GetOwner()
		{
			return GetOwner();
		}

		public virtual string GetNamePath()
		{
			return TPersistentHelper.GetNamePath(this);
		}

		public virtual IDesignerNotify GetRootDesigner()
		{
			return TPersistentHelper.GetRootDesigner(this);
		}
	}

	/// <summary>A collection that has an owner, for the name path and the designer.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TOwnedCollection : TCollection
	{
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TCollection.MetaClass
		{
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TOwnedCollection).TypeHandle;
				FClassParent = TCollection.MetaClass.Instance;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TOwnedCollection).TypeHandle);
			}
		}

		internal MarshalByRefObject FOwner;

		static TOwnedCollection()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TOwnedCollection(MarshalByRefObject AOwner, [TAliasType(typeof(TCollectionItem.MetaClass))] TCollectionItem.MetaClass ItemClass) : base(ItemClass)
		{
			// Owner() and GetNamePath reach the owner through GetOwner.
			FOwner = AOwner;
		}

		protected internal override MarshalByRefObject GetOwner()
		{
			// Replaces the helper's owner lookup with the owner given to the constructor.
			MarshalByRefObject Result = FOwner;
			return Result;
		}
	}

	/// <summary>Walks a collection's items, reading Count on every step.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TCollectionEnumerator
	{
		internal int FIndex;
		internal TCollection FCollection;

		static TCollectionEnumerator()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TCollectionEnumerator(TCollection ACollection)
		{
			// Starts before the first item, so the first MoveNext moves to index 0.
			FIndex = -1;
			FCollection = ACollection;
		}

		public TCollectionItem GetCurrent()
		{
			TCollectionItem Result = FCollection[FIndex];
			return Result;
		}

		public bool MoveNext()
		{
			// Count is read on every call, so items added during the walk are visited. With two
			// items: -1 < 1 moves to 0, 0 < 1 moves to 1, and 1 < 1 ends the walk.
			bool Result = FIndex < FCollection.Count - 1;
			if (Result)
			{
				FIndex++;
			}
			return Result;
		}

		public TCollectionItem Current
		{
			get
			{
				TCollectionItem Result = GetCurrent();
				return Result;
			}
		}
	}
}
