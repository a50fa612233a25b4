/*
 * Holds the style settings of a designer canvas (border, corner radius, radius extent, docking
 * side, curve direction and margin adjustment) and passes them to a `WizardPanel` found in the
 * control template. It also saves and reads a left and top offset for each child. The public
 * setters raise change notifications and push the settings to the panel once the template part
 * exists. `Read` and the hidden `Wizard*` accessors write the same fields directly, with no
 * notification or refresh. The docking side is kept twice, as a `Dock` and as a `WizardPosition`,
 * and the `Position` setter and `Read` keep the two in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Themes;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using Welnotec.Controls;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;

namespace Welnotec.Designers.Forms.Containers
{
	/// <summary>
	/// `OnApplyTemplate` looks up this part with an `as` cast, so a missing part or one of another
	/// type leaves `wizardPanel` null and every refresh does nothing.
	/// </summary>
	[TemplatePart(Name = "PART_Panel", Type=typeof(WizardPanel))]
	public class SilverWizardPanel : SilverCanvas
	{
		/// <summary>
		/// Null until `OnApplyTemplate` finds the template part; the setters test it before
		/// refreshing.
		/// </summary>
		WizardPanel wizardPanel;
		Dock position;
		double radius;
		double radiusExtent;
		bool insideCurve;
		bool autoAdjustMargins;

		/// <summary>
		/// Set only by `Read` and `WizardPanelBorder`, apart from `PanelBorder`, which reads and
		/// writes `DesignerBorderThickness`.
		/// </summary>
		Thickness wizardPanelBorder;
		WizardPosition wizardPosition;
		

		public SilverWizardPanel()
		{
			ThemeManager.SetStyleKey(this, "SilverWizardPanel");
			this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
			// `Dock.Left` is the first `Dock` value, so the `position` field also starts at `Left`
			// and both forms agree before any setter runs.
			this.wizardPosition = WizardPosition.Left;
			this.RequestedHeight = 200;
			this.RequestedWidth = 200;
		}

		[PropertyHidden]
		public override double BorderWidth
		{
			get
			{
				return base.BorderWidth;
			}
			// Writes are ignored, so the width always comes from the base class.
			set
			{
			}
		}

		[PropertyHidden]
		public override double DesignerCornerRadius
		{
			get
			{
				return base.DesignerCornerRadius;
			}
			set
			{
			}
		}

		[WritableValue]
		[PropertyEditor("Welnotec.Editors.ThicknessEditor,Welnotec.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[PropertyClassification(0, "Border", "Display", "Style")]
		public Thickness PanelBorder
		{
			get
			{
				return this.DesignerBorderThickness;
			}
			// `RefreshPanel` checks for a missing template part itself, so this setter can call it
			// without the guard the other setters use.
			set
			{
				this.DesignerBorderThickness = value;
				OnPropertyChanged("PanelBorder");
				RefreshPanel();
			}
		}

		[WritableValue]
		[PropertyClassification(1, "Radius", "Display", "Style")]
		public double Radius
		{
			get { return this.radius; }
			set
			{
				this.radius = value;
				OnPropertyChanged("Radius");
				if (this.wizardPanel != null)
					RefreshPanel();
			}
		}

		[WritableValue]
		[PropertyClassification(2, "Radius extent", "Display", "Style")]
		public double Extent
		{
			get { return this.radiusExtent; }
			set
			{
				this.radiusExtent = value;
				OnPropertyChanged("Extent");
				if (this.wizardPanel != null)
					RefreshPanel();
			}
		}

		[PropertyClassification(3, "Position", "Display", "Style")]
		[WritableValue]
		public Dock Position
		{
			get { return this.position; }
			set 
			{ 
				this.position = value;
				// Each of the four `Dock` values maps to the `WizardPosition` of the same name.
				// Only a value outside the enum reaches `default`, which maps to `Right`.
				switch (position)
				{
					case Dock.Left:
						wizardPosition = WizardPosition.Left;
						break;
					case Dock.Top:
						wizardPosition = WizardPosition.Top;
						break;
					case Dock.Right:
						wizardPosition = WizardPosition.Right;
						break;
					case Dock.Bottom:
						wizardPosition = WizardPosition.Bottom;
						break;
					default:
						wizardPosition = WizardPosition.Right;
						break;
				}
				OnPropertyChanged("Position");
				if (this.wizardPanel != null)
					RefreshPanel();
			}
		}

		[WritableValue]
		[PropertyClassification(4, "Curve is interior", "Display", "Style")]
		public bool InsideCurve
		{
			get { return this.insideCurve; }
			set 
			{ 
				this.insideCurve = value;
				OnPropertyChanged("InsideCurve");
				if (this.wizardPanel != null)
					RefreshPanel();
			}
		}

		[WritableValue]
		[PropertyClassification(5, "Auto adjust margins", "Display", "Style")]
		public bool AutoAdjustMargins
		{
			get { return this.autoAdjustMargins; }
			set 
			{ 
				this.autoAdjustMargins = value;
				OnPropertyChanged("AutoAdjustMargins");
				if (this.wizardPanel != null)
					RefreshPanel();
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this.wizardPanel = GetTemplateChild("PART_Panel") as WizardPanel;
			RefreshPanel();
		}

		/// <summary>
		/// All five values are copied before `wizardPanel.RefreshPanel()` runs, so the panel
		/// redraws from a complete set of settings.
		/// </summary>
		private void RefreshPanel()
		{
			if (wizardPanel == null)
				return;

			wizardPanel.Radius = Radius;
			wizardPanel.Extent = Extent;
			wizardPanel.Position = Position;
			wizardPanel.InsideCurve = InsideCurve;
			wizardPanel.AutoAdjustMargins = AutoAdjustMargins;
			wizardPanel.RefreshPanel();
		}

		/// <summary>
		/// Fields are assigned directly rather than through the setters, so loading raises no
		/// notifications and does not redraw. The panel takes the values at the next
		/// `OnApplyTemplate` or setter call.
		/// </summary>
		public override void Read(ReadStream stream)
		{
			base.Read(stream);
			this.wizardPanelBorder = stream.GetValue<Thickness>("PanelBorder");
			this.radius = stream.GetValue<double>("Radius");
			this.radiusExtent = stream.GetValue<double>("Extent");
			this.insideCurve = stream.GetValue<bool>("InsideCurve");
			this.autoAdjustMargins = stream.GetValue<bool>("AutoAdjustMargins");
			// If reading the `WizardPosition` value throws, the side falls back to `Right`.
			try
			{
				this.wizardPosition = stream.GetValue<WizardPosition>("WizardPosition");
			}
			catch (Exception)
			{
				this.wizardPosition = WizardPosition.Right;
			}
			// Rebuilds the `Dock` from the loaded `WizardPosition`. For example, a stored `Top`
			// gives `Dock.Top`, while `Right` or any other value gives `Dock.Right`.
			switch (this.wizardPosition)
			{
				case WizardPosition.Left:
					this.position = Dock.Left;
					break;
				case WizardPosition.Top:
					this.position = Dock.Top;
					break;
				case WizardPosition.Bottom:
					this.position = Dock.Bottom;
					break;
				default:
					this.position = Dock.Right;
					break;
			}
		}

		/// <summary>
		/// The `Wizard*` accessors from here on share their fields with the public properties but
		/// skip notifications and refresh.
		/// </summary>
		[PropertyHidden]
		public double WizardBorderWidth
		{
			get
			{
				return base.BorderWidth;
			}
			set
			{
			}
		}

		[PropertyHidden]
		public double WizardDesignerCornerRadius
		{
			get
			{
				return base.DesignerCornerRadius;
			}
			set
			{
			}
		}

		[PropertyHidden]
		public Thickness WizardPanelBorder
		{
			get {
				return wizardPanelBorder;
			}
			set {
				wizardPanelBorder = value;
			}
		}

		[PropertyHidden]
		public double WizardRadius
		{
			get { return this.radius; }
			set
			{
				this.radius = value;
			}
		}

		[PropertyHidden]
		public double WizardExtent
		{
			get { return this.radiusExtent; }
			set
			{
				this.radiusExtent = value;
			}
		}

		/// <summary>
		/// The only `Wizard*` property marked `[WritableValue]`; `Read` fetches it under the same
		/// key and derives `Position` from it.
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		public WizardPosition WizardPosition
		{
			get { return this.wizardPosition; }
			set
			{
				this.wizardPosition = value;
			}
		}

		[PropertyHidden]
		public bool WizardInsideCurve
		{
			get { return this.insideCurve; }
			set
			{
				this.insideCurve = value;
			}
		}

		[PropertyHidden]
		public bool WizardAutoAdjustMargins
		{
			get { return this.autoAdjustMargins; }
			set
			{
				this.autoAdjustMargins = value;
			}
		}

		
		/// <summary>
		/// Children that are not `SilverWizardChildInfo` get only the base data. For a wizard child
		/// with prefix `c0`, the offsets go under `c0_left` and `c0_top`.
		/// </summary>
		protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix) 
		{
			base.SaveChildInfo(stream, child, prefix);
			SilverWizardChildInfo wizardChild = child as SilverWizardChildInfo;
			if (wizardChild == null)
				return;
			stream.Add($"{prefix}_left", wizardChild.Left);
			stream.Add($"{prefix}_top", wizardChild.Top);
		}

		/// <summary>
		/// Raised once for each child read, with the child and its offsets; nothing is raised if no
		/// handler is attached.
		/// </summary>
		event Action<SilverWizardChildInfo> ChildRead;

		protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
		{
			base.ReadChildInfo(stream, child, prefix);
			// Uses the same prefixed keys that `SaveChildInfo` writes.
			double left = stream.GetValue<double>($"{prefix}_left");
			double top = stream.GetValue<double>($"{prefix}_top");
			SilverWizardChildInfo widget = new SilverWizardChildInfo(child, left, top);
			if (ChildRead != null)
				ChildRead(widget);
		}
	}

	/// <summary>
	/// Pairs a child with its left and top offsets; the private setters mean the offsets are fixed
	/// at construction.
	/// </summary>
	public sealed class SilverWizardChildInfo : SilverContainerChildInfo
	{
		public double Left { get; private set; }
		public double Top { get; private set; }
		public SilverWizardChildInfo(object child, double left, double top) : base(child)
		{
			this.Left = left;
			this.Top = top;
		}
	}
}
