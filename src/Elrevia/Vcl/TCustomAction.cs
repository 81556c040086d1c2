/*
 * Links actions and their action lists both ways, and runs an action when a key matches its
 * shortcut. Each action's property setters store a new value and call Change only when it differs
 * from the old one. The ActionList setter moves an action between lists' FActions, so an action
 * joins or leaves a list through it. Disposing an action detaches it from its list, and disposing
 * a list detaches every action it holds. IsShortCut turns a key message into a shortcut value and
 * runs the first action that has it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>An action of an action list, with the caption, hint, state, help context and shortcut its clients take.</summary>
	[TUnitName("Elrevia.Vcl.ActnList")]
	public class TCustomAction : TBasicAction
	{
		internal TCustomActionList FActionList;
		internal string FCaption;
		internal string FHint;
		internal THelpContext FHelpContext;
		internal ushort FShortCut;
		internal bool FEnabled;
		internal bool FVisible;

		static TCustomAction()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ActnList).TypeHandle);
		}

		public TCustomAction(Component AOwner) : base(AOwner)
		{
			FCaption = "";
			FHint = "";
			FEnabled = true;
			FVisible = true;
		}

		public override void Dispose()
		{
			if (!Disposed_)
			{
				// Detaching before base.Dispose takes the action out of its list's FActions, so
				// the list no longer holds it once it is disposed.
				ActionList = null;
				base.Dispose();
			}
		}

		public TCustomActionList ActionList
		{
			get
			{
				TCustomActionList Result = FActionList;
				return Result;
			}
			set
			{
				// Assigning the list the action already has does nothing, so this setter never
				// adds the action to the same list twice.
				if (!object.ReferenceEquals(FActionList, value))
				{
					// The action leaves its old list before joining the new one, keeping
					// FActionList and the list's FActions in step.
					if (FActionList != null)
					{
						FActionList.FActions.Remove(this);
					}
					FActionList = value;
					if (value != null)
					{
						value.FActions.Add(this);
					}
				}
			}
		}

		public string Caption
		{
			get
			{
				string Result = FCaption;
				return Result;
			}
			set
			{
				if (FCaption != value)
				{
					// A null value is stored as an empty string, so this setter never stores null.
					FCaption = value ?? "";
					Change();
				}
			}
		}

		public string Hint
		{
			get
			{
				string Result = FHint;
				return Result;
			}
			set
			{
				if (FHint != value)
				{
					FHint = value ?? "";
					Change();
				}
			}
		}

		public bool Visible
		{
			get
			{
				bool Result = FVisible;
				return Result;
			}
			set
			{
				if (FVisible != value)
				{
					FVisible = value;
					Change();
				}
			}
		}

		public THelpContext HelpContext
		{
			get
			{
				THelpContext Result = FHelpContext;
				return Result;
			}
			set
			{
				if (FHelpContext != value)
				{
					FHelpContext = value;
					Change();
				}
			}
		}

		public ushort ShortCut
		{
			get
			{
				ushort Result = FShortCut;
				return Result;
			}
			set
			{
				if (FShortCut != value)
				{
					FShortCut = value;
					Change();
				}
			}
		}

		public bool Enabled
		{
			get
			{
				bool Result = FEnabled;
				return Result;
			}
			set
			{
				if (FEnabled != value)
				{
					FEnabled = value;
					Change();
				}
			}
		}
	}

	/// <summary>A list of actions; a form asks it to run the action of a shortcut key.</summary>
	[TUnitName("Elrevia.Vcl.ActnList")]
	public class TCustomActionList : Component, IDisposable
	{
		internal List<TCustomAction> FActions;
		protected internal bool Disposed_;

		static TCustomActionList()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ActnList).TypeHandle);
		}

		public TCustomActionList(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			FActions = new List<TCustomAction>();
		}

		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				TComponentHelper.Destroying(this);
				// Each pass sets the last action's ActionList to null, which removes it from
				// FActions. The count therefore drops by one on every pass, and the loop ends.
				while (FActions.Count > 0)
				{
					FActions[FActions.Count - 1].ActionList = null;
				}
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>
		/// The action whose shortcut is the key (with its shift state) is updated and, when
		/// enabled, run. True when an action has the shortcut.
		/// </summary>
		public bool IsShortCut(ref TWMKey Message)
		{
			ushort ShortCut = Menus.ShortCut(Message.CharCode, Forms.KeyDataToShiftState((int) (long) Message.KeyData));
			bool Result = false;
			// A shortcut of 0 matches no key, so the scan is skipped.
			if (ShortCut != 0)
			{
				// The scan runs over a copy, so Update or Execute can add or remove actions
				// without breaking the enumeration.
				foreach (TCustomAction Action in FActions.ToArray())
				{
					if (Action.FShortCut == ShortCut)
					{
						Action.Update();
						if (Action.FEnabled)
						{
							Action.Execute();
						}
						// A matching action that stays disabled still returns true, so the key
						// counts as handled without running anything.
						Result = true;
						break;
					}
				}
			}
			return Result;
		}

		public int ActionCount
		{
			get
			{
				int Result = FActions.Count;
				return Result;
			}
		}

		public TCustomAction this[int Index]
		{
			get
			{
				TCustomAction Result = FActions[Index];
				return Result;
			}
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}
	}
}
