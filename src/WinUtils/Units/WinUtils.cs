using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl.Units
{
	/// <summary>The WinUtils unit: window procedures made from methods, hidden utility windows, and packing values for the system.</summary>
	[TUnitName("Elrevia.Vcl.WinUtils")]
	public sealed class WinUtils
	{
		private const string UtilWindowClassName = "TPUtilWindow";
		// Held here so the class's procedure stays alive while the class is registered.
		private static readonly TFNWndProc FDefWindowProc = Windows.DefWindowProc;

		static WinUtils()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Windows).TypeHandle);
			Initialize();
		}

		/// <summary>The module handle the library registers its window classes with.</summary>
		[return: THandle]
		public static IntPtr HInstance()
		{
			IntPtr Result = Marshal.GetHINSTANCE(typeof(WinUtils).Module);
			return Result;
		}

		/// <summary>A window procedure that hands each message to Method as a TMessage and answers its Result.</summary>
		public static TFNWndProc MakeObjectInstance(TWndMethod Method)
		{
			TFNWndProc Result = delegate (IntPtr Wnd, uint Msg, IntPtr WParam, IntPtr LParam)
			{
				TMessage Message = new TMessage(Msg, WParam, LParam);
				Method(ref Message);
				return Message.Result;
			};
			return Result;
		}

		/// <summary>Nothing is left to free: the procedure goes with its last reference.</summary>
		public static void FreeObjectInstance(TFNWndProc ObjectInstance)
		{
		}

		/// <summary>
		/// A hidden top-level window of the utility class whose procedure is Method, for code that
		/// needs a window only to receive messages.
		/// </summary>
		[return: THandle]
		public static IntPtr AllocateHWnd(TWndMethod Method)
		{
			TWndClassInfo TempClass;
			if ((int) Windows.GetClassInfo(HInstance(), UtilWindowClassName, out TempClass) == 0)
			{
				tagWNDCLASS UtilWindowClass = new tagWNDCLASS();
				UtilWindowClass.lpfnWndProc = Marshal.GetFunctionPointerForDelegate(FDefWindowProc);
				UtilWindowClass.hInstance = HInstance();
				UtilWindowClass.lpszClassName = UtilWindowClassName;
				Windows.RegisterClass(ref UtilWindowClass);
			}
			// WS_EX_TOOLWINDOW, WS_POPUP: never shown, not on the task bar.
			IntPtr Result = Windows.CreateWindowEx(0x80, UtilWindowClassName, "", 0x80000000, 0, 0, 0, 0, IntPtr.Zero, IntPtr.Zero, HInstance(), IntPtr.Zero);
			if (Method != null)
			{
				Windows.SetWindowLong(Result, -4, MakeObjectInstance(Method));
			}
			return Result;
		}

		public static void DeallocateHWnd([THandle] IntPtr Wnd)
		{
			Windows.DestroyWindow(Wnd);
		}

		/// <summary>A point packed as mouse messages carry it: X in the low word, Y in the high word.</summary>
		public static IntPtr PointToLParam(TPoint P)
		{
			IntPtr Result = (IntPtr) unchecked((int) (((uint) P.X & 0xFFFF) | ((uint) P.Y << 16)));
			return Result;
		}

		/// <summary>
		/// Copies the structs of Arr one after another into unmanaged memory: into Buf grown to fit,
		/// or a new block when Buf is zero. The caller frees the block with Marshal.FreeHGlobal.
		/// </summary>
		public static IntPtr ArrayToNativeBuf<T>(T[] Arr, IntPtr Buf) where T : struct
		{
			int Count = Arr == null ? 0 : Arr.Length;
			int Size = Marshal.SizeOf(typeof(T));
			IntPtr Bytes = (IntPtr) Math.Max(1, Count * Size);
			IntPtr Result = Buf == IntPtr.Zero ? Marshal.AllocHGlobal(Bytes) : Marshal.ReAllocHGlobal(Buf, Bytes);
			for (int I = 0; I < Count; I++)
			{
				Marshal.StructureToPtr(Arr[I], Result + I * Size, false);
			}
			return Result;
		}

		public static void Initialize()
		{
		}
	}
}
