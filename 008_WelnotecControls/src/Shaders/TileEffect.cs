/*
 * Wraps the compiled pixel shader tile.ps as an effect. Input is bound to sampler register 0, and
 * two doubles, both defaulting to 1, are bound to shader constant registers 1 and 2. Each instance
 * loads its own PixelShader from the resource. The constructor pushes all three values at once,
 * because the registered callbacks only run when a value changes.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Welnotec.Controls.Shaders
{
    public class TileEffect : ShaderEffect
    {
        public static DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(TileEffect), 0);

        public TileEffect()
        {
            var uri = new System.Uri("/welnotec.controls;component/shaders/tile.ps", System.UriKind.Relative);
            this.PixelShader = new System.Windows.Media.Effects.PixelShader() { UriSource = uri };

            // Without these calls the shader would not receive the default values of 1 until a
            // property was set.
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(VerticalTileCountProperty);
            this.UpdateShaderValue(HorizontalTileCountProperty);
        }

        public virtual Brush Input
        {
            get { return (Brush)this.GetValue(InputProperty); }
            set { this.SetValue(InputProperty, value); }
        }


        /// <summary>
        /// PixelShaderConstantCallback(1) copies every new value into constant register 1.
        /// Registers 1 and 2 must match the ones the shader reads.
        /// </summary>
        public static DependencyProperty VerticalTileCountProperty =
                    DependencyProperty.Register("VerticalTileCount", typeof(double), typeof(TileEffect),
                        new PropertyMetadata((double)1, PixelShaderConstantCallback(1)));

        /// <summary>
        /// Copied into constant register 2 in the same way.
        /// </summary>
        public static DependencyProperty HorizontalTileCountProperty =
                    DependencyProperty.Register("HorizontalTileCount", typeof(double), typeof(TileEffect),
                        new PropertyMetadata((double)1, PixelShaderConstantCallback(2)));


        public virtual double VerticalTileCount
        {
            get { return (double)GetValue(VerticalTileCountProperty); }
            set { SetValue(VerticalTileCountProperty, value); }
        }

        public virtual double HorizontalTileCount
        {
            get { return (double)GetValue(HorizontalTileCountProperty); }
            set { SetValue(HorizontalTileCountProperty, value); }
        }
    }
}
