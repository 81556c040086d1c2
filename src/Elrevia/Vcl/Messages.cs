using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

// The message records of the Messages unit. A record made from a message reads and writes that
// message's Msg, WParam, LParam and Result, and decodes its own fields from WParam and LParam as
// Windows packs them; UnwrapMessage gives the TMessage behind any record.
namespace Elrevia.Vcl
{
	/// <summary>
	/// What every message record is: a view of a TMessage. Msg, WParam, LParam and Result read and
	/// write that message, so a record made from a message writes its Result back to it, and any
	/// record can be made from any other.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Messages")]
	public abstract class TMessageRecord
	{
		// The message whose values this record shows; a TMessage made new is its own.
		private readonly TMessage FOriginal;
		private uint FMsg;
		private IntPtr FWParam;
		private IntPtr FLParam;
		private IntPtr FResult;

		static TMessageRecord()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Messages).TypeHandle);
		}

		/// <summary>A new message: a TMessage holds its own values, any other record a new TMessage.</summary>
		protected TMessageRecord()
		{
			FOriginal = this as TMessage ?? new TMessage();
		}

		protected TMessageRecord(TMessageRecord Message)
		{
			FOriginal = Message.FOriginal;
		}

		public uint Msg
		{
			get { return FOriginal.FMsg; }
			set { FOriginal.FMsg = value; }
		}

		public IntPtr WParam
		{
			get { return FOriginal.FWParam; }
			set { FOriginal.FWParam = value; }
		}

		public IntPtr LParam
		{
			get { return FOriginal.FLParam; }
			set { FOriginal.FLParam = value; }
		}

		public IntPtr Result
		{
			get { return FOriginal.FResult; }
			set { FOriginal.FResult = value; }
		}

		/// <summary>The TMessage this record shows.</summary>
		public TMessage OriginalMessage
		{
			get { return FOriginal; }
		}

		internal static ushort LoWord(IntPtr Value)
		{
			ushort Result = unchecked((ushort) Value.ToInt64());
			return Result;
		}

		internal static ushort HiWord(IntPtr Value)
		{
			ushort Result = unchecked((ushort) (Value.ToInt64() >> 16));
			return Result;
		}

		internal static TSmallPoint SmallPoint(IntPtr Value)
		{
			TSmallPoint Result;
			Result.X = unchecked((short) LoWord(Value));
			Result.Y = unchecked((short) HiWord(Value));
			return Result;
		}

		/// <summary>The struct LParam points to; an empty one when LParam is zero.</summary>
		internal T ReadLParam<T>() where T : struct
		{
			T Result = LParam == IntPtr.Zero ? default(T) : (T) Marshal.PtrToStructure(LParam, typeof(T));
			return Result;
		}

		internal void WriteLParam<T>(T Value) where T : struct
		{
			if (LParam != IntPtr.Zero)
			{
				Marshal.StructureToPtr(Value, LParam, false);
			}
		}
	}

	/// <summary>A message as a window procedure gets it.</summary>
	[TUnitName("Elrevia.Vcl.Messages")]
	public class TMessage : TMessageRecord
	{
		/// <summary>A window procedure's code reads the id as an int (WndProc's switch).</summary>
		public new int Msg
		{
			get { return (int) base.Msg; }
			set { base.Msg = (uint) value; }
		}

		public TMessage()
		{
		}

		public TMessage(uint AMsg, [THandle] IntPtr AWParam, [THandle] IntPtr ALParam)
		{
			base.Msg = AMsg;
			WParam = AWParam;
			LParam = ALParam;
		}

		/// <summary>A view of Message's TMessage: both read and write the same values.</summary>
		public TMessage(TMessageRecord Message) : base(Message)
		{
		}
	}

	/// <summary>
	/// A message that carries objects. A new one registers itself under an id that it puts in
	/// LParam, so the message can be sent as plain values and a record made from it at the other
	/// end reaches the same objects; Free (Dispose) ends the registration.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Messages")]
	public class TCMObjectMsg : TMessageRecord, IDisposable
	{
		private static readonly Dictionary<IntPtr, WeakReference> FCarriers = new Dictionary<IntPtr, WeakReference>();
		// Ids start above the small numbers that LParams often hold.
		private static long FNextId = 0x10000;
		private IntPtr FId;
		private readonly TCMObjectMsg FCarrier;
		private object FData;

		public TCMObjectMsg()
		{
			lock (FCarriers)
			{
				FId = (IntPtr) (++FNextId);
				FCarriers[FId] = new WeakReference(this);
			}
			LParam = FId;
			FCarrier = this;
		}

		public TCMObjectMsg(TMessageRecord Message) : base(Message)
		{
			FCarrier = Message as TCMObjectMsg;
			if (FCarrier == null)
			{
				lock (FCarriers)
				{
					if (FCarriers.TryGetValue(Message.LParam, out WeakReference Ref))
					{
						FCarrier = Ref.Target as TCMObjectMsg;
					}
				}
			}
			if (FCarrier == null)
			{
				FCarrier = this;
			}
			else
			{
				FCarrier = FCarrier.FCarrier;
			}
		}

		~TCMObjectMsg()
		{
			Release();
		}

		/// <summary>The object the message carries, shared by every record made from it.</summary>
		protected object Data
		{
			get { return FCarrier.FData; }
			set { FCarrier.FData = value; }
		}

		private void Release()
		{
			if (FId != IntPtr.Zero)
			{
				lock (FCarriers)
				{
					FCarriers.Remove(FId);
				}
				FId = IntPtr.Zero;
			}
		}

		public void Dispose()
		{
			Release();
			GC.SuppressFinalize(this);
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TCMChanged : TMessageRecord
	{
		public TCMChanged(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TCMChildKey : TMessageRecord
	{
		public TCMChildKey(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMActivate : TMessageRecord
	{
		public TWMActivate(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>WA_INACTIVE (0), WA_ACTIVE (1) or WA_CLICKACTIVE (2).</summary>
		public ushort Active
		{
			get { return LoWord(WParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMCharToItem : TMessageRecord
	{
		public TWMCharToItem(TMessageRecord Message) : base(Message)
		{
		}

		[THandle]
		public IntPtr ListBox
		{
			get { return LParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMCommand : TMessageRecord
	{
		public TWMCommand(TMessageRecord Message) : base(Message)
		{
		}

		public ushort ItemID
		{
			get { return LoWord(WParam); }
		}

		public ushort NotifyCode
		{
			get { return HiWord(WParam); }
		}

		[THandle]
		public IntPtr Ctl
		{
			get { return LParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMCompareItem : TMessageRecord
	{
		public TWMCompareItem(TMessageRecord Message) : base(Message)
		{
		}

		public tagCOMPAREITEMSTRUCT CompareItemStruct
		{
			get { return ReadLParam<tagCOMPAREITEMSTRUCT>(); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMContextMenu : TMessageRecord
	{
		public TWMContextMenu(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The screen point of the request; -1, -1 when it came from the keyboard.</summary>
		public TSmallPoint Pos
		{
			get { return SmallPoint(LParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMDeleteItem : TMessageRecord
	{
		public TWMDeleteItem(TMessageRecord Message) : base(Message)
		{
		}

		public tagDELETEITEMSTRUCT DeleteItemStruct
		{
			get { return ReadLParam<tagDELETEITEMSTRUCT>(); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMDrawItem : TMessageRecord
	{
		public TWMDrawItem(TMessageRecord Message) : base(Message)
		{
		}

		public tagDRAWITEMSTRUCT DrawItemStruct
		{
			get { return ReadLParam<tagDRAWITEMSTRUCT>(); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMEndSession : TMessageRecord
	{
		public TWMEndSession(TMessageRecord Message) : base(Message)
		{
		}

		public static explicit operator TWMEndSession(TMessage Message)
		{
			TWMEndSession Result = new TWMEndSession(Message);
			return Result;
		}

		/// <summary>Whether the session really ends.</summary>
		public LongBool EndSession
		{
			get { return (LongBool) unchecked((int) WParam.ToInt64()); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMEraseBkgnd : TMessageRecord
	{
		public TWMEraseBkgnd(TMessageRecord Message) : base(Message)
		{
		}

		public static explicit operator TWMEraseBkgnd(TMessage Message)
		{
			TWMEraseBkgnd Result = new TWMEraseBkgnd(Message);
			return Result;
		}

		[THandle]
		public IntPtr DC
		{
			get { return WParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMHelp : TMessageRecord
	{
		public TWMHelp(TMessageRecord Message) : base(Message)
		{
		}

		public tagHELPINFO HelpInfo
		{
			get { return ReadLParam<tagHELPINFO>(); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMInitMenuPopup : TMessageRecord
	{
		public TWMInitMenuPopup(TMessageRecord Message) : base(Message)
		{
		}

		[THandle]
		public IntPtr MenuPopup
		{
			get { return WParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMKey : TMessageRecord
	{
		public TWMKey(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The virtual key or character, in the low word of WParam.</summary>
		public ushort CharCode
		{
			get { return LoWord(WParam); }
			set { WParam = (IntPtr) ((WParam.ToInt64() & ~0xFFFFL) | value); }
		}

		/// <summary>Repeat count, scan code and the key flags.</summary>
		public IntPtr KeyData
		{
			get { return LParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMKillFocus : TMessageRecord
	{
		public TWMKillFocus(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMMDIActivate : TMessageRecord
	{
		public TWMMDIActivate(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The child being activated (the child's own WM_MDIACTIVATE carries it in LParam).</summary>
		[THandle]
		public IntPtr ActiveWnd
		{
			get { return LParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMMeasureItem : TMessageRecord
	{
		public TWMMeasureItem(TMessageRecord Message) : base(Message)
		{
		}

		[THandle]
		public IntPtr IDCtl
		{
			get { return WParam; }
		}

		/// <summary>The struct LParam points to; setting it writes the struct back there.</summary>
		public tagMEASUREITEMSTRUCT MeasureItemStruct
		{
			get { return ReadLParam<tagMEASUREITEMSTRUCT>(); }
			set { WriteLParam(value); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMMenuChar : TMessageRecord
	{
		public TWMMenuChar(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMMenuSelect : TMessageRecord
	{
		public TWMMenuSelect(TMessageRecord Message) : base(Message)
		{
		}

		public ushort IDItem
		{
			get { return LoWord(WParam); }
		}

		public ushort MenuFlag
		{
			get { return HiWord(WParam); }
		}

		[THandle]
		public IntPtr Menu
		{
			get { return LParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMMouse : TMessageRecord
	{
		public TWMMouse(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The MK_ flags of the buttons and keys held down.</summary>
		public IntPtr Keys
		{
			get { return WParam; }
		}

		public short XPos
		{
			get { return unchecked((short) LoWord(LParam)); }
		}

		public short YPos
		{
			get { return unchecked((short) HiWord(LParam)); }
		}

		public TSmallPoint Pos
		{
			get { return SmallPoint(LParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMMouseActivate : TMessageRecord
	{
		public TWMMouseActivate(TMessageRecord Message) : base(Message)
		{
		}

		[THandle]
		public IntPtr TopLevel
		{
			get { return WParam; }
		}

		public ushort HitTestCode
		{
			get { return LoWord(LParam); }
		}

		public ushort MouseMsg
		{
			get { return HiWord(LParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMNCCalcSize : TMessageRecord
	{
		public TWMNCCalcSize(TMessageRecord Message) : base(Message)
		{
		}

		public bool CalcValidRects
		{
			get { return WParam != IntPtr.Zero; }
		}

		/// <summary>
		/// The struct LParam points to; setting it writes the struct back there. When WParam is
		/// false Windows passes a single rectangle, which is rgrc0 here.
		/// </summary>
		public tagNCCALCSIZE_PARAMS CalcSize_Params
		{
			get
			{
				tagNCCALCSIZE_PARAMS Result;
				if (CalcValidRects)
				{
					Result = ReadLParam<tagNCCALCSIZE_PARAMS>();
				}
				else
				{
					Result = default(tagNCCALCSIZE_PARAMS);
					Result.rgrc0 = ReadLParam<TRect>();
				}
				return Result;
			}
			set
			{
				if (CalcValidRects)
				{
					WriteLParam(value);
				}
				else
				{
					WriteLParam(value.rgrc0);
				}
			}
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMNCCreate : TMessageRecord
	{
		public TWMNCCreate(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMNCHitMessage : TMessageRecord
	{
		public TWMNCHitMessage(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The HT value of where the mouse is.</summary>
		public IntPtr HitTest
		{
			get { return WParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMNCPaint : TMessageRecord
	{
		public TWMNCPaint(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The update region, or 1 for the whole window.</summary>
		[THandle]
		public IntPtr RGN
		{
			get { return WParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMNextDlgCtl : TMessageRecord
	{
		public TWMNextDlgCtl(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The control to focus when Handle is set; otherwise nonzero for the previous one.</summary>
		[THandle]
		public IntPtr CtlFocus
		{
			get { return WParam; }
		}

		public ushort Handle
		{
			get { return LoWord(LParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMNoParams : TMessageRecord
	{
		public TWMNoParams(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMNotify : TMessageRecord
	{
		public TWMNotify(TMessageRecord Message) : base(Message)
		{
		}

		public tagNMHDR NMHdr
		{
			get { return ReadLParam<tagNMHDR>(); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMPaint : TMessageRecord
	{
		public TWMPaint(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The DC to paint on; zero when the window is to begin its own paint.</summary>
		[THandle]
		public IntPtr DC
		{
			get { return WParam; }
			set { WParam = value; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMParentNotify : TMessageRecord
	{
		public TWMParentNotify(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>WM_CREATE (1), WM_DESTROY (2) or the mouse message.</summary>
		public ushort Event
		{
			get { return LoWord(WParam); }
		}

		/// <summary>The child window, for the create and destroy events.</summary>
		[THandle]
		public IntPtr ChildWnd
		{
			get { return LParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMPosition : TMessageRecord
	{
		public TWMPosition(TMessageRecord Message) : base(Message)
		{
		}

		public static explicit operator TWMPosition(TMessage Message)
		{
			TWMPosition Result = new TWMPosition(Message);
			return Result;
		}

		public short XPos
		{
			get { return unchecked((short) LoWord(LParam)); }
		}

		public short YPos
		{
			get { return unchecked((short) HiWord(LParam)); }
		}

		public TSmallPoint Pos
		{
			get { return SmallPoint(LParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMPrint : TMessageRecord
	{
		public TWMPrint(TMessageRecord Message) : base(Message)
		{
		}

		[THandle]
		public IntPtr DC
		{
			get { return WParam; }
		}

		/// <summary>The PRF_ flags of what to draw.</summary>
		public uint Flags
		{
			get { return unchecked((uint) LParam.ToInt64()); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMQueryEndSession : TMessageRecord
	{
		public TWMQueryEndSession(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMScroll : TMessageRecord
	{
		public TWMScroll(TMessageRecord Message) : base(Message)
		{
		}

		[THandle]
		public IntPtr ScrollBar
		{
			get { return LParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMSetCursor : TMessageRecord
	{
		public TWMSetCursor(TMessageRecord Message) : base(Message)
		{
		}

		[THandle]
		public IntPtr CursorWnd
		{
			get { return WParam; }
		}

		/// <summary>The HT value (signed: HTERROR is -2).</summary>
		public short HitTest
		{
			get { return unchecked((short) LoWord(LParam)); }
		}

		public ushort MouseMsg
		{
			get { return HiWord(LParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMSetFocus : TMessageRecord
	{
		public TWMSetFocus(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMShowWindow : TMessageRecord
	{
		public TWMShowWindow(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>0 for a ShowWindow call, else SW_PARENTCLOSING (1), SW_PARENTOPENING (3)...</summary>
		public IntPtr Status
		{
			get { return LParam; }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMSize : TMessageRecord
	{
		public TWMSize(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>SIZE_RESTORED (0), SIZE_MINIMIZED (1), SIZE_MAXIMIZED (2)...</summary>
		public int SizeType
		{
			get { return unchecked((int) WParam.ToInt64()); }
		}

		public ushort Width
		{
			get { return LoWord(LParam); }
		}

		public ushort Height
		{
			get { return HiWord(LParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMSysCommand : TMessageRecord
	{
		public TWMSysCommand(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The SC_ command; its low four bits are Windows' own.</summary>
		public int CmdType
		{
			get { return unchecked((int) WParam.ToInt64()); }
		}

		/// <summary>The character of an SC_KEYMENU command.</summary>
		public ushort Key
		{
			get { return LoWord(LParam); }
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMWinIniChange : TMessageRecord
	{
		public TWMWinIniChange(TMessageRecord Message) : base(Message)
		{
		}
	}

	[TUnitName("Elrevia.Vcl.Messages")]
	public class TWMWindowPosMsg : TMessageRecord
	{
		public TWMWindowPosMsg(TMessageRecord Message) : base(Message)
		{
		}

		/// <summary>The WINDOWPOS LParam points to; setting it writes the struct back there.</summary>
		public tagWINDOWPOS WindowPos
		{
			get { return ReadLParam<tagWINDOWPOS>(); }
			set { WriteLParam(value); }
		}
	}
}

// The structs that only messages carry, laid out as Windows lays them out.
namespace Elrevia.Vcl.Units
{
	[StructLayout(LayoutKind.Sequential)]
	public struct tagCOMPAREITEMSTRUCT
	{
		public uint CtlType;
		public uint CtlID;
		public IntPtr hwndItem;
		public uint itemID1;
		public IntPtr itemData1;
		public uint itemID2;
		public IntPtr itemData2;
		public uint dwLocaleId;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagDELETEITEMSTRUCT
	{
		public uint CtlType;
		public uint CtlID;
		public uint itemID;
		public IntPtr hwndItem;
		public IntPtr itemData;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagDRAWITEMSTRUCT
	{
		public uint CtlType;
		public uint CtlID;
		public uint itemID;
		public uint itemAction;
		public uint itemState;
		public IntPtr hwndItem;
		public IntPtr hDC;
		public TRect rcItem;
		public IntPtr itemData;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagMEASUREITEMSTRUCT
	{
		public uint CtlType;
		public uint CtlID;
		public uint itemID;
		public uint itemWidth;
		public uint itemHeight;
		public IntPtr itemData;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagHELPINFO
	{
		public uint cbSize;
		/// <summary>HELPINFO_WINDOW (1) or HELPINFO_MENUITEM (2).</summary>
		public int iContextType;
		public int iCtrlId;
		public IntPtr hItemHandle;
		public IntPtr dwContextId;
		public TPoint MousePos;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct tagNMHDR
	{
		public IntPtr hwndFrom;
		public IntPtr idFrom;
		public int code;
	}
}
