namespace HwndSourceMain
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface the native host drives the viewer through; GetXPSViewerHwnd hands out a
    /// viewer only for this interface's IID.
    /// </summary>
    [ComVisible(true)]
    [Guid("495fc220-1535-4e76-a5e1-8a9837de9ab3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IXpsViewer
    {
        void LoadDocument(string AFileName);
        void SetParent(nint Parent, int x, int y, int width, int height);
        int PageCount();
        void CloseDocument();
        void RenderPageToFile(int PageNr, string FileName, int Width = -1, int Height = -1);
        void SetPage(int Value);
        int GetPage();
        void SetVisible(bool Value);
        bool GetVisible();
    }
}
