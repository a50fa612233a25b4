namespace NorbeTix.UI.Dialogs
{
   /// <summary>
   /// Represends possible image for <see cref="MessageDialog">MessageDialog</see> Image property
   /// </summary>
   public enum MessageDialogIcon
   {
		 /// <summary>
		 /// The icon shown in a message dialog. None shows no image.
		 /// </summary>
		 None,
      Information,
      Question,
      Warning,
      Error,
      // Other names callers give the same icons.
      Info = Information,
      GenericInformation = Information,
      Exclamation = Warning,
      Attention = Warning
   }
}
