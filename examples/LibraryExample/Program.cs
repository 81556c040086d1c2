using System;
using Elrevia.Vcl;

namespace LibraryExample
{
    /// <summary>
    /// Uses the library as a program does, on the Windows API stand-in: a form with a grid panel
    /// holding two controls, and a task dialog with two custom buttons.
    /// </summary>
    public static class Program
    {
        private static string Show(TRect R)
        {
            return "(" + R.Left + ", " + R.Top + ")-(" + R.Right + ", " + R.Bottom + ")";
        }

        public static int Main()
        {
            TForm form = new TForm(null);
            form.Caption = "Library example";
            form.SetBounds(100, 100, 400, 300);
            TCustomGridPanel grid = new TCustomGridPanel(form);
            grid.Parent = form;
            grid.Align = TAlign.alClient;
            // Each control keeps its size and, with no anchors, sits in the middle of its cell.
            TWinControl left = new TWinControl(form);
            left.SetBounds(0, 0, 120, 40);
            left.Parent = grid;
            TWinControl right = new TWinControl(form);
            right.SetBounds(0, 0, 80, 60);
            right.Parent = grid;
            form.Show();
            Console.WriteLine("form client: " + form.ClientWidth + " x " + form.ClientHeight);
            Console.WriteLine("first control: " + Show(left.BoundsRect));
            Console.WriteLine("second control: " + Show(right.BoundsRect));

            TCustomTaskDialog dialog = new TCustomTaskDialog(form);
            dialog.Caption = "Library example";
            dialog.Text = "Keep the changes?";
            TTaskDialogBaseButtonItem keep = dialog.Buttons.Add();
            keep.Caption = "Keep";
            TTaskDialogBaseButtonItem discard = dialog.Buttons.Add();
            discard.Caption = "Discard";
            discard.Default = true;
            // Nobody sits at this machine: the dialog presses its default button.
            dialog.Execute();
            Console.WriteLine("task dialog ModalResult: " + (int) dialog.ModalResult + " (" + discard.Caption + ")");

            form.Close();
            Console.WriteLine("form visible after Close: " + form.Visible);
            form.Free();
            return 0;
        }
    }
}
