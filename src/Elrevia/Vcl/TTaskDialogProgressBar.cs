/*
 * Mirrors the native task dialog progress bar. Each setter validates and stores its value, then
 * sends the matching TDM_ message at once if the owning dialog already has a window handle. Before
 * that, the values only accumulate, and Initialize pushes them all together. Range and position
 * are forwarded only in normal mode and marquee speed only in marquee mode, both decided by the
 * TDF_SHOW_MARQUEE_PROGRESS_BAR bit in the low 16 bits of the client's Flags, while the state is
 * forwarded in either mode. The persistence and class-query members hand their work to
 * TPersistentHelper and TObjectHelper.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
    /// <summary>
    /// Progress bar of the task dialog. Values are kept locally and forwarded to the open dialog;
    /// the marquee flag (tfShowMarqueeProgressBar) picks which settings are forwarded.
    /// </summary>
    [Elrevia.Delphi.TUnitName("Elrevia.Vcl.Dialogs")]
    public class TTaskDialogProgressBar : System.MarshalByRefObject, IPersistStream
    {
        /// <summary>
        /// Class reference for the progress bar; Create builds one bound to the given dialog.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        [System.CLSCompliant(false)]
        public class MetaClass : Elrevia.Delphi.TMetaClass
        {
            public static MetaClass Instance = new MetaClass();
            public MetaClass() 
            {
                FInstanceTypeHandle = typeof(TTaskDialogProgressBar).TypeHandle;
            }
            
            static MetaClass()
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TTaskDialogProgressBar).TypeHandle);
            }
            public virtual object Create(TCustomTaskDialog AClient) 
            {
                object Result;
                Result = new TTaskDialogProgressBar(AClient);
                return Result;
            }
        }
        /// <summary>
        /// Runs the static constructor of Elrevia.Vcl.Units.Dialogs before this class is first
        /// used.
        /// </summary>
        static TTaskDialogProgressBar()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
        }
        
        /// <summary>
        /// Dialog whose handle and flags decide whether messages are sent and which ones.
        /// </summary>
        internal TCustomTaskDialog      FClient;
        /// <summary>
        /// Marquee animation speed, sent in lParam together with the marquee switch.
        /// </summary>
        internal uint      FMarqueeSpeed;
        internal int      FMax;
        internal int      FMin;
        internal int      FPosition;
        /// <summary>
        /// Translated through Dialogs.ProgressBarStates before it is sent.
        /// </summary>
        internal TProgressBarState      FState;
        /// <summary>
        /// Speed is forwarded only when the marquee flag is set and a handle exists. Otherwise it
        /// is kept for Initialize.
        /// </summary>
        internal void SetMarqueeSpeed([System.Runtime.InteropServices.In] uint Value)
        {
            if (Value != FMarqueeSpeed)
            {
                FMarqueeSpeed = Value;
                if (FClient.Handle != System.IntPtr.Zero && (((ushort) (FClient.Flags) & Elrevia.Vcl.Units.CommCtrl.TDF_SHOW_MARQUEE_PROGRESS_BAR) != 0))
                {
                    // wParam -1 switches the marquee on, in the same -1-for-true form used
                    // elsewhere, and the speed goes in lParam.
                    Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_MARQUEE, new System.IntPtr(-1), new System.IntPtr(FMarqueeSpeed));
                }
            }
        }
        
        /// <summary>
        /// Max may not fall below Min, and the range is sent only in normal mode and only with a
        /// handle. To move the range from 0..100 to 200..300, set Max first: setting Min to 200
        /// while Max is still 100 throws.
        /// </summary>
        internal void SetMax([System.Runtime.InteropServices.In] int Value)
        {
            if (Value != FMax)
            {
                System.IntPtr Range = default(System.IntPtr);
                System.UInt16 LowWord;
                System.UInt16 HighWord;

                if (Value < FMin)
                {
                    // Fails with SPropertyOutOfRange, formatted with this class's name, before any
                    // field changes.
                    throw EInvalidOperation.CreateFmt(Elrevia.Vcl.EInvalidOperation.MetaClass.Instance, Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SPropertyOutOfRange"), new System.Object[] {
                        ClassName(Elrevia.Delphi.Units.System.ClassRefOf(this) as TTaskDialogProgressBar.MetaClass)
                    });
                }
                FMax = Value;
                if (FClient.Handle != System.IntPtr.Zero && ((ushort) (FClient.Flags) & Elrevia.Vcl.Units.CommCtrl.TDF_SHOW_MARQUEE_PROGRESS_BAR) == 0)
                {
                    // Min and Max are truncated to 16 bits and packed with Min in the low word and
                    // Max in the high word: Min 0 and Max 100 give 0 | 100 << 16 = 6553600. Values
                    // outside 0..65535 wrap, so Max 70000 is sent as 4464.
                    LowWord = (ushort) (FMin);
                    HighWord = (ushort) (FMax);
                    Range = new System.IntPtr(LowWord | HighWord << 16);
                    Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_RANGE, System.IntPtr.Zero, Range);
                }
            }
        }
        
        /// <summary>
        /// Mirror of SetMax: Min may not rise above Max, and the new pair is sent in the same
        /// packed form.
        /// </summary>
        internal void SetMin([System.Runtime.InteropServices.In] int Value)
        {
            if (Value != FMin)
            {
                System.IntPtr Range = default(System.IntPtr);
                System.UInt16 LowWord;
                System.UInt16 HighWord;

                if (Value > FMax)
                {
                    throw EInvalidOperation.CreateFmt(Elrevia.Vcl.EInvalidOperation.MetaClass.Instance, Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SPropertyOutOfRange"), new System.Object[] {
                        ClassName(Elrevia.Delphi.Units.System.ClassRefOf(this) as TTaskDialogProgressBar.MetaClass)
                    });
                }
                FMin = Value;
                if (FClient.Handle != System.IntPtr.Zero && ((ushort) (FClient.Flags) & Elrevia.Vcl.Units.CommCtrl.TDF_SHOW_MARQUEE_PROGRESS_BAR) == 0)
                {
                    LowWord = (ushort) (FMin);
                    HighWord = (ushort) (FMax);
                    Range = new System.IntPtr(LowWord | HighWord << 16);
                    Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_RANGE, System.IntPtr.Zero, Range);
                }
            }
        }
        
        /// <summary>
        /// Position is checked only against 0..65535, not against Min or Max, and it reaches the
        /// dialog only in normal mode.
        /// </summary>
        internal void SetPosition([System.Runtime.InteropServices.In] int Value)
        {
            if (Value != FPosition)
            {
                if (Value < 0 || Value > 65535)
                {
                    // The SOutOfRange message is formatted with the bounds 0 and 65535.
                    throw ExceptionHelper.CreateResFmt(Elrevia.Delphi.Units.System.ClassRefOfType(typeof(System.Exception).TypeHandle), Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SOutOfRange"), new System.Object[] {
                        (System.Byte) (0),
                        (System.UInt16) (65535)
                    });
                }
                FPosition = Value;
                if (FClient.Handle != System.IntPtr.Zero && ((ushort) (FClient.Flags) & Elrevia.Vcl.Units.CommCtrl.TDF_SHOW_MARQUEE_PROGRESS_BAR) == 0)
                {
                    Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_POS, new System.IntPtr(FPosition), System.IntPtr.Zero);
                }
            }
        }
        
        /// <summary>
        /// State is forwarded in both marquee and normal mode whenever a handle exists.
        /// </summary>
        internal void SetState([System.Runtime.InteropServices.In] TProgressBarState Value)
        {
            if (Value != FState)
            {
                FState = Value;
                if (FClient.Handle != System.IntPtr.Zero)
                {
                    // The enum's ordinal indexes the ProgressBarStates table to get the value sent
                    // in wParam.
                    Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_STATE, new System.IntPtr(Elrevia.Vcl.Units.Dialogs.ProgressBarStates[(int) ((byte) (FState))]), System.IntPtr.Zero);
                }
            }
        }
        
        
        /// <summary>
        /// Each property reads its field directly and writes through its setter, so every
        /// assignment goes through the validation and sending above.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(0)]
        public uint MarqueeSpeed
        {
            get
            {
                uint Result;
                Result = FMarqueeSpeed;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetMarqueeSpeed(value);
            }
        }
        
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(100)]
        public int Max
        {
            get
            {
                int Result;
                Result = FMax;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetMax(value);
            }
        }
        
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(0)]
        public int Min
        {
            get
            {
                int Result;
                Result = FMin;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetMin(value);
            }
        }
        
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(0)]
        public int Position
        {
            get
            {
                int Result;
                Result = FPosition;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetPosition(value);
            }
        }
        
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue((System.Int16) (0))]
        public TProgressBarState State
        {
            get
            {
                TProgressBarState Result;
                Result = FState;
                return Result;
            }
            [param: System.Runtime.InteropServices.In]
            set
            {
                SetState(value);
            }
        }
        
        /// <summary>
        /// Starts with range 0..100, position 0, speed 0 and pbsNormal, matching the DefaultValue
        /// attributes. Nothing is sent until a setter or Initialize runs with a handle.
        /// </summary>
        public TTaskDialogProgressBar(TCustomTaskDialog AClient)
        {
            TPersistentHelper.Create(this);
            FClient = AClient;
            FMax = 100;
            FMin = 0;
            FPosition = 0;
            FMarqueeSpeed = 0u;
            FState = TProgressBarState.pbsNormal;
        }
        /// <summary>
        /// The explicit IPersistStream members below forward to these virtual methods, so a
        /// subclass override is also reached through the interface.
        /// </summary>
        protected internal virtual void AssignTo(System.MarshalByRefObject Dest)
        {
            TPersistentHelper.AssignTo(this, Dest);
        }

        #region Ae.AssignTo
        void IPersistStream.AssignTo(System.MarshalByRefObject Dest)
        {
            this.AssignTo(Dest);
        }
        #endregion Ae.AssignTo
        protected internal virtual void DefineProperties(TFiler Filer)
        {
            TPersistentHelper.DefineProperties(this, Filer);
        }

        #region Ae.DefineProperties
        void IPersistStream.DefineProperties(TFiler Filer)
        {
            this.DefineProperties(Filer);
        }
        #endregion Ae.DefineProperties
        protected internal virtual System.MarshalByRefObject GetOwner()
        {
            return TPersistentHelper.GetOwner(this);
        }

        #region Ae.GetOwner
        System.MarshalByRefObject IPersistStream.GetOwner()
        {
            return this.GetOwner();
        }
        #endregion Ae.GetOwner
        /// <summary>
        /// Assign, GetNamePath and GetRootDesigner delegate to TPersistentHelper with this
        /// instance.
        /// </summary>
        public virtual void Assign(System.MarshalByRefObject Source)
        {
            TPersistentHelper.Assign(this, Source);
        }
        public virtual System.String GetNamePath()
        {
            return TPersistentHelper.GetNamePath(this);
        }
        public virtual IDesignerNotify GetRootDesigner()
        {
            return TPersistentHelper.GetRootDesigner(this);
        }
        /// <summary>
        /// Unlike the setters, it sends every message without testing the handle, so it belongs
        /// after the dialog window exists; from then on the setters keep the dialog in step.
        /// </summary>
        public void Initialize()
        {
            // The first message carries whether the marquee flag is set, as -1 or 0, before range or
            // speed is sent.
            Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_MARQUEE_PROGRESS_BAR, new System.IntPtr(-  ((((ushort) (FClient.Flags) & Elrevia.Vcl.Units.CommCtrl.TDF_SHOW_MARQUEE_PROGRESS_BAR) != 0) != false ? 1 : 0)), System.IntPtr.Zero);
            // With the flag set, only the speed is sent; otherwise range and then position, so the
            // position falls inside the new range.
            if ((((ushort) (FClient.Flags) & Elrevia.Vcl.Units.CommCtrl.TDF_SHOW_MARQUEE_PROGRESS_BAR) != 0))
            {
                Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_MARQUEE, new System.IntPtr(-1), new System.IntPtr(FMarqueeSpeed));
            }
            else
            {
                System.IntPtr Range = default(System.IntPtr);
                System.UInt16 LowWord;
                System.UInt16 HighWord;
                LowWord = (ushort) (FMin);
                HighWord = (ushort) (FMax);
                // Uses the same 16-bit packing as the setters, with Min in the low word and Max in
                // the high word.
                Range = new System.IntPtr(LowWord | HighWord << 16);
                Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_RANGE, System.IntPtr.Zero, Range);
                Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_POS, new System.IntPtr(FPosition), System.IntPtr.Zero);
            }
            // The state is sent last in both modes.
            Elrevia.Vcl.Units.Windows.SendMessage(FClient.Handle, Elrevia.Vcl.Units.CommCtrl.TDM_SET_PROGRESS_BAR_STATE, new System.IntPtr(Elrevia.Vcl.Units.Dialogs.ProgressBarStates[(int) ((byte) (FState))]), System.IntPtr.Zero);
        }
        /// <summary>
        /// Free and the class-query members below forward to TObjectHelper.
        /// </summary>
        public void Free()
        {
            TObjectHelper.Free(this);
        }

        #region ClassType
        [return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
        public Elrevia.Delphi.TMetaClass ClassType()
        {
            return TObjectHelper.ClassType(this);
        }
        #endregion ClassType

        #region ClassName
        /// <summary>
        /// Class-level queries take the class reference as Self; SetMax and SetMin call ClassName
        /// this way to build their error text.
        /// </summary>
        [TMethod((System.UInt32) (4))]
        public static System.String ClassName(MetaClass Self)
        {
            return TObjectHelper.ClassName(Self);
        }
        #endregion ClassName

        #region ClassNameIs
        [TMethod((System.UInt32) (4))]
        public static System.Boolean ClassNameIs(MetaClass Self, [System.Runtime.InteropServices.In] System.String Name)
        {
            return TObjectHelper.ClassNameIs(Self, Name);
        }
        #endregion ClassNameIs

        #region ClassParent
        [TMethod((System.UInt32) (4))]
        [return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
        public static Elrevia.Delphi.TMetaClass ClassParent(MetaClass Self)
        {
            return TObjectHelper.ClassParent(Self);
        }
        #endregion ClassParent

        #region ClassInfo
        [TMethod((System.UInt32) (4))]
        public static System.Type ClassInfo(MetaClass Self)
        {
            return TObjectHelper.ClassInfo(Self);
        }
        #endregion ClassInfo

        #region InheritsFrom
        [TMethod((System.UInt32) (4))]
        public static System.Boolean InheritsFrom(MetaClass Self, Elrevia.Delphi.TMetaClass AClass)
        {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }
        #endregion InheritsFrom

        #region MethodAddress
        [TMethod((System.UInt32) (4))]
        public static System.Reflection.MemberInfo MethodAddress(MetaClass Self, [System.Runtime.InteropServices.In] System.String AName)
        {
            return TObjectHelper.MethodAddress(Self, AName);
        }
        #endregion MethodAddress

        #region MethodName
        [TMethod((System.UInt32) (4))]
        public static System.String MethodName(MetaClass Self, System.Reflection.MemberInfo ACode)
        {
            return TObjectHelper.MethodName(Self, ACode);
        }
        #endregion MethodName

        #region FieldAddress
        /// <summary>
        /// Looks up a field by name on this instance through TObjectHelper.
        /// </summary>
        public System.Object FieldAddress([System.Runtime.InteropServices.In] System.String AName)
        {
            return TObjectHelper.FieldAddress(this, AName);
        }
        #endregion FieldAddress

        #region Dispatch
        /// <summary>
        /// Message is passed by reference so the helper can replace it.
        /// </summary>
        public void Dispatch(ref System.Object Message)
        {
            TObjectHelper.Dispatch(this, ref Message);
        }
        #endregion Dispatch
    }
}
