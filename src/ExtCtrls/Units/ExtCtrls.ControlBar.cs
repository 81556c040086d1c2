using System;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	// The control bar's band items.
	public sealed partial class ExtCtrls
	{
		/// <summary>The room around a band's control: the grabber on the left, a frame pixel pair elsewhere.</summary>
		public static readonly TRect DefaultInsets = new TRect(11, 2, 2, 2);

		/// <summary>A band row item at Pos, Width wide and Height high; Break and the laid-out values start equal.</summary>
		public static TDockPos CreateDockPos(TControl AControl, bool Break, bool Visible, TPoint Pos, int Width, int Height, TDockPos Parent, TRect Insets, int RowCount)
		{
			TDockPos Result = new TDockPos();
			Result.Control = AControl;
			Result.Break = Break;
			Result.TempBreak = Break;
			Result.Visible = Visible;
			Result.Pos = Pos;
			Result.TempPos = Pos;
			Result.Width = Width;
			Result.TempWidth = Width;
			Result.Height = Height;
			Result.Parent = Parent;
			Result.Insets = Insets;
			Result.RowCount = RowCount;
			return Result;
		}

		/// <summary>Takes the item and the rows below it (its SubItem chain) out of List.</summary>
		public static void FreeDockPos(TList List, TDockPos DockPos)
		{
			TDockPos LSubItem;
			if (DockPos.Parent != null)
			{
				DockPos.Parent.SubItem = null;
			}
			while (DockPos != null)
			{
				LSubItem = DockPos.SubItem;
				List.Remove(DockPos);
				DockPos.Free();
				DockPos = LSubItem;
			}
		}
	}
}
