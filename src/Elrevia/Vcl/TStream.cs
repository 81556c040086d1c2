using System;
using System.IO;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>A stream with the Delphi members: Size, SetSize, CopyFrom, ReadBuffer, WriteBuffer.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public abstract class TStream : Stream
	{
		static TStream()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}

		public override bool CanSeek
		{
			get
			{
				return true;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return true;
			}
		}

		public override void Flush()
		{
		}

		public override long Length
		{
			get
			{
				long Result = Size;
				return Result;
			}
		}

		public override void SetLength(long AValue)
		{
			SetSize(AValue);
		}

		public override long Position
		{
			get
			{
				long Result = Seek(0, SeekOrigin.Current);
				return Result;
			}
			set
			{
				Seek(value, SeekOrigin.Begin);
			}
		}

		/// <summary>The length, found by seeking to the end and back.</summary>
		public long Size
		{
			get
			{
				long Pos = Seek(0, SeekOrigin.Current);
				long Result = Seek(0, SeekOrigin.End);
				Seek(Pos, SeekOrigin.Begin);
				return Result;
			}
			set
			{
				SetSize(value);
			}
		}

		public abstract void SetSize(long NewSize);

		/// <summary>Reads up to Count bytes (at most 4) into Buffer, lowest byte first; the number read.</summary>
		public int Read(ref int Buffer, int Count)
		{
			byte[] Bytes = new byte[4];
			BitConverter.GetBytes(Buffer).CopyTo(Bytes, 0);
			int Result = Read(Bytes, 0, Math.Min(Count, 4));
			Buffer = BitConverter.ToInt32(Bytes, 0);
			return Result;
		}

		public void Write(byte[] Buffer, int Count)
		{
			Write(Buffer, 0, Count);
		}

		/// <summary>Reads exactly Count bytes, or raises EReadError.</summary>
		public void ReadBuffer(byte[] Buffer, int Count)
		{
			if (Count != 0 && Read(Buffer, 0, Count) != Count)
			{
				throw new EReadError(Elrevia.Vcl.Units.Classes.SReadError);
			}
		}

		public void WriteBuffer(byte[] Buffer, int Count)
		{
			Write(Buffer, 0, Count);
		}

		/// <summary>Writes the first Count bytes (at most 4) of Buffer, lowest byte first.</summary>
		public void WriteBuffer(uint Buffer, int Count)
		{
			Write(BitConverter.GetBytes(Buffer), 0, Math.Min(Count, 4));
		}

		/// <summary>Copies Count bytes from Source's position; Count 0 copies all of Source from its start.</summary>
		public long CopyFrom(TStream Source, long Count)
		{
			if (Count == 0)
			{
				Source.Position = 0;
				Count = Source.Size;
			}
			long Result = Count;
			byte[] Buffer = new byte[(int)Math.Min(Count, 61440L)];
			while (Count != 0)
			{
				int N = (int)Math.Min(Count, (long)Buffer.Length);
				Source.ReadBuffer(Buffer, N);
				WriteBuffer(Buffer, N);
				Count -= N;
			}
			return Result;
		}
	}

	/// <summary>A stream held in memory; Memory is its buffer, of which the first Size bytes are the data.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public class TMemoryStream : TStream
	{
		internal byte[] FMemory;
		internal long FSize;
		internal long FPosition;

		static TMemoryStream()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Classes).TypeHandle);
		}

		public TMemoryStream()
		{
			FMemory = new byte[0];
		}

		public byte[] Memory
		{
			get
			{
				byte[] Result = FMemory;
				return Result;
			}
		}

		private void SetCapacity(long NewCapacity)
		{
			if (NewCapacity > FMemory.Length)
			{
				// Grows by a quarter at least, so that many small writes do not copy each time.
				long Capacity = Math.Max(NewCapacity, FMemory.Length + FMemory.Length / 4);
				byte[] NewMemory = new byte[Capacity];
				Array.Copy(FMemory, NewMemory, FSize);
				FMemory = NewMemory;
			}
		}

		public override void SetSize(long NewSize)
		{
			long OldPosition = FPosition;
			SetCapacity(NewSize);
			if (NewSize < FSize)
			{
				Array.Clear(FMemory, (int)NewSize, (int)(FSize - NewSize));
			}
			FSize = NewSize;
			if (OldPosition > NewSize)
			{
				Seek(0, SeekOrigin.End);
			}
		}

		public void Clear()
		{
			FMemory = new byte[0];
			FSize = 0;
			FPosition = 0;
		}

		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			int Result = 0;
			if (FPosition >= 0 && Count >= 0)
			{
				Result = (int)Math.Min(FSize - FPosition, (long)Count);
				if (Result > 0)
				{
					Array.Copy(FMemory, FPosition, Buffer, Offset, Result);
					FPosition += Result;
				}
				else
				{
					Result = 0;
				}
			}
			return Result;
		}

		public override void Write(byte[] Buffer, int Offset, int Count)
		{
			if (FPosition >= 0 && Count >= 0)
			{
				long Pos = FPosition + Count;
				if (Pos > FSize)
				{
					SetCapacity(Pos);
					FSize = Pos;
				}
				Array.Copy(Buffer, Offset, FMemory, FPosition, Count);
				FPosition = Pos;
			}
		}

		public override long Seek(long Offset, SeekOrigin Origin)
		{
			switch (Origin)
			{
				case SeekOrigin.Begin:
					FPosition = Offset;
					break;
				case SeekOrigin.Current:
					FPosition += Offset;
					break;
				case SeekOrigin.End:
					FPosition = FSize + Offset;
					break;
			}
			long Result = FPosition;
			return Result;
		}
	}
}
