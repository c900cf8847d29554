/*
 * Base dialog form that finds where the taskbar sits on the screen holding a window by comparing
 * that screen's full bounds with its working area, and moves points back by the taskbar's
 * thickness when it is on the top or left edge. The static methods take any window handle, and the
 * instance overloads pass this form's handle. GetDialogOutput returns an empty table unless a
 * derived dialog overrides it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace VaultClientPresentationLib
{
  public class FormDialogBase : Form
  {
    public enum TaskbarLocation
    {
      NotOnThisScreen = 0,
      Top = 1,
      Left = 2,
      Bottom = 3,
      Right = 4
    }

    public FormDialogBase()
    {
    }


    public virtual System.Collections.Hashtable GetDialogOutput()
    {
      return new System.Collections.Hashtable();
    }

    public static void GetTaskbarInformation(IntPtr hWnd, out TaskbarLocation tbl, out Point ptDimensions)
    {
      tbl = TaskbarLocation.NotOnThisScreen;
      ptDimensions = new Point(0, 0);
      // Any exception inside leaves the defaults set above: NotOnThisScreen and (0, 0).
      try
      {
        // Determines if the top or bottom of the work area is offset
        Screen s = Screen.FromHandle(hWnd);
        int nXOffset, nYOffset;
        int nHeight, nWidth;

        // A nonzero offset means the working area starts past the screen edge. For example, on a
        // 1920x1080 screen with a 40-pixel taskbar on top, WorkingArea.Y is 40, so both nYOffset
        // and nHeight are 40, which gives Top and a Y dimension of 40.
        nXOffset = s.WorkingArea.X - s.Bounds.X;
        nYOffset = s.WorkingArea.Y - s.Bounds.Y;

        nHeight = s.Bounds.Height - s.WorkingArea.Height;
        nWidth = s.Bounds.Width - s.WorkingArea.Width;

        if (nHeight != 0)
        {// on top or bottom
          tbl = (nYOffset != 0) ? TaskbarLocation.Top : TaskbarLocation.Bottom;
          ptDimensions.Y = nHeight;
        }
        else if (nWidth != 0)
        {// on left or right
          tbl = (nXOffset != 0) ? TaskbarLocation.Left : TaskbarLocation.Right;
          ptDimensions.X = nWidth;
        }
      }
      catch { }
    }//GetTaskbarInformation

    public void GetTaskbarInformation(out TaskbarLocation tbl, out Point ptDimensions)
    {
      tbl = TaskbarLocation.NotOnThisScreen;
      ptDimensions = new Point(0, 0);

      // Stays at the defaults until the form is created, and again once it is disposed.
      if (this.Created && !this.IsDisposed)
      {
        GetTaskbarInformation(this.Handle, out tbl, out ptDimensions);
      }
    }//GetTaskbarInformation

    public static Point AdjustPointForTaskbar(IntPtr hWnd, Point ptPos)
    {
      Point ptRet = ptPos;

      TaskbarLocation tbl = TaskbarLocation.NotOnThisScreen;
      Point ptDimensions;
      GetTaskbarInformation(hWnd, out tbl, out ptDimensions);

      // Only a top or left taskbar moves the point, and the result is clamped at zero. For
      // example, with Top, a height of 40 and Y = 30, the point moves to -10 and is clamped to 0.
      if (tbl == TaskbarLocation.Top)
      {
        ptRet.Y -= ptDimensions.Y;
        if (ptRet.Y < 0) ptRet.Y = 0;
      }
      else if (tbl == TaskbarLocation.Left)
      {
        ptRet.X -= ptDimensions.X;
        if (ptRet.X < 0) ptRet.X = 0;
      }

      return ptRet;
    }

    public Point AdjustPointForTaskbar(Point ptPos)
    {
      // Uses this form's handle with no Created or IsDisposed check, unlike the instance
      // GetTaskbarInformation.
      return AdjustPointForTaskbar(this.Handle, ptPos);
    }

  }//FormDialogBase
}
