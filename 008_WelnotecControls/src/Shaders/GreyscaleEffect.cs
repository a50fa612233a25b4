/*
 * Applies the compiled pixel shader Greyscale.ps to an element. The shader is loaded once in the
 * static constructor and shared by every instance.
 */
using System.Windows;

namespace Welnotec.Controls.Shaders
{
    public class GreyscaleEffect : System.Windows.Media.Effects.ShaderEffect
    {
        /// <summary>
        /// Bound to sampler register 0. The rendered element feeds this input implicitly.
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(GreyscaleEffect), 0);

        private static System.Windows.Media.Effects.PixelShader pixelShader;

        static GreyscaleEffect()
        {
            System.Uri uri = new System.Uri("/welnotec.controls;component/shaders/Greyscale.ps", System.UriKind.Relative);
            pixelShader = new System.Windows.Media.Effects.PixelShader(){UriSource = uri};
        }

        public GreyscaleEffect()
        {
            this.PixelShader = pixelShader;

            // Pushes the current Input to the shader, since changes are only sent through
            // callbacks.
            UpdateShaderValue(InputProperty);
        }

        public System.Windows.Media.Brush Input 
        {
            get { return ((System.Windows.Media.Brush)(this.GetValue(InputProperty))); }
            set { this.SetValue(InputProperty, value); }
        }
    }
}
