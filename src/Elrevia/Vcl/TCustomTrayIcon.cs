/*
 * Wraps one shell notification-area icon. The constructor allocates a hidden window to receive the
 * shell's callback messages. Visible changes are written into the FData record and passed to
 * Shell_NotifyIcon with message 0 to add, 1 to modify or 2 to delete. Animation runs on a timer
 * that steps IconIndex through an image list, loading each image into FCurrentIcon, the icon whose
 * handle is sent to the shell. Mouse callbacks become the mouse, click and double-click handlers,
 * and a right-button release can show PopupMenu. The remaining members forward component,
 * persistence and class-info work to the Delphi helper classes.
 */
using Elrevia.Delphi;
using global::Elrevia.Delphi.Units;
using global::Elrevia.Vcl;
using global::Elrevia.Vcl.Units;
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Elrevia.Vcl
{
	[Elrevia.Delphi.TUnitName("Elrevia.Vcl.ExtCtrls")]
	[RootDesignerSerializer("", "", false)]
	public class TCustomTrayIcon : Component, IDisposable, IVclComponent, IPersistStream
	{
		[ComVisible(false)]
		[CLSCompliant(false)]
		public class MetaClass : Elrevia.Delphi.TMetaClass
		{
			/// <summary>
			/// Singleton created by the static constructor below.
			/// </summary>
			public static MetaClass Instance;

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TCustomTrayIcon).TypeHandle;
			}

			static MetaClass()
			{
				Instance = new MetaClass();
				// Forcing the component's static constructor here also runs the ExtCtrls unit
				// initializer it chains to, so using the metaclass alone sets up the unit.
				RuntimeHelpers.RunClassConstructor(typeof(TCustomTrayIcon).TypeHandle);
			}

			virtual public object CreateInstance(Component Owner)
			{
				object result = new TCustomTrayIcon(Owner);
				return result;
			}

			protected internal virtual void UpdateRegistry(bool Register, [In] string ClassID, [In] string ProgID)
			{
				TComponentHelper.UpdateRegistry(this, Register, ClassID, ProgID);
			}
		}

		/// <summary>
		/// When true, the timer runs only while Visible is true and the icon list has at least one
		/// image.
		/// </summary>
		internal bool FAnimate;

		/// <summary>
		/// Record handed to Shell_NotifyIcon. It holds the window, id, flags, icon handle, tip,
		/// balloon text and timeout. Setters write into it, and the Refresh overloads send it.
		/// </summary>
		internal _NOTIFYICONDATA FData;

		/// <summary>
		/// Set by a left-button press and cleared when OnClick fires on the following release.
		/// </summary>
		internal bool FIsClicked;

		/// <summary>
		/// Frame actually shown: its handle is copied into FData.hIcon on each parameterless
		/// Refresh.
		/// </summary>
		internal TIcon FCurrentIcon;

		/// <summary>
		/// Icon assigned by the user. SetDefaultIcon falls back to it, and it takes the last frame
		/// when animation stops.
		/// </summary>
		internal TIcon FIcon;

		internal TImageList FIconList;

		internal TPopupMenu FPopupMenu;

		/// <summary>
		/// Created with no owner and freed in Dispose; each tick calls DoOnAnimate.
		/// </summary>
		internal TTimer FTimer;

		internal string FHint;

		internal int FIconIndex;

		internal bool FVisible;

		internal TMouseMoveEvent FOnMouseMove;

		internal TNotifyEvent FOnClick;

		internal TNotifyEvent FOnDblClick;

		internal TMouseEvent FOnMouseDown;

		internal TMouseEvent FOnMouseUp;

		internal TNotifyEvent FOnAnimate;

		internal string FBalloonHint;

		internal string FBalloonTitle;

		internal TBalloonFlags FBalloonFlags;

		internal static uint RM_TaskbarCreated => Forms.RM_TaskbarCreated;

		/// <summary>
		/// Guards Dispose so a second call does nothing.
		/// </summary>
		protected internal bool Disposed_;

		protected internal void SetHint([In] string Value)
		{
			// Null and empty compare as different, so setting "" over null still updates FData.
			if (string.Compare(FHint, Value, false) != 0)
			{
				FHint = Value;
				FData.szTip = Hint;
				// A null or empty hint yields a non-true comparison, so NIF_TIP is cleared and the
				// shell shows no tooltip.
				if (Hint?.Length > 0)
				{
					FData.uFlags |= ShellAPI.NIF_TIP;
				}
				else
				{
					FData.uFlags &= ~ShellAPI.NIF_TIP;
				}
				Refresh();
			}
		}

		protected internal uint GetAnimateInterval()
		{
			return FTimer.Interval;
		}

		/// <summary>
		/// Writes straight to the timer, so the new interval applies to the running animation.
		/// </summary>
		protected internal void SetAnimateInterval(uint Value)
		{
			FTimer.Interval = Value;
		}

		protected internal void SetAnimate(bool Value)
		{
			if (FAnimate != Value)
			{
				FAnimate = Value;
				// At design time only the flag changes; no timer runs and no icon is copied.
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				{
					if (FIconList != null && FIconList.Count > 0 && Visible)
					{
						FTimer.Enabled = Value;
					}
					// On stopping, the last shown frame is copied into FIcon, so it becomes the
					// Icon property's value.
					if (!FAnimate && !FCurrentIcon.Empty)
					{
						FIcon.Assign(FCurrentIcon);
					}
				}
			}
		}

		protected internal void SetBalloonHint([In] string Value)
		{
			if (string.Compare(FBalloonHint, Value, false) != 0)
			{
				FBalloonHint = Value;
				// Sent at once as a modify, whatever Visible is. The balloon itself only appears
				// after ShowBalloonHint sets NIF_INFO.
				FData.szInfo = FBalloonHint;
				Refresh(1);
			}
		}

		protected internal int GetBalloonTimeout()
		{
			// Stored as an unsigned value, so a timeout set to -1 is kept as 4294967295 and read
			// back as -1.
			return (int)FData.uTimeout;
		}

		protected internal void SetBalloonTimeout(int Value)
		{
			FData.uTimeout = (uint)Value;
		}

		protected internal void SetBalloonTitle([In] string Value)
		{
			if (string.Compare(FBalloonTitle, Value, false) != 0)
			{
				FBalloonTitle = Value;
				FData.szInfoTitle = FBalloonTitle;
				Refresh(1);
			}
		}

		protected internal virtual void SetVisible(bool Value)
		{
			if (FVisible != Value)
			{
				// The flag is updated first so that the Refresh inside SetDefaultIcon sees the new
				// state.
				FVisible = Value;
				// Unless an animation frame is already loaded, the shown icon is reset to Icon or
				// the application icon.
				if (!FAnimate || (FAnimate && FCurrentIcon.Empty))
				{
					SetDefaultIcon();
				}
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				{
					if (FVisible)
					{
						// Showing adds the icon; a false return from the shell becomes an
						// EOutOfResources.
						if (!Refresh(0))
						{
							throw new EOutOfResources(Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:STrayIconCreateError"));
						}
					}
					else if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0 && !Refresh(2))
					{
						throw new EOutOfResources(Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:STrayIconRemoveError"));
					}
					// The timer follows visibility only when animation is on, so a hidden icon
					// stops cycling.
					if (FAnimate)
					{
						FTimer.Enabled = Value;
					}
				}
			}
		}

		protected internal virtual void SetIconIndex(int Value)
		{
			if (FIconIndex != Value)
			{
				FIconIndex = Value;
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				{
					if (FIconList != null)
					{
						// Only FCurrentIcon changes; FIcon keeps the user's icon.
						FIconList.GetIcon(FIconIndex, FCurrentIcon);
					}
					Refresh();
				}
			}
		}

		protected internal void SetIcon(TIcon Value)
		{
			FIcon.Assign(Value);
			FCurrentIcon.Assign(Value);
			Refresh();
		}

		/// <summary>
		/// Replacing the list reloads the current index from it; clearing it falls back to the
		/// default icon.
		/// </summary>
		protected internal void SetIconList(TImageList Value)
		{
			if (!object.Equals(FIconList, Value))
			{
				FIconList = Value;
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				{
					if (FIconList != null)
					{
						FIconList.GetIcon(FIconIndex, FCurrentIcon);
					}
					else
					{
						SetDefaultIcon();
					}
					Refresh();
				}
			}
		}

		[SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
		protected internal virtual void WindowProc(ref TMessage Message)
		{
			TShiftState Shift;
			TPoint P;
			// Handles messages for the hidden window from the constructor. Callbacks arrive as
			// 1025, the value stored in uCallbackMessage.
			switch (Message.Msg)
			{
				case 17:
					Message.Result = (IntPtr)1;
					break;
				case 22:
					// When the session really ends, the icon is deleted from the shell.
					if ((int)((TWMEndSession)Message).EndSession != 0)
					{
						Refresh(2);
					}
					break;
				case 1025:
					// LParam carries the shell's code. Subtracting 512 maps the mouse codes to
					// offsets 0 to 9; for example, 515 becomes 3 and raises OnDblClick.
					switch ((int)Message.LParam.ToInt64() - 512)
					{
						default:
							// The unsigned cast makes this a range test, so only 1027 and 1028
							// clear NIF_INFO. For example, 1026 gives -1, which wraps to
							// 4294967295 and fails.
							if ((uint)((int)Message.LParam.ToInt64() - 1027) < 2u)
							{
								FData.uFlags &= ~ShellAPI.NIF_INFO;
							}
							break;
						case 0:
							if (FOnMouseMove != null)
							{
								Shift = GetShiftState();
								Windows.GetCursorPos(out P);
								FOnMouseMove(this, Shift, P.X, P.Y);
							}
							break;
						case 1:
							if (FOnMouseDown != null)
							{
								Shift = GetShiftState() | TShiftState.ssLeft;
								Windows.GetCursorPos(out P);
								FOnMouseDown(this, TMouseButton.mbLeft, Shift, P.X, P.Y);
							}
							// Set even without an OnMouseDown handler, so OnClick needs only a
							// press and release pair.
							FIsClicked = true;
							break;
						case 2:
							Shift = GetShiftState() | TShiftState.ssLeft;
							Windows.GetCursorPos(out P);
							// OnClick fires before OnMouseUp, and only after a recorded press, so
							// a release whose press was not seen raises no click.
							if (FIsClicked && FOnClick != null)
							{
								FOnClick(this);
								FIsClicked = false;
							}
							if (FOnMouseUp != null)
							{
								FOnMouseUp(this, TMouseButton.mbLeft, Shift, P.X, P.Y);
							}
							break;
						// The offsets following each button's press and release pair (left, right,
						// middle) all raise OnDblClick.
						case 3:
						case 6:
						case 9:
							if (FOnDblClick != null)
							{
								FOnDblClick(this);
							}
							break;
						case 4:
							if (FOnMouseDown != null)
							{
								Shift = GetShiftState() | TShiftState.ssRight;
								Windows.GetCursorPos(out P);
								FOnMouseDown(this, TMouseButton.mbRight, Shift, P.X, P.Y);
							}
							break;
						case 5:
							// The cursor position is read even without a handler because the popup
							// menu needs it.
							Shift = GetShiftState() | TShiftState.ssRight;
							Windows.GetCursorPos(out P);
							if (FOnMouseUp != null)
							{
								FOnMouseUp(this, TMouseButton.mbRight, Shift, P.X, P.Y);
							}
							if (FPopupMenu != null)
							{
								// Brings the application window forward and processes pending
								// messages, then shows the menu at the cursor. PopupComponent is
								// set to this component's owner.
								Windows.SetForegroundWindow(Forms.Application.Handle);
								Forms.Application.ProcessMessages();
								FPopupMenu.AutoPopup = false;
								FPopupMenu.PopupComponent = TComponentHelper.get_Owner(this);
								FPopupMenu.Popup(P.X, P.Y);
							}
							break;
						case 7:
							if (FOnMouseDown != null)
							{
								Shift = GetShiftState() | TShiftState.ssMiddle;
								Windows.GetCursorPos(out P);
								FOnMouseDown(this, TMouseButton.mbMiddle, Shift, P.X, P.Y);
							}
							break;
						case 8:
							if (FOnMouseUp != null)
							{
								Shift = GetShiftState() | TShiftState.ssMiddle;
								Windows.GetCursorPos(out P);
								FOnMouseUp(this, TMouseButton.mbMiddle, Shift, P.X, P.Y);
							}
							break;
					}
					break;
				default:
					// On the registered taskbar message, a visible icon is added again with
					// message 0.
					if (Message.Msg == (long)RM_TaskbarCreated && Visible)
					{
						Refresh(0);
					}
					break;
			}
		}

		protected internal virtual void DoOnAnimate(object Sender)
		{
			// OnAnimate runs before the index advances, so the handler sees the frame being
			// replaced.
			if (FOnAnimate != null)
			{
				FOnAnimate(this);
			}
			// The index wraps to 0 after the last image. For example, with 4 images, index 3 goes
			// to 0. With no list it is always set to 0.
			if (FIconList != null && FIconIndex < FIconList.Count - 1)
			{
				IconIndex = FIconIndex + 1;
			}
			else
			{
				IconIndex = 0;
			}
			Refresh();
		}

		protected internal _NOTIFYICONDATA Data => FData;

		/// <summary>
		/// Message 0 adds, 1 modifies and 2 deletes. Any nonzero result from the shell counts as
		/// success.
		/// </summary>
		protected internal bool Refresh(int Message)
		{
			return (uint)(int)ShellAPI.Shell_NotifyIcon((uint)Message, ref FData) != 0u;
		}

		public TCustomTrayIcon(Component Owner)
		{
			TComponentHelper.Create(this, Owner);
			FAnimate = false;
			FBalloonFlags = TBalloonFlags.bfNone;
			// The property setter writes FData.uTimeout, so the value is in place even on the
			// design-time path that returns early.
			BalloonTimeout = 3000;
			FIcon = new TIcon();
			FCurrentIcon = new TIcon();
			FTimer = new TTimer(null);
			FIconIndex = 0;
			FVisible = false;
			FIsClicked = false;
			FTimer.Enabled = false;
			FTimer.set_OnTimer(new TNotifyEvent(DoOnAnimate));
			FTimer.Interval = 1000u;
			// At design time no window is allocated and FData stays mostly empty. Refresh and
			// Dispose check the same state and skip the shell.
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
			{
				return;
			}
			FData.cbSize = (uint)Marshal.SizeOf(FData);
			FData.Wnd = WinUtils.AllocateHWnd(new TWndMethod(WindowProc));
			FData.szTip = Forms.Application.Title;
			// The icon id is taken from the window handle's value, so each instance has its own
			// id.
			FData.uID = (uint)FData.Wnd.ToInt64();
			FData.uTimeout = 3000u;
			FData.hIcon = FCurrentIcon.Handle;
			// Always send callbacks to uCallbackMessage and always show hIcon. NIF_TIP is added
			// only when there is tooltip text.
			FData.uFlags = ShellAPI.NIF_MESSAGE | ShellAPI.NIF_ICON;
			FData.uCallbackMessage = 1025u;
			if (Forms.Application.Title?.Length > 0)
			{
				FData.uFlags |= ShellAPI.NIF_TIP;
			}
			// FVisible is still false here, so this call only copies the icon handle into FData.
			// Nothing reaches the shell until Visible is set true.
			Refresh();
		}

		virtual public void Dispose()
		{
			if (!Disposed_)
			{
				// The icon is deleted before its callback window is released; after that, the
				// shell has no valid target.
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				{
					Refresh(2);
				}
				// The icons and timer belong to this component, while FPopupMenu and FIconList are
				// only referenced and are not freed.
				FCurrentIcon.Free();
				FIcon.Free();
				FTimer.Free();
				WinUtils.DeallocateHWnd(FData.Wnd);
				base.Dispose();
				Disposed_ = true;
			}
		}

		public void Refresh()
		{
			// Always copies the current icon handle into FData, but only sends it as a modify
			// while visible.
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
			{
				FData.hIcon = FCurrentIcon.Handle;
				if (Visible)
				{
					Refresh(1);
				}
			}
		}

		public void SetDefaultIcon()
		{
			// Prefers the user's Icon and otherwise uses the application icon, then pushes the
			// result.
			if (!FIcon.Empty)
			{
				FCurrentIcon.Assign(FIcon);
			}
			else
			{
				FCurrentIcon.Assign(Forms.Application.Icon);
			}
			Refresh();
		}

		virtual public void ShowBalloonHint()
		{
			// NIF_INFO stays in uFlags until the callback clears it for code 1027 or 1028, so
			// modify calls made before that carry the balloon fields again.
			FData.uFlags |= ShellAPI.NIF_INFO;
			// BalloonFlags is read only here, so changing it affects the next balloon, not one
			// already shown.
			FData.dwInfoFlags = (byte)FBalloonFlags;
			Refresh(1);
		}

		[Browsable(false)]
		public bool Animate
		{
			get
			{
				return FAnimate;
			}
			set
			{
				SetAnimate(value);
			}
		}

		/// <summary>
		/// Defaults to 1000 from the constructor and is read straight from the timer.
		/// </summary>
		[Browsable(false)]
		public uint AnimateInterval
		{
			get
			{
				return GetAnimateInterval();
			}
			set
			{
				SetAnimateInterval(value);
			}
		}

		[Browsable(false)]
		public string Hint
		{
			get
			{
				return FHint;
			}
			[param: In]
			set
			{
				SetHint(value);
			}
		}

		[Browsable(false)]
		public string BalloonHint
		{
			get
			{
				return FBalloonHint;
			}
			[param: In]
			set
			{
				SetBalloonHint(value);
			}
		}

		[Browsable(false)]
		public string BalloonTitle
		{
			get
			{
				return FBalloonTitle;
			}
			[param: In]
			set
			{
				SetBalloonTitle(value);
			}
		}

		/// <summary>
		/// Defaults to 3000. Setting it changes only FData, so it takes effect on the next modify.
		/// </summary>
		[Browsable(false)]
		public int BalloonTimeout
		{
			get
			{
				return GetBalloonTimeout();
			}
			set
			{
				SetBalloonTimeout(value);
			}
		}

		[Browsable(false)]
		public TBalloonFlags BalloonFlags
		{
			get
			{
				return FBalloonFlags;
			}
			set
			{
				FBalloonFlags = value;
			}
		}

		[Browsable(false)]
		public TIcon Icon
		{
			get
			{
				return FIcon;
			}
			set
			{
				SetIcon(value);
			}
		}

		[Browsable(false)]
		public TImageList Icons
		{
			get
			{
				return FIconList;
			}
			set
			{
				SetIconList(value);
			}
		}

		[Browsable(false)]
		public int IconIndex
		{
			get
			{
				return FIconIndex;
			}
			set
			{
				SetIconIndex(value);
			}
		}

		/// <summary>
		/// Read when the right button is released, so it can be swapped at any time without further
		/// setup.
		/// </summary>
		[Browsable(false)]
		public TPopupMenu PopupMenu
		{
			get
			{
				return FPopupMenu;
			}
			set
			{
				FPopupMenu = value;
			}
		}

		/// <summary>
		/// Setting this adds or deletes the shell icon and can raise EOutOfResources when the shell
		/// refuses.
		/// </summary>
		[Browsable(false)]
		public bool Visible
		{
			get
			{
				return FVisible;
			}
			set
			{
				SetVisible(value);
			}
		}

		/// <summary>
		/// The accessors lock the instance, as do the event add and remove blocks, so handler reads
		/// and writes are serialized.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnClick()
		{
			return FOnClick;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnClick(TNotifyEvent Value)
		{
			FOnClick = Value;
		}

		/// <summary>
		/// Holds one handler: adding replaces the previous one, and removing clears it only if the
		/// given handler is the current one.
		/// </summary>
		[Browsable(false)]
		public event TNotifyEvent OnClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnClick(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (FOnClick == value)
				{
					set_OnClick(null);
				}
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnDblClick()
		{
			return FOnDblClick;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnDblClick(TNotifyEvent Value)
		{
			FOnDblClick = Value;
		}

		/// <summary>
		/// The same single-handler rule applies to this and the other events below.
		/// </summary>
		[Browsable(false)]
		public event TNotifyEvent OnDblClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnDblClick(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (FOnDblClick == value)
				{
					set_OnDblClick(null);
				}
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TMouseMoveEvent get_OnMouseMove()
		{
			return FOnMouseMove;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnMouseMove(TMouseMoveEvent Value)
		{
			FOnMouseMove = Value;
		}

		[Browsable(false)]
		public event TMouseMoveEvent OnMouseMove
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnMouseMove(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (FOnMouseMove == value)
				{
					set_OnMouseMove(null);
				}
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TMouseEvent get_OnMouseUp()
		{
			return FOnMouseUp;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnMouseUp(TMouseEvent Value)
		{
			FOnMouseUp = Value;
		}

		[Browsable(false)]
		public event TMouseEvent OnMouseUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnMouseUp(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (FOnMouseUp == value)
				{
					set_OnMouseUp(null);
				}
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TMouseEvent get_OnMouseDown()
		{
			return FOnMouseDown;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnMouseDown(TMouseEvent Value)
		{
			FOnMouseDown = Value;
		}

		[Browsable(false)]
		public event TMouseEvent OnMouseDown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnMouseDown(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (FOnMouseDown == value)
				{
					set_OnMouseDown(null);
				}
			}
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public TNotifyEvent get_OnAnimate()
		{
			return FOnAnimate;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void set_OnAnimate(TNotifyEvent Value)
		{
			FOnAnimate = Value;
		}

		/// <summary>
		/// Raised by DoOnAnimate before each frame step.
		/// </summary>
		[Browsable(false)]
		public event TNotifyEvent OnAnimate
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				set_OnAnimate(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				if (FOnAnimate == value)
				{
					set_OnAnimate(null);
				}
			}
		}

		/// <summary>
		/// The name and tag members delegate storage and checks to TComponentHelper.
		/// </summary>
		[return: TComponentName]
		protected internal string GetName()
		{
			return TComponentHelper.GetName(this);
		}

		[return: TComponentName]
		[SpecialName]
		public string get_Name()
		{
			return GetName();
		}

		protected internal virtual void SetName([In][TComponentName] string NewName)
		{
			TComponentHelper.SetName(this, NewName);
		}

		/// <summary>
		/// Interface calls go through the virtual method, so overrides in subclasses also apply to
		/// them.
		/// </summary>
		void IVclComponent.SetName(string NewName)
		{
			SetName(NewName);
		}

		[SpecialName]
		public void set_Name([In][TComponentName] string NewName)
		{
			SetName(NewName);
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

		/// <summary>
		/// The tag is kept by TComponentHelper rather than in a field of this class.
		/// </summary>
		[Browsable(true)]
		[Variant]
		public object Tag
		{
			[return: Variant]
			get
			{
				return GetTag();
			}
			[param: Variant]
			set
			{
				SetTag(value);
			}
		}

		protected internal void SetTag([Variant] object Value)
		{
			TComponentHelper.SetTag(this, Value);
		}

		protected internal void ChangeName([In][TComponentName] string NewName)
		{
			TComponentHelper.ChangeName(this, NewName);
		}

		/// <summary>
		/// Streaming and child-enumeration hooks forward to TComponentHelper. The explicit
		/// interface versions route into the overridable methods.
		/// </summary>
		protected internal virtual void DefineProperties(TFiler Filer)
		{
			TComponentHelper.DefineProperties(this, Filer);
		}

		void IPersistStream.DefineProperties(TFiler Filer)
		{
			DefineProperties(Filer);
		}

		protected internal virtual void GetChildren(TGetChildProc Proc, Component Root)
		{
			TComponentHelper.GetChildren(this, Proc, Root);
		}

		void IVclComponent.GetChildren(TGetChildProc Proc, Component Root)
		{
			GetChildren(Proc, Root);
		}

		protected internal virtual Component GetChildOwner()
		{
			return TComponentHelper.GetChildOwner(this);
		}

		Component IVclComponent.GetChildOwner()
		{
			return GetChildOwner();
		}

		protected internal virtual Component GetChildParent()
		{
			return TComponentHelper.GetChildParent(this);
		}

		Component IVclComponent.GetChildParent()
		{
			return GetChildParent();
		}

		protected internal virtual System.MarshalByRefObject GetOwner()
		{
			return TComponentHelper.GetOwner(this);
		}

		System.MarshalByRefObject IPersistStream.GetOwner()
		{
			return GetOwner();
		}

		protected internal TComponentSite GetSiteObject()
		{
			return TComponentHelper.GetSiteObject(this);
		}

		protected internal void HandleDisposed(object Sender, System.EventArgs Args)
		{
			TComponentHelper.HandleDisposed(this, Sender, Args);
		}

		protected internal virtual void Loaded()
		{
			TComponentHelper.Loaded(this);
		}

		void IVclComponent.Loaded()
		{
			Loaded();
		}

		protected internal virtual void Notification(Component AComponent, TOperation Operation)
		{
			TComponentHelper.Notification(this, AComponent, Operation);
		}

		void IVclComponent.Notification(Component AComponent, TOperation Operation)
		{
			Notification(AComponent, Operation);
		}

		protected internal virtual void PaletteCreated()
		{
			TComponentHelper.PaletteCreated(this);
		}

		void IVclComponent.PaletteCreated()
		{
			PaletteCreated();
		}

		protected internal virtual void ReadState(TReader Reader)
		{
			TComponentHelper.ReadState(this, Reader);
		}

		void IVclComponent.ReadState(TReader Reader)
		{
			ReadState(Reader);
		}

		protected internal void SetAncestor(bool Value)
		{
			TComponentHelper.SetAncestor(this, Value);
		}

		protected internal void SetDesigning(bool Value, [DefaultParameterValue(true)] bool SetChildren)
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
			SetChildOrder(Child, Order);
		}

		protected internal virtual void Updating()
		{
			TComponentHelper.Updating(this);
		}

		void IVclComponent.Updating()
		{
			Updating();
		}

		protected internal virtual void Updated()
		{
			TComponentHelper.Updated(this);
		}

		void IVclComponent.Updated()
		{
			Updated();
		}

		protected internal virtual void ValidateRename(Component AComponent, [In] string CurName, [In] string NewName)
		{
			TComponentHelper.ValidateRename(this, AComponent, CurName, NewName);
		}

		void IVclComponent.ValidateRename(Component AComponent, string CurName, string NewName)
		{
			ValidateRename(AComponent, CurName, NewName);
		}

		protected internal virtual void ValidateContainer(Component AComponent)
		{
			TComponentHelper.ValidateContainer(this, AComponent);
		}

		void IVclComponent.ValidateContainer(Component AComponent)
		{
			ValidateContainer(AComponent);
		}

		protected internal virtual void ValidateInsert(Component AComponent)
		{
			TComponentHelper.ValidateInsert(this, AComponent);
		}

		void IVclComponent.ValidateInsert(Component AComponent)
		{
			ValidateInsert(AComponent);
		}

		protected internal virtual void WriteState(TWriter Writer)
		{
			TComponentHelper.WriteState(this, Writer);
		}

		void IVclComponent.WriteState(TWriter Writer)
		{
			WriteState(Writer);
		}

		/// <summary>
		/// Ownership and lookup operations are handled entirely by TComponentHelper on this
		/// instance.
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

		virtual public Component GetParentComponent()
		{
			return TComponentHelper.GetParentComponent(this);
		}

		virtual public string GetNamePath()
		{
			return TComponentHelper.GetNamePath(this);
		}

		virtual public bool HasParent()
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

		virtual public void SetParentComponent(Component Value)
		{
			TComponentHelper.SetParentComponent(this, Value);
		}

		public void SetSubComponent(bool IsSubComponent)
		{
			TComponentHelper.SetSubComponent(this, IsSubComponent);
		}

		virtual public bool UpdateAction(TBasicAction Action)
		{
			return TComponentHelper.UpdateAction(this, Action);
		}

		public bool IsImplementorOf([In][IInterface] object I)
		{
			return TComponentHelper.IsImplementorOf(this, I);
		}

		public bool ReferenceInterface([In][IInterface] object I, TOperation Operation)
		{
			return TComponentHelper.ReferenceInterface(this, I, Operation);
		}

		/// <summary>
		/// Static helpers that act on any component passed in, not on this instance.
		/// </summary>
		public static void ChangeComponentName(Component Instance, [In] string NewName)
		{
			TComponentHelper.ChangeComponentName(Instance, NewName);
		}

		public static void SetComponentParent(Component Instance, Component Parent)
		{
			TComponentHelper.SetComponentParent(Instance, Parent);
		}

		/// <summary>
		/// Assignment goes through TPersistentHelper; this class adds no copying of tray state.
		/// </summary>
		virtual protected internal void AssignTo(System.MarshalByRefObject Dest)
		{
			TPersistentHelper.AssignTo(this, Dest);
		}

		void IPersistStream.AssignTo(System.MarshalByRefObject Dest)
		{
			AssignTo(Dest);
		}

		virtual public void Assign(System.MarshalByRefObject Source)
		{
			TPersistentHelper.Assign(this, Source);
		}

		virtual public IDesignerNotify GetRootDesigner()
		{
			return TPersistentHelper.GetRootDesigner(this);
		}

		/// <summary>
		/// Goes through TObjectHelper rather than calling Dispose directly.
		/// </summary>
		public void Free()
		{
			Elrevia.Delphi.TObjectHelper.Free(this);
		}

		[return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
		public Elrevia.Delphi.TMetaClass ClassType()
		{
			return Elrevia.Delphi.TObjectHelper.ClassType(this);
		}

		/// <summary>
		/// Class-level queries take the metaclass as Self in place of an instance.
		/// </summary>
		[TMethod(4u)]
		public static string ClassName(MetaClass Self)
		{
			return Elrevia.Delphi.TObjectHelper.ClassName(Self);
		}

		[TMethod(4u)]
		public static bool ClassNameIs(MetaClass Self, [In] string Name)
		{
			return Elrevia.Delphi.TObjectHelper.ClassNameIs(Self, Name);
		}

		[TMethod(4u)]
		[return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
		public static Elrevia.Delphi.TMetaClass ClassParent(MetaClass Self)
		{
			return Elrevia.Delphi.TObjectHelper.ClassParent(Self);
		}

		[TMethod(4u)]
		public static System.Type ClassInfo(MetaClass Self)
		{
			return Elrevia.Delphi.TObjectHelper.ClassInfo(Self);
		}

		[TMethod(4u)]
		public static bool InheritsFrom(MetaClass Self, Elrevia.Delphi.TMetaClass AClass)
		{
			return Elrevia.Delphi.TObjectHelper.InheritsFrom(Self, AClass);
		}

		[TMethod(4u)]
		public static System.Reflection.MemberInfo MethodAddress(MetaClass Self, [In] string AName)
		{
			return Elrevia.Delphi.TObjectHelper.MethodAddress(Self, AName);
		}

		[TMethod(4u)]
		public static string MethodName(MetaClass Self, System.Reflection.MemberInfo ACode)
		{
			return Elrevia.Delphi.TObjectHelper.MethodName(Self, ACode);
		}

		public object FieldAddress([In] string AName)
		{
			return Elrevia.Delphi.TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref object Message)
		{
			Elrevia.Delphi.TObjectHelper.Dispatch(this, ref Message);
		}

		/// <summary>
		/// Runs the ExtCtrls unit's static constructor before any member of this class is used.
		/// </summary>
		static TCustomTrayIcon()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.ExtCtrls).TypeHandle);
		}

		private static TShiftState GetShiftState()
		{
			// A key is down when GetKeyState returns a negative value. The three keys checked map
			// to shift, control and alt; mouse-button flags are added by the callers.
			TShiftState Result = (TShiftState)0;
			if (Windows.GetKeyState(16) < 0)
			{
				Result |= TShiftState.ssShift;
			}
			if (Windows.GetKeyState(17) < 0)
			{
				Result |= TShiftState.ssCtrl;
			}
			if (Windows.GetKeyState(18) < 0)
			{
				Result |= TShiftState.ssAlt;
			}
			return Result;
		}
	}
}
