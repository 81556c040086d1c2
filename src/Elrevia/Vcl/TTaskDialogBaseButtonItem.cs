/*
 * Models one task dialog button as a collection item. It keeps the caption, the enabled flag and
 * the modal result locally. While the owning TCustomTaskDialog has a window handle, it pushes
 * enable and click changes to that dialog with SendMessage, using the modal result as the button
 * ID. The button text for the native dialog comes from the virtual GetButtonText and is copied
 * into an unmanaged wide string that this item owns; that string is freed on the next request and
 * again on Dispose. Default status is not stored here but in the owning TTaskDialogButtons, which
 * holds one default button for the whole collection.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
    [Elrevia.Delphi.TUnitName("Elrevia.Vcl.Dialogs")]
    public class TTaskDialogBaseButtonItem : TCollectionItem
    {
        /// <summary>
        /// Class reference the collection uses to create items of this exact type; Create builds a
        /// new item inside the given collection.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class MetaClass : TCollectionItem.MetaClass
        {
            public static MetaClass Instance = new MetaClass();
            public MetaClass() 
            {
                FInstanceTypeHandle = typeof(TTaskDialogBaseButtonItem).TypeHandle;
                FClassParent = TCollectionItem.MetaClass.Instance;
            }
            
            /// <summary>
            /// Ensures the item class's static constructor, and through it the one of
            /// Elrevia.Vcl.Units.Dialogs, has run before the metaclass is used.
            /// </summary>
            static MetaClass()
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TTaskDialogBaseButtonItem).TypeHandle);
            }
            public override object Create(TCollection Collection) 
            {
                object Result;
                Result = new TTaskDialogBaseButtonItem(Collection);
                return Result;
            }
        }
        static TTaskDialogBaseButtonItem()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
        }
        
        internal string      FCaption;
        /// <summary>
        /// Owning dialog, taken from the collection owner in the constructor; null when that owner
        /// is not a TCustomTaskDialog.
        /// </summary>
        internal TCustomTaskDialog      FClient;
        internal bool      FEnabled;
        internal TModalResult      FModalResult;
        /// <summary>
        /// Unmanaged copy of the button text last handed out by TextWStr; zero until the first
        /// read.
        /// </summary>
        internal IntPtr      FTextWStr;
        /// <summary>
        /// True only when the collection's DefaultButton is this very item; the cast expects the
        /// collection to be a TTaskDialogButtons.
        /// </summary>
        internal bool GetDefault()
        {
            bool Result;
            Result = object.Equals((Collection as TTaskDialogButtons).DefaultButton, this);
            return Result;
        }
        
        /// <summary>
        /// Each call rebuilds the text from GetButtonText and releases the previous buffer first,
        /// so a pointer from an earlier read is no longer valid once TextWStr is read again.
        /// </summary>
        internal IntPtr GetTextWStr()
        {
            IntPtr Result;
            string S;
            S = GetButtonText();
            if (FTextWStr != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(FTextWStr);
            }
            FTextWStr = Elrevia.Vcl.Units.Dialogs.AllocCoTaskMemStr(S);
            Result = FTextWStr;
            return Result;
        }
        
        /// <summary>
        /// Only a real change is checked. An empty Value throws with the
        /// SInvalidTaskDlgButtonCaption resource text, but assigning an empty string while the
        /// caption is already empty, as on a new item, does nothing.
        /// </summary>
        internal void SetCaption([System.Runtime.InteropServices.In] string Value)
        {
            if (Elrevia.Delphi.Units.System.CompareStrings(Value, FCaption) != 0)
            {
                if (Elrevia.Delphi.Units.System.CompareStrings(Value, "") == 0)
                {
                    throw ExceptionHelper.CreateRes(Elrevia.Delphi.Units.System.ClassRefOfType(typeof(System.Exception).TypeHandle), Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SInvalidTaskDlgButtonCaption"));
                }
                FCaption = Value;
            }
        }
        
        /// <summary>
        /// Clearing Default sets the collection's default to null only when this button holds it.
        /// </summary>
        internal void SetDefault([System.Runtime.InteropServices.In] bool Value)
        {
            // True takes the collection's single default slot, displacing whichever button held it
            // before.
            if (Value)
            {
                (Collection as TTaskDialogButtons).DefaultButton = this;
            }
            else if ((Collection as TTaskDialogButtons).DefaultButton == this)
            {
                (Collection as TTaskDialogButtons).DefaultButton = null;
            }
        }
        
        /// <summary>
        /// Stores and forwards only a real change. With no dialog handle yet, DoSetEnabled sends
        /// nothing, and SetInitialState can push a disabled state later.
        /// </summary>
        internal void SetEnabled([System.Runtime.InteropServices.In] bool Value)
        {
            if (Value != FEnabled)
            {
                FEnabled = Value;
                DoSetEnabled();
            }
        }
        
        /// <summary>
        /// Asks the open dialog to click the button whose ID equals FModalResult; does nothing
        /// while the dialog has no handle.
        /// </summary>
        protected virtual void DoButtonClick()
        {
            if (FClient.Handle != System.IntPtr.Zero)
            {
                Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_CLICK_BUTTON, new System.IntPtr((int) FModalResult), System.IntPtr.Zero);
            }
        }
        
        protected virtual void DoSetEnabled()
        {
            if (FClient.Handle != System.IntPtr.Zero)
            {
                // The flag travels in lParam as -1 for true and 0 for false, with the modal result
                // as the button ID in wParam.
                Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_ENABLE_BUTTON, new System.IntPtr((int) FModalResult), new System.IntPtr(-  (FEnabled != false ? 1 : 0)));
            }
        }
        
        /// <summary>
        /// Base text is just the caption; an override may return more, and GetTextWStr picks up
        /// whatever it returns.
        /// </summary>
        protected virtual string GetButtonText()
        {
            string Result;
            Result = FCaption;
            return Result;
        }
        
        
        protected TCustomTaskDialog Client
        {
            get
            {
                TCustomTaskDialog Result;
                Result = FClient;
                return Result;
            }
        }
        
        /// <summary>
        /// Falls back to the inherited display name when the caption is empty.
        /// </summary>
        protected internal override string GetDisplayName()
        {
            string Result;
            Result = FCaption;
            if (Elrevia.Delphi.Units.System.CompareStrings(Result, "") == 0)
            {
                Result = base.GetDisplayName();
            }
            return Result;
        }
        
        /// <summary>
        /// Button ID that the native dialog reports and that the click and enable messages address;
        /// the setter only stores the value and sends nothing.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public TModalResult ModalResult
        {
            get
            {
                TModalResult Result;
                Result = FModalResult;
                return Result;
            }
            set
            {
                FModalResult = value;
            }
        }
        
        [System.ComponentModel.Browsable(false)]
        public IntPtr TextWStr
        {
            get
            {
                IntPtr Result;
                Result = GetTextWStr();
                return Result;
            }
        }
        
        [System.ComponentModel.Browsable(true)]
        public string Caption
        {
            get
            {
                string Result;
                Result = FCaption;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetCaption(value);
            }
        }
        
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue((System.Int16) (0))]
        public bool Default
        {
            get
            {
                bool Result;
                Result = GetDefault();
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetDefault(value);
            }
        }
        
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue((System.Int16) (-1))]
        public bool Enabled
        {
            get
            {
                bool Result;
                Result = FEnabled;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetEnabled(value);
            }
        }
        
        /// <summary>
        /// Starts with an empty caption, enabled, and a modal result of ID + 100, so the item with
        /// ID 0 starts at 100 and the item with ID 3 at 103.
        /// </summary>
        public TTaskDialogBaseButtonItem(TCollection Collection) : base(Collection)
        {
            FCaption = "";
            FClient = Collection.Owner() as TCustomTaskDialog;
            FEnabled = true;
            FModalResult = ((TModalResult) (ID + 100));
            FTextWStr = System.IntPtr.Zero;
        }
        /// <summary>
        /// Frees the text buffer before the inherited disposal; the Disposed_ flag turns any later
        /// call into a no-op.
        /// </summary>
        public override void Dispose()
        {
            if (!Disposed_)
            {
                if (FTextWStr != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(FTextWStr);
                }
                base.Dispose();
                Disposed_ = true;
            }
        }
        
        
        public void Click()
        {
            DoButtonClick();
        }
        /// <summary>
        /// Pushes only a disabled state, so an enabled button sends nothing here; DoSetEnabled also
        /// skips sending while the dialog has no handle.
        /// </summary>
        public virtual void SetInitialState()
        {
            if (!FEnabled)
            {
                DoSetEnabled();
            }
        }
    }
}
