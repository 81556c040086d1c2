/*
 * Keeps the library's per-component bookkeeping (owner, name, owned list, tag, state,
 * free-notification partners) in a TComponentSite that a ConditionalWeakTable ties to each
 * System.ComponentModel.Component, so any Component can take part without a field of its own.
 * Create makes the site, hooks the component's Disposed event to HandleDisposed and joins the
 * owner through InsertComponent. Calls that may be overridden go through Virtuals, which uses the
 * class helper registered as Serve to reach either the component itself or a TDefaultComponent
 * that runs these statics. Ownership is recorded on both sides: the owner's FComponents and the
 * child's FOwner are set together in InsertComponent and cleared together in Remove.
 * Free-notification lists are kept in pairs, each side listing the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// What a component is in the library, kept beside the System.ComponentModel.Component: its
	/// owner, name, owned components, tag, state and the components it tells of its removal. It is
	/// the component's site object too.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TComponentSite : ISite
	{
		/// <summary>
		/// The component this site describes; the Component property returns it.
		/// </summary>
		internal Component FComponent;
		internal Component FOwner;
		/// <summary>
		/// Starts empty, and GetName also returns "" for a component that has no site.
		/// </summary>
		internal string FName = "";
		/// <summary>
		/// Created on the first InsertComponent and set back to null by Remove when its last entry
		/// goes, so null means no owned components.
		/// </summary>
		internal List<Component> FComponents;
		/// <summary>
		/// The components told with opRemove when this one is disposed; FreeNotification fills it
		/// in pairs and RemoveFreeNotifications sets it to null.
		/// </summary>
		internal List<Component> FFreeNotifies;
		internal object FTag = 0;
		/// <summary>
		/// Packs the designer position: Left in the high 16 bits, Top in the low 16 bits (see
		/// DefineProperties).
		/// </summary>
		internal int FDesignInfo;
		internal TComponentState FComponentState;
		internal bool FSubComponent;
		/// <summary>
		/// Set by HandleDisposed so that its destruction steps run once per component.
		/// </summary>
		internal bool FDestroyed;

		static TComponentSite()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		/// <summary>
		/// Internal, so sites come into being only through TComponentHelper.Site.
		/// </summary>
		internal TComponentSite(Component AComponent)
		{
			FComponent = AComponent;
		}

		public IComponent Component
		{
			get
			{
				IComponent Result = FComponent;
				return Result;
			}
		}

		public IContainer Container
		{
			get
			{
				return null;
			}
		}

		public bool DesignMode
		{
			get
			{
				// True once SetDesigning has set csDesigning on this component.
				bool Result = (FComponentState & TComponentState.csDesigning) != 0;
				return Result;
			}
		}

		public string Name
		{
			get
			{
				string Result = FName;
				return Result;
			}
			set
			{
				// Unlike the getter, the setter goes through SetName, so identifier and duplicate
				// checks apply.
				TComponentHelper.SetName(FComponent, value);
			}
		}

		public object GetService(Type AServiceType)
		{
			// No services are offered; every type gets null.
			return null;
		}
	}

	/// <summary>Walks the components a component owns.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TComponentEnumerator
	{
		internal int FIndex;
		internal Component FComponent;

		static TComponentEnumerator()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TComponentEnumerator(Component AComponent)
		{
			// Starts before the first entry, so MoveNext must be called before Current; at -1 the
			// list indexer throws.
			FIndex = -1;
			FComponent = AComponent;
		}

		public Component GetCurrent()
		{
			Component Result = TComponentHelper.get_Components(FComponent, FIndex);
			return Result;
		}

		public bool MoveNext()
		{
			// The count is read on each call. With three owned components FIndex goes -1, 0, 1, 2,
			// and the next call finds 2 < 2 false and stops.
			bool Result = FIndex < TComponentHelper.get_ComponentCount(FComponent) - 1;
			if (Result)
			{
				FIndex++;
			}
			return Result;
		}

		public Component Current
		{
			get
			{
				Component Result = GetCurrent();
				return Result;
			}
		}
	}

	/// <summary>
	/// The component methods for any System.ComponentModel.Component. The virtual ones reach other
	/// components through IVclComponent, so their overrides run; a component that does not
	/// implement it gets these defaults.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public static class TComponentHelper
	{
		/// <summary>
		/// Weak keys: a site lives only as long as its component is reachable, and the component
		/// holds no reference to it.
		/// </summary>
		private static readonly ConditionalWeakTable<Component, TComponentSite> FSites = new ConditionalWeakTable<Component, TComponentSite>();

		static TComponentHelper()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
			// Registers Serve for TComponentHelper; Virtuals asks for it through ServedByHelper.
			Elrevia.Delphi.Units.System.RegisterClassHelper(typeof(TComponentHelper), Serve);
		}

		/// <summary>The component itself when it implements IVclComponent, else one that runs the defaults.</summary>
		private static object Serve(object AObject)
		{
			// An object that is neither an IVclComponent nor a Component is served as null.
			object Result = AObject is IVclComponent ? AObject : (AObject is Component ? new TDefaultComponent((Component)AObject) : null);
			return Result;
		}

		private static IVclComponent Virtuals(Component AComponent)
		{
			// Null when the served object is not an IVclComponent; callers use the result
			// directly, so their arguments must be components.
			IVclComponent Result = Elrevia.Delphi.Units.System.ServedByHelper(AComponent, typeof(TComponentHelper)) as IVclComponent;
			return Result;
		}

		private static TComponentSite Site(Component Self)
		{
			// Creates the site on first use; methods that change state use this one.
			TComponentSite Result = FSites.GetValue(Self, C => new TComponentSite(C));
			return Result;
		}

		private static TComponentSite FindSite(Component Self)
		{
			// Never creates a site: returns null for a null component or one not seen yet, and
			// most getters then return their defaults.
			TComponentSite Result = null;
			if (Self != null)
			{
				FSites.TryGetValue(Self, out Result);
			}
			return Result;
		}

		/// <summary>The constructor's part: joins the owner, and has the component's Dispose run its destruction.</summary>
		public static void Create(Component Self, Component AOwner)
		{
			// The site is made before anything else so the name, owner and state fields exist for
			// the steps that follow.
			Site(Self);
			Self.Disposed += (Sender, Args) => HandleDisposed(Self, Sender, Args);
			if (AOwner != null)
			{
				// If the owner's validation throws here, the component keeps its Disposed hook but
				// has no owner.
				InsertComponent(AOwner, Self);
			}
		}

		/// <summary>
		/// The destruction, when the component is disposed: it marks itself and its components as
		/// destroying, tells those that asked, frees the components it owns and leaves its owner.
		/// </summary>
		public static void HandleDisposed(Component Self, object Sender, EventArgs Args)
		{
			TComponentSite LSite = Site(Self);
			// Dispose may raise Disposed more than once; later calls return here.
			if (LSite.FDestroyed)
			{
				return;
			}
			LSite.FDestroyed = true;
			// Marks the whole owned tree csDestroying before any notification goes out, so
			// handlers can tell a component is going.
			Destroying(Self);
			RemoveFreeNotifications(Self);
			// Owned components are freed before this one leaves its owner, so the owner hears of
			// the removal last.
			DestroyComponents(Self);
			if (LSite.FOwner != null)
			{
				RemoveComponent(LSite.FOwner, Self);
			}
		}

		private static void RemoveFreeNotifications(Component Self)
		{
			TComponentSite LSite = Site(Self);
			while (LSite.FFreeNotifies != null && LSite.FFreeNotifies.Count > 0)
			{
				// Takes the last partner each time, because the partner's Notification may already
				// have removed entries from this list.
				Component LComponent = LSite.FFreeNotifies[LSite.FFreeNotifies.Count - 1];
				Virtuals(LComponent).Notification(Self, TOperation.opRemove);
				// A Notification that does not call its base leaves both entries behind.
				if (LSite.FFreeNotifies.Remove(LComponent))
				{
					// Drops the reverse entry as well, keeping the pair symmetric.
					FindSite(LComponent)?.FFreeNotifies?.Remove(Self);
				}
			}
			LSite.FFreeNotifies = null;
		}

		public static Component get_Owner(Component Self)
		{
			Component Result = FindSite(Self)?.FOwner;
			return Result;
		}

		public static MarshalByRefObject GetOwner(Component Self)
		{
			// Component derives from MarshalByRefObject, so the owner is returned as it is.
			MarshalByRefObject Result = get_Owner(Self);
			return Result;
		}

		public static string GetName(Component Self)
		{
			string Result = FindSite(Self)?.FName ?? "";
			return Result;
		}

		public static bool stored_Name(Component Self)
		{
			// The writer writes a component's name itself, not as a property.
			bool Result = false;
			return Result;
		}

		public static object GetTag(Component Self)
		{
			TComponentSite LSite = FindSite(Self);
			// A boxed 0 stands for a component with no site, matching the field's initial value.
			object Result = LSite != null ? LSite.FTag : 0;
			return Result;
		}

		public static void SetTag(Component Self, object Value)
		{
			Site(Self).FTag = Value;
		}

		public static TComponentState get_ComponentState(Component Self)
		{
			TComponentSite LSite = FindSite(Self);
			TComponentState Result = LSite != null ? LSite.FComponentState : 0;
			return Result;
		}

		public static int get_ComponentCount(Component Self)
		{
			List<Component> LComponents = FindSite(Self)?.FComponents;
			int Result = LComponents != null ? LComponents.Count : 0;
			return Result;
		}

		public static Component get_Components(Component Self, int Index)
		{
			List<Component> LComponents = FindSite(Self)?.FComponents;
			// A component that owns nothing has a null list, so any index is out of range; the
			// list indexer throws for a bad index otherwise.
			if (LComponents == null)
			{
				throw new ArgumentOutOfRangeException(nameof(Index));
			}
			Component Result = LComponents[Index];
			return Result;
		}

		/// <summary>The component's place among its owner's components; -1 with no owner.</summary>
		public static int get_ComponentIndex(Component Self)
		{
			Component LOwner = get_Owner(Self);
			// The owner's list is not null here, because it holds this component.
			int Result = LOwner != null ? Site(LOwner).FComponents.IndexOf(Self) : -1;
			return Result;
		}

		public static void set_ComponentIndex(Component Self, int Value)
		{
			Component LOwner = get_Owner(Self);
			if (LOwner != null)
			{
				List<Component> LComponents = Site(LOwner).FComponents;
				int I = LComponents.IndexOf(Self);
				if (I >= 0)
				{
					// Value is clamped into range: with four components, 9 becomes 3 and -2
					// becomes 0; RemoveAt then Insert moves the component there.
					int Count = LComponents.Count;
					if (Value < 0)
					{
						Value = 0;
					}
					if (Value >= Count)
					{
						Value = Count - 1;
					}
					if (Value != I)
					{
						LComponents.RemoveAt(I);
						LComponents.Insert(Value, Self);
					}
				}
			}
		}

		public static int get_DesignInfo(Component Self)
		{
			TComponentSite LSite = FindSite(Self);
			int Result = LSite != null ? LSite.FDesignInfo : 0;
			return Result;
		}

		public static void set_DesignInfo(Component Self, int Value)
		{
			Site(Self).FDesignInfo = Value;
		}

		public static TComponentSite GetSiteObject(Component Self)
		{
			TComponentSite Result = Site(Self);
			return Result;
		}

		public static void InsertComponent(Component Self, Component AComponent)
		{
			// The child first checks, through the owner's ValidateInsert, that it may go into this
			// owner.
			Virtuals(AComponent).ValidateContainer(Self);
			// The current name is passed as "", so an unnamed component matches the new name ""
			// under CompareText and skips the duplicate check; a named one is refused if the owner
			// already has that name.
			Virtuals(Self).ValidateRename(AComponent, "", GetName(AComponent));
			TComponentSite LSite = Site(Self);
			if (LSite.FComponents == null)
			{
				LSite.FComponents = new List<Component>();
			}
			LSite.FComponents.Add(AComponent);
			Site(AComponent).FOwner = Self;
			// A child joining an owner at design time becomes designing too, together with
			// everything it owns.
			if ((LSite.FComponentState & TComponentState.csDesigning) != 0)
			{
				SetDesigning(AComponent, true);
			}
			// The owner's Notification also passes opInsert on to each owned component, the new
			// one included.
			Virtuals(Self).Notification(AComponent, TOperation.opInsert);
		}

		public static void RemoveComponent(Component Self, Component AComponent)
		{
			Virtuals(Self).ValidateRename(AComponent, GetName(AComponent), "");
			// Notification runs while AComponent is still listed, so handlers still see it as
			// owned.
			Virtuals(Self).Notification(AComponent, TOperation.opRemove);
			Remove(Self, AComponent);
		}

		private static void Remove(Component Self, Component AComponent)
		{
			TComponentSite LSite = Site(Self);
			// The child's owner is cleared first, whether or not the owner's list holds it.
			Site(AComponent).FOwner = null;
			if (LSite.FComponents != null)
			{
				LSite.FComponents.Remove(AComponent);
				if (LSite.FComponents.Count == 0)
				{
					LSite.FComponents = null;
				}
			}
		}

		/// <summary>Frees the owned components, last first; each leaves the list before it is freed.</summary>
		public static void DestroyComponents(Component Self)
		{
			TComponentSite LSite = Site(Self);
			while (LSite.FComponents != null && LSite.FComponents.Count > 0)
			{
				// Remove runs before Free and clears Instance's owner, so if freeing Instance runs
				// its HandleDisposed, that finds no owner to leave.
				Component Instance = LSite.FComponents[LSite.FComponents.Count - 1];
				Remove(Self, Instance);
				Instance.Free();
			}
		}

		public static void Destroying(Component Self)
		{
			TComponentSite LSite = Site(Self);
			// A component already marked is skipped; ToArray copies the list so changes during the
			// walk do not break the loop.
			if ((LSite.FComponentState & TComponentState.csDestroying) == 0)
			{
				LSite.FComponentState |= TComponentState.csDestroying;
				if (LSite.FComponents != null)
				{
					foreach (Component LComponent in LSite.FComponents.ToArray())
					{
						Destroying(LComponent);
					}
				}
			}
		}

		/// <summary>The owned component of that name (any case), or null; an empty name finds none.</summary>
		public static Component FindComponent(Component Self, string AName)
		{
			List<Component> LComponents = FindSite(Self)?.FComponents;
			if (!string.IsNullOrEmpty(AName) && LComponents != null)
			{
				foreach (Component LComponent in LComponents)
				{
					// CompareText ignores case; the first match in list order wins.
					if (SysUtils.CompareText(GetName(LComponent), AName) == 0)
					{
						return LComponent;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// AComponent is told (opRemove) when this component goes, and this one when AComponent
		/// goes. Components of one owner need not ask: the owner tells all it owns.
		/// </summary>
		public static void FreeNotification(Component Self, Component AComponent)
		{
			Component LOwner = get_Owner(Self);
			TComponentSite LSite = Site(Self);
			// Only components of different owners, or with no owner here, are paired, because an
			// owner already notifies all it owns.
			if (LOwner == null || !object.Equals(get_Owner(AComponent), LOwner))
			{
				if (LSite.FFreeNotifies == null)
				{
					LSite.FFreeNotifies = new List<Component>();
				}
				// The duplicate check ends the mutual recursion: A.FreeNotification(B) adds B to
				// A, calls B.FreeNotification(A), which adds A to B and calls back, finds B listed
				// and stops.
				if (LSite.FFreeNotifies.IndexOf(AComponent) < 0)
				{
					LSite.FFreeNotifies.Add(AComponent);
					FreeNotification(AComponent, Self);
				}
			}
			// The flag is set even when no pair was added.
			LSite.FComponentState |= TComponentState.csFreeNotification;
		}

		public static void RemoveFreeNotification(Component Self, Component AComponent)
		{
			// Removes both sides of the pair; a missing site, list or entry is passed over.
			FindSite(Self)?.FFreeNotifies?.Remove(AComponent);
			FindSite(AComponent)?.FFreeNotifies?.Remove(Self);
		}

		/// <summary>
		/// Passes the news on to the owned components; a component that goes (opRemove) is also
		/// dropped from those this one tells.
		/// </summary>
		public static void Notification(Component Self, Component AComponent, TOperation Operation)
		{
			if (Operation == TOperation.opRemove && AComponent != null)
			{
				RemoveFreeNotification(Self, AComponent);
			}
			TComponentSite LSite = FindSite(Self);
			if (LSite != null && LSite.FComponents != null)
			{
				// Walks from the last owned component back, because a handler may remove
				// components; after each call the index is pulled back into range, and the loop
				// stops if the list has become null.
				int I = LSite.FComponents.Count - 1;
				while (I >= 0)
				{
					Virtuals(LSite.FComponents[I]).Notification(AComponent, Operation);
					I--;
					if (LSite.FComponents == null)
					{
						break;
					}
					if (I >= LSite.FComponents.Count)
					{
						I = LSite.FComponents.Count - 1;
					}
				}
			}
		}

		public static void SetName(Component Self, string NewName)
		{
			// A null name is handled as "", which clears the name.
			NewName = NewName ?? "";
			string LName = GetName(Self);
			if (LName != NewName)
			{
				// The empty name is always accepted; any other must pass IsValidIdent.
				if (NewName != "" && !IsValidIdent(NewName))
				{
					throw new EComponentError(SysUtils.Format(Elrevia.Vcl.Units.Classes.SInvalidName, new object[] { NewName }));
				}
				Component LOwner = get_Owner(Self);
				if (LOwner != null)
				{
					// The owner checks the new name against its other components.
					Virtuals(LOwner).ValidateRename(Self, LName, NewName);
				}
				else
				{
					// With no owner, AComponent is null, so the duplicate check in ValidateRename
					// does not apply.
					Virtuals(Self).ValidateRename(null, LName, NewName);
				}
				ChangeName(Self, NewName);
			}
		}

		private static bool IsValidIdent(string Ident)
		{
			// The first character must be a letter or '_', the rest letters, digits or '_': "_a1"
			// passes, "1st" and "a-b" fail. char.IsLetter accepts any Unicode letter.
			bool Result = Ident.Length > 0 && (char.IsLetter(Ident[0]) || Ident[0] == '_');
			for (int I = 1; Result && I < Ident.Length; I++)
			{
				Result = char.IsLetterOrDigit(Ident[I]) || Ident[I] == '_';
			}
			return Result;
		}

		public static void ChangeName(Component Self, string NewName)
		{
			// Sets the name without any check; SetName and the loader go through here.
			Site(Self).FName = NewName ?? "";
		}

		public static void ChangeComponentName(Component Instance, string NewName)
		{
			ChangeName(Instance, NewName);
		}

		/// <summary>A name its owner already holds (other than for AComponent itself) is refused.</summary>
		public static void ValidateRename(Component Self, Component AComponent, string CurName, string NewName)
		{
			// A case-only rename such as "Button1" to "button1" compares equal and passes; the
			// duplicate check applies only when AComponent is owned by Self.
			if (AComponent != null && SysUtils.CompareText(CurName, NewName) != 0 && object.Equals(get_Owner(AComponent), Self) && FindComponent(Self, NewName) != null)
			{
				throw new EComponentError(SysUtils.Format(Elrevia.Vcl.Units.Classes.SDuplicateName, new object[] { NewName }));
			}
			Component LOwner = get_Owner(Self);
			// At design time the rename is also checked by this component's own owner, up the
			// ownership chain.
			if ((get_ComponentState(Self) & TComponentState.csDesigning) != 0 && LOwner != null)
			{
				Virtuals(LOwner).ValidateRename(AComponent, CurName, NewName);
			}
		}

		public static void ValidateContainer(Component Self, Component AComponent)
		{
			// The default ValidateInsert accepts every component.
			Virtuals(AComponent).ValidateInsert(Self);
		}

		public static void ValidateInsert(Component Self, Component AComponent)
		{
		}

		public static void Loaded(Component Self)
		{
			// Clears only csLoading; other flags stay.
			Site(Self).FComponentState &= ~TComponentState.csLoading;
		}

		public static void ReadState(Component Self, TReader Reader)
		{
			Reader.ReadData(Self);
		}

		public static void WriteState(Component Self, TWriter Writer)
		{
			Writer.WriteData(Self);
		}

		private static void SetState(Component Self, TComponentState AState, bool Value)
		{
			TComponentSite LSite = Site(Self);
			if (Value)
			{
				LSite.FComponentState |= AState;
			}
			else
			{
				LSite.FComponentState &= ~AState;
			}
		}

		/// <summary>SetState on the component and, with Owned, on every component it owns, down the tree.</summary>
		private static void SetStateWithOwned(Component Self, TComponentState AState, bool Value, bool Owned)
		{
			SetState(Self, AState, Value);
			// Reads the list after SetState, which created the site if needed; ToArray below
			// copies it before recursing.
			List<Component> LComponents = Site(Self).FComponents;
			if (Owned && LComponents != null)
			{
				foreach (Component LComponent in LComponents.ToArray())
				{
					SetStateWithOwned(LComponent, AState, Value, true);
				}
			}
		}

		public static void SetDesigning(Component Self, bool Value, bool SetChildren = true)
		{
			// SetChildren false changes only this component.
			SetStateWithOwned(Self, TComponentState.csDesigning, Value, SetChildren);
		}

		public static void SetAncestor(Component Self, bool Value)
		{
			SetStateWithOwned(Self, TComponentState.csAncestor, Value, true);
		}

		public static void SetInline(Component Self, bool Value)
		{
			// Inline and DesignInstance apply to this component alone, not to those it owns.
			SetState(Self, TComponentState.csInline, Value);
		}

		public static void SetDesignInstance(Component Self, bool Value)
		{
			SetState(Self, TComponentState.csDesignInstance, Value);
		}

		public static void SetSubComponent(Component Self, bool IsSubComponent)
		{
			// Only stored here; nothing in this helper reads it.
			Site(Self).FSubComponent = IsSubComponent;
		}

		public static void Updating(Component Self)
		{
			SetState(Self, TComponentState.csUpdating, true);
		}

		public static void Updated(Component Self)
		{
			SetState(Self, TComponentState.csUpdating, false);
		}

		public static void SetChildOrder(Component Self, Component Child, int Order)
		{
		}

		public static void GetChildren(Component Self, TGetChildProc Proc, Component Root)
		{
		}

		public static Component GetChildOwner(Component Self)
		{
			return null;
		}

		public static Component GetChildParent(Component Self)
		{
			// By default children are parented to the component itself.
			Component Result = Self;
			return Result;
		}

		public static Component GetParentComponent(Component Self)
		{
			return null;
		}

		public static void SetParentComponent(Component Self, Component Value)
		{
		}

		public static bool HasParent(Component Self)
		{
			return false;
		}

		/// <summary>Has Instance take Parent as its parent, through its own SetParentComponent.</summary>
		public static void SetComponentParent(Component Instance, Component Parent)
		{
			// Looks up a public instance SetParentComponent(Component) on the runtime type; when
			// there is none, nothing happens.
			MethodInfo Method = Instance.GetType().GetMethod("SetParentComponent", BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(Component) }, null);
			if (Method != null)
			{
				try
				{
					Method.Invoke(Instance, new object[] { Parent });
				}
				catch (TargetInvocationException E) when (E.InnerException != null)
				{
					// Rethrows the handler's own exception with its original stack trace instead
					// of the reflection wrapper.
					global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
				}
			}
		}

		public static string GetNamePath(Component Self)
		{
			// Just the component's name, with no owner path in front.
			string Result = GetName(Self);
			return Result;
		}

		public static TComponentEnumerator GetEnumerator(Component Self)
		{
			TComponentEnumerator Result = new TComponentEnumerator(Self);
			return Result;
		}

		public static bool IsImplementorOf(Component Self, object I)
		{
			// Only reference identity counts; an object that is not the component itself gives
			// false.
			bool Result = I != null && object.ReferenceEquals(I, Self);
			return Result;
		}

		/// <summary>A component behind the interface reference is watched (opInsert) or no longer (opRemove).</summary>
		public static bool ReferenceInterface(Component Self, object I, TOperation Operation)
		{
			// Anything that is not a Component returns false and nothing is registered or removed.
			Component LComponent = I as Component;
			bool Result = LComponent != null;
			if (Result)
			{
				if (Operation == TOperation.opInsert)
				{
					// FreeNotification pairs both components, so the argument order here does not
					// change who is told.
					FreeNotification(LComponent, Self);
				}
				else
				{
					RemoveFreeNotification(LComponent, Self);
				}
			}
			return Result;
		}

		public static bool ExecuteAction(Component Self, TBasicAction Action)
		{
			bool Result = false;
			// The action decides whether it handles this target; false means nothing ran.
			if (Action.HandlesTarget(Self))
			{
				Action.ExecuteTarget(Self);
				Result = true;
			}
			return Result;
		}

		public static bool UpdateAction(Component Self, TBasicAction Action)
		{
			bool Result = false;
			if (Action.HandlesTarget(Self))
			{
				Action.UpdateTarget(Self);
				Result = true;
			}
			return Result;
		}

		/// <summary>No class is registered with the system here.</summary>
		public static void UpdateRegistry(TMetaClass Self, bool Register, string ClassID, string ProgID)
		{
		}

		public static void PaletteCreated(Component Self)
		{
		}

		/// <summary>A component that is not a control keeps its designer position in DesignInfo: Left high, Top low.</summary>
		public static void DefineProperties(Component Self, TFiler Filer)
		{
			// The values are written only when they differ from the ancestor's, or from 0 when the
			// ancestor is not a component.
			int Info = Filer.Ancestor is Component ? get_DesignInfo((Component)Filer.Ancestor) : 0;
			int LDesignInfo = get_DesignInfo(Self);
			Filer.DefineProperty("Left",
				Reader => set_DesignInfo(Self, (get_DesignInfo(Self) & 0xFFFF) | (Reader.ReadInteger() << 16)),
				Writer => Writer.WriteInteger((short)(get_DesignInfo(Self) >> 16)),
				(LDesignInfo >> 16) != (Info >> 16));
			Filer.DefineProperty("Top",
				Reader => set_DesignInfo(Self, (get_DesignInfo(Self) & -65536) | (Reader.ReadInteger() & 0xFFFF)),
				Writer => Writer.WriteInteger((short)(get_DesignInfo(Self) & 0xFFFF)),
				(LDesignInfo & 0xFFFF) != (Info & 0xFFFF));
		}

		/// <summary>A component that does not implement IVclComponent, served with the defaults.</summary>
		private sealed class TDefaultComponent : IVclComponent
		{
			/// <summary>
			/// Serve makes a new wrapper on each call; every member forwards to the
			/// TComponentHelper static of the same name with FSelf.
			/// </summary>
			private readonly Component FSelf;

			public TDefaultComponent(Component ASelf)
			{
				FSelf = ASelf;
			}

			public void SetName(string NewName)
			{
				TComponentHelper.SetName(FSelf, NewName);
			}

			public void GetChildren(TGetChildProc Proc, Component Root)
			{
				TComponentHelper.GetChildren(FSelf, Proc, Root);
			}

			public Component GetChildOwner()
			{
				return TComponentHelper.GetChildOwner(FSelf);
			}

			public Component GetChildParent()
			{
				return TComponentHelper.GetChildParent(FSelf);
			}

			public void Loaded()
			{
				TComponentHelper.Loaded(FSelf);
			}

			public void Notification(Component AComponent, TOperation Operation)
			{
				TComponentHelper.Notification(FSelf, AComponent, Operation);
			}

			public void PaletteCreated()
			{
				TComponentHelper.PaletteCreated(FSelf);
			}

			public void ReadState(TReader Reader)
			{
				TComponentHelper.ReadState(FSelf, Reader);
			}

			public void SetChildOrder(Component Child, int Order)
			{
				TComponentHelper.SetChildOrder(FSelf, Child, Order);
			}

			public void Updating()
			{
				TComponentHelper.Updating(FSelf);
			}

			public void Updated()
			{
				TComponentHelper.Updated(FSelf);
			}

			public void ValidateRename(Component AComponent, string CurName, string NewName)
			{
				TComponentHelper.ValidateRename(FSelf, AComponent, CurName, NewName);
			}

			public void ValidateContainer(Component AComponent)
			{
				TComponentHelper.ValidateContainer(FSelf, AComponent);
			}

			public void ValidateInsert(Component AComponent)
			{
				TComponentHelper.ValidateInsert(FSelf, AComponent);
			}

			public void WriteState(TWriter Writer)
			{
				TComponentHelper.WriteState(FSelf, Writer);
			}

			public bool HasParent()
			{
				return TComponentHelper.HasParent(FSelf);
			}
		}
	}
}
