/*
 * An action is a component whose Execute and Update run its OnExecute and OnUpdate handlers. It
 * keeps every TBasicActionLink registered with it in FClients. A link joins through SetAction or
 * RegisterChanges, which points the link's FAction back at the action. It leaves through
 * UnRegisterChanges, which clears FAction again. Setting OnExecute is pushed to each registered
 * link before OnChange fires, and disposing the action detaches every link first. A link runs its
 * action with ActionComponent set only for the length of the call. Most of the long tail of
 * members forwards to TComponentHelper, TPersistentHelper or TObjectHelper.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>
	/// An action: a component that runs its OnExecute for a target that handles it, and tells its
	/// links (the clients that show it) of its changes.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TBasicAction : Component, IDisposable, IVclComponent, IPersistStream
	{
		/// <summary>
		/// Set by TBasicActionLink.Execute just before the action runs. It is reset to null in that
		/// method's finally block while the link still has an action.
		/// </summary>
		internal Component FActionComponent;
		internal TNotifyEvent FOnChange;
		internal TNotifyEvent FOnExecute;
		internal TNotifyEvent FOnUpdate;
		/// <summary>
		/// Holds TBasicActionLink entries; while an entry is listed, its FAction is this action.
		/// RegisterChanges does not check for duplicates, so a link registered twice appears twice,
		/// and each UnRegisterChanges call removes only one entry.
		/// </summary>
		protected internal TList FClients;
		/// <summary>
		/// Set only after base.Dispose has run, so a second call to Dispose does nothing.
		/// </summary>
		protected internal bool Disposed_;

		/// <summary>
		/// Runs the Classes unit's class constructor before the first TBasicAction is used.
		/// </summary>
		static TBasicAction()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		/// <summary>
		/// FClients must exist before any link calls RegisterChanges. Without it, the first
		/// registration would dereference null.
		/// </summary>
		public TBasicAction(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			FClients = new TList();
		}

		/// <summary>The links drop the action before it goes.</summary>
		public virtual void Dispose()
		{
			// Always takes the last entry. UnRegisterChanges finds it by reference and deletes it,
			// so the count drops by one each pass and the loop ends on an empty list. Every link's
			// FAction is null before the component itself is disposed.
			if (!Disposed_)
			{
				while (FClients.Count > 0)
				{
					UnRegisterChanges((TBasicActionLink)FClients[FClients.Count - 1]);
				}
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>Runs OnChange.</summary>
		protected internal virtual void Change()
		{
			if (FOnChange != null)
			{
				FOnChange(this);
			}
		}

		/// <summary>
		/// Links hear of the new handler first, then the field is stored and Change fires. So
		/// OnChange handlers already see the new OnExecute. The base link's SetOnExecute is empty;
		/// only link subclasses react.
		/// </summary>
		protected internal virtual void SetOnExecute(TNotifyEvent Value)
		{
			for (int I = 0; I < FClients.Count; I++)
			{
				((TBasicActionLink)FClients[I]).SetOnExecute(Value);
			}
			FOnExecute = Value;
			Change();
		}

		/// <summary>
		/// The base action handles no target, and UpdateTarget and ExecuteTarget do nothing;
		/// subclasses supply the target behaviour.
		/// </summary>
		public virtual bool HandlesTarget(object Target)
		{
			return false;
		}

		public virtual void UpdateTarget(object Target)
		{
		}

		public virtual void ExecuteTarget(object Target)
		{
		}

		/// <summary>Runs OnExecute, when there is one; whether there was.</summary>
		public virtual bool Execute()
		{
			// With no handler, it returns false and runs nothing, so a caller can tell an
			// unhandled action from a handled one.
			bool Result = FOnExecute != null;
			if (Result)
			{
				FOnExecute(this);
			}
			return Result;
		}

		/// <summary>Runs OnUpdate, when there is one; whether there was.</summary>
		public virtual bool Update()
		{
			// Same pattern as Execute: false means there was no OnUpdate handler to run.
			bool Result = FOnUpdate != null;
			if (Result)
			{
				FOnUpdate(this);
			}
			return Result;
		}

		/// <summary>
		/// FAction is set before the link is added, so the link already points at this action once
		/// it is listed.
		/// </summary>
		public void RegisterChanges(TBasicActionLink Value)
		{
			Value.FAction = this;
			FClients.Add(Value);
		}

		/// <summary>
		/// Compares by reference and removes only the first match, then stops. A link that is not
		/// listed is left untouched, including its FAction.
		/// </summary>
		public void UnRegisterChanges(TBasicActionLink Value)
		{
			for (int I = 0; I < FClients.Count; I++)
			{
				if (object.ReferenceEquals(FClients[I], Value))
				{
					Value.FAction = null;
					FClients.Delete(I);
					break;
				}
			}
		}

		/// <summary>The component that runs the action now (the control clicked, for one).</summary>
		public Component ActionComponent
		{
			get
			{
				Component Result = FActionComponent;
				return Result;
			}
			set
			{
				FActionComponent = value;
			}
		}

		/// <summary>
		/// The OnChange and OnUpdate accessors read and write the fields directly and do not fire
		/// Change. Only set_OnExecute goes through SetOnExecute, which also updates the links.
		/// </summary>
		public TNotifyEvent get_OnChange()
		{
			return FOnChange;
		}

		public void set_OnChange(TNotifyEvent Value)
		{
			FOnChange = Value;
		}

		public TNotifyEvent get_OnExecute()
		{
			return FOnExecute;
		}

		public void set_OnExecute(TNotifyEvent Value)
		{
			SetOnExecute(Value);
		}

		public TNotifyEvent get_OnUpdate()
		{
			return FOnUpdate;
		}

		public void set_OnUpdate(TNotifyEvent Value)
		{
			FOnUpdate = Value;
		}

		/// <summary>
		/// The name, tag and streaming members below keep their state in TComponentHelper rather
		/// than in fields of this class.
		/// </summary>
		[return: TComponentName]
		protected internal string GetName()
		{
			return TComponentHelper.GetName(this);
		}

		public string Name
		{
			[return: TComponentName]
			get
			{
				return this.GetName();
			}
			[param: TComponentName]
			set
			{
				this.SetName(value);
			}
		}

		protected internal virtual void SetName([In, TComponentName] string NewName)
		{
			TComponentHelper.SetName(this, NewName);
		}

		/// <summary>
		/// Interface callers reach the protected virtual method, so a subclass override also runs
		/// when this is called through IVclComponent.
		/// </summary>
		void IVclComponent.SetName(string NewName)
		{
			this.SetName(NewName);
		}

		public bool stored_Name()
		{
			return TComponentHelper.stored_Name(this);
		}

		[return: Variant]
		protected internal object GetTag()
		{
			return TComponentHelper.GetTag(this);
		}

		[Variant, Browsable(true)]
		public object Tag
		{
			[return: Variant]
			get
			{
				return this.GetTag();
			}
			[param: Variant]
			set
			{
				this.SetTag(value);
			}
		}

		/// <summary>
		/// The tag value is held by TComponentHelper; the Variant attribute marks it as
		/// variant-typed.
		/// </summary>
		protected internal void SetTag([Variant] object Value)
		{
			TComponentHelper.SetTag(this, Value);
		}

		protected internal void ChangeName([In, TComponentName] string NewName)
		{
			TComponentHelper.ChangeName(this, NewName);
		}

		protected internal virtual void DefineProperties(TFiler Filer)
		{
			TComponentHelper.DefineProperties(this, Filer);
		}

		void IPersistStream.DefineProperties(TFiler Filer)
		{
			this.DefineProperties(Filer);
		}

		protected internal virtual void GetChildren(TGetChildProc Proc, Component Root)
		{
			TComponentHelper.GetChildren(this, Proc, Root);
		}

		void IVclComponent.GetChildren(TGetChildProc Proc, Component Root)
		{
			this.GetChildren(Proc, Root);
		}

		protected internal virtual Component GetChildOwner()
		{
			return TComponentHelper.GetChildOwner(this);
		}

		Component IVclComponent.GetChildOwner()
		{
			return this.GetChildOwner();
		}

		protected internal virtual Component GetChildParent()
		{
			return TComponentHelper.GetChildParent(this);
		}

		Component IVclComponent.GetChildParent()
		{
			return this.GetChildParent();
		}

		protected internal virtual MarshalByRefObject GetOwner()
		{
			return TComponentHelper.GetOwner(this);
		}

		MarshalByRefObject IPersistStream.GetOwner()
		{
			return this.GetOwner();
		}

		protected internal TComponentSite GetSiteObject()
		{
			return TComponentHelper.GetSiteObject(this);
		}

		protected internal void HandleDisposed(object Sender, EventArgs Args)
		{
			TComponentHelper.HandleDisposed(this, Sender, Args);
		}

		protected internal virtual void Loaded()
		{
			TComponentHelper.Loaded(this);
		}

		void IVclComponent.Loaded()
		{
			this.Loaded();
		}

		protected internal virtual void Notification(Component AComponent, TOperation Operation)
		{
			TComponentHelper.Notification(this, AComponent, Operation);
		}

		void IVclComponent.Notification(Component AComponent, TOperation Operation)
		{
			this.Notification(AComponent, Operation);
		}

		protected internal virtual void PaletteCreated()
		{
			TComponentHelper.PaletteCreated(this);
		}

		void IVclComponent.PaletteCreated()
		{
			this.PaletteCreated();
		}

		protected internal virtual void ReadState(TReader Reader)
		{
			TComponentHelper.ReadState(this, Reader);
		}

		void IVclComponent.ReadState(TReader Reader)
		{
			this.ReadState(Reader);
		}

		protected internal void SetAncestor(bool Value)
		{
			TComponentHelper.SetAncestor(this, Value);
		}

		protected internal void SetDesigning(bool Value, bool SetChildren = true)
		{
			TComponentHelper.SetDesigning(this, Value, SetChildren);
		}

		protected internal void SetInline(bool Value)
		{
			TComponentHelper.SetInline(this, Value);
		}

		protected internal void SetDesignInstance(bool Value)
		{
			TComponentHelper.SetDesignInstance(this, Value);
		}

		protected internal virtual void SetChildOrder(Component Child, int Order)
		{
			TComponentHelper.SetChildOrder(this, Child, Order);
		}

		void IVclComponent.SetChildOrder(Component Child, int Order)
		{
			this.SetChildOrder(Child, Order);
		}

		protected internal virtual void Updating()
		{
			TComponentHelper.Updating(this);
		}

		void IVclComponent.Updating()
		{
			this.Updating();
		}

		protected internal virtual void Updated()
		{
			TComponentHelper.Updated(this);
		}

		void IVclComponent.Updated()
		{
			this.Updated();
		}

		protected internal virtual void ValidateRename(Component AComponent, [In] string CurName, [In] string NewName)
		{
			TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
		}

		void IVclComponent.ValidateRename(Component AComponent, string CurName, string NewName)
		{
			this.ValidateRename(AComponent, CurName, NewName);
		}

		protected internal virtual void ValidateContainer(Component AComponent)
		{
			TComponentHelper.ValidateContainer(this, AComponent);
		}

		void IVclComponent.ValidateContainer(Component AComponent)
		{
			this.ValidateContainer(AComponent);
		}

		protected internal virtual void ValidateInsert(Component AComponent)
		{
			TComponentHelper.ValidateInsert(this, AComponent);
		}

		void IVclComponent.ValidateInsert(Component AComponent)
		{
			this.ValidateInsert(AComponent);
		}

		protected internal virtual void WriteState(TWriter Writer)
		{
			TComponentHelper.WriteState(this, Writer);
		}

		void IVclComponent.WriteState(TWriter Writer)
		{
			this.WriteState(Writer);
		}

		/// <summary>
		/// These public component operations forward unchanged to TComponentHelper, with this
		/// action as the instance.
		/// </summary>
		public void DestroyComponents()
		{
			TComponentHelper.DestroyComponents(this);
		}

		public void Destroying()
		{
			TComponentHelper.Destroying(this);
		}

		public virtual bool ExecuteAction(TBasicAction Action)
		{
			return TComponentHelper.ExecuteAction(this, Action);
		}

		public Component FindComponent([In] string AName)
		{
			return TComponentHelper.FindComponent(this, AName);
		}

		public void FreeNotification(Component AComponent)
		{
			TComponentHelper.FreeNotification(this, AComponent);
		}

		public void RemoveFreeNotification(Component AComponent)
		{
			TComponentHelper.RemoveFreeNotification(this, AComponent);
		}

		public TComponentEnumerator GetEnumerator()
		{
			return TComponentHelper.GetEnumerator(this);
		}

		public virtual Component GetParentComponent()
		{
			return TComponentHelper.GetParentComponent(this);
		}

		public virtual string GetNamePath()
		{
			return TComponentHelper.GetNamePath(this);
		}

		public virtual bool HasParent()
		{
			return TComponentHelper.HasParent(this);
		}

		public void InsertComponent(Component AComponent)
		{
			TComponentHelper.InsertComponent(this, AComponent);
		}

		public void RemoveComponent(Component AComponent)
		{
			TComponentHelper.RemoveComponent(this, AComponent);
		}

		public virtual void SetParentComponent(Component Value)
		{
			TComponentHelper.SetParentComponent(this, Value);
		}

		public void SetSubComponent(bool IsSubComponent)
		{
			TComponentHelper.SetSubComponent(this, IsSubComponent);
		}

		public virtual bool UpdateAction(TBasicAction Action)
		{
			return TComponentHelper.UpdateAction(this, Action);
		}

		public bool IsImplementorOf([In, IInterface] object I)
		{
			return TComponentHelper.IsImplementorOf(this, I);
		}

		public bool ReferenceInterface([In, IInterface] object I, TOperation Operation)
		{
			return TComponentHelper.ReferenceInterface(this, I, Operation);
		}

		public static void ChangeComponentName(Component Instance, [In] string NewName)
		{
			TComponentHelper.ChangeComponentName(Instance, NewName);
		}

		public static void SetComponentParent(Component Instance, Component Parent)
		{
			TComponentHelper.SetComponentParent(Instance, Parent);
		}

		/// <summary>
		/// Assign and AssignTo copy through TPersistentHelper; a subclass can override either
		/// virtual method to copy its own properties.
		/// </summary>
		protected internal virtual void AssignTo(MarshalByRefObject Dest)
		{
			TPersistentHelper.AssignTo(this, Dest);
		}

		void IPersistStream.AssignTo(MarshalByRefObject Dest)
		{
			this.AssignTo(Dest);
		}

		public virtual void Assign(MarshalByRefObject Source)
		{
			TPersistentHelper.Assign(this, Source);
		}

		public virtual IDesignerNotify GetRootDesigner()
		{
			return TPersistentHelper.GetRootDesigner(this);
		}

		/// <summary>
		/// Release and class queries go through TObjectHelper.
		/// </summary>
		public void Free()
		{
			TObjectHelper.Free(this);
		}

		[return: TAliasType(typeof(TMetaClass))]
		public TMetaClass ClassType()
		{
			return TObjectHelper.ClassType(this);
		}

		/// <summary>
		/// Class methods take the class reference as Self instead of an instance.
		/// </summary>
		[TMethodAttribute(4u)]
		public static string ClassName(TBasicAction.MetaClass Self)
		{
			return TObjectHelper.ClassName(Self);
		}

		[TMethodAttribute(4u)]
		public static bool ClassNameIs(TBasicAction.MetaClass Self, [In] string Name)
		{
			return TObjectHelper.ClassNameIs(Self, Name);
		}

		[TMethodAttribute(4u)]
		[return: TAliasType(typeof(TMetaClass))]
		public static TMetaClass ClassParent(TBasicAction.MetaClass Self)
		{
			return TObjectHelper.ClassParent(Self);
		}

		[TMethodAttribute(4u)]
		public static Type ClassInfo(TBasicAction.MetaClass Self)
		{
			return TObjectHelper.ClassInfo(Self);
		}

		[TMethodAttribute(4u)]
		public static bool InheritsFrom(TBasicAction.MetaClass Self, TMetaClass AClass)
		{
			return TObjectHelper.InheritsFrom(Self, AClass);
		}

		[TMethodAttribute(4u)]
		public static MemberInfo MethodAddress(TBasicAction.MetaClass Self, [In] string AName)
		{
			return TObjectHelper.MethodAddress(Self, AName);
		}

		[TMethodAttribute(4u)]
		public static string MethodName(TBasicAction.MetaClass Self, MemberInfo ACode)
		{
			return TObjectHelper.MethodName(Self, ACode);
		}

		public object FieldAddress([In] string AName)
		{
			return TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref object Message)
		{
			TObjectHelper.Dispatch(this, ref Message);
		}

		/// <summary>
		/// The class reference for TBasicAction. Its static constructor fills Instance and then
		/// forces TBasicAction's own class constructor. Create makes a TBasicAction with the given
		/// owner and is virtual, so a derived reference can build its own type.
		/// </summary>
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			public static TBasicAction.MetaClass Instance;

			static MetaClass()
			{
				TBasicAction.MetaClass.Instance = new TBasicAction.MetaClass();
				RuntimeHelpers.RunClassConstructor(typeof(TBasicAction).TypeHandle);
			}

			public MetaClass()
			{
				this.FInstanceTypeHandle = typeof(TBasicAction).TypeHandle;
			}

			public virtual object Create(Component AOwner)
			{
				return new TBasicAction(AOwner);
			}
		}
	}

	/// <summary>The link between an action and a client that shows it: the client hears of the action's changes through it.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TBasicActionLink : IDisposable
	{
		/// <summary>
		/// The class reference for links.
		/// </summary>
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			/// <summary>
			/// Instance is filled by the field initializer.
			/// </summary>
			public static MetaClass Instance = new MetaClass();

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TBasicActionLink).TypeHandle;
			}

			static MetaClass()
			{
				RuntimeHelpers.RunClassConstructor(typeof(TBasicActionLink).TypeHandle);
			}

			/// <summary>A new link of the class this reference names, for AClient.</summary>
			public virtual object Create(object AClient)
			{
				// Builds an instance of the type this reference names, passing AClient to its
				// constructor. That type therefore needs a public constructor taking one object
				// argument.
				object Result = Activator.CreateInstance(TObjectHelper.ClassInfo(this), new object[] { AClient });
				return Result;
			}
		}

		/// <summary>
		/// The action this link is attached to, or null. RegisterChanges, UnRegisterChanges and
		/// SetAction keep it in step with the action's FClients.
		/// </summary>
		internal TBasicAction FAction;
		internal TNotifyEvent FOnChange;
		protected internal bool Disposed_;

		static TBasicActionLink()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		/// <summary>
		/// AssignClient is virtual, so a subclass override runs here, before the subclass's own
		/// constructor body.
		/// </summary>
		public TBasicActionLink(object AClient)
		{
			AssignClient(AClient);
		}

		/// <summary>
		/// Unregistering removes the link from the action's list and sets FAction to null.
		/// Disposed_ then blocks any second call.
		/// </summary>
		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				if (FAction != null)
				{
					FAction.UnRegisterChanges(this);
				}
				Disposed_ = true;
			}
		}

		protected internal virtual void AssignClient(object AClient)
		{
		}

		protected internal virtual void Change()
		{
			if (FOnChange != null)
			{
				// The action, not the link, is passed as the sender; it is null when the link has
				// no action.
				FOnChange(FAction);
			}
		}

		/// <summary>
		/// In the base link, OnExecute always counts as linked.
		/// </summary>
		protected internal virtual bool IsOnExecuteLinked()
		{
			return true;
		}

		/// <summary>Leaves the old action for the new one.</summary>
		protected internal virtual void SetAction(TBasicAction Value)
		{
			// Assigning the current action again does nothing. Otherwise the old action drops the
			// link, which clears FAction, and the new action registers it. Example: with link L on
			// action A, setting B removes L from A's list, then adds L to B's list with L.FAction
			// set to B. Setting null only detaches.
			if (!object.ReferenceEquals(Value, FAction))
			{
				if (FAction != null)
				{
					FAction.UnRegisterChanges(this);
				}
				FAction = Value;
				if (Value != null)
				{
					Value.RegisterChanges(this);
				}
			}
		}

		protected internal virtual void SetOnExecute(TNotifyEvent Value)
		{
		}

		/// <summary>Runs the action with AComponent as its ActionComponent for the run.</summary>
		public virtual bool Execute(Component AComponent = null)
		{
			// FAction must be set; this line dereferences it without a check.
			FAction.ActionComponent = AComponent;
			try
			{
				bool Result = FAction.Execute();
				return Result;
			}
			finally
			{
				// The handler may detach the link while it runs, which sets FAction to null. The
				// check stops that from turning cleanup into a NullReferenceException.
				if (FAction != null)
				{
					FAction.ActionComponent = null;
				}
			}
		}

		public virtual bool Update()
		{
			// FAction must be set; the result is the action's own Update result, so false means no
			// OnUpdate handler ran.
			bool Result = FAction.Update();
			return Result;
		}

		public TBasicAction Action
		{
			get
			{
				TBasicAction Result = FAction;
				return Result;
			}
			// Assigning goes through SetAction, so the old and new actions' client lists stay
			// consistent with FAction.
			set
			{
				SetAction(value);
			}
		}

		/// <summary>
		/// The link's OnChange accessors read and write the field directly; Change calls it with
		/// the action as sender.
		/// </summary>
		public TNotifyEvent get_OnChange()
		{
			return FOnChange;
		}

		public void set_OnChange(TNotifyEvent Value)
		{
			FOnChange = Value;
		}
	}
}
