/*
 * Extends the base button with a command-link hint and an elevation-required flag. The hint is
 * appended to the caption in the text handed to the native dialog, but only when the owning dialog
 * uses command links. The elevation flag is pushed to an open dialog when it changes, or by
 * SetInitialState.
 */
using System;
using System.Windows;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
    [Elrevia.Delphi.TUnitName("Elrevia.Vcl.Dialogs")]
    public class TTaskDialogButtonItem : TTaskDialogBaseButtonItem
    {
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class MetaClass : TTaskDialogBaseButtonItem.MetaClass
        {
            public static MetaClass Instance = new MetaClass();
            public MetaClass() 
            {
                FInstanceTypeHandle = typeof(TTaskDialogButtonItem).TypeHandle;
                FClassParent = TTaskDialogBaseButtonItem.MetaClass.Instance;
            }
            
            static MetaClass()
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TTaskDialogButtonItem).TypeHandle);
            }
            public override object Create(TCollection Collection) 
            {
                object Result;
                Result = new TTaskDialogButtonItem(Collection);
                return Result;
            }
        }
        static TTaskDialogButtonItem()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
        }
        
        /// <summary>
        /// Second text line for command links. It is only stored, so a change reaches the dialog
        /// the next time TextWStr is read.
        /// </summary>
        internal string FCommandLinkHint;
        internal bool FElevationRequired;
        internal void DoSetElevationRequired()
        {
            if (Client.Handle != System.IntPtr.Zero)
            {
                // True is sent as -1 and false as 0.
                Elrevia.Vcl.Units.Windows.SendMessage(Client.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_BUTTON_ELEVATION_REQUIRED_STATE, new System.IntPtr((int) ModalResult), new System.IntPtr(-  (FElevationRequired != false ? 1 : 0)));
            }
        }
        
        /// <summary>
        /// Stores and forwards only a real change; DoSetElevationRequired sends nothing while the
        /// dialog has no handle.
        /// </summary>
        internal void SetElevationRequired([System.Runtime.InteropServices.In] bool Value)
        {
            if (Value != FElevationRequired)
            {
                FElevationRequired = Value;
                DoSetElevationRequired();
            }
        }
        
        /// <summary>
        /// With a non-empty hint and either command-link flag set, the text becomes caption, line
        /// break, hint. For example, caption Save with hint Keeps changes yields Save\nKeeps
        /// changes. In every other case the base caption is used.
        /// </summary>
        protected override string GetButtonText()
        {
            string Result;
            if (Elrevia.Delphi.Units.System.CompareStrings(FCommandLinkHint, "") != 0)
            {
                if ((Client.Flags & TTaskDialogFlags.tfUseCommandLinks) != 0 || (Client.Flags & TTaskDialogFlags.tfUseCommandLinksNoIcon) != 0)
                {
                    Result = Caption + "\n" + FCommandLinkHint;
                    return Result;
                }
            }
            Result = base.GetButtonText();
            return Result;
        }
        
        [System.ComponentModel.Browsable(true)]
        public string CommandLinkHint
        {
            get
            {
                string Result;
                Result = FCommandLinkHint;
                return Result;
            }
            set
            {
                FCommandLinkHint = value;
            }
        }
        
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue((System.Int16) (0))]
        public bool ElevationRequired
        {
            get
            {
                bool Result;
                Result = FElevationRequired;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetElevationRequired(value);
            }
        }
        
        /// <summary>
        /// Re-exposes the inherited ModalResult with Browsable(true), reading and writing the base
        /// property directly.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public TModalResult ModalResult
        {
            get
            {
                TModalResult Result;
                Result = base.ModalResult;
                return Result;
            }
            set
            {
                base.ModalResult = value;
            }
        }
        
        /// <summary>
        /// The default caption comes from the STaskDlgButtonCaption resource format with ID + 1 as
        /// its argument, so the item with ID 0 formats with 1. Assigning through Caption runs the
        /// non-empty check.
        /// </summary>
        public TTaskDialogButtonItem(TCollection Collection) : base(Collection)
        {
            string Format;
            Format = Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:STaskDlgButtonCaption");
            System.Object[] Args;
            Args = new System.Object[] {
                ID + 1
            };
            Caption = Elrevia.Vcl.Units.SysUtils.Format(Format, Args);
            FElevationRequired = false;
        }
        /// <summary>
        /// Sets the base state first, then sends the elevation flag only when it is set.
        /// </summary>
        public override void SetInitialState()
        {
            base.SetInitialState();
            if (FElevationRequired)
            {
                DoSetElevationRequired();
            }
        }
    }
}
