using System;
using System.ComponentModel;
using Elrevia.Delphi;

namespace Elrevia.Vcl
{
	/// <summary>An event with only its sender.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public delegate void TNotifyEvent(object Sender);

	/// <summary>Called for each child a component streams (GetChildren).</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public delegate void TGetChildProc(Component Child);

	/// <summary>Reads a property that DefineProperty declared.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public delegate void TReaderProc(TReader Reader);

	/// <summary>Writes a property that DefineProperty declared.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public delegate void TWriterProc(TWriter Writer);

	/// <summary>What a Notification reports: a component inserted into, or removed from, its owner or the watchers.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public enum TOperation : byte
	{
		opInsert,
		opRemove
	}

	/// <summary>The state of a component, one bit each.</summary>
	[Flags]
	[TUnitName("Elrevia.Vcl.Classes")]
	public enum TComponentState : ushort
	{
		csLoading = 1,
		csReading = 2,
		csWriting = 4,
		csDestroying = 8,
		csDesigning = 16,
		csAncestor = 32,
		csUpdating = 64,
		csFixups = 128,
		csFreeNotification = 256,
		csInline = 512,
		csDesignInstance = 1024
	}

	/// <summary>Shift keys and mouse buttons held, one bit each.</summary>
	[Flags]
	[TUnitName("Elrevia.Vcl.Classes")]
	public enum TShiftState : ushort
	{
		ssShift = 1,
		ssAlt = 2,
		ssCtrl = 4,
		ssLeft = 8,
		ssRight = 16,
		ssMiddle = 32,
		ssDouble = 64
	}

	/// <summary>What a collection tells its Notify about an item.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public enum TCollectionNotification : byte
	{
		cnAdded,
		cnExtracting,
		cnDeleting
	}

	/// <summary>
	/// The virtual methods of a component that TComponentHelper calls on other components (their
	/// owner, their owned components, those watching them).
	/// </summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public interface IVclComponent
	{
		void SetName(string NewName);
		void GetChildren(TGetChildProc Proc, Component Root);
		Component GetChildOwner();
		Component GetChildParent();
		void Loaded();
		void Notification(Component AComponent, TOperation Operation);
		void PaletteCreated();
		void ReadState(TReader Reader);
		void SetChildOrder(Component Child, int Order);
		void Updating();
		void Updated();
		void ValidateRename(Component AComponent, string CurName, string NewName);
		void ValidateContainer(Component AComponent);
		void ValidateInsert(Component AComponent);
		void WriteState(TWriter Writer);
		bool HasParent();
	}

	/// <summary>The virtual methods of a persistent object that TPersistentHelper and the filers call.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public interface IPersistStream
	{
		void AssignTo(MarshalByRefObject Dest);
		void DefineProperties(TFiler Filer);
		MarshalByRefObject GetOwner();
	}

	/// <summary>A designer told of changes; none is attached here.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public interface IDesignerNotify
	{
	}

	[TUnitName("Elrevia.Vcl.Classes")]
	public enum TAlignment : byte
	{
		taLeftJustify = 0,
		taRightJustify = 1,
		taCenter = 2
	}

	/// <summary>A help context number (any int); the code casts it to and from int.</summary>
	[TUnitName("Elrevia.Vcl.Classes")]
	public enum THelpContext : int
	{
	}
}
