/*
 * Dialog button flags, one bit each so that sets combine: YesNoCancel is 2|4|8 = 14.
 */
using System;

namespace NorbeTix.UI.Dialogs
{
   /// <summary>
    /// Represends possible button for <see cref="MessageDialog">MessageDialog</see>
    /// </summary>
    [Flags]
    public enum MessageDialogButton
    {
      OK      = 1,
      Yes     = 2,
      No      = 4,
      Cancel  = 8,
      Retry   = 16,
      Abort   = 32,
      Close   = 64,
      YesNo   = Yes | No,
      OKCancel = OK | Cancel,
      /// <summary>
      /// Same value as OKCancel (1|8 = 9), offered under other casings.
      /// </summary>
      OKCANCEL = OKCancel,
      OkCancel = OKCancel,
      YesNoCancel = Yes | No | Cancel
    }
}
