using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Elrevia.Delphi;
using Elrevia.Vcl.Units;

namespace Elrevia.Vcl
{
	/// <summary>A list of images, kept as icons, each taken out again by its index.</summary>
	[TUnitName("Elrevia.Vcl.ImgList")]
	public class TImageList : Component, IDisposable
	{
		internal List<TIcon> FImages;
		protected internal bool Disposed_;

		static TImageList()
		{
			RuntimeHelpers.RunClassConstructor(typeof(ImgList).TypeHandle);
		}

		public TImageList(Component AOwner)
		{
			TComponentHelper.Create(this, AOwner);
			FImages = new List<TIcon>();
		}

		public virtual void Dispose()
		{
			if (!Disposed_)
			{
				TComponentHelper.Destroying(this);
				Clear();
				base.Dispose();
				Disposed_ = true;
			}
		}

		/// <summary>Adds a copy of the icon at the end; its index.</summary>
		public int AddIcon(TIcon Image)
		{
			TIcon Copy = new TIcon();
			Copy.Assign(Image);
			FImages.Add(Copy);
			int Result = FImages.Count - 1;
			return Result;
		}

		/// <summary>Puts the image at Index into Image; an index outside the list leaves Image empty.</summary>
		public void GetIcon(int Index, TIcon Image)
		{
			if (Index >= 0 && Index < FImages.Count)
			{
				Image.Assign(FImages[Index]);
			}
			else
			{
				Image.Handle = IntPtr.Zero;
			}
		}

		public void Clear()
		{
			foreach (TIcon Image in FImages)
			{
				Image.Free();
			}
			FImages.Clear();
		}

		public int Count
		{
			get
			{
				int Result = FImages.Count;
				return Result;
			}
		}

		public string Name
		{
			get
			{
				string Result = TComponentHelper.GetName(this);
				return Result;
			}
			set
			{
				TComponentHelper.SetName(this, value);
			}
		}

		public void Free()
		{
			TObjectHelper.Free(this);
		}
	}
}
