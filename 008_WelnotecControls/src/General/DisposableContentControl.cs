/*
 * A ContentControl that also disposes its content when disposed, so a nested disposable page is
 * released with its container.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Welnotec.Controls.General
{
    public class DisposableContentControl : ContentControl, IDisposable
    {
        ~DisposableContentControl()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only explicit Dispose releases content; the finalizer passes false, which does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.Content != null)
                {
                    if (this.Content is IDisposable)
                        (this.Content as IDisposable).Dispose();
                }
                this.Content = null;

            }
        }
    }
}
