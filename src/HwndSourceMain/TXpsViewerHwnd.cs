namespace HwndSourceMain
{
    using System;
    using System.IO;
    using Elrevia.Vcl;
    using Elrevia.Delphi;
    using System.Windows.Interop;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Xps.Packaging;
    using System.Windows;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Implements IXpsViewer to view XPS documents.
    /// </summary>
    [TUnitName("HwndSourceMain")]
    [ClassInterface(ClassInterfaceType.None)]
    public class TXpsViewerHwnd : IXpsViewer
    {
        internal HwndSource FSource;
        internal DocumentPageView FPageView;
        internal XpsDocument FXpsDoc;
        internal string FFileName;
        internal int FPageCount;
        internal nint FHandle;

        /// <summary>
        /// Opens the specified XPS document.
        /// </summary>
        /// <param name="AFileName">The name of the XPS document.</param>
        public void LoadDocument(string AFileName)
        {
            FFileName = AFileName;
            if (FXpsDoc != null)
            {
                FXpsDoc.Close();
            }
            FXpsDoc = new XpsDocument(AFileName, FileAccess.Read);
            FixedDocumentSequence seq = FXpsDoc.GetFixedDocumentSequence();
            // The count is taken once at load time. PageCount returns this stored value, which is
            // 0 after CloseDocument.
            FPageCount = seq.DocumentPaginator.PageCount;
        }

        /// <summary>
        /// Places the window in the window screen coordinates.
        /// </summary>
        /// <param name="Parent">The handle of the window's parent window or desktop window.</param>
        /// <param name="x">The new position of the left side of the window.</param>
        /// <param name="y">The new position of the top of the window.</param>
        /// <param name="width">The new width of the window.</param>
        /// <param name="height">The new height of the window.</param>
        public void SetParent([THandle] nint Parent, int x, int y, int width, int height)
        {
            // Each call replaces the hosted window and creates a new page view. The current page
            // number and visibility go back to their defaults.
            if (FSource != null)
            {
                FSource.Dispose();
            }

            FSource = new HwndSource(0, unchecked(0x50000000), 0, x, y, width, height, "XPS Viewer", Parent);

            FPageView = new DocumentPageView();
            FPageView.StretchDirection = StretchDirection.Both;
            FSource.RootVisual = FPageView;

            // Only a document loaded before this call is attached. LoadDocument never touches the
            // view.
            if (FXpsDoc != null)
            {
                FPageView.DocumentPaginator = FXpsDoc.GetFixedDocumentSequence().DocumentPaginator;
            }

            FHandle = FSource.Handle;
        }

        /// <summary>
        /// Determines the number of pages within the loaded document.
        /// </summary>
        /// <returns>Number of pages.</returns>
        public int PageCount()
        {
            int Result;
            Result = FPageCount;
            return Result;
        }

        /// <summary>
        /// Closes the XPS document.
        /// </summary>
        public void CloseDocument()
        {
            // This also disposes the hosted window. SetParent has to be called again before
            // another document can be shown.
            if (FXpsDoc != null)
            {
                FXpsDoc.Close();
            }
            FXpsDoc = null;
            FFileName = null;
            FPageCount = 0;
            if (FSource != null)
            {
                FSource.Dispose();
            }
            FSource = null;
        }

        /// <summary>
        /// Saves the specified page as an image file.
        /// </summary>
        /// <param name="PageNr">Index of the page to save.</param>
        /// <param name="FileName">The name of the image file. Valid extensions are .PNG, .BMP, .JPG.</param>
        /// <param name="Width">Width of the image in pixels, or -1 for the page size.</param>
        /// <param name="Height">Height of the image in pixels, or -1 for the page size.</param>
        public void RenderPageToFile(int PageNr, string FileName, [DefaultParameterValue(-1)] int Width, [DefaultParameterValue(-1)] int Height)
        {
            // GetPage takes a zero-based page index. A document must already be loaded.
            DocumentPage page = FXpsDoc.GetFixedDocumentSequence().DocumentPaginator.GetPage(PageNr);
            double dpi;

            // When both values are -1, the image gets one pixel per page unit at 96 dpi.
            if (Width == -1 && Height == -1)
            {
				Width = (int) Math.Round(page.Size.Width);
				Height = (int) Math.Round(page.Size.Height);
				dpi = 96;
			}
            else if (Width != -1 && Height != -1)
            {
				// The size is shrunk on one side to keep the page's aspect ratio, so the image
				// always fits inside the requested box. For a 1056 x 816 page asked for at 800 x
				// 800, the page ratio is 1.294 and the requested ratio is 1, so Height becomes
				// round(800 / 1.294) = 618.
				double RequestedRatio = (double) Width / Height;
				double PageRatio = page.Size.Width / page.Size.Height;
				
				if (PageRatio > RequestedRatio)
				{
					Height = (int) Math.Round(Width / PageRatio);
				}
                else
                {
					Width = (int) Math.Round(Height * PageRatio);
				}
				
				// Page sizes are in 1/96-inch units, so this dpi scales the page visual to fill
				// the pixels. In the example above, 96 * 618 / 816 gives about 72.7.
				dpi = 96.0 * Height / page.Size.Height;
			}
            else
            {
				// When only one of the two values is -1, the other is ignored and the full page
				// size is used.
				Width = (int) Math.Round(page.Size.Width);
				Height = (int) Math.Round(page.Size.Height);
				dpi = 96;
			}
			
			System.Windows.Media.Imaging.RenderTargetBitmap bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(Width, Height, dpi, dpi, System.Windows.Media.PixelFormats.Pbgra32);
			System.Windows.Media.Visual visual = page.Visual;
			bitmap.Render(visual);
			string ext = System.IO.Path.GetExtension(FileName);
			
			System.Windows.Media.Imaging.BitmapEncoder encoder = null;

            // CompareText ignores case, so ".PNG" and ".png" both match. Only these three
            // extensions are recognised.
            if (Elrevia.Vcl.Units.SysUtils.CompareText(ext, ".png") == 0)
            {
				encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
			}
            else if (Elrevia.Vcl.Units.SysUtils.CompareText(ext, ".bmp") == 0)
            {
				encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
			}
            else if (Elrevia.Vcl.Units.SysUtils.CompareText(ext, ".jpg") == 0)
            {
				encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
			} else {
				// For any other extension the page has already been rendered, but no file is
				// written and no error is raised.
				return;
			}
			
			encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
			// FileMode.Create overwrites an existing file of the same name.
			System.IO.FileStream stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
			try
			{
				encoder.Save(stream);
			}
			finally
			{
				stream.Close();
			}
		}

        /// <summary>
        /// Sets currently displayed page.
        /// </summary>
        /// <param name="Value">The new page number.</param>
        public void SetPage(int Value)
        {
            // SetParent must have been called first, because FPageView is only created there.
            FPageView.PageNumber = Value;
        }

        /// <summary>
        /// Gets currently displayed page.
        /// </summary>
        /// <returns>The current page number.</returns>
        public int GetPage()
        {
            int Result;
            Result = FPageView.PageNumber;
            return Result;
        }

        /// <summary>
        /// Makes the window visible or hides the window.
        /// </summary>
        /// <param name="Value">Specifies whether the window is to be shown or not.</param>
        public void SetVisible(bool Value)
        {
            if (Value)
            {
                FPageView.Visibility = Visibility.Visible;
            } else {
                // Hidden keeps the view's layout space, unlike Collapsed. GetVisible then reports
                // false.
                FPageView.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Gets the visibility.
        /// </summary>
        /// <returns>Whether the viewer window is visible.</returns>
        public bool GetVisible()
        {
            bool Result;
            Result = FPageView.Visibility == Visibility.Visible;
            return Result;
        }

        public void Free()
        {
            TObjectHelper.Free(this);
        }

        [return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
        public Elrevia.Delphi.TMetaClass ClassType()
        {
            return TObjectHelper.ClassType(this);
        }

        [TMethodAttribute(4u)]
        public static string ClassName(TXpsViewerHwnd.MetaClass Self)
        {
            return TObjectHelper.ClassName(Self);
        }

        [TMethodAttribute(4u)]
        public static bool ClassNameIs(TXpsViewerHwnd.MetaClass Self, [In] string Name)
        {
            return TObjectHelper.ClassNameIs(Self, Name);
        }

        [TMethodAttribute(4u)]
        [return: TAliasType(typeof(Elrevia.Delphi.TMetaClass))]
        public static Elrevia.Delphi.TMetaClass ClassParent(TXpsViewerHwnd.MetaClass Self)
        {
            return TObjectHelper.ClassParent(Self);
        }

        [TMethodAttribute(4u)]
        public static System.Type ClassInfo(TXpsViewerHwnd.MetaClass Self)
        {
            return TObjectHelper.ClassInfo(Self);
        }

        [TMethodAttribute(4u)]
        public static bool InheritsFrom(TXpsViewerHwnd.MetaClass Self, Elrevia.Delphi.TMetaClass AClass)
        {
            return TObjectHelper.InheritsFrom(Self, AClass);
        }

        [TMethodAttribute(4u)]
        public static System.Reflection.MemberInfo MethodAddress(TXpsViewerHwnd.MetaClass Self, [In] string AName)
        {
            return TObjectHelper.MethodAddress(Self, AName);
        }

        [TMethodAttribute(4u)]
        public static string MethodName(TXpsViewerHwnd.MetaClass Self, System.Reflection.MemberInfo ACode)
        {
            return TObjectHelper.MethodName(Self, ACode);
        }

        public object FieldAddress([In] string AName)
        {
            return TObjectHelper.FieldAddress(this, AName);
        }

        public void Dispatch(ref System.Object Message)
        {
            TObjectHelper.Dispatch(this, ref Message);
        }

        [ComVisible(false)]
        [CLSCompliant(false)]
        public class MetaClass : Elrevia.Delphi.TMetaClass
        {
            public MetaClass()
            {
                FInstanceTypeHandle = typeof(TXpsViewerHwnd).TypeHandle;
            }

            public static TXpsViewerHwnd.MetaClass Instance = new MetaClass();

            public virtual object CreateInstance()
            {
                object Result;
                Result = new TXpsViewerHwnd();
                return Result;
            }

            /// <summary>
            /// Makes sure TXpsViewerHwnd's static constructor has run before this class reference
            /// is used.
            /// </summary>
            static MetaClass()
            {
                global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TXpsViewerHwnd).TypeHandle);
            }
        }

        static TXpsViewerHwnd()
        {
            // Runs the unit's class constructor before this class is first used, so the unit is
            // always initialised first.
            global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::HwndSourceMain.Units.HwndSourceMain).TypeHandle);
        }

        public TXpsViewerHwnd()
        {
        }
    }
}
