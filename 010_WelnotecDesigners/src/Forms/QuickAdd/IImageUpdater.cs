/*
 * Updates an image from the given image info within a form quick-add context.
 */
using System.Windows;
using DecisionsFramework.ServiceLayer.Services.Image;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.QuickAdd
{
    public interface IImageUpdater
    {
        void UpdateImage(ImageInfo source, FormQuickAddContext context);
    }
}
