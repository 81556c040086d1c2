namespace Elrevia.Vcl
{
	[Elrevia.Delphi.TUnitName("Elrevia.Vcl.Controls")]
	public partial class TWinControl : TControl, IWinControl
	{
		/// <summary>
		/// Tells CalcConstraints how a child's alignment and anchors tie it to one axis of this
		/// control. With sReg or sStretch the child's own limits become this control's limits, with
		/// sOther the child's size is added to the running totals, and with sNone the child is
		/// ignored for that axis.
		/// </summary>
		internal enum ConstraintMode : byte
		{
			sNone = 0,
			sReg = 1,
			sStretch = 2,
			sOther = 3
		}

		/// <summary>
		/// Parent window that CreateParented stores just before construction. The constructor
		/// copies it into FParentWindow and clears it, and CreateParented afterwards restores
		/// whatever value was there before.
		/// </summary>
		private static System.IntPtr FPendingParentWindow;

		/// <summary>
		/// Nesting count raised by DisableAlign and lowered by EnableAlign. Any nonzero value makes
		/// AlignDisabled true, and only the EnableAlign call that brings it back to zero can
		/// trigger a pending Realign.
		/// </summary>
		internal ushort FAlignLevel;
		internal TBevelEdges FBevelEdges;
		internal TBevelCut FBevelInner;
		internal TBevelCut FBevelOuter;
		internal TBevelKind FBevelKind;
		internal TBevelWidth FBevelWidth;
		internal TBorderWidth FBorderWidth;
		internal TPadding FPadding;
		internal TBrush FBrush;
		/// <summary>
		/// List of docked clients. SetDockSite creates it only at run time when DockSite is
		/// switched on; while it is null, GetDockClientCount returns 0 and GetDockClients returns
		/// null.
		/// </summary>
		internal TList FDockClients;
		internal IDockManager FDockManager;
		internal TImeMode FImeMode;
		internal string FImeName;
		/// <summary>
		/// Native parent used when FParent is null. CreateParams passes it as WndParent, and
		/// UpdateControlState treats a top-level control that has one like a form when deciding
		/// whether to update showing.
		/// </summary>
		internal System.IntPtr FParentWindow;
		/// <summary>
		/// Windowed children in tab order. It holds the same members as FWinControls but in its own
		/// order, and GetTabOrder is simply the control's index in its parent's copy of this list.
		/// </summary>
		internal TList FTabList;
		/// <summary>
		/// Non-windowed children, created on first insert through ListAdd and possibly null.
		/// GetControl places them before every windowed child in the combined index.
		/// </summary>
		internal TList FControls;
		/// <summary>
		/// Windowed children in stacking order. SetZOrderPosition and CreateHandle keep the native
		/// window order in step with this list.
		/// </summary>
		internal TList FWinControls;
		/// <summary>
		/// Tab order as read from the stream. It starts at -1 in the constructor; FixupTabList
		/// later turns the stored value into a real position in the parent's FTabList.
		/// </summary>
		internal int FTabOrder;
		internal bool FTabStop;
		internal bool FCtl3D;
		/// <summary>
		/// Whether the window is currently shown. UpdateShowing changes it, CMShowingChanged
		/// applies it to the window, and WMNCDestroy resets it to false.
		/// </summary>
		internal bool FShowing;
		internal bool FUseDockManager;
		internal bool FDockSite;
		internal bool FParentCtl3D;
		/// <summary>
		/// Set while the showing-changed message is being sent, so that UpdateControlState does not
		/// send it a second time from inside that message.
		/// </summary>
		internal bool FPerformingShowingChanged;
		internal TDockDropEvent FOnDockDrop;
		internal TDockOverEvent FOnDockOver;
		internal TNotifyEvent FOnEnter;
		internal TNotifyEvent FOnExit;
		internal TGetSiteInfoEvent FOnGetSiteInfo;
		internal TKeyEvent FOnKeyDown;
		internal TKeyPressEvent FOnKeyPress;
		internal TKeyEvent FOnKeyUp;
		internal TUnDockEvent FOnUnDock;
		internal TAlignInsertBeforeEvent FOnAlignInsertBefore;
		internal TAlignPositionEvent FOnAlignPosition;
		/// <summary>
		/// Set on the first mouse move, when TrackMouseEvent is requested, and cleared when message
		/// 675 arrives in WndProc.
		/// </summary>
		internal bool FMouseInClient;
		/// <summary>
		/// Child last found under the mouse by WndProc. A free notification is registered on it, so
		/// Notification clears this field if that child is removed.
		/// </summary>
		internal TControl FMouseControl;
		/// <summary>
		/// Window procedure that DefaultHandler forwards to. CreateWnd sets it from the params'
		/// WndProc, or from the class procedure when a subclassed control has cleared WndProc.
		/// </summary>
		internal TFNWndProc FDefWndProc;
		protected internal bool FDoubleBuffered;
		protected internal bool FInImeComposition;
		protected internal TPoint FDesignSize;
		/// <summary>
		/// Wrapper that holds the native handle; the constructor also stores in it the object
		/// instance made from MainWndProc.
		/// </summary>
		protected internal THwndWrapper FHandle;

		/// <summary>
		/// Turns the children's size constraints into limits for this control; ConstrainedResize
		/// calls it before the base class. The incoming limits are first moved into client terms by
		/// subtracting the non-client extra, then each visible child tightens or adds to them, and
		/// the finally block adds the extra back. Example: width 200 with a client width of 180
		/// after padding gives an extra of 20, so MinWidth 150 becomes 130; an alTop child with
		/// MinWidth 160 raises it to 160, an alLeft child 40 wide adds 40 for 200, and the final
		/// result is 220.
		/// </summary>
		internal void CalcConstraints(ref int MinWidth, ref int MinHeight, ref int MaxWidth, ref int MaxHeight)
		{
			// Placeholders that GetControlConstraints overwrites for each child.
			int LMinWidth = 0, LMaxWidth = 0, LMinHeight = 0, LMaxHeight = 0;
			// Without a window or with no children, the incoming limits are returned unchanged.
			if (! (HandleAllocated()) || ControlCount == 0)
				return;
			TControl LControl;
			int I;
			int LLast;
			ConstraintMode LXConstrStyle;
			ConstraintMode LYConstrStyle;
			int LXMin;
			int LYMin;
			int LXMax;
			int LYMax;
			int LTotalMinWidth;
			int LTotalMinHeight;
			int LTotalMaxWidth;
			int LTotalMaxHeight;
			// Client rectangle less the padding, which is the area children are aligned into.
			TRect LRect = GetClientRect();
			AdjustClientRect(ref LRect);
			// An empty client area also leaves the limits untouched, before any conversion has
			// been applied.
			if (Elrevia.Vcl.Units.Types.IsRectEmpty(LRect))
				return;
			// Amount by which the control's width exceeds the usable client width; the same amount
			// is subtracted here and added back in the finally block.
			int LXExtra = Margins.ControlWidth - (LRect.Right - LRect.Left);
			int LYExtra = Margins.ControlHeight - (LRect.Bottom - LRect.Top);
			int LXCorrect = Margins.ControlWidth - (LRect.Right - LRect.Left);
			int LYCorrect = Margins.ControlHeight - (LRect.Bottom - LRect.Top);
			// Only positive limits are converted, because zero means no limit and has to stay
			// zero.
			if (MinWidth > 0)
				MinWidth -= LXExtra;
			if (MinHeight > 0)
				MinHeight -= LYExtra;
			if (MaxWidth > 0)
				MaxWidth -= LXCorrect;
			if (MaxHeight > 0)
				MaxHeight -= LYCorrect;
			// The finally block restores whole-control terms even if a child's constraint code
			// throws.
			try
			{
				LXMin = 0;
				LTotalMinWidth = 0;
				LXMax = 0;
				LTotalMaxWidth = 0;
				LYMin = 0;
				LTotalMinHeight = 0;
				LYMax = 0;
				LTotalMaxHeight = 0;
				for (I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
				{
					LControl = get_Controls(I);
					// Skips hidden children, except at design time when the child is not marked
					// csNoDesignVisible.
					if (! (LControl.Visible || ((TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) != 0) && ((LControl.ControlStyle & TControlStyle.csNoDesignVisible) == 0)))
						continue;
					// Fetches the child's limits with its margins applied; a child that is itself
					// a container nests this same calculation.
					GetControlConstraints(LControl, ref LMinWidth, ref LMinHeight, ref LMaxWidth, ref LMaxHeight);
					// Horizontal role: alTop and alBottom children span the full width (sReg),
					// alClient stretches (sStretch), and alLeft, alRight and alCustom sit beside
					// the others (sOther).
					switch(LControl.Align)
					{
					case TAlign.alTop: case TAlign.alBottom:
						LXConstrStyle = ConstraintMode.sReg;
						break;
					case TAlign.alClient:
						LXConstrStyle = ConstraintMode.sStretch;
						break;
					case TAlign.alNone:
						// Only a child anchored on both left and right follows the parent's width;
						// any other anchoring gives sNone and the child does not constrain the
						// width.
						if ((LControl.Anchors & (TAnchors.akLeft | TAnchors.akRight)) == (TAnchors.akLeft | TAnchors.akRight))
						{
							LXConstrStyle = ConstraintMode.sReg;
							// A child anchored on both sides keeps its gaps, so its minimum and
							// maximum widths turn into client limits: the gaps plus the limit. For
							// example, a client width of 180, a child width of 150 and a child
							// MinWidth of 100 give 130; a MaxWidth of 200 gives 230.
							if (LMinWidth > 0)
								LMinWidth = LRect.Right - LRect.Left - LControl.Margins.ControlWidth + LMinWidth;
							if (LMaxWidth > 0)
								LMaxWidth = LRect.Right - LRect.Left + LMaxWidth - LControl.Margins.ControlWidth;
						}
						else
							LXConstrStyle = ConstraintMode.sNone;
						break;
					default:
						LXConstrStyle = ConstraintMode.sOther;
						break;
					}
					// Vertical role, the mirror image of the horizontal one: alLeft and alRight
					// children span the full height.
					switch(LControl.Align)
					{
					case TAlign.alLeft: case TAlign.alRight:
						LYConstrStyle = ConstraintMode.sReg;
						break;
					case TAlign.alClient:
						LYConstrStyle = ConstraintMode.sStretch;
						break;
					case TAlign.alNone:
						if ((LControl.Anchors & (TAnchors.akTop | TAnchors.akBottom)) == (TAnchors.akTop | TAnchors.akBottom))
						{
							LYConstrStyle = ConstraintMode.sReg;
							// Same conversion as for widths. For example, a client height of 100,
							// a child height of 60 and a child MinHeight of 50 give 90.
							if (LMinHeight > 0)
								LMinHeight = LRect.Bottom - LRect.Top - LControl.Margins.ControlHeight + LMinHeight;
							if (LMaxHeight > 0)
								LMaxHeight = LRect.Bottom - LRect.Top + LMaxHeight - LControl.Margins.ControlHeight;
						}
						else
							LYConstrStyle = ConstraintMode.sNone;
						break;
					default:
						LYConstrStyle = ConstraintMode.sOther;
						break;
					}
					// Merges this child's width limits according to its role.
					switch(LXConstrStyle)
					{
					case ConstraintMode.sReg: case ConstraintMode.sStretch:
						// The largest child minimum wins, and LXMin remembers it for the final
						// total.
						if (LMinWidth > 0 && LMinWidth > MinWidth)
						{
							MinWidth = LMinWidth;
							if (MinWidth > LXMin)
								LXMin = MinWidth;
						}
						// A child maximum replaces MaxWidth only when it is tighter than a
						// positive current limit.
						if (LMaxWidth > 0 && LMaxWidth < MaxWidth)
						{
							MaxWidth = LMaxWidth;
							if (MaxWidth > LXMax)
								LXMax = MaxWidth;
						}
						break;
					// A child beside the spanning ones uses its full current width, which adds to
					// both totals.
					case ConstraintMode.sOther:
						LTotalMinWidth += LControl.Margins.ControlWidth;
						LTotalMaxWidth += LControl.Margins.ControlWidth;
						break;
					}
					// Merges this child's height limits in the same way as the widths.
					switch(LYConstrStyle)
					{
					case ConstraintMode.sReg: case ConstraintMode.sStretch:
						if (LMinHeight > 0 && LMinHeight > MinHeight)
						{
							MinHeight = LMinHeight;
							if (MinHeight > LYMin)
								LYMin = MinHeight;
						}
						if (LMaxHeight > 0 && LMaxHeight < MaxHeight)
						{
							MaxHeight = LMaxHeight;
							if (MaxHeight > LYMax)
								LYMax = MaxHeight;
						}
						break;
					case ConstraintMode.sOther:
						LTotalMinHeight += LControl.Margins.ControlHeight;
						LTotalMaxHeight += LControl.Margins.ControlHeight;
						break;
					}
				}
				// The final minimum is the largest spanning minimum plus the widths of the
				// side-by-side children.
				if (LXMin > 0 && LXMin + LTotalMinWidth > MinWidth)
					MinWidth = LXMin + LTotalMinWidth;
				// A collected maximum is widened by the side children's widths, or set outright
				// when no maximum existed.
				if (LXMax > 0)
				{
					if (MaxWidth == 0 || LXMax + LTotalMaxWidth > MaxWidth)
						MaxWidth = LXMax + LTotalMaxWidth;
				}
				// Heights follow the same rules as widths.
				if (LYMin > 0 && LYMin + LTotalMinHeight > MinHeight)
					MinHeight = LYMin + LTotalMinHeight;
				if (LYMax > 0)
				{
					if (MaxHeight == 0 || LYMax + LTotalMaxHeight > MaxHeight)
						MaxHeight = LYMax + LTotalMaxHeight;
				}
			}
			finally
			{
				// Converts positive limits back to whole-control terms; zero still means no limit.
				if (MinWidth > 0)
					MinWidth += LXExtra;
				if (MinHeight > 0)
					MinHeight += LYExtra;
				if (MaxWidth > 0)
					MaxWidth += LXCorrect;
				if (MaxHeight > 0)
					MaxHeight += LYCorrect;
			}
		}

		/// <summary>
		/// Attached to FPadding's OnChange in the constructor, so any padding edit realigns the
		/// children.
		/// </summary>
		internal void DoPaddingChange(System.Object Sender)
		{
			Realign();
		}

		internal bool GetAlignDisabled()
		{
			bool Result = FAlignLevel != 0;
			return Result;
		}

		/// <summary>
		/// Maps the combined index onto the two lists. With 2 non-windowed and 3 windowed children,
		/// index 3 gives FWinControls[1]. An index past the end is passed to FWinControls' own
		/// indexer.
		/// </summary>
		internal TControl GetControl(int Index)
		{
			int LCount;
			if (FControls != default(TList))
				LCount = FControls.Count;
			else
				LCount = 0;
			TControl Result;
			if (Index < LCount)
				Result = FControls[Index] as TControl;
			else
				Result = FWinControls[Index - LCount] as TControl;
			return Result;
		}

		/// <summary>
		/// Total of both lists, counting a null list as zero.
		/// </summary>
		internal int GetControlCount()
		{
			int Result = 0;
			if (FControls != default(TList))
				Result += FControls.Count;
			if (FWinControls != default(TList))
				Result += FWinControls.Count;
			return Result;
		}

		internal int GetDockClientCount()
		{
			int Result;
			if (FDockClients != default(TList))
				Result = FDockClients.Count;
			else
				Result = 0;
			return Result;
		}

		/// <summary>
		/// Returns null while the dock client list does not exist, whatever the index.
		/// </summary>
		internal TControl GetDockClients(int Index)
		{
			TControl Result;
			if (FDockClients != default(TList))
				Result = FDockClients[Index] as TControl;
			else
				Result = default(TControl);
			return Result;
		}

		/// <summary>
		/// Reading Handle goes through here, so it creates the window (and its parents' windows) as
		/// a side effect. HandleAllocated and WindowHandle test for a window without creating one.
		/// </summary>
		[return: THandle]
		internal System.IntPtr GetHandle()
		{
			HandleNeeded();
			System.IntPtr Result = WindowHandle;
			return Result;
		}

		internal bool GetParentBackground()
		{
			bool Result = (ControlStyle & TControlStyle.csParentBackground) != 0;
			return Result;
		}

		/// <summary>
		/// Position in the parent's tab list, which is -1 when the control is not in that list.
		/// </summary>
		internal TTabOrder GetTabOrder()
		{
			TTabOrder Result;
			if (FParent != default(TWinControl))
				Result = (TTabOrder) (short) FParent.FTabList.IndexOf(this);
			else
				Result = TTabOrder.MinValue;
			return Result;
		}

		/// <summary>
		/// Counts down from the total, removing each dock client that is not Visible.
		/// </summary>
		internal int GetVisibleDockClientCount()
		{
			int Result;
			int I;
			Result = GetDockClientCount();
			if (Result > 0)
			{
				for(I = Result - 1; I >= 0; --I)
				{
					if (! ((FDockClients[I] as TControl).Visible))
						--Result;
				}
			}
			return Result;
		}

		/// <summary>
		/// Updates only the lists and FParent; InsertControl does the notifications. A windowed
		/// child is appended to both FWinControls and FTabList, so a new child comes last in both
		/// stacking order and tab order. A null argument is ignored.
		/// </summary>
		internal void Insert(TControl AControl)
		{
			if (AControl != default(TControl))
			{
				if (AControl is TWinControl)
				{
					Elrevia.Vcl.Units.Controls.ListAdd(ref FWinControls, AControl);
					Elrevia.Vcl.Units.Controls.ListAdd(ref FTabList, AControl);
				}
				else
					Elrevia.Vcl.Units.Controls.ListAdd(ref FControls, AControl);
				AControl.FParent = this;
			}
		}

		/// <summary>
		/// Invalidates the control's bounds grown by one pixel on every side in the parent's
		/// window, so the frame drawn around the control is repainted. The parent must exist;
		/// callers check this first.
		/// </summary>
		internal void InvalidateFrame()
		{
			TRect LRect = BoundsRect;
			Elrevia.Vcl.Units.Windows.InflateRect(ref LRect, 1, 1);
			Elrevia.Vcl.Units.Windows.InvalidateRect(Parent.WindowHandle, ref LRect, (Elrevia.Delphi.LongBool) (-1));
		}

		/// <summary>
		/// Uses this control's keyword or context when it has one, and otherwise climbs to the
		/// parent, so help comes from the nearest ancestor that defines it.
		/// </summary>
		internal void InvokeHelp()
		{
			switch(HelpType)
			{
			case THelpType.htKeyword:
				if (Elrevia.Delphi.Units.System.CompareStrings(HelpKeyword, "") != 0)
				{
					Elrevia.Vcl.Units.Forms.Application.HelpKeyword(HelpKeyword);
					return;
				}
				break;
			case THelpType.htContext:
				if ((int) HelpContext != 0)
				{
					Elrevia.Vcl.Units.Forms.Application.HelpContext(HelpContext);
					return;
				}
				break;
			}
			if (Parent != default(TWinControl))
				Parent.InvokeHelp();
		}

		/// <summary>
		/// Ctl3D is stored only when it is not inherited from the parent.
		/// </summary>
		internal bool IsCtl3DStored()
		{
			bool Result = ! ParentCtl3D;
			return Result;
		}

		/// <summary>
		/// Finds the first later sibling in FWinControls that already has a window; CreateHandle
		/// uses it as the insert-after window so the native order follows the list. Returns zero
		/// when there is no such sibling. If Control is not in the list, IndexOf gives -1 and the
		/// scan starts at the first sibling.
		/// </summary>
		[return: THandle]
		internal System.IntPtr PrecedingWindow(TWinControl Control)
		{
			int I = FWinControls.IndexOf(Control) + 1;
			int J;
			System.IntPtr Result;
			for(J = I; J < FWinControls.Count; ++J)
			{
				Result = (FWinControls[J] as TWinControl).WindowHandle;
				if (Result != System.IntPtr.Zero)
					return Result;
			}
			return System.IntPtr.Zero;
		}

		/// <summary>
		/// Reads the two-integer list that WriteDesignSize writes, and sets sfDesignSize so
		/// ChangeScale knows the size came from the stream and scales it too.
		/// </summary>
		internal void ReadDesignSize(TReader Reader)
		{
			Reader.ReadListBegin();
			FDesignSize.X = Reader.ReadInteger();
			FDesignSize.Y = Reader.ReadInteger();
			FScalingFlags |= TScalingFlags.sfDesignSize;
			Reader.ReadListEnd();
		}

		/// <summary>
		/// Reverse of Insert, taking the control out of both windowed lists or the plain list and
		/// clearing FParent; it sends no notifications.
		/// </summary>
		internal void Remove(TControl AControl)
		{
			if (AControl is TWinControl)
			{
				Elrevia.Vcl.Units.Controls.ListRemove(ref FTabList, AControl);
				Elrevia.Vcl.Units.Controls.ListRemove(ref FWinControls, AControl);
			}
			else
				Elrevia.Vcl.Units.Controls.ListRemove(ref FControls, AControl);
			AControl.FParent = default(TWinControl);
		}

		/// <summary>
		/// Asks the parent form to move focus away from this control; Removing is passed through to
		/// DefocusControl.
		/// </summary>
		internal void RemoveFocus(bool Removing)
		{
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			if (LForm != default(TCustomForm))
				LForm.DefocusControl(this, Removing);
		}

		/// <summary>
		/// Index 0 sets the inner bevel and index 1 the outer one; any other index is ignored. A
		/// change sends 45115, which CMBorderChanged handles to rebuild and repaint the non-client
		/// area.
		/// </summary>
		internal void SetBevelCut(int Index, [System.Runtime.InteropServices.In] TBevelCut Value)
		{
			switch(Index)
			{
			case 0:
				if (Value != FBevelInner)
				{
					FBevelInner = Value;
					Perform(45115u, System.IntPtr.Zero, System.IntPtr.Zero);
				}
				break;
			case 1:
				if (Value != FBevelOuter)
				{
					FBevelOuter = Value;
					Perform(45115u, System.IntPtr.Zero, System.IntPtr.Zero);
				}
				break;
			}
		}

		/// <summary>
		/// Like the other bevel and border setters, this sends 45115 only when the value actually
		/// changes.
		/// </summary>
		internal void SetBevelEdges([System.Runtime.InteropServices.In] TBevelEdges Value)
		{
			if (Value != FBevelEdges)
			{
				FBevelEdges = Value;
				Perform(45115u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
		}

		internal void SetBevelKind([System.Runtime.InteropServices.In] TBevelKind Value)
		{
			if (Value != FBevelKind)
			{
				FBevelKind = Value;
				Perform(45115u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
		}

		internal void SetBevelWidth([System.Runtime.InteropServices.In] TBevelWidth Value)
		{
			if (Value != FBevelWidth)
			{
				FBevelWidth = Value;
				Perform(45115u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
		}

		internal void SetBorderWidth(TBorderWidth Value)
		{
			if (FBorderWidth != Value)
			{
				FBorderWidth = Value;
				Perform(45115u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
		}

		/// <summary>
		/// An explicit value cuts the link to the parent, so FParentCtl3D becomes false.
		/// CMCtl3DChanged then repaints the frame and passes the change on to the children.
		/// </summary>
		internal void SetCtl3D(bool Value)
		{
			if (FCtl3D != Value)
			{
				FCtl3D = Value;
				FParentCtl3D = false;
				Perform(45072u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
		}

		/// <summary>
		/// At design time only the flag changes. At run time the site is registered, the client
		/// list and dock manager are created when docking is switched on, and they are dropped when
		/// it is switched off. CreateDockManager builds a tree only if UseDockManager is also true.
		/// </summary>
		internal void SetDockSite(bool Value)
		{
			if (Value != FDockSite)
			{
				FDockSite = Value;
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				{
					Elrevia.Vcl.Units.Controls.RegisterDockSite(this, Value);
					if (! (Value))
					{
						FDockClients.Free();
						FDockClients = default(TList);
						FDockManager = default(IDockManager);
					}
					else
					{
						if (FDockClients == default(TList))
							FDockClients = new TList();
						FDockManager = CreateDockManager();
					}
				}
			}
		}

		/// <summary>
		/// Copies the values into the owned TPadding instead of replacing the object, so the
		/// OnChange hook to DoPaddingChange stays attached.
		/// </summary>
		internal void SetPadding([System.Runtime.InteropServices.In] TPadding Value)
		{
			FPadding.Assign(Value);
		}

		/// <summary>
		/// When inheritance is switched on, the parent's value is fetched at once through 45073
		/// (CMParentCtl3DChanged). This is skipped while reading, because ReadState sends the same
		/// message once loading is done.
		/// </summary>
		internal void SetParentCtl3D(bool Value)
		{
			if (FParentCtl3D != Value)
			{
				FParentCtl3D = Value;
				if (FParent != default(TWinControl) && ((TComponentHelper.get_ComponentState(this) & TComponentState.csReading) == 0))
					Perform(45073u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
		}

		/// <summary>
		/// Applies only to controls with no VCL parent. When a window exists and both the old and
		/// new native parents are nonzero, the window is moved in place. Otherwise the handle is
		/// destroyed under the recreating flag, and UpdateControlState can then create it again
		/// under the new parent.
		/// </summary>
		internal void SetParentWindow([THandle] System.IntPtr Value)
		{
			if (FParent == default(TWinControl) && (FParentWindow != Value))
			{
				if (WindowHandle != System.IntPtr.Zero && FParentWindow != System.IntPtr.Zero && Value != System.IntPtr.Zero)
				{
					FParentWindow = Value;
					Elrevia.Vcl.Units.Windows.SetParent(WindowHandle, Value);
					if (Elrevia.Vcl.Units.SysUtils.Win32MajorVersion >= 5 && Elrevia.Vcl.Units.SysUtils.Win32Platform == 2)
						Perform(295u, (System.IntPtr) 196611, System.IntPtr.Zero);
					UpdateControlState();
				}
				else
				{
					UpdateRecreatingFlag(true);
					try
					{
						DestroyHandle();
						FParentWindow = Value;
						UpdateControlState();
					}
					finally
					{
						UpdateRecreatingFlag(false);
					}
				}
			}
		}

		/// <summary>
		/// While state is being read, the value is only stored, because siblings may not all be
		/// loaded yet; FixupTabList applies it later.
		/// </summary>
		internal void SetTabOrder(TTabOrder Value)
		{
			if ((ControlState & TControlState.csReadingState) != 0)
				FTabOrder = (short) Value;
			else
				UpdateTabOrder(Value);
		}

		/// <summary>
		/// Clears bit 65536 of the style read with index -16 and sets it again when Value is true.
		/// This mirrors CreateParams, which adds the same bit when FTabStop is set, so a live
		/// window and a new one agree.
		/// </summary>
		internal void SetTabStop(bool Value)
		{
			if (FTabStop != Value)
			{
				FTabStop = Value;
				if (HandleAllocated())
				{
					int LStyle = (int) ((long) Elrevia.Vcl.Units.Windows.GetWindowLong(WindowHandle, -16) & -65537L);
					if (Value)
						LStyle |= 65536;
					Elrevia.Vcl.Units.Windows.SetWindowLong(WindowHandle, -16, (System.IntPtr) LStyle);
				}
				Perform(45096u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
		}

		/// <summary>
		/// Switching on at run time creates the manager; switching off keeps any manager that
		/// already exists.
		/// </summary>
		internal void SetUseDockManager(bool Value)
		{
			if (FUseDockManager != Value)
			{
				FUseDockManager = Value;
				if (!((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0) & Value)
					FDockManager = CreateDockManager();
			}
		}

		/// <summary>
		/// Position is in the combined Controls index, where non-windowed children come first, so
		/// their count is subtracted before the value is clamped to the windowed range. Example:
		/// with 2 non-windowed and 3 windowed children, Position 4 becomes 2, the last windowed
		/// slot.
		/// </summary>
		internal void SetZOrderPosition(int Position)
		{
			if (FParent != default(TWinControl))
			{
				if (FParent.FControls != default(TList))
					Position -= FParent.FControls.Count;
				int I = FParent.FWinControls.IndexOf(this);
				if (I >= 0)
				{
					int Count = FParent.FWinControls.Count;
					if (Position < 0)
						Position = 0;
					if (Position >= Count)
						Position = Count - 1;
					if (Position != I)
					{
						FParent.FWinControls.Delete(I);
						FParent.FWinControls.Insert(Position, this);
					}
				}
				// FWinControls order must match the native stacking order. The first and last
				// positions use fixed insert-after values. Any other position goes just below the
				// control that now follows it in the list: its new neighbour when moving up, the
				// one it displaced when moving down.
				if (WindowHandle != System.IntPtr.Zero)
				{
					System.IntPtr LPrevHandle;
					if (Position == 0)
						LPrevHandle = (System.IntPtr) 1;
					else if (Position == FParent.FWinControls.Count - 1)
						LPrevHandle = System.IntPtr.Zero;
					else if (Position > I)
						LPrevHandle = (FParent.FWinControls[Position + 1] as TWinControl).Handle;
					else if (Position < I)
						LPrevHandle = (FParent.FWinControls[Position + 1] as TWinControl).Handle;
					else
						return;
					Elrevia.Vcl.Units.Windows.SetWindowPos(WindowHandle, LPrevHandle, 0, 0, 0, 0, 3u);
				}
			}
		}

		/// <summary>
		/// Moves the control within its parent's tab list. Value is clamped to the list, so with 4
		/// entries a Value of 10 becomes 3 and -5 becomes 0. Nothing happens when the control is
		/// not in the list.
		/// </summary>
		internal void UpdateTabOrder(TTabOrder Value)
		{
			int LPosition = (short) GetTabOrder();
			if (LPosition >= 0)
			{
				int LCount = FParent.FTabList.Count;
				if ((short) Value < 0)
					Value = (TTabOrder) 0;
				if ((short) Value >= LCount)
					Value = (TTabOrder) ((short) (LCount - 1));
				if ((short) Value != LPosition)
				{
					FParent.FTabList.Delete(LPosition);
					FParent.FTabList.Insert((short) Value, this);
				}
			}
		}

		/// <summary>
		/// Works out whether the window should be shown and applies it. The control shows when it
		/// is visible and not hidden by the designer, or when at design time it is neither
		/// designer-hidden nor marked csNoDesignVisible; never while reading state or destroying.
		/// When showing, the window is created and the windowed children are updated before this
		/// control's own state changes. Hiding does not walk the children here.
		/// </summary>
		internal void UpdateShowing()
		{
			bool LDesigning = (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0;
			bool LDesignerHide = (ControlState & TControlState.csDesignerHide) != 0;
			bool LShowing = ! (((! FVisible || LDesigning && LDesignerHide) && (! LDesigning || LDesignerHide || (ControlStyle & TControlStyle.csNoDesignVisible) != 0)) || (ControlState & TControlState.csReadingState) != 0 || (TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) != 0);
			if (LShowing)
			{
				if (WindowHandle == System.IntPtr.Zero)
					CreateHandle();
				if (FWinControls != default(TList))
				{
					int I;
					int LLast;
					for(I = 0, LLast = FWinControls.Count - 1; I <= LLast; ++I)
						(FWinControls[I] as TWinControl).UpdateShowing();
				}
			}
			// Sends the showing-changed message only when there is a window and the state really
			// changed. If that message throws, FShowing is put back before the exception is
			// rethrown, so the flag matches the window again.
			if (WindowHandle != System.IntPtr.Zero && FShowing != LShowing)
			{
				FShowing = LShowing;
				try
				{
					FPerformingShowingChanged = true;
					try
					{
						Perform(45081u, System.IntPtr.Zero, System.IntPtr.Zero);
					}
					finally
					{
						FPerformingShowingChanged = false;
					}
				}
				catch (System.Exception E)
				{
					// Publishes the exception to the runtime's current-exception slot before
					// rethrowing, unwrapping non-Exception objects as MainWndProc does.
					object LException = E is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) E).WrappedException : E;
					Elrevia.Delphi.Units.System.CurrentException = LException;
					FShowing = ! LShowing;
					throw;
				}
			}
		}

		/// <summary>
		/// Stores the current client size in FDesignSize first, so the stored value and the written
		/// one are the same.
		/// </summary>
		internal void WriteDesignSize(TWriter Writer)
		{
			FDesignSize = ClientRect.BottomRight;
			Writer.WriteListBegin();
			Writer.WriteInteger(FDesignSize.X);
			Writer.WriteInteger(FDesignSize.Y);
			Writer.WriteListEnd();
		}

		/// <summary>
		/// Gives popup menus up the parent chain the first chance at a shortcut, then the parent
		/// form; both are skipped at design time. The application message is sent in every case
		/// that gets this far, and a nonzero answer counts as handled.
		/// </summary>
		internal bool IsMenuKey(ref TWMKey Message)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
			{
				TWinControl LParent;
				for(LParent = this; LParent != default(TWinControl); LParent = LParent.Parent)
				{
					TPopupMenu LMenu = LParent.GetPopupMenu();
					if (LMenu != default(TPopupMenu) && LMenu.WindowHandle != System.IntPtr.Zero && LMenu.IsShortCut(ref Message))
						return true;
				}
				TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
				if (LForm != default(TCustomForm) && LForm.IsShortCut(ref Message))
					return true;
			}
			bool Result = Elrevia.Vcl.Units.Controls.SendAppMessage(45078u, Message.CharCode, (int) (long) Message.KeyData) != 0;
			return Result;
		}

		/// <summary>
		/// Offers the command to the child window named in Message.Ctl through DoControlMsg, and
		/// only unhandled messages reach DefaultHandler. The message is boxed for each call and
		/// copied back afterwards, so changes made by the handler reach the caller. The following
		/// reflection handlers use the same pattern with a different field naming the child window.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(273)]
		public virtual void WMCommand(ref TWMCommand Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.Ctl, ref LMessage);
			Message = LMessage as TWMCommand;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMCommand;
			}
		}

		/// <summary>
		/// Uses the sender named in the notification header as the child window to reflect to.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(78)]
		public virtual void WMNotify(ref TWMNotify Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.NMHdr.hwndFrom, ref LMessage);
			Message = LMessage as TWMNotify;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMNotify;
			}
		}

		/// <summary>
		/// Refreshes the palette and then sends 45092 to this control, where CMSysColorChange
		/// broadcasts it to the children.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(21)]
		public virtual void WMSysColorChange(ref TWMNoParams Message)
		{
			Elrevia.Vcl.Units.Graphics.PaletteChanged();
			Perform(45092u, System.IntPtr.Zero, System.IntPtr.Zero);
		}

		[Elrevia.Delphi.MessageMethod(276)]
		public virtual void WMHScroll(ref TWMScroll Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.ScrollBar, ref LMessage);
			Message = LMessage as TWMScroll;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMScroll;
			}
		}

		[Elrevia.Delphi.MessageMethod(277)]
		public virtual void WMVScroll(ref TWMScroll Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.ScrollBar, ref LMessage);
			Message = LMessage as TWMScroll;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMScroll;
			}
		}

		/// <summary>
		/// Reflects to the list-type window named in the compare structure.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(57)]
		public virtual void WMCompareItem(ref TWMCompareItem Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.CompareItemStruct.hwndItem, ref LMessage);
			Message = LMessage as TWMCompareItem;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMCompareItem;
			}
		}

		[Elrevia.Delphi.MessageMethod(45)]
		public virtual void WMDeleteItem(ref TWMDeleteItem Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.DeleteItemStruct.hwndItem, ref LMessage);
			Message = LMessage as TWMDeleteItem;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMDeleteItem;
			}
		}

		[Elrevia.Delphi.MessageMethod(43)]
		public virtual void WMDrawItem(ref TWMDrawItem Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.DrawItemStruct.hwndItem, ref LMessage);
			Message = LMessage as TWMDrawItem;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMDrawItem;
			}
		}

		/// <summary>
		/// Uses IDCtl as the child to reflect to, because the item structure is not used here to
		/// name a window.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(44)]
		public virtual void WMMeasureItem(ref TWMMeasureItem Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.IDCtl, ref LMessage);
			Message = LMessage as TWMMeasureItem;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMMeasureItem;
			}
		}

		/// <summary>
		/// Paints the background in one of three ways. A themed control with a parent background
		/// draws the parent's background through the parent's erase path when the parent is
		/// double-buffered, and through the theme service otherwise. Else the client area is filled
		/// with the brush unless double-buffering is on and the original WParam and LParam differ.
		/// A result of 1 tells Windows the background is done in every case.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(20)]
		public virtual void WMEraseBkgnd(ref TWMEraseBkgnd Message)
		{
			TThemeServices LTheme = Elrevia.Vcl.Units.Themes.ThemeServices();
			if (LTheme.ThemesEnabled && Parent != default(TWinControl) && (FControlStyle & TControlStyle.csParentBackground) != 0)
			{
				if (Parent.DoubleBuffered)
					Elrevia.Vcl.Units.Controls.PerformEraseBackground(this, Message.DC);
				else
					LTheme.DrawParentBackground(Handle, Message.DC, System.IntPtr.Zero, false);
			}
			else if (! (FDoubleBuffered) || Message.OriginalMessage.WParam == Message.OriginalMessage.LParam)
			{
				TRect LRect = ClientRect;
				Elrevia.Vcl.Units.Windows.FillRect(Message.DC, ref LRect, FBrush.Handle);
			}
			Message.Result = (System.IntPtr) 1;
		}

		/// <summary>
		/// Invalidates the frame both before and after the base handler, so that the old and new
		/// frame areas are both repainted. LDoFrame needs Ctl3D, a csFramed style, a parent and bit
		/// 8 of the flags clear; moving or sizing counts only while the window is visible.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(71)]
		public override void WMWindowPosChanged(ref TWMWindowPosMsg Message)
		{
			bool LDoFrame;
			bool LMoved;
			bool LSized;
			tagWINDOWPOS LPos = Message.WindowPos;
			LDoFrame = FCtl3D && ((ControlStyle & TControlStyle.csFramed) != 0) && (Parent != default(TWinControl)) && ((LPos.flags & 8u) == 0u);
			LMoved = (LPos.flags & 2u) == 0u && (int) Elrevia.Vcl.Units.Windows.IsWindowVisible(WindowHandle) != 0;
			LSized = (LPos.flags & 1u) == 0u && (int) Elrevia.Vcl.Units.Windows.IsWindowVisible(WindowHandle) != 0;
			if (LDoFrame && (LMoved | LSized))
				InvalidateFrame();
			// UpdateBounds is skipped while the handle is being destroyed, so the stored bounds
			// are not overwritten by the window being torn down.
			if ((ControlState & TControlState.csDestroyingHandle) == 0)
				UpdateBounds();
			base.WMWindowPosChanged(ref Message);
			if (LDoFrame)
				if (LMoved | LSized || (LPos.flags & 192u) != 0u)
					InvalidateFrame();
		}

		/// <summary>
		/// Lets CheckNewSize veto or adjust a pending size change; a refused size sets flag bit 1
		/// so that only the position is applied. Skipped while reading or destroying.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(70)]
		public virtual void WMWindowPosChanging(ref TWMWindowPosMsg Message)
		{
			tagWINDOWPOS LPos;
			if ((TComponentHelper.get_ComponentState(this) & (TComponentState.csReading | TComponentState.csDestroying)) == 0)
			{
				LPos = Message.WindowPos;
				if ((LPos.flags & 1u) == 0u && ! (CheckNewSize(ref LPos.cx, ref LPos.cy)))
					LPos.flags = LPos.flags | 1u;
				Message.WindowPos = LPos;
			}
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMWindowPosMsg;
		}

		/// <summary>
		/// Bounds are refreshed before default handling and the children are realigned afterwards;
		/// the Resize event is suppressed while loading.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(5)]
		public virtual void WMSize(ref TWMSize Message)
		{
			UpdateBounds();
			UpdateExplicitBounds();
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMSize;
			Realign();
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0)
				Resize();
		}

		/// <summary>
		/// Default handling runs first, then the stored bounds and the explicit bounds follow the
		/// window's new position.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(3)]
		public virtual void WMMove(ref TWMPosition Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMPosition;
			UpdateBounds();
			UpdateExplicitBounds();
		}

		/// <summary>
		/// Acts only on messages for this window. Hit test -2 with a left-button press brings the
		/// application to the front when the foreground window is not its last active popup. Hit
		/// test 1 chooses a cursor: Screen.Cursor first, then the cursor of the non-windowed child
		/// under the pointer, then this control's own; at design time a designer cursor of -2 is
		/// used. A cursor of 0 means no choice, and the message falls through to DefaultHandler.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(32)]
		public virtual void WMSetCursor(ref TWMSetCursor Message)
		{
			TCursor Cursor;
			if (Message.CursorWnd == WindowHandle)
			{
				switch(Message.HitTest)
				{
				case -2:
					if (Message.MouseMsg == Elrevia.Vcl.Units.Messages.WM_LBUTTONDOWN && Elrevia.Vcl.Units.Forms.Application.Handle != System.IntPtr.Zero && Elrevia.Vcl.Units.Windows.GetForegroundWindow() != Elrevia.Vcl.Units.Windows.GetLastActivePopup(Elrevia.Vcl.Units.Forms.Application.Handle))
						Elrevia.Vcl.Units.Forms.Application.BringToFront();
					break;
				case 1:
					Cursor = Elrevia.Vcl.Units.Forms.Screen.Cursor;
					if ((short) Cursor == 0)
					{
						TPoint LP;
						Elrevia.Vcl.Units.Windows.GetCursorPos(out LP);
						TControl LControl = ControlAtPos(ScreenToClient(LP), false, false, false);
						if (LControl != default(TControl))
						{
							if ((TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) != 0)
								Cursor = (TCursor) (-2);
							else
								Cursor = LControl.FCursor;
						}
						if ((short) Cursor == 0)
						{
							if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
								Cursor = (TCursor) (-2);
							else
								Cursor = FCursor;
						}
					}
					if ((short) Cursor != 0)
					{
						Elrevia.Vcl.Units.Windows.SetCursor(Elrevia.Vcl.Units.Forms.Screen.get_Cursors((short) Cursor));
						Message.Result = (System.IntPtr) 1;
						return;
					}
					break;
				}
			}
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMSetCursor;
		}

		/// <summary>
		/// DoKeyDown returns true when the form's key preview or the key handler consumed the key.
		/// UpdateUIState runs even for a consumed key.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(256)]
		public virtual void WMKeyDown(ref TWMKey Message)
		{
			if (! (DoKeyDown(ref Message)))
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMKey;
			}
			UpdateUIState(Message.CharCode);
		}

		[Elrevia.Delphi.MessageMethod(260)]
		public virtual void WMSysKeyDown(ref TWMKey Message)
		{
			if (! (DoKeyDown(ref Message)))
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMKey;
			}
			UpdateUIState(Message.CharCode);
		}

		[Elrevia.Delphi.MessageMethod(257)]
		public virtual void WMKeyUp(ref TWMKey Message)
		{
			if (! (DoKeyUp(ref Message)))
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMKey;
			}
		}

		[Elrevia.Delphi.MessageMethod(261)]
		public virtual void WMSysKeyUp(ref TWMKey Message)
		{
			if (! (DoKeyUp(ref Message)))
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMKey;
			}
		}

		/// <summary>
		/// With a one-byte system character size, the character goes to ByteIsWideChar instead of
		/// through the key-press path.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(258)]
		public virtual void WMChar(ref TWMKey Message)
		{
			if (System.Runtime.InteropServices.Marshal.SystemDefaultCharSize == 1)
				ByteIsWideChar(this, ref Message);
			else if (! (DoKeyPress(ref Message)))
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMKey;
			}
		}

		/// <summary>
		/// After the low four bits are masked off, command 61696 with a key other than 32 or 45 is
		/// first offered to the parent form as 45079, provided the window is not minimised, nothing
		/// holds capture and this is not the main form. For the same command, ProcessMenuCommand
		/// then lets children with csMenuEvents take it before default handling.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(274)]
		public virtual void WMSysCommand(ref TWMSysCommand Message)
		{
			if (((long) Message.CmdType & 65520L) == 61696L && Message.Key != 32 && Message.Key != 45 && (int) Elrevia.Vcl.Units.Windows.IsIconic(WindowHandle) == 0 && Elrevia.Vcl.Units.Windows.GetCapture() == System.IntPtr.Zero && ! (object.Equals(Elrevia.Vcl.Units.Forms.Application.MainForm, this)))
			{
				TCustomForm LActiveForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
				if (LActiveForm != default(TCustomForm) && LActiveForm.Perform(45079u, Message.OriginalMessage.WParam, Message.OriginalMessage.LParam) != System.IntPtr.Zero)
					return;
			}
			if (((long) Message.CmdType & 65520L) != 61696L || ! (ProcessMenuCommand(ref Message, this)))
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMSysCommand;
			}
		}

		[Elrevia.Delphi.MessageMethod(47)]
		public virtual void WMCharToItem(ref TWMCharToItem Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.ListBox, ref LMessage);
			Message = LMessage as TWMCharToItem;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMCharToItem;
			}
		}

		/// <summary>
		/// Only events 1 and 2 are reflected to the child window; every other event goes straight
		/// to default handling.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(528)]
		public virtual void WMParentNotify(ref TWMParentNotify Message)
		{
			object LMessage;
			if (Message.Event == 1 || Message.Event == 2)
			{
				LMessage = Message;
				bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.ChildWnd, ref LMessage);
				Message = LMessage as TWMParentNotify;
				if (LHandled)
					return;
			}
			LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMParentNotify;
		}

		[Elrevia.Delphi.MessageMethod(46)]
		public virtual void WMVKeyToItem(ref TWMCharToItem Message)
		{
			object LMessage = Message;
			bool LHandled = Elrevia.Vcl.Units.Controls.DoControlMsg(Message.ListBox, ref LMessage);
			Message = LMessage as TWMCharToItem;
			if (! (LHandled))
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMCharToItem;
			}
		}

		/// <summary>
		/// Saves the window's text into FText before the window disappears, so the caption survives
		/// recreation; CreateWnd passes FText as the caption and then clears it.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(2)]
		public virtual void WMDestroy(ref TWMNoParams Message)
		{
			if (Elrevia.Delphi.Units.System.CompareStrings(FText, null) == 0)
				FText = GetText();
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMNoParams;
		}

		/// <summary>
		/// Default handling runs only when a child took part through IsControlActivateMsg, its
		/// result is zero and a window still exists.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(33)]
		public virtual void WMMouseActivate(ref TWMMouseActivate Message)
		{
			if (IsControlActivateMsg(ref Message, this) && Message.Result == System.IntPtr.Zero && HandleAllocated())
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMMouseActivate;
			}
		}

		/// <summary>
		/// Last message a window receives: the control is taken out of ControlHash, and the handle
		/// and FShowing are cleared, so HandleAllocated becomes false.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(130)]
		public virtual void WMNCDestroy(ref TWMNoParams Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMNoParams;
			Elrevia.Vcl.Units.Controls.ControlHash[WindowHandle] = null;
			WindowHandle = System.IntPtr.Zero;
			FShowing = false;
		}

		/// <summary>
		/// At design time a child control answers 1 itself instead of asking the window.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(132)]
		public virtual void WMNCHitTest(ref TWMPosition Message)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 && FParent != default(TWinControl))
				Message.Result = (System.IntPtr) 1;
			else
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMPosition;
			}
		}

		/// <summary>
		/// Draws BorderWidth and the bevel in the non-client area when either is set. The client
		/// rectangle is moved into window coordinates and excluded from the clip, grown by
		/// BorderWidth, and extended by system metrics 20 and 21 when style bits 2097152 and
		/// 1048576 are set. Each bevel cut adds BevelWidth, so 2 with both cuts makes a 4-pixel
		/// bevel on each side listed in BevelEdges. The remaining band is clipped to the bevel
		/// rectangle and filled with the brush, limited to the update region unless the message's
		/// region is 1.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(133)]
		public virtual void WMNCPaint(ref TWMNCPaint Message)
		{
			int LStyle;
			int LBevelSize;
			System.IntPtr LCanvas;
			TRect LClientRect;
			TRect LRect;
			TRect LWindowRect;
			if ((byte) BevelKind != 0 || (uint) BorderWidth > 0u)
			{
				LCanvas = Elrevia.Vcl.Units.Windows.GetWindowDC(Handle);
				try
				{
					Elrevia.Vcl.Units.Windows.GetClientRect(Handle, out LClientRect);
					Elrevia.Vcl.Units.Windows.GetWindowRect(Handle, out LRect);
					// The window rectangle is mapped into client coordinates, so its Left and Top
					// become the negative offset of the client area inside the window.
					Elrevia.Vcl.Units.Windows.MapWindowPoints(System.IntPtr.Zero, Handle, ref LRect, 2u);
					Elrevia.Vcl.Units.Types.OffsetRect(ref LClientRect, -LRect.Left, -LRect.Top);
					Elrevia.Vcl.Units.Windows.ExcludeClipRect(LCanvas, LClientRect.Left, LClientRect.Top, LClientRect.Right, LClientRect.Bottom);
					LWindowRect = LRect;
					Elrevia.Vcl.Units.Windows.InflateRect(ref LClientRect, (int) (uint) BorderWidth, (int) (uint) BorderWidth);
					LRect = LClientRect;
					LStyle = (int) (long) Elrevia.Vcl.Units.Windows.GetWindowLong(Handle, -16);
					if ((LStyle & 2097152) != 0)
						LRect.Right = LRect.Right + Elrevia.Vcl.Units.MultiMon.GetSystemMetrics(20);
					if ((LStyle & 1048576) != 0)
						LRect.Bottom = LRect.Bottom + Elrevia.Vcl.Units.MultiMon.GetSystemMetrics(21);
					if ((byte) BevelKind != 0)
					{
						LBevelSize = 0;
						if ((byte) BevelInner != 0)
							LBevelSize += (int) (uint) BevelWidth;
						if ((byte) BevelOuter != 0)
							LBevelSize += (int) (uint) BevelWidth;
						// Edge bits 1, 2, 4 and 8 select the left, top, right and bottom sides
						// that grow by the bevel size.
						if (((byte) BevelEdges & 1) != 0)
							LRect.Left = LRect.Left - LBevelSize;
						if (((byte) BevelEdges & 2) != 0)
							LRect.Top = LRect.Top - LBevelSize;
						if (((byte) BevelEdges & 4) != 0)
							LRect.Right = LRect.Right + LBevelSize;
						if (((byte) BevelEdges & 8) != 0)
							LRect.Bottom = LRect.Bottom + LBevelSize;
						Elrevia.Vcl.Units.Windows.DrawEdge(LCanvas, ref LRect, (uint) (BevelStyles.InnerStyles[(int) (byte) BevelInner] | BevelStyles.OuterStyles[(int) (byte) BevelOuter]), (uint) ((byte) BevelEdges | BevelStyles.EdgeStyles[(int) (byte) BevelKind] | BevelStyles.Ctl3DStyles[get_Ctl3D() ? 1 : 0] | 8192));
					}
					Elrevia.Vcl.Units.Windows.IntersectClipRect(LCanvas, LRect.Left, LRect.Top, LRect.Right, LRect.Bottom);
					LRect = LWindowRect;
					if (Message.RGN == (System.IntPtr) 1)
						Elrevia.Vcl.Units.Types.OffsetRect(ref LRect, -LRect.Left, -LRect.Top);
					else
					{
						Elrevia.Vcl.Units.Windows.GetRgnBox(Message.RGN, out LClientRect);
						Elrevia.Vcl.Units.Windows.MapWindowPoints(System.IntPtr.Zero, Handle, ref LClientRect, 2u);
						Elrevia.Vcl.Units.Types.IntersectRect(out LRect, LRect, LClientRect);
						Elrevia.Vcl.Units.Types.OffsetRect(ref LRect, -LWindowRect.Left, -LWindowRect.Top);
					}
					Elrevia.Vcl.Units.Windows.FillRect(LCanvas, ref LRect, Brush.Handle);
				}
				finally
				{
					Elrevia.Vcl.Units.Windows.ReleaseDC(Handle, LCanvas);
				}
			}
			// Default painting runs after the custom frame, and the theme border is drawn last so
			// it ends up on top.
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMNCPaint;
			if (Elrevia.Vcl.Units.Themes.ThemeControl(this) && ((ControlStyle & TControlStyle.csNeedsBorderPaint) != 0))
				Elrevia.Vcl.Units.Themes.ThemeServices().PaintBorder(this, false);
		}

		/// <summary>
		/// Reports whether this control or any child realised a palette; see PaletteChanged.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(785)]
		public virtual void WMPaletteChanged(ref TMessage Message)
		{
			Message.Result = (System.IntPtr) (PaletteChanged(false) ? 1 : 0);
		}

		/// <summary>
		/// Passes the parameters on to 45093, where CMWinIniChange broadcasts to the children.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(26)]
		public virtual void WMWinIniChange(ref TMessage Message)
		{
			Perform(45093u, Message.WParam, Message.LParam);
		}

		[Elrevia.Delphi.MessageMethod(29)]
		public virtual void WMFontChange(ref TMessage Message)
		{
			Perform(45094u, System.IntPtr.Zero, System.IntPtr.Zero);
		}

		[Elrevia.Delphi.MessageMethod(30)]
		public virtual void WMTimeChange(ref TMessage Message)
		{
			Perform(45095u, System.IntPtr.Zero, System.IntPtr.Zero);
		}

		/// <summary>
		/// Once the default focus handling is done, the control's IME settings are applied and the
		/// dock host is told that focus arrived.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(7)]
		public virtual void WMSetFocus(ref TWMSetFocus Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMSetFocus;
			SetIme();
			InvalidateDockHostSite(false);
		}

		[Elrevia.Delphi.MessageMethod(8)]
		public virtual void WMKillFocus(ref TWMKillFocus Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TWMKillFocus;
			ResetIme();
			InvalidateDockHostSite(true);
		}

		/// <summary>
		/// Tracks composition state, so that ResetImeComposition acts only while a composition is
		/// open.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(269)]
		public virtual void WMIMEStartComp(ref TMessage Message)
		{
			FInImeComposition = true;
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TMessage;
		}

		[Elrevia.Delphi.MessageMethod(270)]
		public virtual void WMIMEEndComp(ref TMessage Message)
		{
			FInImeComposition = false;
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TMessage;
		}

		/// <summary>
		/// Runs only if nothing has handled the menu yet. The screen point is turned into client
		/// coordinates to find a non-windowed child, which receives the original screen point; the
		/// base class runs only if that child leaves the result at zero.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(123)]
		public override void WMContextMenu(ref TWMContextMenu Message)
		{
			if (Message.Result == System.IntPtr.Zero)
			{
				TSmallPoint LPos = Message.Pos;
				TPoint LPoint;
				LPoint.X = LPos.X;
				LPoint.Y = LPos.Y;
				TControl LControl = ControlAtPos(ScreenToClient(LPoint), false, false, false);
				if (LControl != default(TControl))
				{
					LPos = Message.Pos;
					LPoint.X = LPos.X;
					LPoint.Y = LPos.Y;
					Message.Result = LControl.Perform(123u, System.IntPtr.Zero, Elrevia.Vcl.Units.WinUtils.PointToLParam(LPoint));
				}
				if (Message.Result == System.IntPtr.Zero)
					base.WMContextMenu(ref Message);
			}
		}

		/// <summary>
		/// Passes the change notification up to the parent's window procedure, so it reaches every
		/// ancestor.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45111)]
		public virtual void CMChanged(ref TCMChanged Message)
		{
			if (FParent != default(TWinControl))
			{
				TMessage LMessage = Elrevia.Vcl.Units.Messages.UnwrapMessage(Message);
				FParent.get_WindowProc().Invoke(ref LMessage);
			}
		}

		/// <summary>
		/// Passes the key up through the parents and copies their result back; without a parent the
		/// result is left as it came in.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45102)]
		public virtual void CMChildKey(ref TCMChildKey Message)
		{
			TMessage LMessage = Elrevia.Vcl.Units.Messages.UnwrapMessage(Message);
			if (FParent != default(TWinControl))
				FParent.get_WindowProc().Invoke(ref LMessage);
			Message.Result = LMessage.Result;
		}

		/// <summary>
		/// Broadcasting stops at the first child that returns a nonzero result.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45061)]
		public virtual void CMDialogKey(ref TWMKey Message)
		{
			object LMessage = Message;
			Broadcast(ref LMessage);
			Message = LMessage as TWMKey;
		}

		[Elrevia.Delphi.MessageMethod(45062)]
		public virtual void CMDialogChar(ref TWMKey Message)
		{
			object LMessage = Message;
			Broadcast(ref LMessage);
			Message = LMessage as TWMKey;
		}

		/// <summary>
		/// A control that becomes hidden first gives up focus. Its showing state is then updated,
		/// except at design time for controls without csNoDesignVisible.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45067)]
		public override void CMVisibleChanged(ref TMessage Message)
		{
			if (! (FVisible) && Parent != default(TWinControl))
				RemoveFocus(false);
			if (((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0) || ((ControlStyle & TControlStyle.csNoDesignVisible) != 0))
				UpdateControlState();
		}

		/// <summary>
		/// The native window is enabled or disabled only at run time; at design time it stays
		/// enabled.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45068)]
		public override void CMEnabledChanged(ref TMessage Message)
		{
			if (! (Enabled) && Parent != default(TWinControl))
				RemoveFocus(false);
			if (HandleAllocated() && (TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
				Elrevia.Vcl.Units.Windows.EnableWindow(WindowHandle, (Elrevia.Delphi.LongBool) (-(Enabled ? 1 : 0)));
		}

		/// <summary>
		/// The brush follows the new color, and the children get 45065, the same message
		/// InsertControl sends a new child.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45069)]
		public override void CMColorChanged(ref TMessage Message)
		{
			base.CMColorChanged(ref Message);
			FBrush.Color = FColor;
			NotifyControls(45065);
		}

		/// <summary>
		/// Gives the live window the new font handle through message 48 and notifies the children
		/// with 45320.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45070)]
		public override void CMFontChanged(ref TMessage Message)
		{
			base.CMFontChanged(ref Message);
			if (HandleAllocated())
				Perform(48u, FFont.Handle, System.IntPtr.Zero);
			NotifyControls(45320);
		}

		/// <summary>
		/// All bevel and border setters end up here, so the non-client area painted by WMNCPaint is
		/// rebuilt in one place and the client area is repainted when visible.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45115)]
		public virtual void CMBorderChanged(ref TMessage Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TMessage;
			if (HandleAllocated())
			{
				Elrevia.Vcl.Units.Windows.SetWindowPos(Handle, System.IntPtr.Zero, 0, 0, 0, 0, 55u);
				if (Visible)
					Invalidate();
			}
		}

		/// <summary>
		/// When nothing holds capture and this control is under the pointer, the control re-sends
		/// message 32 with hit test 1 to itself, so WMSetCursor applies the new cursor at once.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45071)]
		public virtual void CMCursorChanged(ref TMessage Message)
		{
			if (Elrevia.Vcl.Units.Windows.GetCapture() == System.IntPtr.Zero)
			{
				TPoint P;
				Elrevia.Vcl.Units.Windows.GetCursorPos(out P);
				if (object.Equals(Elrevia.Vcl.Units.Controls.FindDragTarget(P, false), this))
					Perform(32u, Handle, (System.IntPtr) 1);
			}
		}

		[Elrevia.Delphi.MessageMethod(45072)]
		public virtual void CMCtl3DChanged(ref TMessage Message)
		{
			if (((ControlStyle & TControlStyle.csFramed) != 0) && (Parent != default(TWinControl)) && HandleAllocated() && ((int) Elrevia.Vcl.Units.Windows.IsWindowVisible(WindowHandle) != 0))
				InvalidateFrame();
			NotifyControls(45073);
		}

		/// <summary>
		/// Does nothing unless the control inherits Ctl3D. A nonzero WParam means LParam carries
		/// the value; otherwise the parent's value is used. SetCtl3D clears FParentCtl3D, so it is
		/// set again afterwards.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45073)]
		public virtual void CMParentCtl3DChanged(ref TMessage Message)
		{
			if (FParentCtl3D)
			{
				if (Message.WParam != System.IntPtr.Zero)
					SetCtl3D(Message.LParam != System.IntPtr.Zero);
				else
					SetCtl3D(FParent.FCtl3D);
				FParentCtl3D = true;
			}
		}

		/// <summary>
		/// ShowFlags is indexed by FShowing: 0 when hiding and 1 when showing.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45081)]
		public virtual void CMShowingChanged(ref TMessage Message)
		{
			Elrevia.Vcl.Units.Windows.SetWindowPos(WindowHandle, System.IntPtr.Zero, 0, 0, 0, 0, ShowingFlags.ShowFlags[FShowing ? 1 : 0]);
		}

		[Elrevia.Delphi.MessageMethod(45090)]
		public virtual void CMShowHintChanged(ref TMessage Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TMessage;
			NotifyControls(45091);
		}

		/// <summary>
		/// In Middle East locales, the keyboard layout is switched to match the control's reading
		/// direction before OnEnter fires.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45082)]
		public virtual void CMEnter(ref TWMNoParams Message)
		{
			if (Elrevia.Vcl.Units.SysUtils.SysLocale.MiddleEast)
			{
				if (UseRightToLeftReading())
				{
					if (Elrevia.Delphi.Units.System.CompareStrings(Elrevia.Vcl.Units.Forms.Application.BiDiKeyboard, "") != 0)
						Elrevia.Vcl.Units.Windows.LoadKeyboardLayout(Elrevia.Vcl.Units.Forms.Application.BiDiKeyboard, 1u);
				}
				else if (Elrevia.Delphi.Units.System.CompareStrings(Elrevia.Vcl.Units.Forms.Application.NonBiDiKeyboard, "") != 0)
					Elrevia.Vcl.Units.Windows.LoadKeyboardLayout(Elrevia.Vcl.Units.Forms.Application.NonBiDiKeyboard, 1u);
			}
			DoEnter();
		}

		[Elrevia.Delphi.MessageMethod(45083)]
		public virtual void CMExit(ref TWMNoParams Message)
		{
			DoExit();
		}

		/// <summary>
		/// A non-windowed child under the point gets the design hit test first.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45084)]
		public override void CMDesignHitTest(ref TWMMouse Message)
		{
			if (! (IsControlMouseMsg(ref Message)))
				base.CMDesignHitTest(ref Message);
		}

		[Elrevia.Delphi.MessageMethod(45092)]
		public virtual void CMSysColorChange(ref TMessage Message)
		{
			object LMessage = Message;
			Broadcast(ref LMessage);
			Message = LMessage as TMessage;
		}

		[Elrevia.Delphi.MessageMethod(45109)]
		public override void CMSysFontChanged(ref TMessage Message)
		{
			base.CMSysFontChanged(ref Message);
			object LMessage = Message;
			Broadcast(ref LMessage);
			Message = LMessage as TMessage;
		}

		[Elrevia.Delphi.MessageMethod(45093)]
		public virtual void CMWinIniChange(ref TWMWinIniChange Message)
		{
			object LMessage = Message;
			Broadcast(ref LMessage);
			Message = LMessage as TWMWinIniChange;
		}

		[Elrevia.Delphi.MessageMethod(45094)]
		public virtual void CMFontChange(ref TMessage Message)
		{
			object LMessage = Message;
			Broadcast(ref LMessage);
			Message = LMessage as TMessage;
		}

		[Elrevia.Delphi.MessageMethod(45095)]
		public virtual void CMTimeChange(ref TMessage Message)
		{
			object LMessage = Message;
			Broadcast(ref LMessage);
			Message = LMessage as TMessage;
		}

		/// <summary>
		/// Drag enter, move, leave and drop go to the target already chosen. Find-target picks the
		/// non-windowed child under the screen point, or this control when there is none.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45359)]
		public virtual void CMDrag(ref TCMDrag Message)
		{
			TDragRec LRec = Message.DragRec;
			switch(Message.DragMessage)
			{
			case TDragMessage.dmDragEnter: case TDragMessage.dmDragMove: case TDragMessage.dmDragLeave: case TDragMessage.dmDragDrop:
				if (LRec.Target != null)
					(LRec.Target as TControl).DoDragMsg(ref Message);
				break;
			case TDragMessage.dmFindTarget:
				TControl T = ControlAtPos(ScreenToClient(LRec.Pos), false, false, false);
				if (T == default(TControl))
					T = this;
				LRec.Target = T;
				Message.DragRec = LRec;
				break;
			}
		}

		/// <summary>
		/// Result starts at 1 (handled) and is cleared at the end if no step used the key. After
		/// the menu and child-key checks, keys 3, 13, 27 and 43 give Which 4, key 9 gives 2 and
		/// keys 37 to 40 give 1. The key then goes to the form's dialog handling only if this
		/// control does not want it through 45086 and the bit Which is clear in the result of
		/// message 135.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(48384)]
		public virtual void CNKeyDown(ref TWMKey Message)
		{
			Message.Result = (System.IntPtr) 1;
			UpdateUIState(Message.CharCode);
			if (IsMenuKey(ref Message))
				return;
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
			{
				if (Perform(45102u, (System.IntPtr) Message.CharCode, Handle) != System.IntPtr.Zero)
					return;
				int Which = 0;
				switch(Message.CharCode)
				{
				case 3: case 13: case 27: case 43:
					Which = 4;
					break;
				case 9:
					Which = 2;
					break;
				case 37: case 38: case 39: case 40:
					Which = 1;
					break;
				}
				if (Which != 0 && Perform(45086u, (System.IntPtr) Message.CharCode, System.IntPtr.Zero) == System.IntPtr.Zero && ((long) Perform(135u, System.IntPtr.Zero, System.IntPtr.Zero) & (long) Which) == 0L && Elrevia.Vcl.Units.Forms.GetParentForm(this, true).Perform(45061u, (System.IntPtr) Message.CharCode, Message.KeyData) != System.IntPtr.Zero)
					return;
			}
			Message.Result = System.IntPtr.Zero;
		}

		/// <summary>
		/// At run time, the same navigation keys have their key-up result set by the control's
		/// 45086 answer.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(48385)]
		public virtual void CNKeyUp(ref TWMKey Message)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
			{
				switch(Message.CharCode)
				{
				case 3: case 9: case 13: case 27: case 37: case 38: case 39: case 40: case 43:
					Message.Result = Perform(45086u, (System.IntPtr) Message.CharCode, System.IntPtr.Zero);
					break;
				}
			}
		}

		/// <summary>
		/// The character counts as handled only when bit 128 of the message 135 result is clear and
		/// the form's dialog-character handling returns nonzero.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(48386)]
		public virtual void CNChar(ref TWMKey Message)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0)
			{
				Message.Result = (System.IntPtr) 1;
				if (((long) Perform(135u, System.IntPtr.Zero, System.IntPtr.Zero) & 128L) != 0L || Elrevia.Vcl.Units.Forms.GetParentForm(this, true).Perform(45062u, (System.IntPtr) Message.CharCode, Message.KeyData) == System.IntPtr.Zero)
					Message.Result = System.IntPtr.Zero;
			}
		}

		/// <summary>
		/// Result 1 stays only if a menu, a parent or the form's dialog-key handling took the
		/// system key, and never at design time.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(48388)]
		public virtual void CNSysKeyDown(ref TWMKey Message)
		{
			Message.Result = (System.IntPtr) 1;
			if (! (IsMenuKey(ref Message)))
			{
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 || Perform(45102u, (System.IntPtr) Message.CharCode, Handle) == System.IntPtr.Zero && Elrevia.Vcl.Units.Forms.GetParentForm(this, true).Perform(45061u, (System.IntPtr) Message.CharCode, Message.KeyData) == System.IntPtr.Zero)
					Message.Result = System.IntPtr.Zero;
			}
		}

		/// <summary>
		/// Space is never passed on as a dialog character.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(48390)]
		public virtual void CNSysChar(ref TWMKey Message)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && Message.CharCode != 32)
				Message.Result = Elrevia.Vcl.Units.Forms.GetParentForm(this, true).Perform(45062u, (System.IntPtr) Message.CharCode, Message.KeyData);
		}

		/// <summary>
		/// Focus is noted first, the window is destroyed under the recreating flag, and
		/// UpdateControlState creates it again if the control should be showing. Focus is restored
		/// only if a new window exists.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45107)]
		public virtual void CMRecreateWnd(ref TMessage Message)
		{
			bool LFocused = Focused();
			UpdateRecreatingFlag(true);
			try
			{
				DestroyHandle();
				UpdateControlState();
			}
			finally
			{
				UpdateRecreatingFlag(false);
			}
			if (LFocused && WindowHandle != System.IntPtr.Zero)
				Elrevia.Vcl.Units.Windows.SetFocus(WindowHandle);
		}

		/// <summary>
		/// Each ancestor with a window is told with WParam 1, which makes it pass the call on up
		/// without invalidating itself. The background is erased unless the control is csOpaque,
		/// and with themes on, children painting the parent's background are invalidated as well.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45108)]
		public virtual void CMInvalidate(ref TMessage Message)
		{
			if (HandleAllocated())
			{
				if (Parent != default(TWinControl))
					Parent.Perform(45108u, (System.IntPtr) 1, System.IntPtr.Zero);
				if (Message.WParam == System.IntPtr.Zero)
				{
					Elrevia.Vcl.Units.Windows.InvalidateRect(WindowHandle, System.IntPtr.Zero, (Elrevia.Delphi.LongBool) (-(! ((ControlStyle & TControlStyle.csOpaque) != 0) ? 1 : 0)));
					if (Elrevia.Vcl.Units.Themes.ThemeServices().ThemesEnabled)
					{
						int I;
						int LLast;
						for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
						{
							if ((get_Controls(I).ControlStyle & TControlStyle.csParentBackground) != 0)
								get_Controls(I).Invalidate();
						}
					}
				}
			}
		}

		/// <summary>
		/// In Middle East locales the window is recreated so new ex-style bits take effect; WParam
		/// nonzero skips that step.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(45116)]
		public override void CMBiDiModeChanged(ref TMessage Message)
		{
			base.CMBiDiModeChanged(ref Message);
			if (Elrevia.Vcl.Units.SysUtils.SysLocale.MiddleEast && Message.WParam == System.IntPtr.Zero)
				RecreateWnd();
			NotifyControls(45117);
		}

		[Elrevia.Delphi.MessageMethod(45074)]
		public override void CMTextChanged(ref TMessage Message)
		{
			object LMessage = Message;
			DefaultHandler(ref LMessage);
			Message = LMessage as TMessage;
			InvalidateDockHostSite(false);
		}

		/// <summary>
		/// Paints into the supplied DC through PaintHandler, saving and restoring its state, unless
		/// Result is already 1 or flag bit 1 is set while the control is hidden.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(792)]
		public virtual void WMPrintClient(ref TWMPrint Message)
		{
			object LMessage;
			if (Message.Result != (System.IntPtr) 1)
			{
				if (((long) Message.Flags & 1L) == 0L || Visible)
				{
					int LSaveIndex = Elrevia.Vcl.Units.Windows.SaveDC(Message.DC);
					try
					{
						TWMPaint LPaintMessage = new TWMPaint(Message.OriginalMessage);
						PaintHandler(ref LPaintMessage);
					}
					finally
					{
						Elrevia.Vcl.Units.Windows.RestoreDC(Message.DC, LSaveIndex);
					}
				}
				else
				{
					LMessage = Message;
					DefaultHandler(ref LMessage);
					Message = LMessage as TWMPrint;
				}
			}
			else
			{
				LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMPrint;
			}
		}

		[return: THandle]
		internal System.IntPtr GetWindowHandle()
		{
			System.IntPtr Result;
			if (FHandle != null)
				Result = FHandle.Handle;
			else
				Result = System.IntPtr.Zero;
			return Result;
		}

		/// <summary>
		/// A wrapper is created only for a nonzero handle; clearing a handle never creates one.
		/// </summary>
		internal void SetWindowHandle([THandle] System.IntPtr Value)
		{
			if (FHandle == null && (Value != System.IntPtr.Zero))
				FHandle = new THwndWrapper();
			if (FHandle != null)
				FHandle.Handle = Value;
		}

		/// <summary>
		/// With a one-byte character size, IME characters take a separate conversion path.
		/// </summary>
		[Elrevia.Delphi.MessageMethod(646)]
		public virtual void WMIMEChar(ref TWMKey Message)
		{
			if (System.Runtime.InteropServices.Marshal.SystemDefaultCharSize == 1)
				ByteIsWideImeChar(this, ref Message);
			else
			{
				object LMessage = Message;
				DefaultHandler(ref LMessage);
				Message = LMessage as TWMKey;
			}
		}

		/// <summary>
		/// With a window, the text comes from message 13 with a buffer of Size + 1, which leaves
		/// room for the terminator; without one, the base class reads the stored text.
		/// </summary>
		[return: TCaption]
		public override string GetTextPiece(int Size)
		{
			string Result = default(string);
			if (WindowHandle != System.IntPtr.Zero)
				Perform(13u, (System.IntPtr) (Size + 1), ref Result, (uint) (Size + 1), true);
			else
				Result = base.GetTextPiece(Size);
			return Result;
		}

		/// <summary>
		/// Without a window, the length comes from FText, and null counts as 0.
		/// </summary>
		public override int GetTextLen()
		{
			int Result;
			if (WindowHandle != System.IntPtr.Zero)
				Result = (int) (long) Perform(14u, System.IntPtr.Zero, System.IntPtr.Zero);
			else
			{
				string LText = FText;
				if (LText == default(string))
					Result = 0;
				else
					Result = LText.Length;
			}
			return Result;
		}

		/// <summary>
		/// Does nothing when the text is unchanged; otherwise the window or FText is updated and
		/// 45074 (CMTextChanged) is sent.
		/// </summary>
		public override void SetText([System.Runtime.InteropServices.In] [TCaption] string Value)
		{
			if (Elrevia.Delphi.Units.System.CompareStrings(GetText(), Value) != 0)
			{
				if (WindowHandle != System.IntPtr.Zero)
					Perform(12u, System.IntPtr.Zero, Value);
				else
					FText = Value;
				Perform(45074u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
		}

		/// <summary>
		/// HelpContext comes from the action, unless CheckDefaults is set and the control already
		/// has a nonzero context.
		/// </summary>
		protected internal override void ActionChange(System.Object Sender, bool CheckDefaults)
		{
			base.ActionChange(Sender, CheckDefaults);
			if (Sender is TCustomAction)
			{
				TCustomAction CA = Sender as TCustomAction;
				if (!(CheckDefaults) || ((int) HelpContext == 0))
					HelpContext = CA.HelpContext;
			}
		}

		/// <summary>
		/// Adds ex-style bits for right-to-left reading (8192), scroll bar (16384) and
		/// left-justified right-to-left alignment (4096).
		/// </summary>
		protected internal void AddBiDiModeExStyle(ref uint ExStyle)
		{
			if (UseRightToLeftReading())
				ExStyle |= 8192u;
			if (UseRightToLeftScrollBar())
				ExStyle |= 16384u;
			if (UseRightToLeftAlignment())
			{
				if (GetControlsAlignment() == TAlignment.taLeftJustify)
					ExStyle |= 4096u;
				else if (GetControlsAlignment() == TAlignment.taRightJustify)
					ExStyle |= 0u;
			}
		}

		protected internal override void AssignTo(System.MarshalByRefObject Dest)
		{
			base.AssignTo(Dest);
			if (Dest is TCustomAction)
				(Dest as TCustomAction).HelpContext = HelpContext;
		}

		/// <summary>
		/// Shrinks the rectangle by the padding. For example, 0,0,200,100 with a padding of 5 on
		/// each side gives 5,5,195,95. Overrides can reserve more space.
		/// </summary>
		protected internal virtual void AdjustClientRect(ref TRect Rect)
		{
			Rect.Left = Rect.Left + (int) (uint) Padding.Left;
			Rect.Top = Rect.Top + (int) (uint) Padding.Top;
			Rect.Right = Rect.Right - (int) (uint) Padding.Right;
			Rect.Bottom = Rect.Bottom - (int) (uint) Padding.Bottom;
		}

		/// <summary>
		/// Pushes Width and Height back to the window and requests realignment in the parent;
		/// skipped while loading or before a window exists.
		/// </summary>
		protected internal override void AdjustSize()
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csLoading) == 0 && HandleAllocated())
			{
				Elrevia.Vcl.Units.Windows.SetWindowPos(Handle, System.IntPtr.Zero, 0, 0, Width, Height, 22u);
				RequestAlign();
			}
		}

		/// <summary>
		/// Places the children inside Rect in the fixed order top, bottom, left, right, client,
		/// custom, none, with each pass taking its strip from Rect before the next. AlignWork skips
		/// everything when no child is aligned or anchored away from the default. A dock manager
		/// resets its bounds first, and a showing control calls AdjustSize afterwards.
		/// </summary>
		protected internal virtual void AlignControls(TControl AControl, ref TRect Rect)
		{
			AlignState LParams;
			LParams.AControl = AControl;
			if (FDockSite && FUseDockManager && FDockManager != default(IDockManager))
				FDockManager.ResetBounds(false);
			if (AlignWork(this))
			{
				AdjustClientRect(ref Rect);
				LParams.AlignList = new TList();
				try
				{
					DoAlign(ref Rect, this, ref LParams, TAlign.alTop);
					DoAlign(ref Rect, this, ref LParams, TAlign.alBottom);
					DoAlign(ref Rect, this, ref LParams, TAlign.alLeft);
					DoAlign(ref Rect, this, ref LParams, TAlign.alRight);
					DoAlign(ref Rect, this, ref LParams, TAlign.alClient);
					DoAlign(ref Rect, this, ref LParams, TAlign.alCustom);
					DoAlign(ref Rect, this, ref LParams, TAlign.alNone);
					ControlsAligned();
				}
				finally
				{
					LParams.AlignList.Free();
				}
			}
			if (Showing)
				AdjustSize();
		}

		/// <summary>
		/// Handles anchors first, for alNone or when the anchors differ from the default for the
		/// alignment, scaling from the child's original parent size. Example: with right and left
		/// anchors, an original parent width of 300, an anchor rule of 250 and a new parent width
		/// of 400, W becomes 400 - 50 = 350. Without left or right anchors, a rule of 150 gives X =
		/// 200 - W/2. alNone stops there; aligned controls then take their strip from Rect.
		/// </summary>
		protected internal void ArrangeControl(TControl AControl, [System.Runtime.InteropServices.In] TPoint ParentSize, TAlign AAlign, TAlignInfo AAlignInfo, ref TRect Rect, bool UpdateAnchorOrigin = false)
		{
			int X;
			int Y;
			int W;
			int H;
			if (AAlign == TAlign.alNone || AControl.Anchors != Elrevia.Vcl.Units.Controls.AnchorAlign[(int) (byte) AAlign])
			{
				if (AControl.FOriginalParentSize.X != 0 && AControl.FOriginalParentSize.Y != 0)
				{
					X = AControl.Margins.ControlLeft;
					Y = AControl.Margins.ControlTop;
					W = AControl.Margins.ControlWidth;
					H = AControl.Margins.ControlHeight;
					if ((AControl.Anchors & TAnchors.akRight) != 0)
					{
						if ((AControl.Anchors & TAnchors.akLeft) != 0)
							W = ParentSize.X - (AControl.FOriginalParentSize.X - AControl.FAnchorRules.X);
						else
							X = ParentSize.X - (AControl.FOriginalParentSize.X - AControl.FAnchorRules.X);
					}
					else if ((AControl.Anchors & TAnchors.akLeft) == 0)
						X = Elrevia.Vcl.Units.Windows.MulDiv(AControl.FAnchorRules.X, ParentSize.X, AControl.FOriginalParentSize.X) - W / 2;
					if ((AControl.Anchors & TAnchors.akBottom) != 0)
					{
						if ((AControl.Anchors & TAnchors.akTop) != 0)
							H = ParentSize.Y - (AControl.FOriginalParentSize.Y - AControl.FAnchorRules.Y);
						else
							Y = ParentSize.Y - (AControl.FOriginalParentSize.Y - AControl.FAnchorRules.Y);
					}
					else if ((AControl.Anchors & TAnchors.akTop) == 0)
						Y = Elrevia.Vcl.Units.Windows.MulDiv(AControl.FAnchorRules.Y, ParentSize.Y, AControl.FOriginalParentSize.Y) - H / 2;
					if (UpdateAnchorOrigin)
					{
						if ((AControl.Anchors & (TAnchors.akLeft | TAnchors.akRight)) != 0)
							X = Elrevia.Vcl.Units.Windows.MulDiv(AControl.FAnchorOrigin.X, ParentSize.X, AControl.FOriginalParentSize.X) - W / 2;
						if ((AControl.Anchors & (TAnchors.akTop | TAnchors.akBottom)) != 0)
							Y = Elrevia.Vcl.Units.Windows.MulDiv(AControl.FAnchorOrigin.Y, ParentSize.Y, AControl.FOriginalParentSize.Y) - H / 2;
					}
					AControl.Margins.SetControlBounds(X, Y, W, H, true);
				}
				if (AAlign == TAlign.alNone)
					return;
			}
			// A negative width or height in Rect, or an axis the alignment does not stretch, falls
			// back to the control's own size.
			W = Rect.Right - Rect.Left;
			if (W < 0 || AAlign == TAlign.alLeft || AAlign == TAlign.alRight || AAlign == TAlign.alCustom)
				W = AControl.Margins.ControlWidth;
			H = Rect.Bottom - Rect.Top;
			if (H < 0 || AAlign == TAlign.alTop || AAlign == TAlign.alBottom || AAlign == TAlign.alCustom)
				H = AControl.Margins.ControlHeight;
			X = Rect.Left;
			Y = Rect.Top;
			switch(AAlign)
			{
			case TAlign.alTop:
				Rect.Top = Rect.Top + H;
				break;
			case TAlign.alBottom:
				Rect.Bottom = Rect.Bottom - H;
				Y = Rect.Bottom;
				break;
			case TAlign.alLeft:
				Rect.Left = Rect.Left + W;
				break;
			case TAlign.alRight:
				Rect.Right = Rect.Right - W;
				X = Rect.Right;
				break;
			case TAlign.alCustom:
				X = AControl.Left;
				Y = AControl.Top;
				CustomAlignPosition(AControl, ref X, ref Y, ref W, ref H, ref Rect, AAlignInfo);
				break;
			case TAlign.alNone:
				break;
			}
			AControl.Margins.SetControlBounds(X, Y, W, H, true);
			// When constraints stopped the control from taking the offered size, Rect is given
			// back the difference. Example: alTop offered 30 moves Rect.Top from 0 to 30; if the
			// control ends up 20 tall, Rect.Top returns to 20.
			if (AControl.Margins.ControlWidth != W || AControl.Margins.ControlHeight != H)
			{
				switch(AAlign)
				{
				case TAlign.alNone:
					break;
				case TAlign.alTop:
					Rect.Top = Rect.Top - (H - AControl.Margins.ControlHeight);
					break;
				case TAlign.alBottom:
					Rect.Bottom = Rect.Bottom + (H - AControl.Margins.ControlHeight);
					break;
				case TAlign.alLeft:
					Rect.Left = Rect.Left - (W - AControl.Margins.ControlWidth);
					break;
				case TAlign.alRight:
					Rect.Right = Rect.Right + (W - AControl.Margins.ControlWidth);
					break;
				case TAlign.alClient:
					Rect.Right = Rect.Right + (W - AControl.Margins.ControlWidth);
					Rect.Bottom = Rect.Bottom + (H - AControl.Margins.ControlHeight);
					break;
				}
			}
		}

		protected internal override bool CanResize(ref int NewWidth, ref int NewHeight)
		{
			bool Result = base.CanResize(ref NewWidth, ref NewHeight);
			return Result;
		}

		/// <summary>
		/// Children are scaled first with alignment suspended. FDesignSize is scaled only while
		/// reading, and only when it came from the stream.
		/// </summary>
		protected internal override void ChangeScale(int M, int D)
		{
			DisableAlign();
			try
			{
				ScaleControls(M, D);
				if (M != D && ((TComponentHelper.get_ComponentState(this) & TComponentState.csReading) != 0) && ((ScalingFlags & TScalingFlags.sfDesignSize) != 0))
				{
					FDesignSize.X = Elrevia.Vcl.Units.Windows.MulDiv(FDesignSize.X, M, D);
					FDesignSize.Y = Elrevia.Vcl.Units.Windows.MulDiv(FDesignSize.Y, M, D);
				}
				base.ChangeScale(M, D);
			}
			finally
			{
				EnableAlign();
			}
		}

		protected internal override void ConstrainedResize(ref int MinWidth, ref int MinHeight, ref int MaxWidth, ref int MaxHeight)
		{
			CalcConstraints(ref MinWidth, ref MinHeight, ref MaxWidth, ref MaxHeight);
			base.ConstrainedResize(ref MinWidth, ref MinHeight, ref MaxWidth, ref MaxHeight);
		}

		protected internal virtual void ControlsAligned()
		{
		}

		/// <summary>
		/// Returns the existing manager, or builds a DefaultDockTreeClass instance when there is
		/// none and both DockSite and UseDockManager are true. Once a manager exists,
		/// DoubleBuffered is switched on.
		/// </summary>
		protected internal virtual IDockManager CreateDockManager()
		{
			IDockManager Result;
			if (FDockManager == default(IDockManager) && DockSite && UseDockManager)
				Result = Elrevia.Vcl.Units.Controls.DefaultDockTreeClass.CreateInstance(this) as TDockTree;
			else
				Result = FDockManager;
			DoubleBuffered = DoubleBuffered || Result != default(IDockManager);
			return Result;
		}

		/// <summary>
		/// After creating the window, it is placed just before PrecedingWindow's result so the
		/// native stacking matches FWinControls, and the children's anchor rules are refreshed
		/// against the real client size.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected internal virtual void CreateHandle()
		{
			if (WindowHandle == System.IntPtr.Zero)
			{
				CreateWnd();
				if (Parent != default(TWinControl))
					Elrevia.Vcl.Units.Windows.SetWindowPos(WindowHandle, Parent.PrecedingWindow(this), 0, 0, 0, 0, 19u);
				int I;
				int LLast;
				for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
					get_Controls(I).UpdateAnchorRules();
			}
		}

		/// <summary>
		/// Base style 1140850688; csAcceptsControls adds style 33554432 and ex-style 65536, a
		/// disabled control at run time adds 134217728, and TabStop adds 65536. WndParent is the
		/// parent's handle, which creates the parent's window if needed, or FParentWindow. The
		/// class name comes from the control's class and CreateWnd extends it.
		/// </summary>
		protected internal virtual void CreateParams(ref TCreateParams Params)
		{
			Params.Caption = FText;
			Params.Style = 1140850688u;
			AddBiDiModeExStyle(ref Params.ExStyle);
			if ((ControlStyle & TControlStyle.csAcceptsControls) != 0)
			{
				Params.Style = Params.Style | 33554432u;
				Params.ExStyle = Params.ExStyle | 65536u;
			}
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 && ! (Enabled))
				Params.Style = Params.Style | 134217728u;
			if (FTabStop)
				Params.Style = Params.Style | 65536u;
			Params.X = FLeft;
			Params.Y = FTop;
			Params.Width = FWidth;
			Params.Height = FHeight;
			if (Parent != default(TWinControl))
				Params.WndParent = Parent.GetHandle();
			else
				Params.WndParent = FParentWindow;
			Params.WindowClass.style = 11u;
			Params.WindowClass.hCursor = Elrevia.Vcl.Units.Windows.LoadCursor(System.IntPtr.Zero, 32512);
			Params.WindowClass.hbrBackground = System.IntPtr.Zero;
			Params.WindowClass.hInstance = Elrevia.Vcl.Units.WinUtils.HInstance();
			Params.WindowClass.hIcon = System.IntPtr.Zero;
			Params.WndProc = Elrevia.Vcl.Units.Controls.WindowProcDelegate;
			Params.WinClassName = TControl.ClassName(Elrevia.Delphi.Units.System.ClassRefOf(this) as TWinControl.MetaClass);
		}
		void IWinControl.CreateParams(ref TCreateParams Params)
		{
			this.CreateParams(ref Params);
		}

		/// <summary>
		/// Stores the result directly in WindowHandle; CreateWnd treats zero as failure.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected internal virtual void CreateWindowHandle([System.Runtime.InteropServices.In] TCreateParams Params)
		{
			WindowHandle = Elrevia.Vcl.Units.Windows.CreateWindowEx(Params.ExStyle, Params.WinClassName, Params.Caption, Params.Style,
				Params.X, Params.Y, Params.Width, Params.Height, Params.WndParent, System.IntPtr.Zero, Params.WindowClass.hInstance, Params.Param);
		}

		/// <summary>
		/// The class name gets the app domain's hash appended, so separate domains register
		/// separate classes. A window with style bit 1073741824 but no parent borrows the window of
		/// an owner that is being read, and otherwise raises the parent-required error. The class
		/// is registered with InitProcDelegate when missing. After creation FText is cleared,
		/// because the window now holds the caption, and the bounds, font and auto-size are brought
		/// in line.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected internal virtual void CreateWnd()
		{
			TCreateParams LParams = default(TCreateParams);
			bool LIsCreated;
			TWndClassInfo LClassInfo;
			tagWNDCLASS LWindowClass;
			CreateParams(ref LParams);
			LParams.WinClassName = Elrevia.Vcl.Units.SysUtils.Format("%s.%d", new object[] { LParams.WinClassName, System.AppDomain.CurrentDomain.GetHashCode() });
			if (LParams.WndParent == System.IntPtr.Zero && ((LParams.Style & 1073741824u) != 0u))
			{
				System.ComponentModel.Component LOwner = TComponentHelper.get_Owner(this);
				if (LOwner != null && (TComponentHelper.get_ComponentState(LOwner) & TComponentState.csReading) != 0 && LOwner is TWinControl)
					LParams.WndParent = (LOwner as TWinControl).Handle;
				else
					throw EInvalidOperation.CreateFmt(EInvalidOperation.MetaClass.Instance, Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SParentRequired"), new object[] { Name });
			}
			// CreateSubClass clears WndProc, and in that case the procedure of the copied class
			// becomes FDefWndProc.
			if (LParams.WndProc != null)
				FDefWndProc = LParams.WndProc;
			else
				FDefWndProc = Elrevia.Vcl.Units.Controls.IntPtrToWndProc(LParams.WindowClass.lpfnWndProc);
			LIsCreated = (int) Elrevia.Vcl.Units.Windows.GetClassInfo(LParams.WindowClass.hInstance, LParams.WinClassName, out LClassInfo) != 0;
			if (! (LIsCreated))
			{
				LWindowClass = Elrevia.Vcl.Units.Controls.WndClassFromWndClassInfo(LParams.WindowClass);
				LWindowClass.lpfnWndProc = Elrevia.Vcl.Units.Controls.InitProcDelegate;
				LWindowClass.lpszClassName = LParams.WinClassName;
				if (Elrevia.Vcl.Units.Windows.RegisterClass(ref LWindowClass) == 0)
					Elrevia.Vcl.Units.SysUtils.RaiseLastOSError();
			}
			Elrevia.Vcl.Units.Controls.CreationControl = this;
			CreateWindowHandle(LParams);
			if (WindowHandle == System.IntPtr.Zero)
				Elrevia.Vcl.Units.SysUtils.RaiseLastOSError();
			// For a window with style bit 1073741824 whose value at index -12 is zero, that value
			// is set to the window's own handle.
			if (((long) Elrevia.Vcl.Units.Windows.GetWindowLong(WindowHandle, -16) & 1073741824L) != 0L && Elrevia.Vcl.Units.Windows.GetWindowLong(WindowHandle, -12) == System.IntPtr.Zero)
				Elrevia.Vcl.Units.Windows.SetWindowLong(WindowHandle, -12, WindowHandle);
			FText = default(string);
			UpdateBounds();
			Perform(48u, FFont.Handle, (System.IntPtr) 1);
			if (AutoSize)
				AdjustSize();
		}

		/// <summary>
		/// Without a handler the result is false; DoAlign then appends each alCustom control, so
		/// they keep list order.
		/// </summary>
		protected internal virtual bool CustomAlignInsertBefore(TControl C1, TControl C2)
		{
			bool Result;
			if (FOnAlignInsertBefore != default(TAlignInsertBeforeEvent))
				Result = FOnAlignInsertBefore(this, C1, C2);
			else
				Result = false;
			return Result;
		}

		/// <summary>
		/// Without a handler, alCustom controls keep the Left, Top and size that ArrangeControl
		/// passed in.
		/// </summary>
		protected internal virtual void CustomAlignPosition(TControl Control, ref int NewLeft, ref int NewTop, ref int NewWidth, ref int NewHeight, ref TRect AlignRect,
			TAlignInfo AlignInfo)
		{
			if (FOnAlignPosition != default(TAlignPositionEvent))
				FOnAlignPosition(this, Control, ref NewLeft, ref NewTop, ref NewWidth, ref NewHeight, ref AlignRect, AlignInfo);
		}

		/// <summary>
		/// DesignSize is written only when DoWriteDesignSize decides it is needed.
		/// </summary>
		protected internal override void DefineProperties(TFiler Filer)
		{
			DefinePropertiesState LState;
			LState.Filer = Filer;
			base.DefineProperties(LState.Filer);
			LState.Filer.DefineProperty("DesignSize", new TReaderProc(ReadDesignSize), new TWriterProc(WriteDesignSize), DoWriteDesignSize(this, ref LState));
		}

		/// <summary>
		/// Destroys windowed children depth-first before this window. EnumChildWindows then handles
		/// the remaining native children, told through its parameter whether this is a recreation.
		/// </summary>
		protected internal virtual void DestroyHandle()
		{
			if (WindowHandle != System.IntPtr.Zero)
			{
				int I;
				int LLast;
				if (FWinControls != default(TList))
				{
					for(I = 0, LLast = FWinControls.Count - 1; I <= LLast; ++I)
						(FWinControls[I] as TWinControl).DestroyHandle();
				}
				ChildDestroyState LState = new ChildDestroyState();
				LState.FParent = WindowHandle;
				Elrevia.Vcl.Units.Windows.EnumChildWindows(WindowHandle, new TFNWndEnumProc(LState.DestroyChildWindow), (System.IntPtr) (((ControlState & TControlState.csRecreating) != 0) ? 1 : 0));
				DestroyWnd();
			}
		}

		/// <summary>
		/// Saves the window text before the handle goes, as WMDestroy does.
		/// </summary>
		protected internal virtual void DestroyWnd()
		{
			if (Elrevia.Delphi.Units.System.CompareStrings(FText, null) == 0)
				FText = GetText();
			Elrevia.Vcl.Units.Controls.FreeDeviceContexts();
			DestroyWindowHandle();
		}

		protected internal virtual void DoAddDockClient(TControl Client, [System.Runtime.InteropServices.In] TRect ARect)
		{
			Client.Parent = this;
		}

		protected internal virtual void DockOver(TDragDockObject Source, int X, int Y, TDragState State,
			ref bool Accept)
		{
			PositionDockRect(Source);
			DoDockOver(Source, X, Y, State, ref Accept);
		}

		protected internal virtual bool DockReplaceDockClient(TControl Client, TWinControl NewDockSite, TControl DropControl, TAlign ControlSide, TControl ReplacementClient)
		{
			bool Result = false;
			return Result;
		}

		protected internal virtual void DoDockOver(TDragDockObject Source, int X, int Y,
			TDragState State, ref bool Accept)
		{
			if (FOnDockOver != default(TDockOverEvent))
				FOnDockOver(this, Source, X, Y, State, ref Accept);
		}

		protected internal virtual void DoEnter()
		{
			if (FOnEnter != default(TNotifyEvent))
				FOnEnter(this);
		}

		protected internal virtual void DoExit()
		{
			if (FOnExit != default(TNotifyEvent))
				FOnExit(this);
		}

		/// <summary>
		/// Mirrors the Left of each child that shares this control's owner: new Left = ClientWidth
		/// - Width - Left. For example, in a 300-wide client a child at 20 with width 50 moves to
		/// 230. Each moved child then gets 45118.
		/// </summary>
		protected internal virtual void DoFlipChildren()
		{
			int I;
			int LLast;
			TControl LControl;
			TList LList = new TList();
			try
			{
				int LWidth = ClientWidth;
				for (I = 0, LLast = ControlCount - 1; I <= LLast; I++)
				{
					LControl = get_Controls(I);
					if (object.Equals(TComponentHelper.get_Owner(LControl), TComponentHelper.get_Owner(this)))
					{
						LList.Add(get_Controls(I));
						LControl.Left = LWidth - LControl.Width - LControl.Left;
					}
				}
				for(I = 0, LLast = LList.Count - 1; I <= LLast; ++I)
					(LList[I] as TControl).Perform(45118u, System.IntPtr.Zero, System.IntPtr.Zero);
			}
			finally
			{
				LList.Free();
			}
		}

		/// <summary>
		/// Gives the nearest parent form's key preview the first chance, then an outer form when
		/// that form is nested. The KeyDown handler runs next; a key it sets to zero counts as
		/// handled, and false lets default handling go on.
		/// </summary>
		protected internal bool DoKeyDown(ref TWMKey Message)
		{
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, false);
			if (LForm != default(TCustomForm) && ! (object.Equals(LForm, this)))
			{
				if (LForm.KeyPreview && LForm.DoKeyDown(ref Message))
					return true;
				if (LForm.Parent != default(TWinControl))
				{
					TCustomForm LForm2 = Elrevia.Vcl.Units.Forms.GetParentForm(LForm, true);
					if (LForm2 != default(TCustomForm) && !(object.Equals(LForm2, LForm)) && LForm2.KeyPreview && LForm2.DoKeyDown(ref Message))
						return true;
				}
			}
			TShiftState LShift = Elrevia.Vcl.Units.Forms.KeyDataToShiftState((int) (long) Message.KeyData);
			if ((ControlStyle & TControlStyle.csNoStdEvents) == 0)
			{
				ushort LChar = Message.CharCode;
				KeyDown(ref LChar, LShift);
				Message.CharCode = LChar;
				if (LChar == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// A form preview that handles the key returns true straight away; otherwise KeyPress runs,
		/// and a character it sets to zero counts as handled.
		/// </summary>
		protected internal bool DoKeyPress(ref TWMKey Message)
		{
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			if (LForm == default(TCustomForm) || object.Equals(LForm, this) || ! (LForm.KeyPreview) || ! (LForm.DoKeyPress(ref Message)))
			{
				if ((ControlStyle & TControlStyle.csNoStdEvents) == 0)
				{
					char LChar = (char) Message.CharCode;
					KeyPress(ref LChar);
					Message.CharCode = LChar;
					if (Message.CharCode == 0)
						return true;
				}
				return false;
			}
			return true;
		}

		protected internal bool DoKeyUp(ref TWMKey Message)
		{
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			if (LForm == default(TCustomForm) || object.Equals(LForm, this) || ! (LForm.KeyPreview) || ! (LForm.DoKeyUp(ref Message)))
			{
				TShiftState LShift = Elrevia.Vcl.Units.Forms.KeyDataToShiftState((int) (long) Message.KeyData);
				if ((ControlStyle & TControlStyle.csNoStdEvents) == 0)
				{
					ushort LChar = Message.CharCode;
					KeyUp(ref LChar, LShift);
					Message.CharCode = LChar;
					if (LChar == 0)
						return true;
				}
				return false;
			}
			return true;
		}

		protected internal virtual void DoRemoveDockClient(TControl Client)
		{
		}

		/// <summary>
		/// OnUnDock can veto; only an approved undock reaches UndockClient.
		/// </summary>
		protected internal virtual bool DoUnDock(TWinControl NewTarget, TControl Client)
		{
			bool Result = true;
			if (FOnUnDock != default(TUnDockEvent))
				FOnUnDock(this, Client, NewTarget, ref Result);
			if (Result)
				Result = UndockClient(NewTarget, Client);
			return Result;
		}

		/// <summary>
		/// Walks the flattened tab list from GetTabOrderList, wrapping around, until a control can
		/// take focus or the start index comes round again. When CurControl is not in the list,
		/// forward search starts at the last entry, so the first step wraps to index 0. CurControl
		/// itself is tested last. CheckParent limits the result to direct children.
		/// </summary>
		protected internal TWinControl FindNextControl(TWinControl CurControl, bool GoForward, bool CheckTabStop, bool CheckParent)
		{
			int I;
			TList LControlList;
			TWinControl LControl = default(TWinControl);
			LControlList = new TList();
			try
			{
				GetTabOrderList(LControlList);
				if (LControlList.Count > 0)
				{
					int LStartIndex = LControlList.IndexOf(CurControl);
					if (LStartIndex == -1)
					{
						if (GoForward)
							LStartIndex = LControlList.Count - 1;
						else
							LStartIndex = 0;
					}
					I = LStartIndex;
					do
					{
						if (GoForward)
						{
							++I;
							if (I == LControlList.Count)
								I = 0;
						}
						else
						{
							if (I == 0)
								I = LControlList.Count;
							--I;
						}
						CurControl = LControlList[I] as TWinControl;
						if (CurControl.CanFocus())
						{
							if (!(CheckTabStop) || CurControl.TabStop)
							{
								if (!(CheckParent) || object.Equals(CurControl.Parent, this))
									LControl = CurControl;
							}
						}
					}
					while (LControl == default(TWinControl) && I != LStartIndex);
				}
			}
			finally
			{
				LControlList.Free();
			}
			return LControl;
		}

		/// <summary>
		/// Places each windowed child at its stored FTabOrder, then applies the positions from
		/// lowest to highest. Example: stored orders 2, 0 and -1 for A, B and C fill slots [B,
		/// empty, A], so B moves to 0 and A to 2, while C keeps its place from insertion. A
		/// duplicate order overwrites the earlier child's slot.
		/// </summary>
		protected internal void FixupTabList()
		{
			int I;
			TList LList;
			if (FWinControls != default(TList))
			{
				LList = new TList();
				try
				{
					int LCount = FWinControls.Count;
					LList.Count = LCount;
					for(I = 0; I < LCount; ++I)
					{
						TWinControl LControl = FWinControls[I] as TWinControl;
						int LOrder = LControl.FTabOrder;
						if (LOrder >= 0 && LOrder < LCount)
							LList[LOrder] = LControl;
					}
					for(I = 0; I < LCount; ++I)
					{
						TWinControl LControl = LList[I] as TWinControl;
						if (LControl != default(TWinControl))
							LControl.UpdateTabOrder((TTabOrder) ((short) I));
					}
				}
				finally
				{
					LList.Free();
				}
			}
		}

		[return: Elrevia.Delphi.TAliasType(typeof(TControlActionLink.MetaClass))]
		protected internal override TControlActionLink.MetaClass GetActionLinkClass()
		{
			TControlActionLink.MetaClass Result = TWinControlActionLink.MetaClass.Instance;
			return Result;
		}

		/// <summary>
		/// Screen position of the client area's top-left corner; reading Handle creates the window
		/// if needed.
		/// </summary>
		protected internal override TPoint GetClientOrigin()
		{
			TPoint Result;
			Result.X = 0;
			Result.Y = 0;
			Elrevia.Vcl.Units.Windows.ClientToScreen(Handle, ref Result);
			return Result;
		}

		protected internal override TRect GetClientRect()
		{
			TRect Result;
			Elrevia.Vcl.Units.Windows.GetClientRect(Handle, out Result);
			return Result;
		}

		/// <summary>
		/// Starts from (MaxValue, MaxValue, 0, 0), so with no visible children that is the result.
		/// </summary>
		protected internal virtual TRect GetControlExtents()
		{
			TControl LControl;
			int I;
			int LLast;
			TRect Result = Elrevia.Vcl.Units.Types.Rect(int.MaxValue, int.MaxValue, 0, 0);
			for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
			{
				LControl = get_Controls(I);
				if (LControl.Visible || ((TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) != 0) && ((LControl.ControlStyle & TControlStyle.csNoDesignVisible) == 0))
				{
					if (LControl.Margins.ControlLeft < Result.Left)
						Result.Left = LControl.Margins.ControlLeft;
					if (LControl.Margins.ControlTop < Result.Top)
						Result.Top = LControl.Margins.ControlTop;
					if (LControl.Margins.ControlLeft + LControl.Margins.ControlWidth > Result.Right)
						Result.Right = LControl.Margins.ControlLeft + LControl.Margins.ControlWidth;
					if (LControl.Margins.ControlTop + LControl.Margins.ControlHeight > Result.Bottom)
						Result.Bottom = LControl.Margins.ControlTop + LControl.Margins.ControlHeight;
				}
			}
			return Result;
		}

		/// <summary>
		/// Returns the wrapper's handle from the other overload.
		/// </summary>
		[return: THandle]
		protected internal override System.IntPtr GetDeviceContext([THandle] ref System.IntPtr WindowHandle)
		{
			System.IntPtr Result;
			THwndWrapper LHandle = default(THwndWrapper);
			Result = GetDeviceContext(ref LHandle);
			WindowHandle = LHandle.Handle;
			return Result;
		}

		[return: THandle]
		protected internal System.IntPtr GetParentHandle()
		{
			System.IntPtr Result;
			if (Parent != default(TWinControl))
				Result = Parent.Handle;
			else
				Result = ParentWindow;
			return Result;
		}

		/// <summary>
		/// The docking influence area is the window rectangle grown by 10 pixels, which
		/// OnGetSiteInfo may change.
		/// </summary>
		protected internal virtual void GetSiteInfo(TControl Client, ref TRect InfluenceRect, TPoint MousePos,
			ref bool CanDock)
		{
			Elrevia.Vcl.Units.Windows.GetWindowRect(Handle, out InfluenceRect);
			Elrevia.Vcl.Units.Windows.InflateRect(ref InfluenceRect, 10, 10);
			if (FOnGetSiteInfo != default(TGetSiteInfoEvent))
				FOnGetSiteInfo(this, Client, ref InfluenceRect, MousePos, ref CanDock);
		}

		/// <summary>
		/// Climbs to the top VCL parent and returns its native parent window, or its own handle
		/// when it has none.
		/// </summary>
		[return: THandle]
		protected internal System.IntPtr GetTopParentHandle()
		{
			System.IntPtr Result;
			TWinControl LTopParent = this;
			while (LTopParent.Parent != default(TWinControl))
				LTopParent = LTopParent.Parent;
			Result = LTopParent.ParentWindow;
			if (Result == System.IntPtr.Zero)
				Result = LTopParent.Handle;
			return Result;
		}

		/// <summary>
		/// Climbs to the first control that has a HostDockSite, or to the top parent, and sends it
		/// notification 45382. A GCHandle to this control goes in the message and is freed once the
		/// send returns.
		/// </summary>
		protected internal void InvalidateDockHostSite(bool FocusLost)
		{
			TControl LControl;
			TWinControl LParent;
			LControl = this;
			LParent = Parent;
			while (LControl.HostDockSite == default(TWinControl) && LParent != default(TWinControl))
			{
				LControl = LParent;
				LParent = LParent.Parent;
			}
			if (LControl != default(TControl))
			{
				System.Runtime.InteropServices.GCHandle LGC = System.Runtime.InteropServices.GCHandle.Alloc(this);
				try
				{
					LControl.SendDockNotification(45382u, (System.IntPtr) LGC, (System.IntPtr) (FocusLost ? 1 : 0));
				}
				finally
				{
					LGC.Free();
				}
			}
		}

		/// <summary>
		/// While this window holds capture, the message goes to CaptureControl only if it is a
		/// direct child; otherwise the non-windowed child under the point gets it. Coordinates are
		/// made relative to the child, and true means a child received the message.
		/// </summary>
		protected internal bool IsControlMouseMsg(ref TWMMouse Message)
		{
			TControl LControl;
			bool Result;
			TPoint LPos;
			if (Elrevia.Vcl.Units.Windows.GetCapture() == Handle)
			{
				if (Elrevia.Vcl.Units.Controls.CaptureControl != default(TControl) && object.Equals(Elrevia.Vcl.Units.Controls.CaptureControl.Parent, this))
					LControl = Elrevia.Vcl.Units.Controls.CaptureControl;
				else
					LControl = default(TControl);
			}
			else
			{
				TSmallPoint LSmallPos = Message.Pos;
				TPoint LPoint;
				LPoint.X = LSmallPos.X;
				LPoint.Y = LSmallPos.Y;
				LControl = ControlAtPos(LPoint, false, false, false);
			}
			Result = false;
			if (LControl != default(TControl))
			{
				LPos.X = Message.XPos - LControl.Left;
				LPos.Y = Message.YPos - LControl.Top;
				Message.Result = LControl.Perform(Message.Msg, Message.Keys, Elrevia.Vcl.Units.WinUtils.PointToLParam(LPos));
				Result = true;
			}
			return Result;
		}

		/// <summary>
		/// The position comes from GetMessagePos in screen coordinates and is turned into client
		/// coordinates. Mouse messages 167, 168, 519 and 520 count as the middle button and 164,
		/// 165, 516 and 517 as the right, with all others as left. The record goes to the control
		/// as 45131, and its answer becomes the message result.
		/// </summary>
		protected internal bool IsControlActivateMsg(ref TWMMouseActivate Message, TControl Control = null)
		{
			TMouseActivateRec act = default(TMouseActivateRec);
			TCMMouseActivate LCMMouseActivate;
			bool Result;
			byte[] LKeyState = new byte[256];
			TPoint P;
			TSmallPoint LMessagePos = Elrevia.Vcl.Units.Types.SmallPoint(Elrevia.Vcl.Units.Windows.GetMessagePos());
			TPoint LScreenPos;
			LScreenPos.X = LMessagePos.X;
			LScreenPos.Y = LMessagePos.Y;
			P = ScreenToClient(LScreenPos);
			if (Control == default(TControl))
				Control = ControlAtPos(P, false, false, false);
			if (Control != default(TControl))
			{
				if (! (object.Equals(Control, this)))
				{
					act.MousePos.X = P.X - Control.Left;
					act.MousePos.Y = P.Y - Control.Top;
				}
				else
					act.MousePos = P;
				act.HitTest = Message.HitTestCode;
				act.TopLevel = Message.TopLevel;
				switch(Message.MouseMsg)
				{
				case 167: case 168: case 519: case 520:
					act.Button = TMouseButton.mbMiddle;
					break;
				case 164: case 165: case 516: case 517:
					act.Button = TMouseButton.mbRight;
					break;
				default:
					act.Button = TMouseButton.mbLeft;
					break;
				}
				Elrevia.Vcl.Units.Windows.GetKeyboardState(LKeyState);
				act.ShiftState = Elrevia.Vcl.Units.Forms.KeyboardStateToShiftState(LKeyState);
				LCMMouseActivate = new TCMMouseActivate();
				LCMMouseActivate.Msg = 45131u;
				LCMMouseActivate.MouseActivateRec = act;
				Message.Result = Control.Perform(45131u, (TCMObjectMsg) LCMMouseActivate);
				Result = true;
			}
			else
				Result = false;
			return Result;
		}

		/// <summary>
		/// A client already docked here that is the only visible one is not a qualifying site.
		/// </summary>
		protected internal virtual bool IsQualifyingSite([System.Runtime.InteropServices.In] TControl Client)
		{
			bool Result = ! (object.Equals(Client.HostDockSite, this) && (VisibleDockClientCount <= 1));
			return Result;
		}

		protected internal virtual void KeyDown(ref ushort Key, TShiftState Shift)
		{
			if (FOnKeyDown != default(TKeyEvent))
				FOnKeyDown(this, ref Key, Shift);
		}

		protected internal virtual void KeyUp(ref ushort Key, TShiftState Shift)
		{
			if (FOnKeyUp != default(TKeyEvent))
				FOnKeyUp(this, ref Key, Shift);
		}

		protected internal virtual void KeyPress(ref char Key)
		{
			if (FOnKeyPress != default(TKeyPressEvent))
				FOnKeyPress(this, ref Key);
		}

		/// <summary>
		/// Entry point for every message. Device and memory contexts are freed after each one, and
		/// exceptions go to Application.HandleException instead of propagating into the native
		/// caller.
		/// </summary>
		protected internal void MainWndProc(ref TMessage Message)
		{
			try
			{
				try
				{
					get_WindowProc().Invoke(ref Message);
				}
				finally
				{
					Elrevia.Vcl.Units.Controls.FreeDeviceContexts();
					Elrevia.Vcl.Units.Graphics.FreeMemoryContexts();
				}
			}
			catch (System.Exception E)
			{
				object LException = E is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) E).WrappedException : E;
				Elrevia.Delphi.Units.System.CurrentException = LException;
				Elrevia.Vcl.Units.Forms.Application.HandleException(this);
				Elrevia.Delphi.Units.System.CurrentException = null;
			}
		}

		protected internal override void Notification(System.ComponentModel.Component AComponent, TOperation Operation)
		{
			base.Notification(AComponent, Operation);
			if (object.Equals(AComponent, FMouseControl) && Operation == TOperation.opRemove)
				FMouseControl = default(TControl);
		}

		protected internal void NotifyControls(ushort Msg)
		{
			object LMessage = new TMessage((uint) Msg, System.IntPtr.Zero, System.IntPtr.Zero);
			Broadcast(ref LMessage);
		}

		/// <summary>
		/// Calls BeginPaint only when the message brings no DC. Opaque non-windowed children are
		/// excluded from the clip so PaintWindow does not paint under them. If an exclusion returns
		/// 1, the loop stops and PaintWindow is skipped; starting LRegion at 2 lets it run when no
		/// child is opaque. PaintControls then draws the children with the clip restored.
		/// </summary>
		protected internal void PaintHandler(ref TWMPaint Message)
		{
			TControl LControl;
			int I;
			int LLast;
			System.IntPtr LDC;
			int LSaveIndex;
			int LRegion;
			tagPAINTSTRUCT LPS = default(tagPAINTSTRUCT);
			LPS.Initialize();
			LDC = Message.DC;
			if (LDC == System.IntPtr.Zero)
				LDC = Elrevia.Vcl.Units.Windows.BeginPaint(Handle, out LPS);
			try
			{
				if (FControls == default(TList))
					PaintWindow(LDC);
				else
				{
					LSaveIndex = Elrevia.Vcl.Units.Windows.SaveDC(LDC);
					try
					{
						LRegion = 2;
						for(I = 0, LLast = FControls.Count - 1; I <= LLast; ++I)
						{
							LControl = FControls[I] as TControl;
							if (LControl.Visible && ((TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) == 0 || (LControl.ControlState & TControlState.csDesignerHide) == 0) || (TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) != 0 && (LControl.ControlState & TControlState.csDesignerHide) == 0 && (LControl.ControlStyle & TControlStyle.csNoDesignVisible) == 0)
							{
								if ((LControl.ControlStyle & TControlStyle.csOpaque) != 0)
								{
									LRegion = Elrevia.Vcl.Units.Windows.ExcludeClipRect(LDC, LControl.Left, LControl.Top, LControl.Left + LControl.Width, LControl.Top + LControl.Height);
									if (LRegion == 1)
										break;
								}
							}
						}
						if (LRegion != 1)
							PaintWindow(LDC);
					}
					finally
					{
						Elrevia.Vcl.Units.Windows.RestoreDC(LDC, LSaveIndex);
					}
				}
				PaintControls(LDC, null);
			}
			finally
			{
				if (Message.DC == System.IntPtr.Zero)
					Elrevia.Vcl.Units.Windows.EndPaint(Handle, ref LPS);
			}
		}

		/// <summary>
		/// Hands message 15 with the DC to default handling, so the window procedure paints into
		/// it.
		/// </summary>
		protected internal virtual void PaintWindow([THandle] System.IntPtr DC)
		{
			TMessage LMessage = new TMessage(15u, DC, System.IntPtr.Zero);
			object LBoxed = LMessage;
			DefaultHandler(ref LBoxed);
		}

		/// <summary>
		/// Asks the children from last to first; once one realises a foreground palette, the loop
		/// stops.
		/// </summary>
		protected internal override bool PaletteChanged(bool Foreground)
		{
			int I;
			bool Result = base.PaletteChanged(Foreground);
			if (Visible)
			{
				for (I = ControlCount - 1; I >= 0; I--)
				{
					if (Foreground && Result)
						break;
					Result = get_Controls(I).PaletteChanged(Foreground) | Result;
				}
			}
			return Result;
		}

		/// <summary>
		/// Alignment is suspended during reading. The tab order is then fixed, Ctl3D is taken from
		/// the parent, and the showing state is updated.
		/// </summary>
		protected internal override void ReadState(TReader Reader)
		{
			DisableAlign();
			try
			{
				base.ReadState(Reader);
			}
			finally
			{
				EnableAlign();
			}
			FixupTabList();
			if (FParent != default(TWinControl))
				Perform(45073u, System.IntPtr.Zero, System.IntPtr.Zero);
			UpdateControlState();
		}

		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected internal void RecreateWnd()
		{
			if (WindowHandle != System.IntPtr.Zero)
				Perform(45107u, System.IntPtr.Zero, System.IntPtr.Zero);
		}

		protected internal virtual void ReloadDockedControl([System.Runtime.InteropServices.In] string AControlName, ref TControl AControl)
		{
			AControl = (TControl) TComponentHelper.FindComponent(TComponentHelper.get_Owner(this), AControlName);
		}

		/// <summary>
		/// Only in Far East locales: the default keyboard layout comes back if a different IME was
		/// set, and the IME is enabled again when FImeMode is 0.
		/// </summary>
		protected internal void ResetIme()
		{
			if (Elrevia.Vcl.Units.SysUtils.SysLocale.FarEast)
			{
				if (Elrevia.Delphi.Units.System.CompareStrings(FImeName, "") != 0)
				{
					if (Elrevia.Vcl.Units.SysUtils.WideCompareText(FImeName, Elrevia.Vcl.Units.Forms.Screen.DefaultIme) != 0)
						Elrevia.Vcl.Units.Windows.ActivateKeyboardLayout(Elrevia.Vcl.Units.Forms.Screen.DefaultKbLayout, 1u);
				}
				if ((byte) FImeMode == 0)
					Elrevia.Vcl.Units.Controls.Win32NLSEnableIME(Handle, true);
			}
		}

		/// <summary>
		/// Does anything only during a composition, and reports the result of the IME notification.
		/// </summary>
		protected internal bool ResetImeComposition(uint Action)
		{
			bool Result = false;
			System.IntPtr Imc;
			if (FInImeComposition)
			{
				Imc = Elrevia.Vcl.Units.Controls.Imm32GetContext(Handle);
				if (Imc != System.IntPtr.Zero)
				{
					Result = Elrevia.Vcl.Units.Controls.Imm32NotifyIME(Imc, 21u, Action, 0u);
					Elrevia.Vcl.Units.Controls.Imm32ReleaseContext(Handle, Imc);
				}
			}
			return Result;
		}

		protected internal void ScaleControls(int M, int D)
		{
			int I;
			int LLast;
			for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
				get_Controls(I).ChangeScale(M, D);
		}

		/// <summary>
		/// Prefers the first focusable control with TabStop, and falls back to any focusable one.
		/// </summary>
		protected internal void SelectFirst()
		{
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			if (LForm != default(TCustomForm))
			{
				TWinControl LFocus = FindNextControl(default(TWinControl), true, true, false);
				if (LFocus == default(TWinControl))
					LFocus = FindNextControl(default(TWinControl), true, false, false);
				if (LFocus != default(TWinControl))
					LForm.ActiveControl = LFocus;
			}
		}

		/// <summary>
		/// Without the tab-stop check the search is limited to direct children.
		/// </summary>
		protected internal void SelectNext(TWinControl CurControl, bool GoForward, bool CheckTabStop)
		{
			TWinControl LNextControl = FindNextControl(CurControl, GoForward, CheckTabStop, ! (CheckTabStop));
			if (LNextControl != default(TWinControl))
				LNextControl.SetFocus();
		}
		void IWinControl.SelectNext(TWinControl CurControl, bool GoForward, bool CheckTabStop)
		{
			this.SelectNext(CurControl, GoForward, CheckTabStop);
		}

		protected internal override void SetChildOrder(System.ComponentModel.Component Child, int Order)
		{
			if (Child is TWinControl)
				(Child as TWinControl).SetZOrderPosition(Order);
			else if (Child is TControl)
				(Child as TControl).SetZOrderPosition(Order);
		}

		/// <summary>
		/// In Far East locales, the named IME's layout is activated when FImeMode is nonzero and
		/// the name is found in Screen.Imes; otherwise the default layout is used. The IME mode is
		/// applied in every Far East case.
		/// </summary>
		protected internal void SetIme()
		{
			if (Elrevia.Vcl.Units.SysUtils.SysLocale.FarEast)
			{
				if (Elrevia.Delphi.Units.System.CompareStrings(FImeName, "") != 0)
				{
					if (Elrevia.Vcl.Units.SysUtils.WideCompareText(FImeName, Elrevia.Vcl.Units.Forms.Screen.DefaultIme) != 0 && Elrevia.Vcl.Units.Forms.Screen.Imes.Count != 0)
					{
						System.IntPtr LKbLayout = Elrevia.Vcl.Units.Forms.Screen.DefaultKbLayout;
						if ((byte) FImeMode != 0)
						{
							int LIndex = Elrevia.Vcl.Units.Forms.Screen.Imes.IndexOf(FImeName);
							if (LIndex >= 0)
								LKbLayout = (System.IntPtr) Elrevia.Vcl.Units.Forms.Screen.Imes.get_Objects(LIndex);
						}
						Elrevia.Vcl.Units.Windows.ActivateKeyboardLayout(LKbLayout, 1u);
					}
				}
				Elrevia.Vcl.Units.Controls.SetImeMode(Handle, FImeMode);
			}
		}

		/// <summary>
		/// Returns false when the window has no input context; otherwise it sets the position and,
		/// if given, the font, and releases the context.
		/// </summary>
		protected internal bool SetImeCompositionWindow(TFont Font, int XPos, int YPos)
		{
			bool Result = false;
			System.IntPtr Imc = Elrevia.Vcl.Units.Controls.Imm32GetContext(Handle);
			tagCOMPOSITIONFORM Form = default(tagCOMPOSITIONFORM);
			if (Imc != System.IntPtr.Zero)
			{
				Form.dwStyle = 2u;
				Form.ptCurrentPos.X = XPos;
				Form.ptCurrentPos.Y = YPos;
				Elrevia.Vcl.Units.Controls.Imm32SetCompositionWindow(Imc, Form);
				if (Font != default(TFont))
				{
					tagLOGFONT LogFont;
					Elrevia.Vcl.Units.Windows.GetObject(Font.Handle, System.Runtime.InteropServices.Marshal.SizeOf(typeof(tagLOGFONT)), out LogFont);
					Elrevia.Vcl.Units.Controls.Imm32SetCompositionFont(Imc, ref LogFont);
				}
				Elrevia.Vcl.Units.Controls.Imm32ReleaseContext(Handle, Imc);
				Result = true;
			}
			return Result;
		}

		/// <summary>
		/// Sets the recreating flag around the base reparent when a window exists, unless it is
		/// already set, and clears only the flag it set.
		/// </summary>
		protected internal override void SetParent(TWinControl AParent)
		{
			bool LMarkRecreating = HandleAllocated() && ((ControlState & TControlState.csRecreating) == 0);
			if (LMarkRecreating)
				UpdateRecreatingFlag(true);
			try
			{
				base.SetParent(AParent);
			}
			finally
			{
				if (LMarkRecreating)
					UpdateRecreatingFlag(false);
			}
		}

		protected internal virtual void SetParentBackground(bool Value)
		{
			if (ParentBackground != Value)
			{
				if (Value)
					ControlStyle |= TControlStyle.csParentBackground;
				else
					ControlStyle &= ~TControlStyle.csParentBackground;
				Invalidate();
			}
		}

		/// <summary>
		/// TopMost uses the last windowed slot; FControls' count is added because SetZOrderPosition
		/// subtracts it. Without a parent the window is moved directly using ZOrderFlags.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected internal override void SetZOrder(bool TopMost)
		{
			int LHighest;
			if (FParent != default(TWinControl))
			{
				if (TopMost)
					LHighest = FParent.FWinControls.Count - 1;
				else
					LHighest = 0;
				int LOffset = 0;
				if (FParent.FControls != default(TList))
					LOffset = FParent.FControls.Count;
				SetZOrderPosition(LOffset + LHighest);
			}
			else if (WindowHandle != System.IntPtr.Zero)
				Elrevia.Vcl.Units.Windows.SetWindowPos(WindowHandle, (System.IntPtr) ZOrderFlags.WindowPos[TopMost ? 1 : 0], 0, 0, 0, 0, 3u);
		}

		protected internal virtual void ShowControl(TControl AControl)
		{
			if (Parent != default(TWinControl))
				Parent.ShowControl(this);
		}

		/// <summary>
		/// Reads the window's rectangle, using the normal position while minimised, and converts it
		/// to the parent's client coordinates for windows with style bit 1073741824, using the
		/// handle read with index -8. The stored bounds and anchor rules follow.
		/// </summary>
		protected internal void UpdateBounds()
		{
			System.IntPtr ParentHandle;
			TRect R;
			tagWINDOWPLACEMENT LPlacement = default(tagWINDOWPLACEMENT);
			if ((int) Elrevia.Vcl.Units.Windows.IsIconic(WindowHandle) != 0)
			{
				LPlacement.length = (uint) System.Runtime.InteropServices.Marshal.SizeOf(LPlacement.GetType());
				Elrevia.Vcl.Units.Windows.GetWindowPlacement(WindowHandle, out LPlacement);
				R = LPlacement.rcNormalPosition;
			}
			else
				Elrevia.Vcl.Units.Windows.GetWindowRect(WindowHandle, out R);
			if (((long) Elrevia.Vcl.Units.Windows.GetWindowLong(WindowHandle, -16) & 1073741824L) != 0L)
			{
				ParentHandle = Elrevia.Vcl.Units.Windows.GetWindowLong(WindowHandle, -8);
				if (ParentHandle != System.IntPtr.Zero)
				{
					TPoint P = R.TopLeft;
					Elrevia.Vcl.Units.Windows.ScreenToClient(ParentHandle, ref P);
					R.TopLeft = P;
					P = R.BottomRight;
					Elrevia.Vcl.Units.Windows.ScreenToClient(ParentHandle, ref P);
					R.BottomRight = P;
				}
			}
			FLeft = R.Left;
			FTop = R.Top;
			FWidth = R.Right - R.Left;
			FHeight = R.Bottom - R.Top;
			UpdateAnchorRules();
		}

		/// <summary>
		/// While reading, the stored design size is used for non-design children; otherwise the
		/// client size, or Width and Height before a window exists, less the padding.
		/// </summary>
		protected internal virtual void UpdateControlOriginalParentSize(TControl AControl, ref TPoint AOriginalParentSize)
		{
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csReading) != 0)
			{
				if ((TComponentHelper.get_ComponentState(AControl) & TComponentState.csDesigning) == 0)
					AOriginalParentSize = FDesignSize;
			}
			else if (HandleAllocated())
				AOriginalParentSize = ClientRect.BottomRight;
			else
			{
				AOriginalParentSize.X = Width;
				AOriginalParentSize.Y = Height;
			}
			AOriginalParentSize.X = AOriginalParentSize.X - ((int) (uint) Padding.Left + (int) (uint) Padding.Right);
			AOriginalParentSize.Y = AOriginalParentSize.Y - ((int) (uint) Padding.Top + (int) (uint) Padding.Bottom);
		}

		/// <summary>
		/// Tab and arrow keys send 295 with 65538 to the parent form, and key 18 sends 131074.
		/// </summary>
		protected internal void UpdateUIState(ushort CharCode)
		{
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			if (LForm != default(TCustomForm))
			{
				switch (CharCode)
				{
				case 9: case 37: case 38: case 39: case 40:
					LForm.Perform(295u, (System.IntPtr) 65538, System.IntPtr.Zero);
					break;
				case 18:
					LForm.Perform(295u, (System.IntPtr) 131074, System.IntPtr.Zero);
					break;
				}
			}
		}

		/// <summary>
		/// Filters messages before the base class. Focus is refused when the form will not accept
		/// it, focus loss is ignored while focusing, capture loss reaches the capture child, and
		/// hit tests over a non-windowed child become 1. Message 45130 destroys the handle, as a
		/// recreation when WParam is nonzero. Keyboard messages are dropped while dragging, and
		/// mouse messages are routed to non-windowed children. Message 296 invalidates after the
		/// base class.
		/// </summary>
		protected internal override void WndProc(ref TMessage Message)
		{
			tagTRACKMOUSEEVENT LTrackInfo = default(tagTRACKMOUSEEVENT);
			TCustomForm LForm;
			TControl LControl;
			TPoint LPos;
			int LMsg = Message.Msg;
			switch(LMsg)
			{
			case 7:
				LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
				if (LForm != default(TCustomForm) && (((TComponentHelper.get_ComponentState(LForm) & TComponentState.csDesigning) == 0 || LForm.Parent == default(TWinControl)) && !(LForm.SetFocusedControl(this))))
					return;
				break;
			case 8:
				if ((ControlState & TControlState.csFocusing) != 0)
					return;
				break;
			case 31:
				if (Elrevia.Vcl.Units.Windows.GetCapture() == Handle && Elrevia.Vcl.Units.Controls.CaptureControl != default(TControl) && object.Equals(Elrevia.Vcl.Units.Controls.CaptureControl.Parent, this))
					Elrevia.Vcl.Units.Controls.CaptureControl.Perform(31u, System.IntPtr.Zero, System.IntPtr.Zero);
				break;
			case 33:
				TWMMouseActivate LActive = new TWMMouseActivate(Message);
				if (IsControlActivateMsg(ref LActive, null))
				{
					if (Message.Result == System.IntPtr.Zero && HandleAllocated())
						base.WndProc(ref Message);
					return;
				}
				break;
			case 132:
				base.WndProc(ref Message);
				if (Message.Result == (System.IntPtr) (-1))
				{
					TSmallPoint LSmallPos = ((TWMPosition) Message).Pos;
					LPos.X = LSmallPos.X;
					LPos.Y = LSmallPos.Y;
					if (ControlAtPos(ScreenToClient(LPos), false, false, false) != default(TControl))
						Message.Result = (System.IntPtr) 1;
				}
				return;
			case 675:
				FMouseInClient = false;
				if (FMouseControl != default(TControl))
					FMouseControl.Perform(45076u, System.IntPtr.Zero, System.IntPtr.Zero);
				else
					Perform(45076u, System.IntPtr.Zero, System.IntPtr.Zero);
				FMouseControl = default(TControl);
				break;
			case 45127:
				LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
				if (LForm != default(TCustomForm) && ! (object.Equals(LForm, this)))
					LForm.Perform(45127u, Message.WParam, Message.LParam);
				break;
			case 45130:
				if (Message.WParam != System.IntPtr.Zero)
					UpdateRecreatingFlag(true);
				try
				{
					DestroyHandle();
				}
				finally
				{
					if (Message.WParam != System.IntPtr.Zero)
						UpdateRecreatingFlag(false);
				}
				return;
			case 45134:
				if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0 && Elrevia.Vcl.Units.Themes.ThemeServices().ThemesAvailable)
				{
					Elrevia.Vcl.Units.UxTheme.SetWindowTheme(Handle, " ", " ");
					Elrevia.Vcl.Units.Windows.SetWindowPos(Handle, System.IntPtr.Zero, 0, 0, 0, 0, 119u);
				}
				break;
			default:
				if (LMsg >= 256 && LMsg <= 265)
				{
					if (Dragging())
						return;
				}
				else if (LMsg >= 512 && LMsg <= 522)
				{
					TWMMouse LMouse = new TWMMouse(Message);
					// On a mouse move the control under the pointer is found; when it changed, the
					// old one gets 45076 and the new one 45075. Capture rules decide which of them
					// are told, and free notifications move with FMouseControl.
					if (Message.Msg == 512)
					{
						LPos = ClientToScreen(Elrevia.Vcl.Units.Types.Point(LMouse.XPos, LMouse.YPos));
						Elrevia.Vcl.Units.Controls.CaptureControl = Elrevia.Vcl.Units.Controls.GetCaptureControl();
						if (Elrevia.Vcl.Units.Controls.CaptureControl == default(TControl))
							LControl = Elrevia.Vcl.Units.Controls.FindDragTarget(LPos, true);
						else
							LControl = Elrevia.Vcl.Units.Controls.CaptureControl;
						if (! (object.Equals(FMouseControl, LControl)))
						{
							if (FMouseControl != default(TControl) && Elrevia.Vcl.Units.Controls.CaptureControl == default(TControl) || (Elrevia.Vcl.Units.Controls.CaptureControl != default(TControl) && object.Equals(FMouseControl, Elrevia.Vcl.Units.Controls.CaptureControl) || Elrevia.Vcl.Units.Controls.CaptureControl != default(TControl) && object.Equals(Elrevia.Vcl.Units.Controls.CaptureControl.Parent, FMouseControl)))
								FMouseControl.Perform(45076u, System.IntPtr.Zero, System.IntPtr.Zero);
							if (FMouseControl != default(TControl))
								FMouseControl.RemoveFreeNotification(this);
							FMouseControl = LControl;
							if (FMouseControl != default(TControl))
								FMouseControl.FreeNotification(this);
							if (FMouseControl != default(TControl) && Elrevia.Vcl.Units.Controls.CaptureControl == default(TControl) || Elrevia.Vcl.Units.Controls.CaptureControl != default(TControl) && object.Equals(FMouseControl, Elrevia.Vcl.Units.Controls.CaptureControl))
								FMouseControl.Perform(45075u, System.IntPtr.Zero, System.IntPtr.Zero);
						}
						// Mouse tracking is requested once per entry, so leaving the window brings
						// message 675.
						if (! (FMouseInClient))
						{
							FMouseInClient = true;
							LTrackInfo.dwFlags = 2u;
							LTrackInfo.hwndTrack = Handle;
							LTrackInfo.dwHoverTime = uint.MaxValue;
							LTrackInfo.cbSize = (uint) System.Runtime.InteropServices.Marshal.SizeOf(LTrackInfo.GetType());
							Elrevia.Vcl.Units.Windows.TrackMouseEvent(ref LTrackInfo);
						}
					}
					if (IsControlMouseMsg(ref LMouse))
					{
						if (Message.Result == System.IntPtr.Zero && HandleAllocated())
							Elrevia.Vcl.Units.Windows.DefWindowProc(Handle, (uint) Message.Msg, Message.WParam, Message.LParam);
						return;
					}
				}
				break;
			}
			base.WndProc(ref Message);
			if (Message.Msg == 296)
				Invalidate();
		}

		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected internal virtual void FocusChanged(TWinControl NewFocusControl)
		{
			int I;
			int LLast;
			for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
			{
				if (get_Controls(I) is TWinControl)
					(get_Controls(I) as TWinControl).FocusChanged(NewFocusControl);
			}
		}
		void IWinControl.FocusChanged(TWinControl NewFocusControl)
		{
			this.FocusChanged(NewFocusControl);
		}

		/// <summary>
		/// A control whose class is the floating site class floats itself by docking to no host,
		/// and comes back to the front if it was visible.
		/// </summary>
		protected internal override void FloatControl(TDragDockObject DockSource)
		{
			if (object.Equals(FloatingDockSiteClass, ClassType()))
			{
				bool LVisible = Visible;
				try
				{
					Dock(default(TWinControl), DockSource.FDockRect);
				}
				finally
				{
					if (LVisible)
						BringToFront();
				}
			}
			else
				base.FloatControl(DockSource);
		}

		/// <summary>
		/// The drop rectangle is mapped into client coordinates, and the control is docked with
		/// alignment suspended so the dock manager can insert it before any realign. The result is
		/// always 1, so DockDrop fires OnDockDrop.
		/// </summary>
		protected internal virtual int DockClient(TDragDockObject DockSource, TPoint MousePos)
		{
			TCustomForm LCustomForm;
			int Result;
			TRect LRect = DockSource.DockRect;
			Elrevia.Vcl.Units.Windows.MapWindowPoints(System.IntPtr.Zero, Handle, ref LRect, 2u);
			DisableAlign();
			try
			{
				DockSource.Control.Dock(this, LRect);
				if (FUseDockManager && FDockManager != default(IDockManager))
					FDockManager.InsertControl(DockSource.Control, DockSource.DropAlign, DockSource.DropOnControl);
			}
			finally
			{
				EnableAlign();
			}
			LCustomForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			if (LCustomForm != default(TCustomForm))
				LCustomForm.BringToFront();
			Result = 1;
			return Result;
		}

		protected internal virtual bool UndockClient(TControl NewTarget, TControl Client)
		{
			bool Result = true;
			if (FUseDockManager && FDockManager != default(IDockManager))
				FDockManager.RemoveControl(Client);
			return Result;
		}

		protected internal virtual void ControlChange(bool Inserting, TControl Child)
		{
		}

		/// <summary>
		/// Passes list changes up to every ancestor.
		/// </summary>
		protected internal virtual void ControlListChange(bool Inserting, TControl Child)
		{
			if (FParent != default(TWinControl))
				FParent.ControlListChange(Inserting, Child);
		}

		protected internal virtual void ControlListChanging(bool Inserting, TControl Child, TWinControl AParent)
		{
			if (FParent != default(TWinControl))
				FParent.ControlListChanging(Inserting, Child, AParent);
		}

		/// <summary>
		/// Copies the class information of ControlClassName, looking in this module, then among
		/// system classes, then at the hInstance returned. The control keeps its own hInstance and
		/// clears WndProc, so CreateWnd uses the copied class procedure as FDefWndProc.
		/// </summary>
		protected internal void CreateSubClass(ref TCreateParams Params, string ControlClassName)
		{
			if (Elrevia.Delphi.Units.System.CompareStrings(ControlClassName, null) != 0)
			{
				System.IntPtr SaveInstance = Params.WindowClass.hInstance;
				if ((int) Elrevia.Vcl.Units.Windows.GetClassInfo(Elrevia.Vcl.Units.WinUtils.HInstance(), ControlClassName, out Params.WindowClass) == 0 && (int) Elrevia.Vcl.Units.Windows.GetClassInfo(System.IntPtr.Zero, ControlClassName, out Params.WindowClass) == 0)
					Elrevia.Vcl.Units.Windows.GetClassInfo(Params.WindowClass.hInstance, ControlClassName, out Params.WindowClass);
				Params.WindowClass.hInstance = SaveInstance;
				Params.WndProc = null;
				Params.WindowClass.style = Params.WindowClass.style & 4294950687u | 3u;
			}
		}

		/// <summary>
		/// Tells the parent with WParam 2 and this control's index in FWinControls.
		/// </summary>
		protected internal override void DoMouseEnter()
		{
			FParent.Perform(45075u, (System.IntPtr) 2, (System.IntPtr) FParent.FWinControls.IndexOf(this));
		}

		protected internal override void DoMouseLeave()
		{
			FParent.Perform(45076u, (System.IntPtr) 2, (System.IntPtr) FParent.FWinControls.IndexOf(this));
		}

		/// <summary>
		/// At design time the DC comes from GetDCEx with flags 18; otherwise from GetDC. A zero DC
		/// raises the window-DC error.
		/// </summary>
		[return: THandle]
		protected internal override System.IntPtr GetDeviceContext(ref THwndWrapper WindowHandle)
		{
			System.IntPtr Result;
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) != 0)
				Result = Elrevia.Vcl.Units.Windows.GetDCEx(Handle, System.IntPtr.Zero, 18u);
			else
				Result = Elrevia.Vcl.Units.Windows.GetDC(Handle);
			if (Result == System.IntPtr.Zero)
				throw EOutOfResources.CreateRes(EOutOfResources.MetaClass.Instance, Elrevia.Delphi.Units.System.LoadResString(typeof(Elrevia.Vcl.Units.Consts), "Elrevia.Vcl.Consts:SWindowDCError"));
			WindowHandle = FHandle;
			return Result;
		}

		#region Properties

		/// <summary>
		/// Setting goes through SetBevelEdges, so only real changes repaint the frame.
		/// </summary>
		protected internal TBevelEdges BevelEdges
		{
			get
			{
				TBevelEdges Result = FBevelEdges;
				return Result;
			}
			[param: System.Runtime.InteropServices.In]
			set
			{
				SetBevelEdges(value);
			}
		}

		protected internal TBevelCut BevelInner
		{
			get
			{
				TBevelCut Result = FBevelInner;
				return Result;
			}
			[param: System.Runtime.InteropServices.In]
			set
			{
				SetBevelCut(0, value);
			}
		}

		protected internal TBevelCut BevelOuter
		{
			get
			{
				TBevelCut Result = FBevelOuter;
				return Result;
			}
			[param: System.Runtime.InteropServices.In]
			set
			{
				SetBevelCut(1, value);
			}
		}

		protected internal TBevelKind BevelKind
		{
			get
			{
				TBevelKind Result = FBevelKind;
				return Result;
			}
			[param: System.Runtime.InteropServices.In]
			set
			{
				SetBevelKind(value);
			}
		}

		protected internal TBevelWidth BevelWidth
		{
			get
			{
				TBevelWidth Result = FBevelWidth;
				return Result;
			}
			[param: System.Runtime.InteropServices.In]
			set
			{
				SetBevelWidth(value);
			}
		}

		protected internal TBorderWidth BorderWidth
		{
			get
			{
				TBorderWidth Result = FBorderWidth;
				return Result;
			}
			set
			{
				SetBorderWidth(value);
			}
		}

		protected internal bool get_Ctl3D()
		{
			bool Result = FCtl3D;
			return Result;
		}

		protected internal void set_Ctl3D(bool Value)
		{
			SetCtl3D(Value);
		}

		protected internal bool stored_Ctl3D()
		{
			bool Result = IsCtl3DStored();
			return Result;
		}

		protected internal TImeMode ImeMode
		{
			get
			{
				TImeMode Result = FImeMode;
				return Result;
			}
			set
			{
				FImeMode = value;
			}
		}

		[TImeName]
		protected internal string ImeName
		{
			[return: TImeName]
			get
			{
				string Result = FImeName;
				return Result;
			}
			[param: TImeName]
			set
			{
				FImeName = value;
			}
		}

		protected internal bool ParentBackground
		{
			get
			{
				bool Result = GetParentBackground();
				return Result;
			}
			set
			{
				SetParentBackground(value);
			}
		}

		protected internal bool ParentCtl3D
		{
			get
			{
				bool Result = FParentCtl3D;
				return Result;
			}
			set
			{
				SetParentCtl3D(value);
			}
		}

		/// <summary>
		/// Accessors are synchronized on the instance.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TFNWndProc get_DefWndProc()
		{
			TFNWndProc Result = FDefWndProc;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_DefWndProc(TFNWndProc Value)
		{
			FDefWndProc = Value;
		}

		/// <summary>
		/// Adding a handler replaces the stored procedure; only one is kept.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		protected internal event TFNWndProc DefWndProc
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_DefWndProc(value);
			}
			remove
			{
			}
		}

		/// <summary>
		/// Raw handle, which is zero before creation; unlike Handle it never creates a window.
		/// </summary>
		[THandle]
		protected internal System.IntPtr WindowHandle
		{
			[return: THandle]
			get
			{
				System.IntPtr Result = GetWindowHandle();
				return Result;
			}
			[param: THandle]
			set
			{
				SetWindowHandle(value);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TAlignInsertBeforeEvent get_OnAlignInsertBefore()
		{
			TAlignInsertBeforeEvent Result = FOnAlignInsertBefore;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnAlignInsertBefore(TAlignInsertBeforeEvent Value)
		{
			FOnAlignInsertBefore = Value;
		}

		/// <summary>
		/// Adding a handler replaces the stored one; events in this region keep a single handler
		/// each.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		protected internal event TAlignInsertBeforeEvent OnAlignInsertBefore
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnAlignInsertBefore(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TAlignPositionEvent get_OnAlignPosition()
		{
			TAlignPositionEvent Result = FOnAlignPosition;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnAlignPosition(TAlignPositionEvent Value)
		{
			FOnAlignPosition = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TAlignPositionEvent OnAlignPosition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnAlignPosition(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TDockDropEvent get_OnDockDrop()
		{
			TDockDropEvent Result = FOnDockDrop;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnDockDrop(TDockDropEvent Value)
		{
			FOnDockDrop = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TDockDropEvent OnDockDrop
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnDockDrop(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TDockOverEvent get_OnDockOver()
		{
			TDockOverEvent Result = FOnDockOver;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnDockOver(TDockOverEvent Value)
		{
			FOnDockOver = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TDockOverEvent OnDockOver
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnDockOver(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TNotifyEvent get_OnEnter()
		{
			TNotifyEvent Result = FOnEnter;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnEnter(TNotifyEvent Value)
		{
			FOnEnter = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TNotifyEvent OnEnter
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnEnter(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TNotifyEvent get_OnExit()
		{
			TNotifyEvent Result = FOnExit;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnExit(TNotifyEvent Value)
		{
			FOnExit = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TNotifyEvent OnExit
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnExit(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TGetSiteInfoEvent get_OnGetSiteInfo()
		{
			TGetSiteInfoEvent Result = FOnGetSiteInfo;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnGetSiteInfo(TGetSiteInfoEvent Value)
		{
			FOnGetSiteInfo = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TGetSiteInfoEvent OnGetSiteInfo
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnGetSiteInfo(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TKeyEvent get_OnKeyDown()
		{
			TKeyEvent Result = FOnKeyDown;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnKeyDown(TKeyEvent Value)
		{
			FOnKeyDown = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TKeyEvent OnKeyDown
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnKeyDown(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TKeyPressEvent get_OnKeyPress()
		{
			TKeyPressEvent Result = FOnKeyPress;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnKeyPress(TKeyPressEvent Value)
		{
			FOnKeyPress = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TKeyPressEvent OnKeyPress
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnKeyPress(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TKeyEvent get_OnKeyUp()
		{
			TKeyEvent Result = FOnKeyUp;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnKeyUp(TKeyEvent Value)
		{
			FOnKeyUp = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TKeyEvent OnKeyUp
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnKeyUp(value);
			}
			remove
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal TUnDockEvent get_OnUnDock()
		{
			TUnDockEvent Result = FOnUnDock;
			return Result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		protected internal void set_OnUnDock(TUnDockEvent Value)
		{
			FOnUnDock = Value;
		}

		[System.ComponentModel.Browsable(false)]
		protected internal event TUnDockEvent OnUnDock
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				set_OnUnDock(value);
			}
			remove
			{
			}
		}
		#endregion Properties

		/// <summary>
		/// Picks up a pending parent window from CreateParented. It creates the handle wrapper with
		/// an object instance of MainWndProc, sets FTabOrder to -1 until a stream supplies one, and
		/// attaches DoPaddingChange to the padding.
		/// </summary>
		public TWinControl(System.ComponentModel.Component AOwner) : base(AOwner)
		{
			if (FPendingParentWindow != System.IntPtr.Zero)
			{
				FParentWindow = FPendingParentWindow;
				FPendingParentWindow = System.IntPtr.Zero;
			}
			FHandle = new THwndWrapper();
			FHandle.FObjInstance = Elrevia.Vcl.Units.WinUtils.MakeObjectInstance(new TWndMethod(this.MainWndProc));
			FBrush = new TBrush();
			FBrush.Color = FColor;
			FParentCtl3D = true;
			FTabOrder = -1;
			FImeMode = TImeMode.imDontCare;
			if (Elrevia.Vcl.Units.SysUtils.SysLocale.PriLangID == 17)
				FImeName = "";
			else
				FImeName = Elrevia.Vcl.Units.Forms.Screen.DefaultIme;
			FUseDockManager = false;
			FBevelEdges = TBevelEdges.beLeft | TBevelEdges.beTop | TBevelEdges.beRight | TBevelEdges.beBottom;
			FBevelInner = TBevelCut.bvRaised;
			FBevelOuter = TBevelCut.bvLowered;
			FBevelWidth = TBevelWidth.MinValue;
			FHelpType = THelpType.htContext;
			FPadding = new TPadding(this);
			FPadding.set_OnChange(new TNotifyEvent(DoPaddingChange));
			FPerformingShowingChanged = false;
		}

		/// <summary>
		/// Sets FPendingParentWindow around construction so the new instance adopts AParentWindow,
		/// then restores the earlier value even if construction throws.
		/// </summary>
		[Elrevia.Delphi.TMethodAttribute(4u)]
		public static TWinControl CreateParented(TWinControl.MetaClass Self, [THandle] System.IntPtr AParentWindow)
		{
			TWinControl Result;
			System.IntPtr SaveValue = FPendingParentWindow;
			try
			{
				FPendingParentWindow = AParentWindow;
				Result = Self.CreateInstance((System.ComponentModel.Component) null) as TWinControl;
			}
			finally
			{
				FPendingParentWindow = SaveValue;
			}
			return Result;
		}

		[Elrevia.Delphi.TMethodAttribute(4u)]
		public static TWinControl CreateParentedControl(TWinControl.MetaClass Self, [THandle] System.IntPtr ParentWindow)
		{
			TWinControl Result = CreateParented(Self, ParentWindow);
			return Result;
		}

		/// <summary>
		/// Runs once, guarded by Disposed_. Dock registration and focus are released before the
		/// window is destroyed, then children are removed and disposed from the last index down,
		/// and the brush, object instance and padding are freed before the base class.
		/// </summary>
		public override void Dispose()
		{
			if (Disposed_ == false)
			{
				Destroying();
				if (FDockSite)
				{
					FDockSite = false;
					Elrevia.Vcl.Units.Controls.RegisterDockSite(this, false);
				}
				FDockManager = default(IDockManager);
				if (FDockClients != default(TList))
					FDockClients.Free();
				if (Parent != default(TWinControl))
					RemoveFocus(true);
				if (WindowHandle != System.IntPtr.Zero)
					DestroyWindowHandle();
				int LCount = ControlCount;
				while (LCount != 0)
				{
					TControl LControl = get_Controls(LCount - 1);
					Remove(LControl);
					LControl.Dispose();
					LCount = ControlCount;
				}
				FBrush.Free();
				if (FHandle.FObjInstance != null)
				{
					Elrevia.Vcl.Units.WinUtils.FreeObjectInstance(FHandle.FObjInstance);
					FHandle.FObjInstance = null;
				}
				FPadding.Free();
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>
		/// Sends the message to each child's window procedure in index order and stops at the first
		/// nonzero result.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
		public void Broadcast(ref object Message)
		{
			int I;
			int LLast;
			TMessage M = Elrevia.Vcl.Units.Messages.UnwrapMessage(Message);
			for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
			{
				get_Controls(I).get_WindowProc().Invoke(ref M);
				if (M.Result != System.IntPtr.Zero)
					break;
			}
		}

		/// <summary>
		/// Every control from this one up to the parent form must be visible and enabled; with no
		/// parent form the answer is false.
		/// </summary>
		public virtual bool CanFocus()
		{
			TWinControl LWinControl;
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			if (LForm != default(TCustomForm))
			{
				for(LWinControl = this; ! (object.Equals(LWinControl, LForm)); LWinControl = LWinControl.Parent)
				{
					if (!(LWinControl.FVisible) || !(LWinControl.Enabled))
						return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Walks up the parent chain, so a control counts as containing itself.
		/// </summary>
		public bool ContainsControl(TControl Control)
		{
			while (Control != default(TControl) && !(object.Equals(Control, this)))
				Control = Control.Parent;
			bool Result = Control != default(TControl);
			return Result;
		}

		/// <summary>
		/// Windowed children are searched first, only when AllowWinControls is set, from the top of
		/// the stacking order down and recursing when AllLevels is set. Non-windowed children
		/// follow from last to first. Returns null when nothing is hit.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		public TControl ControlAtPos([System.Runtime.InteropServices.In] TPoint Pos, bool AllowDisabled, bool AllowWinControls = false, bool AllLevels = false)
		{
			TControl Result;
			HitTestState LState = default(HitTestState);
			LState.AllowDisabled = AllowDisabled;
			LState.Pos = Pos;
			LState.LControl = default(TControl);
			int I;
			if (AllowWinControls && (FWinControls != default(TList)))
			{
				for (I = FWinControls.Count - 1; I >= 0; I--)
				{
					TWinControl LChild = FWinControls[I] as TWinControl;
					if (AllLevels)
						LState.LControl = LChild.ControlAtPos(Elrevia.Vcl.Units.Types.Point(LState.Pos.X - LChild.Left, LState.Pos.Y - LChild.Top), LState.AllowDisabled, true, true);
					if (LState.LControl != default(TControl) || GetControlAtPos(ref LState, LChild))
						break;
				}
			}
			if ((FControls != default(TList)) && (LState.LControl == default(TControl)))
			{
				for(I = FControls.Count - 1; I >= 0; --I)
				{
					if (GetControlAtPos(ref LState, FControls[I] as TControl))
						break;
				}
			}
			Result = LState.LControl;
			return Result;
		}

		/// <summary>
		/// With a window: a context menu goes to the parent first, messages 306 to 312 are sent to
		/// the window in LParam as 48128 plus the message, and 48434 to 48440 get the font and
		/// brush colors and return the brush. So 307 arrives at that window as 48435 and takes the
		/// color branch there. Everything else goes to FDefWndProc, and text changes notify the
		/// dock host.
		/// </summary>
		public override void DefaultHandler(ref object Message)
		{
			if (WindowHandle != System.IntPtr.Zero)
			{
				TMessage LMessage = Elrevia.Vcl.Units.Messages.UnwrapMessage(Message);
				if (LMessage.Msg == 123 && Parent != default(TWinControl))
				{
					LMessage.Result = Parent.Perform((uint) LMessage.Msg, LMessage.WParam, LMessage.LParam);
					if (LMessage.Result != System.IntPtr.Zero)
						return;
				}
				if (LMessage.Msg >= 306 && LMessage.Msg <= 312)
					LMessage.Result = Elrevia.Vcl.Units.Windows.SendMessage(LMessage.LParam, (uint) (48128 + LMessage.Msg), LMessage.WParam, LMessage.LParam);
				else if (LMessage.Msg >= 48434 && LMessage.Msg <= 48440)
				{
					Elrevia.Vcl.Units.Windows.SetTextColor(LMessage.WParam, (uint) Elrevia.Vcl.Units.Graphics.ColorToRGB(FFont.Color));
					Elrevia.Vcl.Units.Windows.SetBkColor(LMessage.WParam, (uint) Elrevia.Vcl.Units.Graphics.ColorToRGB(FBrush.Color));
					LMessage.Result = FBrush.Handle;
				}
				else
					LMessage.Result = Elrevia.Vcl.Units.Windows.CallWindowProc(FDefWndProc, WindowHandle, (uint) LMessage.Msg, LMessage.WParam, LMessage.LParam);
				if (LMessage.Msg == 12)
					SendDockNotification((uint) LMessage.Msg, LMessage.WParam, LMessage.LParam);
			}
			else
				base.DefaultHandler(ref Message);
		}

		public void DisableAlign()
		{
			++FAlignLevel;
		}

		[System.ComponentModel.Browsable(false)]
		public int DockClientCount
		{
			get
			{
				int Result = GetDockClientCount();
				return Result;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("DockClients")]
		[System.ComponentModel.Browsable(false)]
		public TControl this[int Index]
		{
			get
			{
				TControl Result = GetDockClients(Index);
				return Result;
			}
		}

		/// <summary>
		/// OnDockDrop fires only when DockClient returns zero or more.
		/// </summary>
		public virtual void DockDrop(TDragDockObject Source, int X, int Y)
		{
			if (DockClient(Source, Elrevia.Vcl.Units.Types.Point(X, Y)) >= 0 && FOnDockDrop != default(TDockDropEvent))
				FOnDockDrop(this, Source, X, Y);
		}

		[System.ComponentModel.Browsable(false)]
		public bool DockSite
		{
			get
			{
				bool Result = FDockSite;
				return Result;
			}
			set
			{
				SetDockSite(value);
			}
		}

		[System.ComponentModel.Browsable(false)]
		public IDockManager DockManager
		{
			get
			{
				IDockManager Result = FDockManager;
				return Result;
			}
			set
			{
				FDockManager = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool DoubleBuffered
		{
			get
			{
				bool Result = FDoubleBuffered;
				return Result;
			}
			set
			{
				FDoubleBuffered = value;
			}
		}

		/// <summary>
		/// Realigns only when the count returns to zero and an alignment was requested while it was
		/// disabled.
		/// </summary>
		public void EnableAlign()
		{
			--FAlignLevel;
			if (FAlignLevel == 0 && (ControlState & TControlState.csAlignmentNeeded) != 0)
				Realign();
		}

		/// <summary>
		/// Searches only windowed direct children, comparing names with CompareText.
		/// </summary>
		public TControl FindChildControl([System.Runtime.InteropServices.In] string ControlName)
		{
			TControl Result = default(TControl);
			if (FWinControls != default(TList))
			{
				int I;
				int LLast;
				for(I = 0, LLast = FWinControls.Count - 1; I <= LLast; ++I)
				{
					if (Elrevia.Vcl.Units.SysUtils.CompareText((FWinControls[I] as TWinControl).Name, ControlName) == 0)
					{
						Result = FWinControls[I] as TControl;
						break;
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Mirrors the children's positions, then swaps alLeft and alRight in the finally block
		/// while alignment is still disabled, so a single realign follows. AllLevels repeats this
		/// in windowed children.
		/// </summary>
		public virtual void FlipChildren(bool AllLevels)
		{
			if (ControlCount != 0)
			{
				TList LAlignList = new TList();
				DisableAlign();
				int I;
				int LLast;
				TControl LControl;
				try
				{
					for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
					{
						LControl = get_Controls(I);
						switch(LControl.Align)
						{
						case TAlign.alLeft: case TAlign.alRight:
							LAlignList.Add(get_Controls(I));
							break;
						}
					}
					DoFlipChildren();
				}
				finally
				{
					while (LAlignList.Count > 0)
					{
						LControl = LAlignList[LAlignList.Count - 1] as TControl;
						if (LControl.Align == TAlign.alLeft)
							LControl.Align = TAlign.alRight;
						else
							LControl.Align = TAlign.alLeft;
						LAlignList.Delete(LAlignList.Count - 1);
					}
					LAlignList.Free();
					EnableAlign();
				}
				if (AllLevels)
				{
					for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
					{
						if (get_Controls(I) is TWinControl)
							(get_Controls(I) as TWinControl).FlipChildren(true);
					}
				}
			}
		}

		public virtual bool Focused()
		{
			bool Result = WindowHandle != System.IntPtr.Zero && Elrevia.Vcl.Units.Windows.GetFocus() == WindowHandle;
			return Result;
		}

		/// <summary>
		/// Reports only children owned by Root.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected internal override void GetChildren(TGetChildProc Proc, System.ComponentModel.Component Root)
		{
			int I;
			int LLast;
			TControl LControl;
			for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
			{
				LControl = get_Controls(I);
				if (object.Equals(TComponentHelper.get_Owner(LControl), Root))
					Proc(LControl);
			}
		}

		/// <summary>
		/// Depth-first: each windowed child is followed by its own tab list.
		/// </summary>
		public virtual void GetTabOrderList(TList List)
		{
			int I;
			int LLast;
			if (FTabList != default(TList))
			{
				TWinControl LControl;
				for(I = 0, LLast = FTabList.Count - 1; I <= LLast; ++I)
				{
					LControl = FTabList[I] as TWinControl;
					List.Add(LControl);
					LControl.GetTabOrderList(List);
				}
			}
		}

		public bool HandleAllocated()
		{
			bool Result = WindowHandle != System.IntPtr.Zero;
			return Result;
		}

		/// <summary>
		/// Parents are created first, because CreateParams needs the parent's handle.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		public void HandleNeeded()
		{
			if (WindowHandle == System.IntPtr.Zero)
			{
				if (Parent != default(TWinControl))
					Parent.HandleNeeded();
				CreateHandle();
			}
		}

		/// <summary>
		/// After the list insert, a child not being read gets the same notification messages as the
		/// parent changes, and windowed children also inherit Ctl3D and update their showing state.
		/// ControlChange runs last.
		/// </summary>
		public void InsertControl(TControl AControl)
		{
			AControl.ValidateContainer(this);
			ControlListChanging(true, AControl, this);
			ControlListChange(true, AControl);
			Insert(AControl);
			if ((TComponentHelper.get_ComponentState(AControl) & TComponentState.csReading) == 0)
			{
				AControl.Perform(45065u, System.IntPtr.Zero, System.IntPtr.Zero);
				AControl.Perform(45320u, System.IntPtr.Zero, System.IntPtr.Zero);
				AControl.Perform(45091u, System.IntPtr.Zero, System.IntPtr.Zero);
				AControl.Perform(45117u, System.IntPtr.Zero, System.IntPtr.Zero);
				if (AControl is TWinControl)
				{
					AControl.Perform(45073u, System.IntPtr.Zero, System.IntPtr.Zero);
					UpdateControlState();
				}
				else if (HandleAllocated())
					AControl.Invalidate();
				AlignControl(AControl);
			}
			ControlChange(true, AControl);
		}

		/// <summary>
		/// Routes through CMInvalidate, so ancestors are told as well.
		/// </summary>
		public override void Invalidate()
		{
			Perform(45108u, System.IntPtr.Zero, System.IntPtr.Zero);
		}

		/// <summary>
		/// Sets csPaintCopy while drawing the window and its visible windowed children into DC at
		/// X, Y. An edge is drawn for ex-style bit 512 or style bit 8388608, themed when possible,
		/// and the origin and clip are then moved inside it. Messages 20 and 15 erase and paint,
		/// and each child recurses at its own position.
		/// </summary>
		public void PaintTo([THandle] System.IntPtr DC, int X, int Y)
		{
			int SaveIndex;
			int I;
			int LLast;
			TRect LRect;
			FControlState = FControlState | TControlState.csPaintCopy;
			SaveIndex = Elrevia.Vcl.Units.Windows.SaveDC(DC);
			try
			{
				Elrevia.Vcl.Units.Controls.MoveWindowOrg(DC, X, Y);
				Elrevia.Vcl.Units.Windows.IntersectClipRect(DC, 0, 0, Width, Height);
				int Flags = 0;
				int EdgeFlags = 0;
				if (((long) Elrevia.Vcl.Units.Windows.GetWindowLong(Handle, -20) & 512L) != 0L)
				{
					EdgeFlags = 10;
					Flags = 8207;
				}
				else if (((long) Elrevia.Vcl.Units.Windows.GetWindowLong(Handle, -16) & 8388608L) != 0L)
				{
					EdgeFlags = 3;
					Flags = 40975;
				}
				bool LThemed = false;
				if (EdgeFlags == 10 && Elrevia.Vcl.Units.Themes.ThemeServices().ThemesEnabled)
				{
					if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDesigning) == 0 || !(Elrevia.Vcl.Units.Themes.UnthemedDesigner(this)))
					{
						Elrevia.Vcl.Units.Windows.SetRect(out LRect, 0, 0, Width, Height);
						if ((ControlStyle & TControlStyle.csNeedsBorderPaint) != 0)
							DrawThemeBorder(DC, ref LRect);
						else
						{
							ControlStyle |= TControlStyle.csNeedsBorderPaint;
							DrawThemeBorder(DC, ref LRect);
							ControlStyle &= ~TControlStyle.csNeedsBorderPaint;
						}
						Elrevia.Vcl.Units.Controls.MoveWindowOrg(DC, LRect.Left, LRect.Top);
						Elrevia.Vcl.Units.Windows.IntersectClipRect(DC, 0, 0, LRect.Right - LRect.Left, LRect.Bottom - LRect.Top);
						LThemed = true;
					}
				}
				if (! (LThemed) && Flags != 0)
				{
					Elrevia.Vcl.Units.Windows.SetRect(out LRect, 0, 0, Width, Height);
					Elrevia.Vcl.Units.Windows.DrawEdge(DC, ref LRect, (uint) EdgeFlags, (uint) Flags);
					Elrevia.Vcl.Units.Controls.MoveWindowOrg(DC, LRect.Left, LRect.Top);
					Elrevia.Vcl.Units.Windows.IntersectClipRect(DC, 0, 0, LRect.Right - LRect.Left, LRect.Bottom - LRect.Top);
				}
				Perform(20u, DC, System.IntPtr.Zero);
				Perform(15u, DC, System.IntPtr.Zero);
				if (FWinControls != default(TList))
				{
					for(I = 0, LLast = FWinControls.Count - 1; I <= LLast; ++I)
					{
						TWinControl Ctl = FWinControls[I] as TWinControl;
						if (Ctl.Visible)
							Ctl.PaintTo(DC, Ctl.Left, Ctl.Top);
					}
				}
			}
			finally
			{
				Elrevia.Vcl.Units.Windows.RestoreDC(DC, SaveIndex);
			}
			FControlState = FControlState & ~TControlState.csPaintCopy;
		}

		/// <summary>
		/// Holds the canvas lock for the whole recursive paint.
		/// </summary>
		public void PaintTo(TCanvas Canvas, int X, int Y)
		{
			Canvas.Lock();
			try
			{
				PaintTo(Canvas.Handle, X, Y);
			}
			finally
			{
				Canvas.Unlock();
			}
		}

		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		public virtual bool PreProcessMessage(ref tagMSG Msg)
		{
			bool Result = false;
			return Result;
		}

		/// <summary>
		/// Reverse of InsertControl; a windowed child loses focus and its window before it leaves
		/// the lists, and Realign runs last.
		/// </summary>
		public void RemoveControl(TControl AControl)
		{
			ControlChange(false, AControl);
			if (AControl is TWinControl)
			{
				TWinControl LWinControl = AControl as TWinControl;
				LWinControl.RemoveFocus(true);
				LWinControl.DestroyHandle();
			}
			else if (HandleAllocated())
				AControl.InvalidateControl(AControl.Visible, false);
			Remove(AControl);
			ControlListChange(false, AControl);
			ControlListChanging(false, AControl, this);
			Realign();
		}

		public void Realign()
		{
			AlignControl(null);
		}

		public override void Repaint()
		{
			Invalidate();
			Update();
		}

		/// <summary>
		/// A visible window is hidden during scaling, with flags 151 and then 87. The top-left is
		/// kept while the size comes from ChangeScale.
		/// </summary>
		public void ScaleBy(int M, int D)
		{
			bool Visible = HandleAllocated() && (int) Elrevia.Vcl.Units.Windows.IsWindowVisible(Handle) != 0;
			if (Visible)
				Elrevia.Vcl.Units.Windows.SetWindowPos(Handle, System.IntPtr.Zero, 0, 0, 0, 0, 151u);
			TRect R = BoundsRect;
			ChangeScale(M, D);
			SetBounds(R.Left, R.Top, Width, Height);
			if (Visible)
				Elrevia.Vcl.Units.Windows.SetWindowPos(Handle, System.IntPtr.Zero, 0, 0, 0, 0, 87u);
		}

		/// <summary>
		/// When the window is visible, ScrollWindow moves the native children itself, so only
		/// non-windowed or handle-less children have their fields shifted. Otherwise each windowed
		/// child is moved with SetWindowPos.
		/// </summary>
		public void ScrollBy(int DeltaX, int DeltaY)
		{
			bool UpdateAllAtOnce = WindowHandle != System.IntPtr.Zero && (int) Elrevia.Vcl.Units.Windows.IsWindowVisible(WindowHandle) != 0;
			int I;
			int LLast;
			if (UpdateAllAtOnce)
				Elrevia.Vcl.Units.Windows.ScrollWindow(WindowHandle, DeltaX, DeltaY, System.IntPtr.Zero, System.IntPtr.Zero);
			for(I = 0, LLast = ControlCount - 1; I <= LLast; ++I)
			{
				TControl LControl = get_Controls(I);
				if ((! (LControl is TWinControl)) || ((LControl as TWinControl).WindowHandle == System.IntPtr.Zero))
				{
					LControl.FLeft = LControl.FLeft + DeltaX;
					LControl.FTop = LControl.FTop + DeltaY;
				}
				else if (! (UpdateAllAtOnce))
				{
					TWinControl WinControl = LControl as TWinControl;
					Elrevia.Vcl.Units.Windows.SetWindowPos(WinControl.WindowHandle, System.IntPtr.Zero, WinControl.FLeft + DeltaX, WinControl.FTop + DeltaY, WinControl.FWidth, WinControl.FHeight, 20u);
				}
			}
			Realign();
		}

		/// <summary>
		/// With a live, non-minimised window, SetWindowPos does the move and the stored fields
		/// follow through UpdateBounds in the window messages. Otherwise the fields are set
		/// directly, and a minimised window's normal position is updated.
		/// </summary>
		public override unsafe void SetBounds(int ALeft, int ATop, int AWidth, int AHeight)
		{
			tagWINDOWPLACEMENT Placement = default(tagWINDOWPLACEMENT);
			if (ALeft != FLeft || ATop != FTop || AWidth != FWidth || AHeight != FHeight)
			{
				if (HandleAllocated() && (int) Elrevia.Vcl.Units.Windows.IsIconic(WindowHandle) == 0)
				{
					Elrevia.Vcl.Units.Windows.SetWindowPos(WindowHandle, System.IntPtr.Zero, ALeft, ATop, AWidth, AHeight, 20u);
				}
				else
				{
					FLeft = ALeft;
					FTop = ATop;
					FWidth = AWidth;
					FHeight = AHeight;
					if (HandleAllocated())
					{
						Placement.length = (uint) sizeof(tagWINDOWPLACEMENT);
						Elrevia.Vcl.Units.Windows.GetWindowPlacement(WindowHandle, out Placement);
						Placement.rcNormalPosition = BoundsRect;
						Elrevia.Vcl.Units.Windows.SetWindowPlacement(WindowHandle, ref Placement);
					}
				}
				UpdateAnchorRules();
				UpdateExplicitBounds();
				RequestAlign();
			}
		}

		/// <summary>
		/// Prefers the parent form; without one, a control with a native parent window takes focus
		/// directly.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
		public virtual void SetFocus()
		{
			TCustomForm LForm = Elrevia.Vcl.Units.Forms.GetParentForm(this, true);
			if (LForm != default(TCustomForm))
				LForm.FocusControl(this);
			else if (ParentWindow != System.IntPtr.Zero)
				Elrevia.Vcl.Units.Windows.SetFocus(Handle);
			else
				Elrevia.Vcl.Units.Forms.ValidParentForm(this, true);
		}

		public override void Update()
		{
			if (HandleAllocated())
				Elrevia.Vcl.Units.Windows.UpdateWindow(WindowHandle);
		}

		/// <summary>
		/// If any ancestor is not showing, this control is hidden when showing and the walk stops.
		/// UpdateShowing runs only when the top control is a form or has a native parent window.
		/// </summary>
		public void UpdateControlState()
		{
			TWinControl LCtl = this;
			while (LCtl.Parent != default(TWinControl))
			{
				LCtl = LCtl.Parent;
				if (! (LCtl.Showing))
				{
					if (FShowing && ! (FPerformingShowingChanged))
					{
						FPerformingShowingChanged = true;
						try
						{
							FShowing = false;
							Perform(45081u, System.IntPtr.Zero, System.IntPtr.Zero);
						}
						finally
						{
							FPerformingShowingChanged = false;
						}
					}
					return;
				}
			}
			if ((TComponentHelper.get_ComponentState(this) & TComponentState.csDestroying) == 0)
			{
				if (LCtl is TCustomForm || LCtl.FParentWindow != System.IntPtr.Zero)
					UpdateShowing();
			}
		}

		#region Properties

		[System.ComponentModel.Browsable(false)]
		public bool AlignDisabled
		{
			get
			{
				bool Result = GetAlignDisabled();
				return Result;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool MouseInClient
		{
			get
			{
				bool Result = FMouseInClient;
				return Result;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public int VisibleDockClientCount
		{
			get
			{
				int Result = GetVisibleDockClientCount();
				return Result;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public TBrush Brush
		{
			get
			{
				TBrush Result = FBrush;
				return Result;
			}
		}

		public TControl get_Controls(int Index)
		{
			TControl Result = GetControl(Index);
			return Result;
		}

		[System.ComponentModel.Browsable(false)]
		public int ControlCount
		{
			get
			{
				int Result = GetControlCount();
				return Result;
			}
		}

		[THandle]
		[System.ComponentModel.Browsable(false)]
		public System.IntPtr Handle
		{
			[return: THandle]
			get
			{
				System.IntPtr Result = GetHandle();
				return Result;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public TPadding Padding
		{
			get
			{
				TPadding Result = FPadding;
				return Result;
			}
			[param: System.Runtime.InteropServices.In]
			set
			{
				SetPadding(value);
			}
		}

		[System.ComponentModel.Browsable(false)]
		[THandle]
		public System.IntPtr ParentWindow
		{
			[return: THandle]
			get
			{
				System.IntPtr Result = FParentWindow;
				return Result;
			}
			[param: THandle]
			set
			{
				SetParentWindow(value);
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool Showing
		{
			get
			{
				bool Result = FShowing;
				return Result;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public TTabOrder TabOrder
		{
			get
			{
				TTabOrder Result = GetTabOrder();
				return Result;
			}
			set
			{
				SetTabOrder(value);
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool TabStop
		{
			get
			{
				bool Result = FTabStop;
				return Result;
			}
			set
			{
				SetTabStop(value);
			}
		}

		[System.ComponentModel.Browsable(false)]
		public bool UseDockManager
		{
			get
			{
				bool Result = FUseDockManager;
				return Result;
			}
			set
			{
				SetUseDockManager(value);
			}
		}
		#endregion Properties

		/// <summary>
		/// Runs the Controls unit's static setup before anything in this class is used.
		/// </summary>
		static TWinControl()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Elrevia.Vcl.Units.Controls).TypeHandle);
		}

		/// <summary>
		/// Same size rule that UpdateControlOriginalParentSize uses when not reading: client size,
		/// or Width and Height without a window, less padding.
		/// </summary>
		private static TPoint GetParentClientSize(TWinControl Control)
		{
			TPoint Result;
			if (Control.HandleAllocated())
				Result = Control.ClientRect.BottomRight;
			else
				Result = Elrevia.Vcl.Units.Types.Point(Control.Width, Control.Height);
			Result.X = Result.X - ((int) (uint) Control.Padding.Left + (int) (uint) Control.Padding.Right);
			Result.Y = Result.Y - ((int) (uint) Control.Padding.Top + (int) (uint) Control.Padding.Bottom);
			return Result;
		}

		/// <summary>
		/// Decides whether C1 goes before C2 among controls of the same alignment. Top and left
		/// sort by leading edge, with ties keeping list order; bottom and right put the control
		/// with the farther trailing edge first, so it is placed against that edge.
		/// </summary>
		private static bool InsertBefore([System.Runtime.InteropServices.In] TWinControl Self, TControl C1, TControl C2, TAlign AAlign)
		{
			bool Result = false;
			switch(AAlign)
			{
			case TAlign.alTop:
				Result = C1.Margins.ControlTop < C2.Margins.ControlTop;
				break;
			case TAlign.alBottom:
				Result = C1.Margins.ControlTop + C1.Margins.ControlHeight >= C2.Margins.ControlTop + C2.Margins.ControlHeight;
				break;
			case TAlign.alLeft:
				Result = C1.Margins.ControlLeft < C2.Margins.ControlLeft;
				break;
			case TAlign.alRight:
				Result = C1.Margins.ControlLeft + C1.Margins.ControlWidth >= C2.Margins.ControlLeft + C2.Margins.ControlWidth;
				break;
			case TAlign.alCustom:
				Result = Self.CustomAlignInsertBefore(C1, C2);
				break;
			case TAlign.alNone:
				break;
			}
			return Result;
		}

		private static void DoPosition([System.Runtime.InteropServices.In] ref TRect Rect, [System.Runtime.InteropServices.In] TWinControl Self, TControl Control, TAlign AAlign, TAlignInfo AlignInfo)
		{
			Self.ArrangeControl(Control, GetParentClientSize(Control.Parent), AAlign, AlignInfo, ref Rect, false);
		}

		private static bool AnchorsMatchAlign(TAlign Align, TAnchors Anchors)
		{
			bool Result;
			switch(Align)
			{
			case TAlign.alLeft:
				Result = (Anchors & TAnchors.akLeft) != 0;
				break;
			case TAlign.alTop:
				Result = (Anchors & TAnchors.akTop) != 0;
				break;
			case TAlign.alRight:
				Result = (Anchors & TAnchors.akRight) != 0;
				break;
			case TAlign.alBottom:
				Result = (Anchors & TAnchors.akBottom) != 0;
				break;
			case TAlign.alClient:
				Result = Anchors == (TAnchors.akLeft | TAnchors.akTop | TAnchors.akRight | TAnchors.akBottom);
				break;
			default:
				Result = false;
				break;
			}
			return Result;
		}

		/// <summary>
		/// Builds the list for one alignment: the control that triggered alignment goes first, and
		/// the others are added by insertion sort using InsertBefore. Forms at design time are left
		/// out, and alNone includes hidden children. Each is then positioned in order with its
		/// index in AlignInfo.
		/// </summary>
		private static void DoAlign([System.Runtime.InteropServices.In] ref TRect Rect, [System.Runtime.InteropServices.In] TWinControl Self, [System.Runtime.InteropServices.In] ref AlignState State, TAlign AAlign)
		{
			int I;
			int J;
			int LLast;
			State.AlignList.Clear();
			if (State.AControl != default(TControl))
			{
				if (AAlign == TAlign.alNone || State.AControl.Visible || ((TComponentHelper.get_ComponentState(State.AControl) & TComponentState.csDesigning) != 0) && ((State.AControl.ControlStyle & TControlStyle.csNoDesignVisible) == 0))
				{
					if (State.AControl.Align == AAlign)
						State.AlignList.Add(State.AControl);
				}
			}
			TControl LControl;
			for(I = 0, LLast = Self.ControlCount - 1; I <= LLast; ++I)
			{
				LControl = Self.get_Controls(I);
				if (LControl.Align == AAlign)
				{
					if ((AAlign == TAlign.alNone) || LControl.Visible || ((LControl.ControlStyle & (TControlStyle.csAcceptsControls | TControlStyle.csNoDesignVisible)) == (TControlStyle.csAcceptsControls | TControlStyle.csNoDesignVisible)) || (((TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) != 0) && ((LControl.ControlStyle & TControlStyle.csNoDesignVisible) == 0)))
					{
						if (!(LControl is TCustomForm) || ((TComponentHelper.get_ComponentState(LControl) & TComponentState.csDesigning) == 0))
						{
							if (!(object.Equals(LControl, State.AControl)))
							{
								J = 0;
								while (J < State.AlignList.Count && !(InsertBefore(Self, LControl, State.AlignList[J] as TControl, AAlign)))
									J++;
								State.AlignList.Insert(J, LControl);
							}
						}
					}
				}
			}
			TAlignInfo LAlignInfo = default(TAlignInfo);
			for(I = 0, LLast = State.AlignList.Count - 1; I <= LLast; ++I)
			{
				LAlignInfo.AlignList = State.AlignList;
				LAlignInfo.ControlIndex = I;
				LAlignInfo.Align = AAlign;
				DoPosition(ref Rect, Self, State.AlignList[I] as TControl, AAlign, LAlignInfo);
			}
		}

		/// <summary>
		/// True when any child is aligned or anchored other than left and top.
		/// </summary>
		private static bool AlignWork([System.Runtime.InteropServices.In] TWinControl Self)
		{
			int I;
			for(I = Self.ControlCount - 1; I >= 0; --I)
			{
				if (Self.get_Controls(I).Align != TAlign.alNone || Self.get_Controls(I).Anchors != (TAnchors.akLeft | TAnchors.akTop))
					return true;
			}
			return false;
		}

		private static bool PointsEqual([System.Runtime.InteropServices.In] TPoint P1, [System.Runtime.InteropServices.In] TPoint P2)
		{
			bool Result = P1.X == P2.X && P1.Y == P2.Y;
			return Result;
		}

		/// <summary>
		/// Writes only when there is no ancestor or its design size differs, and some alNone child
		/// has anchors other than left and top.
		/// </summary>
		private static bool DoWriteDesignSize([System.Runtime.InteropServices.In] TWinControl Self, [System.Runtime.InteropServices.In] ref DefinePropertiesState State)
		{
			int I;
			int LLast;
			TControl AControl;
			if (State.Filer.Ancestor == null || ! (PointsEqual(Self.FDesignSize, (State.Filer.Ancestor as TWinControl).FDesignSize)))
			{
				if (Self.FControls != default(TList))
				{
					for(I = 0, LLast = Self.FControls.Count - 1; I <= LLast; ++I)
					{
						AControl = Self.FControls[I] as TControl;
						if (AControl.Align == TAlign.alNone && AControl.Anchors != (TAnchors.akLeft | TAnchors.akTop))
							return true;
					}
				}
				if (Self.FWinControls != default(TList))
				{
					for(I = 0, LLast = Self.FWinControls.Count - 1; I <= LLast; ++I)
					{
						AControl = Self.FWinControls[I] as TControl;
						if (AControl.Align == TAlign.alNone && AControl.Anchors != (TAnchors.akLeft | TAnchors.akTop))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A hit needs the point inside the child's client rectangle. At design time, a child that
		/// is visible or lacks csNoDesignVisible is hit. Otherwise the child must be visible,
		/// enabled or allowed while disabled, and must answer 45066 with nonzero for the point,
		/// which is stored in child coordinates in State.P.
		/// </summary>
		private static bool GetControlAtPos([System.Runtime.InteropServices.In] ref HitTestState State, TControl AControl)
		{
			State.P = Elrevia.Vcl.Units.Types.Point(State.Pos.X - AControl.Left, State.Pos.Y - AControl.Top);
			bool LDesigning = (TComponentHelper.get_ComponentState(AControl) & TComponentState.csDesigning) != 0;
			bool Result = ! (! Elrevia.Vcl.Units.Types.PtInRect(AControl.ClientRect, State.P) || (! LDesigning || ! AControl.Visible && (AControl.ControlStyle & TControlStyle.csNoDesignVisible) != 0) && (! AControl.Visible || (! AControl.Enabled && ! State.AllowDisabled || AControl.Perform(45066u, System.IntPtr.Zero, Elrevia.Vcl.Units.WinUtils.PointToLParam(State.P)) == System.IntPtr.Zero)));
			if (Result)
				State.LControl = AControl;
			return Result;
		}

		/// <summary>
		/// Draws only a 2-pixel ring by excluding the inner area, then shrinks DrawRect by 2 so the
		/// caller clips inside the border.
		/// </summary>
		private static void DrawThemeBorder([THandle] System.IntPtr DC, ref TRect DrawRect)
		{
			int LSaveIndex = Elrevia.Vcl.Units.Windows.SaveDC(DC);
			try
			{
				Elrevia.Vcl.Units.Windows.ExcludeClipRect(DC, DrawRect.Left + 2, DrawRect.Top + 2, DrawRect.Right - 2, DrawRect.Bottom - 2);
				TThemedElementDetails LDetails = Elrevia.Vcl.Units.Themes.ThemeServices().GetElementDetails(TThemedEdit.teEditTextNormal);
				Elrevia.Vcl.Units.Themes.ThemeServices().DrawElement(DC, LDetails, DrawRect);
			}
			finally
			{
				Elrevia.Vcl.Units.Windows.RestoreDC(DC, LSaveIndex);
			}
			Elrevia.Vcl.Units.Windows.InflateRect(ref DrawRect, -2, -2);
		}

		/// <summary>
		/// Depth-first search of visible, enabled children for one that handles the menu command;
		/// only a showing container is searched.
		/// </summary>
		private static bool ProcessMenuCommand([System.Runtime.InteropServices.In] ref TWMSysCommand Message, TWinControl Container)
		{
			TControl LControl;
			int I;
			int LLast;
			bool Result = false;
			if (Container.Showing)
			{
				for(I = 0, LLast = Container.ControlCount - 1; I <= LLast; ++I)
				{
					LControl = Container.get_Controls(I);
					if (LControl.Visible && LControl.Enabled)
					{
						if ((LControl.ControlStyle & TControlStyle.csMenuEvents) != 0 && LControl.Perform(274u, Message.OriginalMessage.WParam, Message.OriginalMessage.LParam) != System.IntPtr.Zero || (LControl is TWinControl) && ProcessMenuCommand(ref Message, LControl as TWinControl))
						{
							Result = true;
							break;
						}
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads the child's constraints, with zero meaning none. With csAlignWithMargins a minimum
		/// grows by the margins, and a maximum shrinks only if it is at least their sum. Example:
		/// margins of 3 and 3 turn MinWidth 100 into 106 and MaxWidth 200 into 194. The child's
		/// ConstrainedResize can then adjust them.
		/// </summary>
		private static void GetControlConstraints(TControl Control, ref int MinWidth, ref int MinHeight, ref int MaxWidth, ref int MaxHeight)
		{
			if ((uint) Control.Constraints.MinWidth > 0u)
				MinWidth = (int) (uint) Control.Constraints.MinWidth;
			else
				MinWidth = 0;
			if ((uint) Control.Constraints.MinHeight > 0u)
				MinHeight = (int) (uint) Control.Constraints.MinHeight;
			else
				MinHeight = 0;
			if ((uint) Control.Constraints.MaxWidth > 0u)
				MaxWidth = (int) (uint) Control.Constraints.MaxWidth;
			else
				MaxWidth = 0;
			if ((uint) Control.Constraints.MaxHeight > 0u)
				MaxHeight = (int) (uint) Control.Constraints.MaxHeight;
			else
				MaxHeight = 0;
			if ((Control.ControlStyle & TControlStyle.csAlignWithMargins) != 0)
			{
				int LSpaces = (int) (uint) Control.Margins.Left + (int) (uint) Control.Margins.Right;
				if (MinWidth > 0)
					MinWidth += LSpaces;
				if (MaxWidth >= LSpaces)
					MaxWidth -= LSpaces;
				LSpaces = (int) (uint) Control.Margins.Top + (int) (uint) Control.Margins.Bottom;
				if (MinHeight > 0)
					MinHeight += LSpaces;
				if (MaxHeight >= LSpaces)
					MaxHeight -= LSpaces;
			}
			Control.ConstrainedResize(ref MinWidth, ref MinHeight, ref MaxWidth, ref MaxHeight);
		}

		#region Nested Types

		/// <summary>
		/// Class reference for TWinControl: CreateInstance constructs a control, and the static
		/// constructor makes Instance.
		/// </summary>
		[System.CLSCompliant(false)]
		[System.Runtime.InteropServices.ComVisible(false)]
		public class MetaClass : TControl.MetaClass
		{
			public static TWinControl.MetaClass Instance;

			public MetaClass() : base()
			{
				FInstanceTypeHandle = typeof(TWinControl).TypeHandle;
				FClassParent = TControl.MetaClass.Instance;
			}

			static MetaClass()
			{
				Instance = new TWinControl.MetaClass();
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TWinControl).TypeHandle);
			}

			public override object CreateInstance(System.ComponentModel.Component AOwner)
			{
				object Result = new TWinControl(AOwner);
				return Result;
			}
		}
		#endregion Nested Types
	}
}
