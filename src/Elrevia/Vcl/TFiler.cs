using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>The kinds of value a filer's stream holds, each written as one byte before its value.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public enum TValueType : byte
	{
		vaNull,
		vaList,
		vaInt8,
		vaInt16,
		vaInt32,
		vaExtended,
		vaString,
		vaIdent,
		vaFalse,
		vaTrue
	}

	/// <summary>
	/// Reads or writes a component's properties on a stream. A component declares the properties
	/// it streams in DefineProperties, each with its reader and writer.
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public abstract class TFiler
	{
		internal TStream FStream;
		internal MarshalByRefObject FAncestor;

		static TFiler()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		protected TFiler(TStream Stream, int BufSize)
		{
			FStream = Stream;
		}

		/// <summary>The object whose values count as the defaults: a property equal to it need not be written.</summary>
		public MarshalByRefObject Ancestor
		{
			get
			{
				MarshalByRefObject Result = FAncestor;
				return Result;
			}
			set
			{
				FAncestor = value;
			}
		}

		public abstract void DefineProperty(string Name, TReaderProc ReadData, TWriterProc WriteData, bool HasData);

		/// <summary>The object's DefineProperties, its override when it has one.</summary>
		internal void DefinePropertiesOf(object Instance)
		{
			if (Instance is IPersistStream LPersist)
			{
				LPersist.DefineProperties(this);
			}
			else if (Instance is Component)
			{
				TComponentHelper.DefineProperties((Component)Instance, this);
			}
		}
	}

	/// <summary>Writes values, each after its kind, and a component's defined properties by name.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TWriter : TFiler
	{
		static TWriter()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TWriter(TStream Stream, int BufSize) : base(Stream, BufSize)
		{
		}

		public override void DefineProperty(string Name, TReaderProc ReadData, TWriterProc WriteData, bool HasData)
		{
			if (HasData && WriteData != null)
			{
				WriteStr(Name);
				WriteData(this);
			}
		}

		/// <summary>The component's defined properties, name and value each, then the end of the list.</summary>
		public void WriteData(Component Instance)
		{
			DefinePropertiesOf(Instance);
			WriteListEnd();
		}

		private void WriteValue(TValueType Value)
		{
			FStream.WriteByte((byte)Value);
		}

		private void WriteStr(string Value)
		{
			byte[] Bytes = Encoding.UTF8.GetBytes(Value);
			FStream.WriteByte((byte)Bytes.Length);
			FStream.Write(Bytes, 0, Bytes.Length);
		}

		/// <summary>An integer in the fewest bytes that hold it.</summary>
		public void WriteInteger(int Value)
		{
			if (Value >= sbyte.MinValue && Value <= sbyte.MaxValue)
			{
				WriteValue(TValueType.vaInt8);
				FStream.WriteByte((byte)(sbyte)Value);
			}
			else if (Value >= short.MinValue && Value <= short.MaxValue)
			{
				WriteValue(TValueType.vaInt16);
				FStream.Write(BitConverter.GetBytes((short)Value), 0, 2);
			}
			else
			{
				WriteValue(TValueType.vaInt32);
				FStream.Write(BitConverter.GetBytes(Value), 0, 4);
			}
		}

		public void WriteBoolean(bool Value)
		{
			WriteValue(Value ? TValueType.vaTrue : TValueType.vaFalse);
		}

		public void WriteIdent(string Ident)
		{
			WriteValue(TValueType.vaIdent);
			WriteStr(Ident);
		}

		public void WriteListBegin()
		{
			WriteValue(TValueType.vaList);
		}

		public void WriteListEnd()
		{
			WriteValue(TValueType.vaNull);
		}
	}

	/// <summary>Reads what TWriter wrote; a value of another kind than the one asked for raises EReadError.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TReader : TFiler
	{
		internal string FPropName;
		internal Component FParent;

		static TReader()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TReader(TStream Stream, int BufSize) : base(Stream, BufSize)
		{
		}

		/// <summary>The component that the components being read get as their parent.</summary>
		public Component Parent
		{
			get
			{
				Component Result = FParent;
				return Result;
			}
			set
			{
				FParent = value;
			}
		}

		/// <summary>Reads the property now being read when its name is Name.</summary>
		public override void DefineProperty(string Name, TReaderProc ReadData, TWriterProc WriteData, bool HasData)
		{
			if (FPropName != null && ReadData != null && SysUtils.CompareText(Name, FPropName) == 0)
			{
				ReadData(this);
				FPropName = null;
			}
		}

		/// <summary>
		/// Reads the component's properties up to the end of the list: each through the component's
		/// DefineProperties, and one it does not define is skipped.
		/// </summary>
		public void ReadData(Component Instance)
		{
			while (!EndOfList())
			{
				FPropName = ReadStr();
				DefinePropertiesOf(Instance);
				if (FPropName != null)
				{
					FPropName = null;
					SkipValue();
				}
			}
			ReadListEnd();
		}

		private TValueType ReadValue()
		{
			int B = FStream.ReadByte();
			if (B < 0)
			{
				throw new EReadError(Elrevia.Vcl.Units.Classes.SReadError);
			}
			TValueType Result = (TValueType)B;
			return Result;
		}

		/// <summary>Steps back over the value just read, which is not of the kind asked for, and gives the error to raise.</summary>
		private EReadError InvalidValue()
		{
			FStream.Position = FStream.Position - 1;
			EReadError Result = new EReadError(Elrevia.Vcl.Units.Classes.SInvalidPropertyValue);
			return Result;
		}

		private void CheckValue(TValueType Value)
		{
			if (ReadValue() != Value)
			{
				throw InvalidValue();
			}
		}

		private byte[] ReadBytes(int Count)
		{
			byte[] Result = new byte[Count];
			FStream.ReadBuffer(Result, Count);
			return Result;
		}

		private string ReadStr()
		{
			int Len = FStream.ReadByte();
			if (Len < 0)
			{
				throw new EReadError(Elrevia.Vcl.Units.Classes.SReadError);
			}
			string Result = Encoding.UTF8.GetString(ReadBytes(Len));
			return Result;
		}

		public bool EndOfList()
		{
			bool Result = ReadValue() == TValueType.vaNull;
			FStream.Position = FStream.Position - 1;
			return Result;
		}

		public int ReadInteger()
		{
			int Result;
			switch (ReadValue())
			{
				case TValueType.vaInt8:
					Result = (sbyte)ReadBytes(1)[0];
					break;
				case TValueType.vaInt16:
					Result = BitConverter.ToInt16(ReadBytes(2), 0);
					break;
				case TValueType.vaInt32:
					Result = BitConverter.ToInt32(ReadBytes(4), 0);
					break;
				default:
					throw InvalidValue();
			}
			return Result;
		}

		public bool ReadBoolean()
		{
			TValueType Value = ReadValue();
			if (Value != TValueType.vaTrue && Value != TValueType.vaFalse)
			{
				throw InvalidValue();
			}
			bool Result = Value == TValueType.vaTrue;
			return Result;
		}

		/// <summary>An identifier; False, True and nil read as their names.</summary>
		public string ReadIdent()
		{
			string Result;
			switch (ReadValue())
			{
				case TValueType.vaIdent:
					Result = ReadStr();
					break;
				case TValueType.vaFalse:
					Result = "False";
					break;
				case TValueType.vaTrue:
					Result = "True";
					break;
				case TValueType.vaNull:
					Result = "nil";
					break;
				default:
					throw InvalidValue();
			}
			return Result;
		}

		public void ReadListBegin()
		{
			CheckValue(TValueType.vaList);
		}

		public void ReadListEnd()
		{
			CheckValue(TValueType.vaNull);
		}

		/// <summary>Passes over one value of any kind.</summary>
		private void SkipValue()
		{
			switch (ReadValue())
			{
				case TValueType.vaList:
					while (!EndOfList())
					{
						SkipValue();
					}
					ReadListEnd();
					break;
				case TValueType.vaInt8:
					ReadBytes(1);
					break;
				case TValueType.vaInt16:
					ReadBytes(2);
					break;
				case TValueType.vaInt32:
					ReadBytes(4);
					break;
				case TValueType.vaIdent:
					ReadStr();
					break;
			}
		}
	}
}
