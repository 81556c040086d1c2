using System;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>
	/// A control being docked: where it would go (DockRect, in screen coordinates), on which
	/// side of which client of the target it is dropped.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TDragDockObject
	{
		internal TControl FControl;
		internal TRect FDockRect;
		internal TPoint FDragPos;
		internal TAlign FDropAlign;
		internal TControl FDropOnControl;
		internal TWinControl FDragTarget;

		static TDragDockObject()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		public TDragDockObject(TControl AControl)
		{
			FControl = AControl;
			FDropAlign = TAlign.alClient;
			if (AControl != null)
			{
				FDockRect = AControl.BoundsRect;
				if (AControl.Parent != null)
				{
					TPoint LOrigin = AControl.Parent.ClientOrigin;
					Elrevia.Vcl.Units.Types.OffsetRect(ref FDockRect, LOrigin.X, LOrigin.Y);
				}
			}
		}

		public TControl Control
		{
			get { return FControl; }
		}

		public TRect DockRect
		{
			get { return FDockRect; }
			set { FDockRect = value; }
		}

		public TPoint DragPos
		{
			get { return FDragPos; }
			set { FDragPos = value; }
		}

		public TAlign DropAlign
		{
			get { return FDropAlign; }
			set { FDropAlign = value; }
		}

		public TControl DropOnControl
		{
			get { return FDropOnControl; }
			set { FDropOnControl = value; }
		}
	}

	/// <summary>
	/// The default dock manager: the clients of a dock site share its client area side by side
	/// (docked left or right) or one above the other (docked top or bottom), in insertion order.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Controls")]
	public class TDockTree : IDockManager
	{
		internal TWinControl FDockSite;
		internal TList FClients;
		internal TDockOrientation FOrientation;
		internal int FUpdateCount;

		static TDockTree()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		public TDockTree(TWinControl DockSite)
		{
			FDockSite = DockSite;
			FClients = new TList();
			FOrientation = TDockOrientation.doNoOrient;
		}

		private static TDockOrientation OrientationOf(TAlign Align)
		{
			switch (Align)
			{
			case TAlign.alLeft:
			case TAlign.alRight:
				return TDockOrientation.doHorizontal;
			case TAlign.alTop:
			case TAlign.alBottom:
				return TDockOrientation.doVertical;
			default:
				return TDockOrientation.doNoOrient;
			}
		}

		/// <summary>Before DropCtl for alLeft and alTop, after it otherwise; at the end with no DropCtl.</summary>
		public void InsertControl(TControl Control, TAlign InsertAt, TControl DropCtl)
		{
			if (FClients.IndexOf(Control) >= 0)
				FClients.Remove(Control);
			if (FOrientation == TDockOrientation.doNoOrient)
				FOrientation = OrientationOf(InsertAt);
			int LIndex = DropCtl != null ? FClients.IndexOf(DropCtl) : -1;
			if (LIndex < 0)
				LIndex = InsertAt == TAlign.alLeft || InsertAt == TAlign.alTop ? 0 : FClients.Count;
			else if (InsertAt != TAlign.alLeft && InsertAt != TAlign.alTop)
				LIndex++;
			FClients.Insert(LIndex, Control);
			ResetBounds(true);
		}

		public void RemoveControl(TControl Control)
		{
			FClients.Remove(Control);
			if (FClients.Count == 0)
				FOrientation = TDockOrientation.doNoOrient;
			ResetBounds(true);
		}

		/// <summary>Gives each visible client its share of the site's client area.</summary>
		public void ResetBounds(bool Force)
		{
			if (FUpdateCount > 0 || !FDockSite.HandleAllocated())
				return;
			FUpdateCount++;
			try
			{
				TList LVisible = new TList();
				try
				{
					for (int I = 0; I < FClients.Count; I++)
					{
						if ((FClients[I] as TControl).Visible)
							LVisible.Add(FClients[I]);
					}
					TRect R = FDockSite.ClientRect;
					int N = LVisible.Count;
					for (int I = 0; I < N; I++)
					{
						TControl LControl = LVisible[I] as TControl;
						if (FOrientation == TDockOrientation.doVertical)
						{
							int H = (R.Bottom - R.Top) / N;
							int Y = R.Top + I * H;
							LControl.SetBounds(R.Left, Y, R.Right - R.Left, I == N - 1 ? R.Bottom - Y : H);
						}
						else
						{
							int W = (R.Right - R.Left) / N;
							int X = R.Left + I * W;
							LControl.SetBounds(X, R.Top, I == N - 1 ? R.Right - X : W, R.Bottom - R.Top);
						}
					}
				}
				finally
				{
					LVisible.Free();
				}
			}
			finally
			{
				FUpdateCount--;
			}
		}

		/// <summary>
		/// DockRect comes as the site's window rectangle: it becomes the half of DropCtl (or of
		/// the site) on the DropAlign side, or the whole of it for alClient.
		/// </summary>
		public void PositionDockRect(TControl Client, TControl DropCtl, TAlign DropAlign, ref TRect DockRect)
		{
			TRect R = DockRect;
			if (DropCtl != null && DropCtl.Parent == FDockSite)
			{
				TPoint LOrigin = FDockSite.ClientOrigin;
				R = DropCtl.BoundsRect;
				Elrevia.Vcl.Units.Types.OffsetRect(ref R, LOrigin.X, LOrigin.Y);
			}
			switch (DropAlign)
			{
			case TAlign.alLeft:
				R.Right = R.Left + (R.Right - R.Left) / 2;
				break;
			case TAlign.alRight:
				R.Left = R.Left + (R.Right - R.Left) / 2;
				break;
			case TAlign.alTop:
				R.Bottom = R.Top + (R.Bottom - R.Top) / 2;
				break;
			case TAlign.alBottom:
				R.Top = R.Top + (R.Bottom - R.Top) / 2;
				break;
			}
			DockRect = R;
		}

		/// <summary>The class reference the dock sites make their default dock manager from.</summary>
		[CLSCompliant(false)]
		public class MetaClass : TMetaClass
		{
			public static TDockTree.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TDockTree.MetaClass();
				RuntimeHelpers.RunClassConstructor(typeof(TDockTree).TypeHandle);
			}

			public MetaClass()
			{
				FInstanceTypeHandle = typeof(TDockTree).TypeHandle;
			}

			public virtual object CreateInstance(TWinControl DockSite)
			{
				object Result = new TDockTree(DockSite);
				return Result;
			}
		}
	}
}
