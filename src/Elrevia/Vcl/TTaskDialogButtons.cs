/*
 * Holds the button items of a task dialog, keeps track of which one is the default, and turns the
 * items into the unmanaged TASKDIALOG_BUTTON array the native dialog reads. Buttons copies each
 * item's modal result as the button ID, along with its freshly built text pointer, into a managed
 * array. It then marshals that array into one native buffer and keeps it until the next call or
 * Dispose. FindButton maps a modal result back to an item, and SetInitialState walks every item so
 * each can push its own state to an open dialog.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
    [Elrevia.Delphi.TUnitName("Elrevia.Vcl.Dialogs")]
    public class TTaskDialogButtons : TOwnedCollection
    {
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class MetaClass : TOwnedCollection.MetaClass
        {
            public static MetaClass Instance = new MetaClass();
            public MetaClass() 
            {
                FInstanceTypeHandle = typeof(TTaskDialogButtons).TypeHandle;
                FClassParent = TOwnedCollection.MetaClass.Instance;
            }
            
            static MetaClass()
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TTaskDialogButtons).TypeHandle);
            }
            public virtual object Create(System.MarshalByRefObject AOwner, [TAliasType(typeof(TCollectionItem.MetaClass))] TCollectionItem.MetaClass ItemClass) 
            {
                object Result;
                Result = new TTaskDialogButtons(AOwner, ItemClass);
                return Result;
            }
        }
        static TTaskDialogButtons()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
        }
        
        /// <summary>
        /// Managed staging array reused by Buttons and resized to the item count on each call.
        /// </summary>
        internal TASKDIALOG_BUTTON[]      FButtonList;
        /// <summary>
        /// Native buffer last returned by Buttons; it is released with FreeHGlobal before each
        /// rebuild and on Dispose.
        /// </summary>
        internal IntPtr      FButtonListPtr;
        /// <summary>
        /// The single default button; items read and write it through their Default property.
        /// </summary>
        internal TTaskDialogBaseButtonItem      FDefaultButton;
        /// <summary>
        /// An item that is not a TTaskDialogBaseButtonItem comes back as null from the as cast.
        /// </summary>
        internal TTaskDialogBaseButtonItem GetItem(int Index)
        {
            TTaskDialogBaseButtonItem Result;
            Result = base.GetItem(Index) as TTaskDialogBaseButtonItem;
            return Result;
        }
        
        /// <summary>
        /// Stores any value, null included, without checking that it belongs to this collection.
        /// </summary>
        internal void SetDefaultButton([System.Runtime.InteropServices.In] TTaskDialogBaseButtonItem Value)
        {
            if (!object.Equals(Value, FDefaultButton))
            {
                FDefaultButton = Value;
            }
        }
        
        internal void SetItem(int Index, [System.Runtime.InteropServices.In] TTaskDialogBaseButtonItem Value)
        {
            base.SetItem(Index, Value);
        }
        
        
        /// <summary>
        /// Frees the native button array before the inherited disposal; Disposed_ turns repeated
        /// calls into no-ops.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed_)
            {
                if (FButtonListPtr != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(FButtonListPtr);
                }
                base.Dispose();
                Disposed_ = true;
            }
        }
        
        [System.ComponentModel.Browsable(false)]
        public TTaskDialogBaseButtonItem DefaultButton
        {
            get
            {
                TTaskDialogBaseButtonItem Result;
                Result = FDefaultButton;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetDefaultButton(value);
            }
        }
        
        [System.ComponentModel.Browsable(false)]
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public TTaskDialogBaseButtonItem this[int Index]
        {
            get
            {
                TTaskDialogBaseButtonItem Result;
                Result = GetItem(Index);
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetItem(Index, value);
            }
        }
        
        public TTaskDialogButtons(System.MarshalByRefObject AOwner, [TAliasType(typeof(TCollectionItem.MetaClass))] TCollectionItem.MetaClass ItemClass) : base(AOwner, ItemClass)
        {
        }
        public TTaskDialogBaseButtonItem Add()
        {
            TTaskDialogBaseButtonItem Result;
            Result = base.Add() as TTaskDialogBaseButtonItem;
            return Result;
        }
        /// <summary>
        /// The returned pointer stays valid only until the next call or Dispose. Reading TextWStr
        /// also reallocates every item's text, so the text pointers inside an earlier array are
        /// freed too. With three items, indices 0 to 2 are filled and the buffer holds three
        /// entries.
        /// </summary>
        public IntPtr Buttons()
        {
            IntPtr Result;
            int Limit;
            // Math.Max keeps the new length from going below zero.
            System.Array.Resize(ref FButtonList, System.Math.Max(0, Count));
            Limit = Count - 1;
            for (int i = 0; i <= Limit; i++)
            {
                FButtonList[i].nButtonID = (int) (this[i].ModalResult);
                FButtonList[i].pszButtonText = this[i].TextWStr;
            }
            if (FButtonListPtr != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(FButtonListPtr);
            }
            FButtonListPtr = Elrevia.Vcl.Units.WinUtils.ArrayToNativeBuf(FButtonList, System.IntPtr.Zero);
            Result = FButtonListPtr;
            return Result;
        }
        /// <summary>
        /// Linear search that returns the first item whose modal result matches, or null when none
        /// does; duplicate modal results resolve to the lowest index.
        /// </summary>
        public TTaskDialogBaseButtonItem FindButton(TModalResult AModalResult)
        {
            TTaskDialogBaseButtonItem Result;
            TTaskDialogButtonsEnumerator Enumerator;
            TTaskDialogBaseButtonItem Button;
            Result = null;
            Enumerator = GetEnumerator();
            try {
            while (Enumerator.MoveNext())
            {
                Button = Enumerator.Current;
                if (Button.ModalResult == AModalResult)
                {
                    Result = Button;
                    Elrevia.Delphi.Units.System.CurrentException = null;
                    break;
                }
            }
            } finally { System.IDisposable Disposable = Enumerator as System.IDisposable; if (Disposable != null) Disposable.Dispose(); };
            return Result;
        }
        public TTaskDialogButtonsEnumerator GetEnumerator()
        {
            TTaskDialogButtonsEnumerator Result;
            Result = new TTaskDialogButtonsEnumerator(this);
            return Result;
        }
        /// <summary>
        /// Visits items in index order, and each item decides what, if anything, to send.
        /// </summary>
        public virtual void SetInitialState()
        {
            TTaskDialogButtonsEnumerator Enumerator;
            TTaskDialogBaseButtonItem Button;
            Enumerator = GetEnumerator();
            try {
            while (Enumerator.MoveNext())
            {
                Button = Enumerator.Current;
                Button.SetInitialState();
            }
            } finally { System.IDisposable Disposable = Enumerator as System.IDisposable; if (Disposable != null) Disposable.Dispose(); };
        }
    }
}
