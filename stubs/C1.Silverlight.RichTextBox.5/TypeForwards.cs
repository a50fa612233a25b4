// Stands in for ComponentOne's C1.Silverlight.RichTextBox.5 assembly: forwards its classes to the
// C1.Silverlight.RichTextBox stand-in, which holds them once.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(C1.Silverlight.RichTextBox.C1RichTextBox))]
