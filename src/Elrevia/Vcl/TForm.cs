/*
 * TForm makes the members of TCustomForm public by hiding each one with a `new` member of the same
 * name that passes straight to `base`, so reading or writing through TForm reaches the same state
 * as through the base class. Both constructors end in the one base constructor, and DoCreate is
 * then called exactly once per instance, after that base constructor has returned. Each event
 * comes as a trio: a getter, a setter, and add/remove accessors, all forwarding to the base. The
 * nested MetaClass is the class reference that builds TForm instances for callers that only hold
 * the reference.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>
	/// The form a program makes: a TCustomForm with its properties and events open to the
	/// program. OnCreate runs when the constructor is done.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Forms")]
	public class TForm : TCustomForm
	{
		/// <summary>
		/// Runs the type initializer of the Forms unit before anything on TForm is used; if it has
		/// already run, RunClassConstructor does nothing.
		/// </summary>
		static TForm()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Forms).TypeHandle);
		}

		/// <summary>
		/// Dummy and Marker go to the base constructor unchanged. DoCreate is called only after the
		/// whole base constructor chain is done, so it sees a fully built base form.
		/// </summary>
		public TForm(Component AOwner, [Optional, DefaultParameterValue(0)] int Dummy, [In, Optional, DefaultParameterValue(TCustomForm.CreateNewMarker.Default)] TCustomForm.CreateNewMarker Marker) : base(AOwner, Dummy, Marker)
		{
			DoCreate();
		}

		/// <summary>
		/// Passes 0 and CreateNewMarker.Default, so `new TForm(owner)` and `new TForm(owner, 0,
		/// Default)` build the same form.
		/// </summary>
		public TForm(Component AOwner) : this(AOwner, 0, TCustomForm.CreateNewMarker.Default)
		{
		}

		public new TForm get_MDIChildren(int I)
		{
			TForm Result = base.get_MDIChildren(I);
			return Result;
		}

		/// <summary>
		/// Only a getter is declared, so ClientHandle cannot be set through a TForm reference.
		/// </summary>
		[THandle]
		public new IntPtr ClientHandle
		{
			[return: THandle]
			get { return base.ClientHandle; }
		}

		/// <summary>
		/// Because these are `new` and not overrides, which member runs depends on the static type
		/// of the reference. Both versions read and write the same base state, so the result is the
		/// same either way.
		/// </summary>
		public new bool Visible
		{
			get { return base.Visible; }
			set { base.Visible = value; }
		}

		public new TPosition Position
		{
			get { return base.Position; }
			set { base.Position = value; }
		}

		public new TDefaultMonitor DefaultMonitor
		{
			get { return base.DefaultMonitor; }
			set { base.DefaultMonitor = value; }
		}

		public new TBorderIcons BorderIcons
		{
			get { return base.BorderIcons; }
			set { base.BorderIcons = value; }
		}

		public new TFormStyle FormStyle
		{
			get { return base.FormStyle; }
			set { base.FormStyle = value; }
		}

		public new TIcon Icon
		{
			get { return base.Icon; }
			set { base.Icon = value; }
		}

		public new int ClientWidth
		{
			get { return base.ClientWidth; }
			set { base.ClientWidth = value; }
		}

		public new int ClientHeight
		{
			get { return base.ClientHeight; }
			set { base.ClientHeight = value; }
		}

		public new int PixelsPerInch
		{
			get { return base.PixelsPerInch; }
			set { base.PixelsPerInch = value; }
		}

		public new bool Scaled
		{
			get { return base.Scaled; }
			set { base.Scaled = value; }
		}

		public new bool AlphaBlend
		{
			get { return base.AlphaBlend; }
			set { base.AlphaBlend = value; }
		}

		public new byte AlphaBlendValue
		{
			get { return base.AlphaBlendValue; }
			set { base.AlphaBlendValue = value; }
		}

		public new bool TransparentColor
		{
			get { return base.TransparentColor; }
			set { base.TransparentColor = value; }
		}

		public new TColor TransparentColorValue
		{
			get { return base.TransparentColorValue; }
			set { base.TransparentColorValue = value; }
		}

		public new TMenuItem WindowMenu
		{
			get { return base.WindowMenu; }
			set { base.WindowMenu = value; }
		}

		public new bool AutoScroll
		{
			get { return base.AutoScroll; }
			set { base.AutoScroll = value; }
		}

		public new TControlScrollBar HorzScrollBar
		{
			get { return base.HorzScrollBar; }
			set { base.HorzScrollBar = value; }
		}

		public new TControlScrollBar VertScrollBar
		{
			get { return base.VertScrollBar; }
			set { base.VertScrollBar = value; }
		}

		public new TPopupMenu PopupMenu
		{
			get { return base.PopupMenu; }
			set { base.PopupMenu = value; }
		}

		/// <summary>
		/// Read-only here, and typed as TForm; it takes the base value without a cast.
		/// </summary>
		public new TForm ActiveMDIChild
		{
			get { return base.ActiveMDIChild; }
		}

		/// <summary>
		/// Read-only: the count comes from the base class and cannot be set through TForm.
		/// </summary>
		public new int MDIChildCount
		{
			get { return base.MDIChildCount; }
		}

		/// <summary>
		/// Getter and setter pairs such as this one pass the delegate through unchanged; the event
		/// accessors below add to and remove from the base event.
		/// </summary>
		public new TNotifyEvent get_OnActivate()
		{
			return base.get_OnActivate();
		}

		public new void set_OnActivate(TNotifyEvent Value)
		{
			base.set_OnActivate(Value);
		}

		public new event TNotifyEvent OnActivate
		{
			// A handler added through a TForm reference goes on the base event, so a TCustomForm
			// reference to the same form can remove it.
			add { base.OnActivate += value; }
			remove { base.OnActivate -= value; }
		}

		public new TNotifyEvent get_OnDeactivate()
		{
			return base.get_OnDeactivate();
		}

		public new void set_OnDeactivate(TNotifyEvent Value)
		{
			base.set_OnDeactivate(Value);
		}

		public new event TNotifyEvent OnDeactivate
		{
			add { base.OnDeactivate += value; }
			remove { base.OnDeactivate -= value; }
		}

		public new TCloseEvent get_OnClose()
		{
			return base.get_OnClose();
		}

		public new void set_OnClose(TCloseEvent Value)
		{
			base.set_OnClose(Value);
		}

		public new event TCloseEvent OnClose
		{
			add { base.OnClose += value; }
			remove { base.OnClose -= value; }
		}

		public new TCloseQueryEvent get_OnCloseQuery()
		{
			return base.get_OnCloseQuery();
		}

		public new void set_OnCloseQuery(TCloseQueryEvent Value)
		{
			base.set_OnCloseQuery(Value);
		}

		public new event TCloseQueryEvent OnCloseQuery
		{
			add { base.OnCloseQuery += value; }
			remove { base.OnCloseQuery -= value; }
		}

		public new TNotifyEvent get_OnCreate()
		{
			return base.get_OnCreate();
		}

		public new void set_OnCreate(TNotifyEvent Value)
		{
			base.set_OnCreate(Value);
		}

		/// <summary>
		/// Same forwarding as the other events. A handler added here after the constructor returns
		/// cannot take part in that constructor's DoCreate call.
		/// </summary>
		public new event TNotifyEvent OnCreate
		{
			add { base.OnCreate += value; }
			remove { base.OnCreate -= value; }
		}

		public new TNotifyEvent get_OnDestroy()
		{
			return base.get_OnDestroy();
		}

		public new void set_OnDestroy(TNotifyEvent Value)
		{
			base.set_OnDestroy(Value);
		}

		public new event TNotifyEvent OnDestroy
		{
			add { base.OnDestroy += value; }
			remove { base.OnDestroy -= value; }
		}

		public new TNotifyEvent get_OnHide()
		{
			return base.get_OnHide();
		}

		public new void set_OnHide(TNotifyEvent Value)
		{
			base.set_OnHide(Value);
		}

		public new event TNotifyEvent OnHide
		{
			add { base.OnHide += value; }
			remove { base.OnHide -= value; }
		}

		public new TNotifyEvent get_OnShow()
		{
			return base.get_OnShow();
		}

		public new void set_OnShow(TNotifyEvent Value)
		{
			base.set_OnShow(Value);
		}

		public new event TNotifyEvent OnShow
		{
			add { base.OnShow += value; }
			remove { base.OnShow -= value; }
		}

		public new TNotifyEvent get_OnPaint()
		{
			return base.get_OnPaint();
		}

		public new void set_OnPaint(TNotifyEvent Value)
		{
			base.set_OnPaint(Value);
		}

		public new event TNotifyEvent OnPaint
		{
			add { base.OnPaint += value; }
			remove { base.OnPaint -= value; }
		}

		public new TShortCutEvent get_OnShortCut()
		{
			return base.get_OnShortCut();
		}

		public new void set_OnShortCut(TShortCutEvent Value)
		{
			base.set_OnShortCut(Value);
		}

		public new event TShortCutEvent OnShortCut
		{
			add { base.OnShortCut += value; }
			remove { base.OnShortCut -= value; }
		}

		public new THelpEvent get_OnHelp()
		{
			return base.get_OnHelp();
		}

		public new void set_OnHelp(THelpEvent Value)
		{
			base.set_OnHelp(Value);
		}

		public new event THelpEvent OnHelp
		{
			add { base.OnHelp += value; }
			remove { base.OnHelp -= value; }
		}

		public new TNotifyEvent get_OnResize()
		{
			return base.get_OnResize();
		}

		public new void set_OnResize(TNotifyEvent Value)
		{
			base.set_OnResize(Value);
		}

		public new event TNotifyEvent OnResize
		{
			add { base.OnResize += value; }
			remove { base.OnResize -= value; }
		}

		public new TNotifyEvent get_OnClick()
		{
			return base.get_OnClick();
		}

		public new void set_OnClick(TNotifyEvent Value)
		{
			base.set_OnClick(Value);
		}

		public new event TNotifyEvent OnClick
		{
			add { base.OnClick += value; }
			remove { base.OnClick -= value; }
		}

		public new TKeyEvent get_OnKeyDown()
		{
			return base.get_OnKeyDown();
		}

		public new void set_OnKeyDown(TKeyEvent Value)
		{
			base.set_OnKeyDown(Value);
		}

		public new event TKeyEvent OnKeyDown
		{
			add { base.OnKeyDown += value; }
			remove { base.OnKeyDown -= value; }
		}

		/// <summary>
		/// Chains to TCustomForm's class reference; Create and CreateNew override the parent's
		/// versions to build TForm.
		/// </summary>
		[ComVisible(false), CLSCompliant(false)]
		public class MetaClass : TCustomForm.MetaClass
		{
			public static TForm.MetaClass Instance;

			/// <summary>
			/// Sets Instance first, then runs TForm's type initializer, so TForm's static setup has
			/// been done before the class reference is first used.
			/// </summary>
			static MetaClass()
			{
				TForm.MetaClass.Instance = new TForm.MetaClass();
				RuntimeHelpers.RunClassConstructor(typeof(TForm).TypeHandle);
			}

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TForm).TypeHandle;
				// Links this class reference to its parent's shared Instance, forming the chain
				// from TForm up to TCustomForm.
				FClassParent = TCustomForm.MetaClass.Instance;
			}

			/// <summary>
			/// Uses the one-argument constructor, so Dummy is 0 and Marker is Default.
			/// </summary>
			public override object Create(Component AOwner)
			{
				object Result = new TForm(AOwner);
				return Result;
			}

			/// <summary>
			/// Passes the caller's Dummy and Marker through, unlike Create.
			/// </summary>
			public override object CreateNew(Component AOwner, [Optional, DefaultParameterValue(0)] int Dummy, [In, Optional, DefaultParameterValue(TCustomForm.CreateNewMarker.Default)] TCustomForm.CreateNewMarker Marker)
			{
				object Result = new TForm(AOwner, Dummy, Marker);
				return Result;
			}
		}
	}
}
