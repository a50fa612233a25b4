/*
 * Form preview surface that, when read from storage, also captures the designer width and height
 * as a window size. Once reading completes it announces both the size and the title, so a
 * FormPreviewWindow can size itself.
 */
using System;
using System.Collections.Generic;
using DecisionsFramework.Design.ConfigurationStorage;
using Welnotec.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Welnotec.Designers.Forms
{
    public class FormPreviewSurface : PreviewSurface
    {
        public FormPreviewSurface(IDictionary<string, string> parameters)
            : base("form", parameters)
        {

        }

        public FormPreviewSurface(byte[] data, string registrationId)
            : base("form", data, registrationId) { }

        public override string WindowId
        {
            get { return null; }
        }
        Size windowSize;

        public Size WindowSize
        {
            get { return windowSize; }
            private set { windowSize = value; }
        }


        public override void Read(ReadStream stream)
        {
            // DO NOT GET THE SIZES VIA DESIGNER INFO DIRECTLY! THIS IS WRONG!
            double width = stream.GetValue<double>("designerWidth", Double.NaN);
            // Missing values default to NaN, which FormPreviewWindow keeps as an unset, automatic
            // dimension.
            double height = stream.GetValue<double>("designerHeight", Double.NaN);

            base.Read(stream);

            this.WindowSize = new Size(width, height);
        }

        public override void ReadComplete()
        {
            base.ReadComplete();
            // Raised after base.ReadComplete, so listeners see the fully read title and size.
            OnPropertyChanged("WindowTitle");
            OnPropertyChanged("WindowSize");
        }
    }
}
