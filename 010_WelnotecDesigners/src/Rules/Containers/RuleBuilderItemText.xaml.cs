/*
 * Shows one text fragment of a rule and gives it hover colouring, forced selection and a Click
 * event. The constructor binds the inner TextBlock txt to this control, so it shows DisplayText,
 * which may be a shortened form of Text. A tooltip with the full Text appears only when shortening
 * changed the text. UpdateText recomputes the foreground whenever a mouse flag, the
 * forced-selection flag, a brush or Text changes. Click fires when the GlobalPoint taken at the
 * left press equals the one taken at release, and the mouse is captured in between.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DecisionsFramework;
using NorbeTix.UI;

using Welnotec.Designers.Rules;

namespace Welnotec.Designers.Rules.Containers{
	public partial class RuleBuilderItemText : ContentControl, INotifyPropertyChanged{
		
		#region Dependency Properties:
		
		/// <summary>
		/// The two state flags, the three brushes and Text all route changes through
		/// OnDependencyPropertyChanged, which reapplies the foreground brush. TextAlignment and
		/// TextWrapping have no callback and reach the TextBlock only through the constructor's
		/// bindings.
		/// </summary>
		public static DependencyProperty IsParentMouseOverProperty = DependencyProperty.Register("IsParentMouseOver", typeof(bool), typeof(RuleBuilderItemText), new PropertyMetadata(false, OnDependencyPropertyChanged));
		public static DependencyProperty IsSelectForcedProperty = DependencyProperty.Register("IsSelectForced", typeof(bool), typeof(RuleBuilderItemText), new PropertyMetadata(false, OnDependencyPropertyChanged));
		
		public static DependencyProperty DefaultForegroundProperty = DependencyProperty.Register("DefaultForeground", typeof(Brush), typeof(RuleBuilderItemText), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 41, 71, 102)), OnDependencyPropertyChanged));
		public static DependencyProperty HighlightedForegroundProperty = DependencyProperty.Register("HighlightedForeground", typeof(Brush), typeof(RuleBuilderItemText), new PropertyMetadata(new SolidColorBrush(Colors.White), OnDependencyPropertyChanged));
		public static DependencyProperty SelectedForegroundProperty = DependencyProperty.Register("SelectedForeground", typeof(Brush), typeof(RuleBuilderItemText), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 255, 165, 61)), OnDependencyPropertyChanged));
		
		public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RuleBuilderItemText), new PropertyMetadata(string.Empty, OnDependencyPropertyChanged));
		public static DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(RuleBuilderItemText), new PropertyMetadata(TextAlignment.Center));
		public static DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(RuleBuilderItemText), new PropertyMetadata(TextWrapping.Wrap));
		
		#endregion

		public RuleBuilderItemText(){
			InitializeComponent();
			
			this.txt.SetBinding(TextBlock.TextAlignmentProperty, new Binding(){ Source = this, Path = new PropertyPath("TextAlignment") });
			this.txt.SetBinding(TextBlock.TextWrappingProperty, new Binding(){ Source = this, Path = new PropertyPath("TextWrapping") });

			this.MouseLeftButtonDown += OnMouseLeftButtonDown;
			this.MouseEnter += OnMouseEnter;
			this.MouseLeave += OnMouseLeave;
			this.MouseLeftButtonUp += OnMouseLeftButtonUp;

			// DisplayText is a plain CLR property, so this binding refreshes only because the
			// control raises PropertyChanged for DisplayText when Text or ShortenText changes.
			this.txt.SetBinding(TextBlock.TextProperty, new Binding(){ Source = this, Path = new PropertyPath("DisplayText") });
			
			var toolTip = new ToolTip();
			toolTip.SetBinding(System.Windows.Controls.ToolTip.ContentProperty, new Binding(){ Source = this, Path = new PropertyPath("Text") });
			// The tooltip is collapsed unless IsTextShortened is true, so text that fits untouched
			// never shows a duplicate tooltip.
			toolTip.SetBinding(System.Windows.Controls.ToolTip.VisibilityProperty, new Binding(){ Source = this, Path = new PropertyPath("IsTextShortened"), Converter = new System.Windows.Controls.BooleanToVisibilityConverter()});
			ToolTipService.SetToolTip(this.txt, toolTip );
		}//RuleBuilderItemText

		#region Click Event:

		/// <summary>
		/// Null means no press is pending. It is reset after every release, so a release without a
		/// matching press on this control never counts as a click.
		/// </summary>
		private GlobalPoint mouseDownLocation = null;
		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e){
			this.mouseDownLocation = (GlobalPoint)e;
			// With the mouse captured, the matching button-up comes back to this control even when
			// released outside it, so mouseDownLocation is always cleared. Handled keeps the press
			// from bubbling to parent elements.
			this.CaptureMouse();
			e.Handled = true;
		}//OnMouseLeftButtonDown

		private void OnMouseEnter(object sender, MouseEventArgs e){
			this.IsMouseOver = true;
		}//OnMouseEnter

		private void OnMouseLeave(object sender, MouseEventArgs e){
			this.IsMouseOver = false;
		}//OnMouseLeave

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e){
			this.ReleaseMouseCapture();
			e.Handled = true;
			// A click needs a press recorded on this control, a release GlobalPoint equal to the
			// press one, and at least one subscribed handler.
			if (this.mouseDownLocation != null && this.mouseDownLocation.Equals((GlobalPoint)e) && this.clickHandler != null){
				this.clickHandler(this);
			}//if
			this.mouseDownLocation = null;
		}//OnMouseLeftButtonUp

		private Action<RuleBuilderItemText> clickHandler;
		/// <summary>
		/// Add and remove use a compare-and-swap loop. The new delegate is stored only if
		/// clickHandler still holds the value just read; otherwise the loop rereads and retries, so
		/// concurrent subscriptions are not lost.
		/// </summary>
		internal event Action<RuleBuilderItemText> Click{
			add{
				Action<RuleBuilderItemText> original;
				Action<RuleBuilderItemText> combined;
				do{
					original = this.clickHandler;
					combined = (Action<RuleBuilderItemText>)Delegate.Combine(original, value);
				}while (original != Interlocked.CompareExchange(ref this.clickHandler, combined, original));
			}//add
			remove{
				Action<RuleBuilderItemText> original;
				Action<RuleBuilderItemText> remaining;
				
				do{
					original = this.clickHandler;
					remaining = (Action<RuleBuilderItemText>)Delegate.Remove(original, value);
				}while (original != Interlocked.CompareExchange(ref this.clickHandler, remaining, original));
			}//remove
		}//Click

		#endregion
		
		#region IsParentMouseOver:
		
		/// <summary>
		/// A Text change also announces DisplayText and IsTextShortened, because both derive from
		/// Text but are not dependency properties.
		/// </summary>
		private static void OnDependencyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args){
			var control = sender as RuleBuilderItemText;
			if (control != null){
				control.UpdateText();
			}
			if (control != null && args.Property == TextProperty){
				control.OnPropertyChanged("DisplayText");
				control.OnPropertyChanged("IsTextShortened");
			}
		}//OnDependencyPropertyChanged

		public bool IsSelectForced{
			get { return (bool)GetValue(IsSelectForcedProperty); }
			set { SetValue(IsSelectForcedProperty, value); }
		}//IsSelectForced

		public bool IsParentMouseOver{
			get { return (bool)GetValue(IsParentMouseOverProperty); }
			set { SetValue(IsParentMouseOverProperty, value); }
		}//IsParentMouseOver
		
		public Brush DefaultForeground{
			get { return (Brush)GetValue(DefaultForegroundProperty); }
			set { SetValue(DefaultForegroundProperty, value); }
		}//DefaultForeground

		public Brush HighlightedForeground{
			get { return (Brush)GetValue(HighlightedForegroundProperty); }
			set { SetValue(HighlightedForegroundProperty, value); }
		}//HighlightedForeground

		public Brush SelectedForeground{
			get { return (Brush)GetValue(SelectedForegroundProperty); }
			set { SetValue(SelectedForegroundProperty, value); }
		}//SelectedForeground

		public string Text{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}//Text

		public TextAlignment TextAlignment{
			get { return (TextAlignment)GetValue(TextAlignmentProperty); }
			set { SetValue(TextAlignmentProperty, value); }
		}//TextAlignment

		public TextWrapping TextWrapping{
			get { return (TextWrapping)GetValue(TextWrappingProperty); }
			set { SetValue(TextWrappingProperty, value); }
		}//TextWrapping

		private bool isMouseOver = false;
		public bool IsMouseOver{
			get{ return this.isMouseOver; }
			set{
				if (this.isMouseOver == value) return;
				this.isMouseOver = value;
				this.OnPropertyChanged("IsMouseOver");
				this.UpdateText();
			}
		}//IsMouseOver

		private bool shortenText = false;
		/// <summary>
		/// Toggling shortening changes what DisplayText returns, so both derived properties are
		/// re-announced; the foreground does not depend on it.
		/// </summary>
		public bool ShortenText{
			get{ return this.shortenText; }
			set{
				if (this.shortenText == value) return;
				this.shortenText = value;
				this.OnPropertyChanged("ShortenText");
				this.OnPropertyChanged("DisplayText");
				this.OnPropertyChanged("IsTextShortened");
			}
		}//ShortenText

		/// <summary>
		/// Hovering this item or forced selection gives SelectedForeground; otherwise hovering the
		/// parent gives HighlightedForeground; otherwise DefaultForeground applies. For example,
		/// IsParentMouseOver and IsSelectForced both true yield SelectedForeground. The brush is
		/// assigned only when the reference differs.
		/// </summary>
		private void UpdateText(){
			Brush brush;
			if (this.IsMouseOver || this.IsSelectForced){
				brush = this.SelectedForeground;
			}else if (this.IsParentMouseOver){
				brush = this.HighlightedForeground;
			}else{
				brush = this.DefaultForeground;
			}//if-else
			
			if (this.txt.Foreground != brush){
				this.txt.Foreground = brush;
			}
		}//UpdateText
		
		#endregion
		
		#region INotifyPropertyChanged:
		
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName){
			if (this.PropertyChanged != null){
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}//if
		}//OnPropertyChanged
		
		#endregion
		
		
		public string DisplayText{
			get{
				// With ShortenText on, Text (null read as empty) goes through
				// StringUtils.CreateShortVariableName with these limits; otherwise Text is used as
				// is. A null result becomes empty, so bindings never receive null.
				string ret = this.ShortenText ? StringUtils.CreateShortVariableName(this.Text ?? string.Empty, 100, 35, 60) : this.Text;
				if(ret == null)
				{
					ret = string.Empty;
				}
				return ret;
			}
		}//DisplayText
		
		public bool IsTextShortened{
			get{
				if (!this.ShortenText) return false;
				// Detection is by length only: true when ShortenText is on and DisplayText's
				// length differs from Text's, so a shortened result of equal length reads as not
				// shortened.
				return ((this.Text ?? string.Empty).Length != (this.DisplayText ?? string.Empty).Length);
			}
		}//IsTextShortened
	}//RuleBuilderItemText
}//Namespace
