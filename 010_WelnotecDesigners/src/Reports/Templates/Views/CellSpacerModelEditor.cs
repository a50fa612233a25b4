/*
 * Edits the width and height of a cell spacer. When Model is set, the width and height of its edit
 * style are copied into ItemWidth and ItemHeight. Once the control template is applied, the
 * txtWidth and txtHeight text boxes are bound two-way to those properties through
 * DoubleToTextConverter. Each setter raises PropertyChanged only when the value actually changes,
 * and the width box takes focus on the first load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace Welnotec.Designers.Reports.Templates.Views
{
    /// <summary> 
    /// Editor for CellSpacerTemplateModel.
    /// </summary>
    public partial class CellSpacerModelEditor : Control
    {
        /// <summary>
        /// Registered with a change callback, so each new Model, including null, refreshes
        /// ItemWidth and ItemHeight. The editor keeps no other link to the model.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
			"Model", typeof(CellSpacerTemplateModel), typeof(CellSpacerModelEditor), new PropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// Template parts looked up in OnApplyTemplate. They stay null if the template has no part
        /// of that name, and each use checks for that.
        /// </summary>
        private TextBox txtWidth;
        private TextBox txtHeight;

        private double? itemWidth;
        private double? itemHeight;

        public CellSpacerModelEditor()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so focus is given only on the first load and not each time the
            // control re-enters the visual tree.
            Loaded -= OnLoaded;
            if (txtWidth != null) txtWidth.Focus();
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = d as CellSpacerModelEditor;
            if (editor != null)
            {
                var model = e.NewValue as CellSpacerTemplateModel;
                var style = model != null ? model.GetEditStyle() : null;
                
                // When there is no model or no edit style, ItemWidth and ItemHeight are cleared.
                editor.ItemWidth = style != null ? style.Width : null;
                editor.ItemHeight = style != null ? style.Height : null;
            }
        }

        public CellSpacerTemplateModel Model
        {
            get { return (CellSpacerTemplateModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public double? ItemWidth
        {
            get
            {
                return itemWidth;
            }
            set
            {
                // Nullable comparison: setting 10 when the value is already 10, or null when it is
                // already null, raises no event, while setting 10 over null does.
                if (itemWidth != value)
                {
                    itemWidth = value;
                    OnPropertyChanged("ItemWidth");
                }
            }
        }

        public double? ItemHeight
        {
            get
            {
                return itemHeight;
            }
            set
            {
                if (itemHeight != value)
                {
                    itemHeight = value;
                    OnPropertyChanged("ItemHeight");
                }
            }
        }

        /// <summary>
        /// Bindings are made here and not in the constructor because the text boxes exist only
        /// after the template is applied. A re-applied template binds its new parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            txtWidth = this.GetTemplateChild("txtWidth") as TextBox;

            if (txtWidth != null)
            {
                // Two-way with Source set to this, so text typed in the box goes through the
                // converter into ItemWidth, and ItemWidth changes flow back to the box.
                txtWidth.SetBinding(TextBox.TextProperty, new Binding()
                {
                    Path = new PropertyPath("ItemWidth"),
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = new DoubleToTextConverter()
                });
            }

            txtHeight = this.GetTemplateChild("txtHeight") as TextBox;

            if (txtHeight != null)
            {
                txtHeight.SetBinding(TextBox.TextProperty, new Binding()
                {
                    Path = new PropertyPath("ItemHeight"),
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Converter = new DoubleToTextConverter()
                });
            }
        }

        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Subscription is kept thread-safe without a lock. Each attempt builds a combined delegate
        /// from a snapshot and installs it with CompareExchange only if the field still holds that
        /// snapshot. If another thread changed the field in the meantime, the loop retries with the
        /// fresh value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                var handler = propertyChanged;
                PropertyChangedEventHandler current;
                do
                {
                    current = handler;
                    var replacement = (PropertyChangedEventHandler)Delegate.Combine(current, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, replacement, current);
                } while (handler != current);
            }
            remove
            {
                var handler = propertyChanged;
                PropertyChangedEventHandler current;
                do
                {
                    current = handler;
                    var replacement = (PropertyChangedEventHandler)Delegate.Remove(current, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, replacement, current);
                } while (handler != current);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
                propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
