/*
 * Walks a TTaskDialogButtons collection by index for foreach-style loops, as FindButton and
 * SetInitialState do. MoveNext and Current share one index that starts before the first item. The
 * remaining members pass straight through to TObjectHelper for class-reference and message
 * queries.
 */
using System;
using System.ComponentModel;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
    [Elrevia.Delphi.TUnitName("Elrevia.Vcl.Dialogs")]
    public class TTaskDialogButtonsEnumerator
    {
        /// <summary>
        /// Class reference for the enumerator; Create builds one over the given collection.
        /// </summary>
        [System.CLSCompliant(false)]
        [System.Runtime.InteropServices.ComVisible(false)]
        public class MetaClass : Elrevia.Delphi.TMetaClass
        {
            public static MetaClass Instance = new MetaClass();
            public MetaClass() 
            {
                FInstanceTypeHandle = typeof(TTaskDialogButtonsEnumerator).TypeHandle;
            }
            
            /// <summary>
            /// Ensures the enumerator's static constructor, which in turn runs the one of
            /// Elrevia.Vcl.Units.Dialogs, has run.
            /// </summary>
            static MetaClass()
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TTaskDialogButtonsEnumerator).TypeHandle);
            }
            public virtual object Create(TTaskDialogButtons ACollection) 
            {
                object Result;
                Result = new TTaskDialogButtonsEnumerator(ACollection);
                return Result;
            }
        }
        static TTaskDialogButtonsEnumerator()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Dialogs).TypeHandle);
        }
        
        /// <summary>
        /// Index of the current item; it is -1 before the first MoveNext.
        /// </summary>
        internal int FIndex;
        /// <summary>
        /// Collection being walked; the enumerator reads its Count and indexer on every step.
        /// </summary>
        internal TTaskDialogButtons FCollection;
        public TTaskDialogButtonsEnumerator(TTaskDialogButtons ACollection)
        {
            FIndex = -1;
            FCollection = ACollection;
        }
        
        /// <summary>
        /// Reads the collection indexer at FIndex, so the result is meaningful only after MoveNext
        /// has returned true.
        /// </summary>
        public TTaskDialogBaseButtonItem GetCurrent()
        {
            TTaskDialogBaseButtonItem Result;
            Result = FCollection[FIndex];
            return Result;
        }
        /// <summary>
        /// Advances only while another item exists. With two items, the first call moves to 0, the
        /// second to 1, and the third returns false and leaves the index at 1. On an empty
        /// collection, -1 &lt; -1 is false, so the very first call returns false.
        /// </summary>
        public bool MoveNext()
        {
            bool Result;
            // Count is read on every call, so items added during the walk are still reached.
            Result = FIndex < FCollection.Count - 1;
            if (Result)
            {
                FIndex++;
            }
            return Result;
        }
        [System.ComponentModel.Browsable(false)]
        public TTaskDialogBaseButtonItem Current
        {
            get
            {
                TTaskDialogBaseButtonItem Result;
                Result = GetCurrent();
                return Result;
            }
        }
        #region Free
        /// <summary>
        /// Free and the class-query members below forward to TObjectHelper, passing either this
        /// instance or the given class reference.
        /// </summary>
        public void Free()
        {
            TObjectHelper.Free(this);
        }
        #endregion Free

        #region ClassType
        [return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
        public Elrevia.Delphi.TMetaClass ClassType()
        {
            return TObjectHelper.ClassType(this);
        }
        #endregion ClassType

        #region ClassName
        /// <summary>
        /// Static class-level queries take the class reference as Self instead of an instance.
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
