/*
 * Defines a range-error exception derived from ArithmeticException, with a nested metaclass whose
 * three Create overloads mirror its constructors; first use of the metaclass runs the exception's
 * type initializer, which runs the System unit's.
 */
using System;
using System.Runtime;
using Elrevia.Delphi;
using Elrevia.Delphi.Units;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elrevia.Delphi
{
  [TUnitName("Elrevia.Delphi.System")]
  public class ERangeError : ArithmeticException
  {
    [ComVisible(false)]
    [CLSCompliant(false)]
    public class MetaClass : TMetaClass
    {
      /// <summary>
      /// Single shared metaclass, assigned by the static constructor before any static access
      /// returns.
      /// </summary>
      public static MetaClass Instance;
      public virtual object Create()
      {
        object Result = new ERangeError();
        return Result;
      }
      public virtual object Create(string message)
      {
        object Result = new ERangeError(message);
        return Result;
      }
      public virtual object Create(string message, Exception innerException)
      {
        object Result = new ERangeError(message, innerException);
        return Result;
      }
      public MetaClass()
      {
        // Records in the inherited handle field which type this metaclass produces.
        FInstanceTypeHandle = typeof (ERangeError).TypeHandle;
      }
      static MetaClass()
      {
        Instance = new MetaClass();
        // Forces ERangeError's static constructor, which chains to Units.System, so that unit is
        // initialized whenever the metaclass is.
        RuntimeHelpers.RunClassConstructor(typeof (ERangeError).TypeHandle);
      }
    }
    static ERangeError()
    {
      RuntimeHelpers.RunClassConstructor(typeof (Units.System).TypeHandle);
    }
    public ERangeError()
    {
    }
    public ERangeError(string message) : base(message)
    {
    }
    public ERangeError(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
