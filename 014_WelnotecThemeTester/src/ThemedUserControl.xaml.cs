/*
 * Builds an interactive showcase page for themed controls. The constructor fills a theme picker
 * and a grid of flow-step visuals, and gives a color picker a multi-stop gradient. It also adds
 * two embedded menus, wires one shared set of search suggestions into three controls, and creates
 * a standalone context menu whose options are bound to checkboxes. The twelve ShowContextMenu
 * handlers all go through EnsureContextMenu, which rebuilds the shared menuView after it has been
 * hidden and copies its options across. CreateContextMenu must therefore run before any of them.
 * The class also serves as the form surface for the report viewer part, answering with a fixed
 * design state and empty results.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Decisions.Repositories.ForScheduledActions;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Workers;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Themes;
using NorbeTix.UI.Utilities;
using DecisionsFramework.Design.Flow;
using DecisionsFramework.Design.Flow.CoreSteps.SubFlow;
using DecisionsFramework.SL;
using Welnotec.Components.Page.ReportViewer;
using Welnotec.Controls.General.Browser;
using Welnotec.Designers.Flows;
using Welnotec.Designers.Flows.Diagram;
using Welnotec.Designers.Reports.Matrix;
using System.Collections;
using System.Collections.Generic;
using NorbeTix.UI;


namespace Welnotec.ThemeTester
{
	public partial class ThemedUserControl : UserControl, ISilverFormSurface
	{
		private string
			userId;

		/// <summary>
		/// The one standalone menu that every show handler positions. EnsureContextMenu swaps it
		/// for a fresh instance whenever it reports IsHidden, so a reference taken earlier may
		/// point at the hidden one.
		/// </summary>
		private ContextMenuView
			menuView;
		
		/// <summary>
		/// Order matters here. InitializeComponent must run first so that named parts such as
		/// ThemeSelector, menuHolder and contextHasIcon exist. CreateContextMenu reads
		/// contextHasIcon.IsChecked.Value, so that checkbox needs a non-null state from markup by
		/// then.
		/// </summary>
		public ThemedUserControl(string userId)
		{
			this.userId = userId;
			
			InitializeComponent();

			var themes =
				new System.Collections.Generic.List<String>();

			// The selector gets its own list, filled from ThemeDefinition.Themes.
			themes.AddRange(ThemeDefinition.Themes);

			// Items must be empty before ItemsSource is assigned, because an ItemsControl throws
			// when it is given an ItemsSource while it still holds direct items.
			this.ThemeSelector.Items.Clear();
			this.ThemeSelector.ItemsSource = themes;

			// When there is no ThemeManager, the selector starts with nothing selected, and
			// ThemeSelector_SelectionChanged also does nothing.
			if (null != this.ThemeManager)
				this.ThemeSelector.SelectedItem = this.ThemeManager.CurrentTheme;

			// Fills the flow grid before the menus are created. The two steps share no state, so
			// their order only affects build order.
			this.CreateFlowElements();

			this.CreateContextMenu();

			// Makes this control the surface the report viewer part queries. The
			// ISilverFormSurface members at the end of the class answer those queries with fixed
			// or empty values.
			this.reportViewerSilverpartTest.Surface = this;

			// Vertical gradient from the top centre (0.5, 0) to the bottom centre (0.5, 1). Its
			// stops are yellow at 0, red at 0.25, blue at 0.75 and light gray at 1, so red and
			// blue each hold half the height between them.
			LinearGradientBrush brush =
				new LinearGradientBrush();

			brush.StartPoint =
				new Point(0.5, 0.0);

			brush.EndPoint =
				new Point(0.5, 1.0);

			brush.GradientStops.Add(
				new GradientStop()
				{
					Color = Colors.Yellow,
					Offset = 0.0
				});

			brush.GradientStops.Add(
				new GradientStop()
				{
					Color = Colors.Red,
					Offset = 0.25
				});

			brush.GradientStops.Add(
				new GradientStop()
				{
					Color = Colors.Blue,
					Offset = 0.75
				});

			brush.GradientStops.Add(
				new GradientStop()
				{
					Color = Colors.LightGray,
					Offset = 1.0
				});

			// The brush is converted to the picker's own color type before assignment; the picker
			// never receives the raw brush.
			this.colorPicker.DesignerColor =
				DesignerColorUtilities.ConvertToDesignerColor(brush);

			// This one header instance, with its three children, is placed in both embedded menus
			// below.
			ContextMenuItem header2Item =
				new ContextMenuItem("Item With Kidz");

			header2Item.Items.Add(new ContextMenuItem("Child 01"));
			header2Item.Items.Add(new ContextMenuItem("Child 02"));
			header2Item.Items.Add(new ContextMenuItem("Child 03"));

			// First embedded menu: it aligns left, rounds only its left corners, and keeps the
			// title off even though Title and TitleCorners are set.
			ContextMenuView embeddedContextMenu =
				new ContextMenuView(
					new ContextMenuItem[]
					{
						new ContextMenuItem("Item 01"),
						new ContextMenuItem("Item 02"),
						ContextMenuItem.SeparatorItem,
						header2Item,
						ContextMenuItem.SeparatorItem,
						new ContextMenuItem("Item 03"),
						new ContextMenuItem("Item 04"),
						new ContextMenuItem("Item 05")
					});

			embeddedContextMenu.Title =
				"Embedded Menu View";

			embeddedContextMenu.HorizontalAlignment =
				HorizontalAlignment.Left;

			embeddedContextMenu.VerticalAlignment =
				VerticalAlignment.Center;

			embeddedContextMenu.MenuCorners =
				Corners.UseTopLeft | Corners.UseBottomLeft;

			embeddedContextMenu.TitleCorners =
				Corners.UseTopRight;

			embeddedContextMenu.HasTitle =
				false;

			embeddedContextMenu.Margin =
				new Thickness(1);

			// Both embedded menus sit in row 0, column 0 of menuHolder and are kept apart only by
			// their left and right horizontal alignment.
			Grid.SetColumn(
				embeddedContextMenu,
				0);

			Grid.SetRow(
				embeddedContextMenu,
				0);

			this.menuHolder.Children.Add(
				embeddedContextMenu);

			// Adding a menu to the tree does not display it; Show is called once it is in place.
			embeddedContextMenu.Show();

			// The variable is reused, and the first menu stays alive as a child of menuHolder.
			// This menu mirrors the first: it aligns right, rounds its right corners, moves Item
			// 03 above the first separator and is Highlighted.
			embeddedContextMenu =
				new ContextMenuView(
					new ContextMenuItem[]
					{
						new ContextMenuItem("Item 01"),
						new ContextMenuItem("Item 02"),
						new ContextMenuItem("Item 03"),
						ContextMenuItem.SeparatorItem,
						header2Item,
						ContextMenuItem.SeparatorItem,
						new ContextMenuItem("Item 04"),
						new ContextMenuItem("Item 05")
					});

			embeddedContextMenu.Title =
				"Embedded Menu View";

			embeddedContextMenu.HorizontalAlignment =
				HorizontalAlignment.Right;

			embeddedContextMenu.VerticalAlignment =
				VerticalAlignment.Center;

			embeddedContextMenu.MenuCorners =
				Corners.UseTopRight | Corners.UseBottomRight;

			embeddedContextMenu.TitleCorners =
				Corners.UseTopLeft;

			embeddedContextMenu.HasTitle =
				false;

			embeddedContextMenu.Margin =
				new Thickness(1);

			embeddedContextMenu.Highlighted = true;

			Grid.SetColumn(
				embeddedContextMenu,
				0);

			Grid.SetRow(
				embeddedContextMenu,
				0);

			this.menuHolder.Children.Add(
				embeddedContextMenu);

			embeddedContextMenu.Show();

			#region Search component data

			// Seven sample suggestions go into the items field. That field's initializer has
			// already run before this constructor body, so items is never null here.
			items.Add(new SuggestionEntity()
						{
							EntityName = "Home: The Official Microsoft Silverlight Site",
							Description = "Microsoft portal site for the Silverlight development community. Download Silverlight, post to the forums, read Silverlight blogs and learn about",
							EntityType ="Folder"
						});

			items.Add(new SuggestionEntity()
			{
				EntityName = "Get Started: The Official Microsoft Silverlight Site",
				EntityType = "Task",
				Description = "Microsoft Silverlight extends and amplifies your existing development skills, empowering you to build new types of applications for the Web regardless of"
			});

			items.Add(new SuggestionEntity()
			{
				EntityName = "Microsoft Silverlight - Wikipedia",
				EntityType = "Folder",
				Description = "Microsoft Silverlight is a web application framework developed by Microsoft. Initially released as a video streaming plugin, later versions brought"
			});

			items.Add(new SuggestionEntity()
			{
				EntityName = "SILVERLIGHT.COM",
				EntityType = "Document",
				Description = "SILVERLIGHT.COM is a resource to photographers, publishers and galleries for PrePress workstations that produce Fine Art Photographic Prints"
			});

			items.Add(new SuggestionEntity()
			{
				EntityName = "Silverlight Toolkit - Home",
				EntityType = "Task",
				Description = "The Silverlight Toolkit is a collection of Silverlight controls, components and utilities made available outside the normal Silverlight"
			});

			items.Add(new SuggestionEntity()
			{
				EntityName = "Microsoft Silverlight Streaming",
				EntityType = "Organization",
				Description = "Microsoft Silverlight Streaming by Windows Live is a companion service for Silverlight that makes it easier for developers and designers to deliver and"
			});

			items.Add(new SuggestionEntity()
			{
				EntityName = "Silverlightru.net",
				EntityType = "Folder",
				Description = "Ernest The Chicken · Photography. Search Here. Silverlight Silver Light Rule Of Thirds Runehq Silver Light Blue Bookmark this page | Make this your Homepage"
			});

			// Both suggestion controls and silverCombo1 share this same collection instance rather
			// than separate copies.
			suggestionControl1.DataItems = items;
			suggestionControl2.DataItems = items;
			// Each suggestion list is tied to its own text box with identical extra arguments, so
			// the two searches differ only in which box they follow.
			suggestionControl1.SetAttachedSearchControl(SB1TextBox, true, 0);
			suggestionControl2.SetAttachedSearchControl(SB2TextBox, true, 0);
			silverCombo1.ItemsSource = items;
			// The combo box displays each entity's EntityName instead of the object's ToString
			// result.
			silverCombo1.DisplayMemberPath = "EntityName";

			silverCombo1.SelectionChanged += new SelectionChangedEventHandler(silverCombo1_SelectionChanged);

			#endregion
			
			this.InitializeMatrix();
		}

		void MyButton_Click(object sender, RoutedEventArgs e)
		{
			MessageBox.Show("MyButton clicked!");
		}
		
		private void ThemeSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The new theme name is pushed to ThemeManager. The as cast turns a non-string
			// selection into null.
			if (null != this.ThemeManager)
				this.ThemeManager.CurrentTheme =
					this.ThemeSelector.SelectedItem as string;
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Each click creates a new 480 by 320 window with placeholder content.
			SilverWindow window = new SilverWindow(new TextBlock() { Text = "Content goes here" })
			{
				Width = 480,
				Height = 320,
				Title = "Popup Window Example",
				CanMaximize = chkMaximizable.IsChecked == true,
				CanResize = chkResizable.IsChecked == true,
				CanClose = chkClosable.IsChecked == true
			};

			window.Show();
		}
		
	    private void btnLoaderPopup_Click(object sender, RoutedEventArgs e)
	    {
	        // Each click creates and shows a new loader popup.
	        var loaderPopUp = new BackgroundWorker();
            loaderPopUp.Show();
	    }

	    private void btnErrorPopup_Click(object sender, RoutedEventArgs e)
	    {
	        // AppendLine ends each of the four lines with Environment.NewLine, so Details shows
	        // them on separate lines.
	        var errorInfo = new StringBuilder();
	        errorInfo.Append("Line1: Error at this line").AppendLine();
            errorInfo.Append("Line2: Error at this line").AppendLine();
            errorInfo.Append("Line3: Error at this line").AppendLine();
            errorInfo.Append("Line4: Error at this line").AppendLine();


            // Description is a long, punctuation-heavy text, and Details holds the multi-line
            // string built above.
            var exceptionPopUp = new SilverErrorPopup
            {
                Title = "System Error!",
                Description = "Error text here ....... . ... public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(\"Description\", typeof(string), typeof(SilverErrorPopup), null); .",
                Details = errorInfo.ToString(),
            };

	        exceptionPopUp.Show();
	    }


		#region Context menu battle ground

		/// <summary>
		/// Builds a fresh menuView and binds nine checkbox IsChecked values plus one IsEnabled
		/// value to it. SetBinding replaces any earlier binding on the same property, so each call
		/// retargets the checkboxes at the newest menu. EnsureContextMenu relies on this when it
		/// rebuilds the menu.
		/// </summary>
		private void CreateContextMenu()
		{
			// The About icon is decided only at creation time, from contextHasIcon, which needs a
			// non-null IsChecked for .Value. Later icon changes go through the HasIcons binding
			// instead.
			ContextMenuItem aboutMenu =
				new ContextMenuItem("About")
					{
						IconURI =
							this.contextHasIcon.IsChecked.Value ?
									"/welnotec.themetester;component/about.png" :
									null
					};

			aboutMenu.Items.Add(new ContextMenuItem("Child1"));
			// Child2 is built disabled, so the submenu shows enabled and disabled children side by
			// side.
			aboutMenu.Items.Add(new ContextMenuItem("Child2") { Disabled = true });
			aboutMenu.Items.Add(new ContextMenuItem("Child3"));

			// Six entries in order: three icon items (Delete disabled), a separator, a plain item
			// and the About submenu.
			this.menuView =
				new ContextMenuView(
					new ContextMenuItem[]
					{
						new ContextMenuItem("Reload")
							{
								IconURI = "/welnotec.themetester;component/refresh.png"
							},
						new ContextMenuItem("Delete")
							{
								IconURI = "/welnotec.themetester;component/error.png",
								Disabled = true
							},
						new ContextMenuItem("Save")
							{
								IconURI = "/welnotec.themetester;component/floppy_disk_green.png"
							},
						ContextMenuItem.SeparatorItem,
						new ContextMenuItem("No Icon"),
						aboutMenu
					});

			this.menuView.Title = "Actions";

			// Both handlers read this.menuView when the event fires, so they hide whichever menu
			// the field holds at that moment. After a hide, the next show builds a replacement.
			this.menuView.MenuItemClicked +=
				delegate(ContextMenuView arg1, ContextMenuItem arg2)
				{
					this.menuView.Hide();
				};

			this.menuView.MenuClosedFromButton +=
				delegate(ContextMenuView arg1)
				{
					this.menuView.Hide();
				};

			// TwoWay bindings with menuView as source keep each checkbox and its menu property
			// matched in both directions. Ticking a box changes the menu, and code that sets the
			// menu property moves the box.
			Binding
				leftConnectorBinding =
					new Binding("HasLeftConnector")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			Binding
				rightConnectorBinding =
					new Binding("HasRightConnector")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			Binding
				topConnectorBinding =
					new Binding("HasTopConnector")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			Binding
				bottomConnectorBinding =
					new Binding("HasBottomConnector")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			Binding
				hasCloseButtonBinding =
					new Binding("HasCloseButton")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			Binding
				hasIconsBinding =
					new Binding("HasIcons")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			Binding
				hasTitleBinding =
					new Binding("HasTitle")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			Binding
				autoHideMenuBinding =
					new Binding("AutoHideMenu")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			Binding
				highlightedBinding =
					new Binding("Highlighted")
					{
						Source = this.menuView,
						Mode = BindingMode.TwoWay
					};

			// OneWay from IsHidden to IsEnabled. The Highlighted checkbox is usable only while the
			// menu is hidden and greys out while it is on screen.
			Binding
				highlightedRevertBinding =
					new Binding("IsHidden")
					{
						Source = this.menuView,
						Mode = BindingMode.OneWay
					};

			this.contextLeftConnector.SetBinding(
				CheckBox.IsCheckedProperty,
				leftConnectorBinding);

			this.contextRightConnector.SetBinding(
				CheckBox.IsCheckedProperty,
				rightConnectorBinding);

			this.contextTopConnector.SetBinding(
				CheckBox.IsCheckedProperty,
				topConnectorBinding);

			this.contextBottomConnector.SetBinding(
				CheckBox.IsCheckedProperty,
				bottomConnectorBinding);
			
			this.contextClosable.SetBinding(
				CheckBox.IsCheckedProperty,
				hasCloseButtonBinding);

			this.contextHasIcon.SetBinding(
				CheckBox.IsCheckedProperty,
				hasIconsBinding);

			this.contextTitle.SetBinding(
				CheckBox.IsCheckedProperty,
				hasTitleBinding);

			// contextIsHighlighted carries two bindings: IsChecked follows Highlighted two-way,
			// and IsEnabled follows IsHidden one-way.
			this.contextIsHighlighted.SetBinding(
				CheckBox.IsCheckedProperty,
				highlightedBinding);

			this.contextIsAutoHide.SetBinding(
				CheckBox.IsCheckedProperty,
				autoHideMenuBinding);

			this.contextIsHighlighted.SetBinding(
				CheckBox.IsEnabledProperty,
				highlightedRevertBinding);
		}

		/// <summary>
		/// Places and shows the shared menu. hAlign and vAlign are applied to the menu, and stick
		/// is the anchor built from the clicked element. A null menuView makes the call a no-op.
		/// </summary>
		private void EnsureContextMenu(
			HorizontalAlignment hAlign, VerticalAlignment vAlign, GlobalRelativePoint stick)
		{
			if (null == this.menuView)
				return;

			// A hidden menu is disposed and can't be shown again: a new one takes its settings.
			if (this.menuView.IsHidden)
			{
				// old is kept only so that its nine option values can be copied. CreateContextMenu
				// overwrites menuView and rebinds the checkboxes to the new instance.
				ContextMenuView old = this.menuView;
				this.CreateContextMenu();
				// Copied after CreateContextMenu so that the replacement carries the user's
				// previous options instead of its defaults.
				this.menuView.HasLeftConnector = old.HasLeftConnector;
				this.menuView.HasRightConnector = old.HasRightConnector;
				this.menuView.HasTopConnector = old.HasTopConnector;
				this.menuView.HasBottomConnector = old.HasBottomConnector;
				this.menuView.HasCloseButton = old.HasCloseButton;
				this.menuView.HasIcons = old.HasIcons;
				this.menuView.HasTitle = old.HasTitle;
				this.menuView.AutoHideMenu = old.AutoHideMenu;
				this.menuView.Highlighted = old.Highlighted;
			}

			// All positioning is set before Show, so the menu first appears already in place.
			this.menuView.HorizontalAlignment = hAlign;
			this.menuView.VerticalAlignment = vAlign;
			this.menuView.StickTo = stick;
			this.menuView.Show();
		}

		/// <summary>
		/// Component is left to element, topLeft positioned
		/// </summary>
		public void ShowContextMenuLeftTop(object sender, RoutedEventArgs e)
		{
			// The three left-side handlers pass the same -5.0 first positional offset and
			// HorizontalAlignment.Right. They differ only in vertical alignment: Bottom here,
			// Center and Top in the next two.
			this.EnsureContextMenu(
				HorizontalAlignment.Right,
				VerticalAlignment.Bottom,
				GlobalRelativePoint.Create(
					sender as UIElement,
					-5.0));

			// With contextAutoSet ticked, only the right connector is turned on and the other
			// three are cleared. Each chained assignment sets the menu property first, then the
			// checkbox to the same value. contextAutoSet must not be indeterminate for .Value.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					true;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}

		/// <summary>
		/// Component is left to element, centerLeft positioned
		/// </summary>
		public void ShowContextMenuLeftCenter(object sender, RoutedEventArgs e)
		{
			// Same anchor and horizontal alignment as LeftTop; Center vertical alignment replaces
			// Bottom.
			this.EnsureContextMenu(
				HorizontalAlignment.Right,
				VerticalAlignment.Center,
				GlobalRelativePoint.Create(
					sender as UIElement,
					-5.0));

			// Same connector result as LeftTop: only the right connector is on.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					true;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}

		/// <summary>
		/// Component is left to element, bottomLeft positioned
		/// </summary>
		public void ShowContextMenuLeftBottom(object sender, RoutedEventArgs e)
		{
			// Same as the other left-side handlers, with Top vertical alignment.
			this.EnsureContextMenu(
				HorizontalAlignment.Right,
				VerticalAlignment.Top,
				GlobalRelativePoint.Create(
					sender as UIElement,
					-5.0));

			// Same connector result as the other left-side handlers: only the right connector is
			// on.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					true;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}

		/// <summary>
		/// Component is right to element, topRight positioned
		/// </summary>
		public void ShowContextMenuRightTop(object sender, RoutedEventArgs e)
		{
			// The three right-side handlers use the named offset right: 5.0 and
			// HorizontalAlignment.Left, varying vertical alignment as Bottom, Center and Top.
			this.EnsureContextMenu(
				HorizontalAlignment.Left,
				VerticalAlignment.Bottom,
				GlobalRelativePoint.Create(
					sender as UIElement,
					right: 5.0));

			// Mirror of the left-side case: only the left connector is turned on.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					true;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}

		/// <summary>
		/// Component is right to element, centerRight positioned
		/// </summary>
		public void ShowContextMenuRightCenter(object sender, RoutedEventArgs e)
		{
			// Same anchor and horizontal alignment as RightTop, with Center vertical alignment.
			this.EnsureContextMenu(
				HorizontalAlignment.Left,
				VerticalAlignment.Center,
				GlobalRelativePoint.Create(
					sender as UIElement,
					right: 5.0));

			// Only the left connector stays on, as in every right-side handler.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					true;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}

		/// <summary>
		/// Component is right to element, bottomRight positioned
		/// </summary>
		public void ShowContextMenuRightBottom(object sender, RoutedEventArgs e)
		{
			// Same anchor and horizontal alignment as the other right-side handlers, with Top
			// vertical alignment.
			this.EnsureContextMenu(
				HorizontalAlignment.Left,
				VerticalAlignment.Top,
				GlobalRelativePoint.Create(
					sender as UIElement,
					right: 5.0));

			// Only the left connector is on here as well.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					true;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}

		/// <summary>
		/// Component is above element, topLeft positioned
		/// </summary>
		public void ShowContextMenuTopLeft(object sender, RoutedEventArgs e)
		{
			// The three top handlers share top: -5.0 and VerticalAlignment.Bottom, varying
			// horizontal alignment as Right, Center and Left.
			this.EnsureContextMenu(
				HorizontalAlignment.Right,
				VerticalAlignment.Bottom,
				GlobalRelativePoint.Create(
					sender as UIElement,
					top: -5.0));

			// For menus placed above the element, only the bottom connector is turned on.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					true;
			}
		}

		/// <summary>
		/// Component is above element, topCenter positioned
		/// </summary>
		public void ShowContextMenuTopCenter(object sender, RoutedEventArgs e)
		{
			// Center horizontal alignment, with the same top anchor as TopLeft.
			this.EnsureContextMenu(
				HorizontalAlignment.Center,
				VerticalAlignment.Bottom,
				GlobalRelativePoint.Create(
					sender as UIElement,
					top: -5.0));

			// Only the bottom connector is on, as in every top handler.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					true;
			}
		}

		/// <summary>
		/// Component is above element, topRight positioned
		/// </summary>
		public void ShowContextMenuTopRight(object sender, RoutedEventArgs e)
		{
			// Left horizontal alignment, with the same top anchor as the other top handlers.
			this.EnsureContextMenu(
				HorizontalAlignment.Left,
				VerticalAlignment.Bottom,
				GlobalRelativePoint.Create(
					sender as UIElement,
					top: -5.0));

			// Only the bottom connector is on here too.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					false;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					true;
			}
		}

		/// <summary>
		/// Component is below element, bottomLeft positioned
		/// </summary>
		public void ShowContextMenuBottomLeft(object sender, RoutedEventArgs e)
		{
			// The three bottom handlers share bottom: 5.0 and VerticalAlignment.Top, varying
			// horizontal alignment as Right, Center and Left.
			this.EnsureContextMenu(
				HorizontalAlignment.Right,
				VerticalAlignment.Top,
				GlobalRelativePoint.Create(
					sender as UIElement,
					bottom: 5.0));

			// For menus placed below the element, only the top connector is turned on.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					true;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}

		/// <summary>
		/// Component is below element, bottomCenter positioned
		/// </summary>
		public void ShowContextMenuBottomCenter(object sender, RoutedEventArgs e)
		{
			// Center horizontal alignment, with the same bottom anchor as BottomLeft.
			this.EnsureContextMenu(
				HorizontalAlignment.Center,
				VerticalAlignment.Top,
				GlobalRelativePoint.Create(
					sender as UIElement,
					bottom: 5.0));

			// Only the top connector is on, as in every bottom handler.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					true;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}

		/// <summary>
		/// Component is below element, bottomRight positioned
		/// </summary>
		public void ShowContextMenuBottomRight(object sender, RoutedEventArgs e)
		{
			// Left horizontal alignment, with the same bottom anchor as the other bottom handlers.
			this.EnsureContextMenu(
				HorizontalAlignment.Left,
				VerticalAlignment.Top,
				GlobalRelativePoint.Create(
					sender as UIElement,
					bottom: 5.0));

			// Only the top connector is on here too.
			if (this.contextAutoSet.IsChecked.Value)
			{
				this.contextRightConnector.IsChecked =
				this.menuView.HasRightConnector =
					false;

				this.contextLeftConnector.IsChecked =
				this.menuView.HasLeftConnector =
					false;

				this.contextTopConnector.IsChecked =
				this.menuView.HasTopConnector =
					true;

				this.contextBottomConnector.IsChecked =
				this.menuView.HasBottomConnector =
					false;
			}
		}
		#endregion

		#region Composite toolbox battle ground

		/// <summary>
		/// Fills flowComponentsHolder with ten step types, one per row from row 1 to row 10. Each
		/// row has four cells: the designer view in column 1, then the debugger view idle, current
		/// and done in columns 2 to 4. Row 0 and column 0 are left empty.
		/// </summary>
		private void CreateFlowElements()
		{
			// Row counter. It advances after each type's four cells, except after LinkedFlow, the
			// last one.
			Int32
				idx = 1;

			#region Start

			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"Start",
					"Begin",
					idx,
					1));

			// Column 2 is the debugger view with both flags false, the idle state.
			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Start",
					"Begin",
					false,
					false,
					idx,
					2));

			// Column 3 marks the step as current; column 4 below marks it as done. No cell sets
			// both flags.
			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Start",
					"Begin",
					true,
					false,
					idx,
					3));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Start",
					"Begin",
					false,
					true,
					idx,
					4));

			idx++;

			#endregion

			#region AltStart

			// AltStart, Branch and Merge get an empty label, so they show only their styled shape.
			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"AltStart",
					String.Empty,
					idx,
					1));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"AltStart",
					String.Empty,
					false,
					false,
					idx,
					2));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"AltStart",
					String.Empty,
					true,
					false,
					idx,
					3));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"AltStart",
					String.Empty,
					false,
					true,
					idx,
					4));

			idx++;

			#endregion

			#region End

			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"End",
					"End",
					idx,
					1));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"End",
					"End",
					false,
					false,
					idx,
					2));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"End",
					"End",
					true,
					false,
					idx,
					3));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"End",
					"End",
					false,
					true,
					idx,
					4));

			idx++;

			#endregion

			#region Action

			// Action is the first type with a fixed size (80 by 60). Types without sizes take the
			// overloads that pass NaN.
			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"Action",
					"Lorem ipsum dolor sit amet consectetur",
					idx,
					1,
					80.0,
					60.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Action",
					"Lorem ipsum dolor sit amet consectetur",
					false,
					false,
					idx,
					2,
					80.0,
					60.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Action",
					"Lorem ipsum dolor sit amet consectetur",
					true,
					false,
					idx,
					3,
					80.0,
					60.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Action",
					"Lorem ipsum dolor sit amet consectetur",
					false,
					true,
					idx,
					4,
					80.0,
					60.0));

			idx++;

			#endregion

			#region Decision

			// Decision is square at 80 by 80, unlike the wider rectangles used for Action,
			// Composite, Form and LinkedFlow.
			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"Decision",
					"Lorem ipsum dolor",
					idx,
					1,
					80.0,
					80.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Decision",
					"Lorem ipsum dolor",
					false,
					false,
					idx,
					2,
					80.0,
					80.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Decision",
					"Lorem ipsum dolor",
					true,
					false,
					idx,
					3,
					80.0,
					80.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Decision",
					"Lorem ipsum dolor",
					false,
					true,
					idx,
					4,
					80.0,
					80.0));

			idx++;

			#endregion

			#region Composite

			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"Composite",
					"Lorem ipsum dolor sit amet consectetur",
					idx,
					1,
					100.0,
					60.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Composite",
					"Lorem ipsum dolor sit amet consectetur",
					false,
					false,
					idx,
					2,
					100.0,
					60.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Composite",
					"Lorem ipsum dolor sit amet consectetur",
					true,
					false,
					idx,
					3,
					100.0,
					60.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Composite",
					"Lorem ipsum dolor sit amet consectetur",
					false,
					true,
					idx,
					4,
					100.0,
					60.0));

			idx++;

			#endregion

			#region Branch

			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"Branch",
					String.Empty,
					idx,
					1));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Branch",
					String.Empty,
					false,
					false,
					idx,
					2));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Branch",
					String.Empty,
					true,
					false,
					idx,
					3));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Branch",
					String.Empty,
					false,
					true,
					idx,
					4));

			idx++;

			#endregion

			#region Merge

			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"Merge",
					String.Empty,
					idx,
					1));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Merge",
					String.Empty,
					false,
					false,
					idx,
					2));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Merge",
					String.Empty,
					true,
					false,
					idx,
					3));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Merge",
					String.Empty,
					false,
					true,
					idx,
					4));

			idx++;

			#endregion

			#region Form

			// Form is 90 by 70, and its label is a bracketed sample name.
			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"Form",
					"[Form1]",
					idx,
					1,
					90.0,
					70.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Form",
					"[Form1]",
					false,
					false,
					idx,
					2,
					90.0,
					70.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Form",
					"[Form1]",
					true,
					false,
					idx,
					3,
					90.0,
					70.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"Form",
					"[Form1]",
					false,
					true,
					idx,
					4,
					90.0,
					70.0));

			idx++;

			#endregion

			#region LinkedFlow

			// LinkedFlow is the largest cell at 110 by 80, and it closes the grid at row 10.
			this.flowComponentsHolder.Children.Add(
				CreateDesignFlowComponent(
					"LinkedFlow",
					"mill a coin",
					idx,
					1,
					110.0,
					80.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"LinkedFlow",
					"mill a coin",
					false,
					false,
					idx,
					2,
					110.0,
					80.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"LinkedFlow",
					"mill a coin",
					true,
					false,
					idx,
					3,
					110.0,
					80.0));

			this.flowComponentsHolder.Children.Add(
				CreateDebugFlowComponent(
					"LinkedFlow",
					"mill a coin",
					false,
					true,
					idx,
					4,
					110.0,
					80.0));

			#endregion

		}

		/// <summary>
		/// Passes Double.NaN for width and height; NaN is the framework's Auto value, so the
		/// element sizes to its content.
		/// </summary>
		private static FlowComponent CreateDesignFlowComponent(
			String type, String label,
			Int32 row, Int32 column)
		{
			return
				CreateDesignFlowComponent(
					type, label,
					row, column,
					Double.NaN, Double.NaN);
		}

		private static FlowComponent CreateDesignFlowComponent(
			String type, String label,
			Int32 row, Int32 column,
			Double width, Double height)
		{
			// Each element gets a new GUID string as its id, so the forty cells never share one.
			FlowComponent
				element =
					new FlowComponent(
						Guid.NewGuid().ToString(),
						new StepDisplayData() { StepName = label });

			element.VerticalAlignment =
				VerticalAlignment.Center;

			element.HorizontalAlignment =
				HorizontalAlignment.Center;

			// NaN from the short overload keeps Auto sizing; any other value fixes the size.
			element.Width = width;
			element.Height = height;

			// The style key is the type with a FlowComponent_ prefix, so "Decision" becomes
			// "FlowComponent_Decision".
			ThemeManager.SetStyleKey(
				element,
				String.Format("FlowComponent_{0}", type));

			element.Margin = new Thickness(5);

			// Row and column only take effect because the element is added to the grid
			// flowComponentsHolder.
			Grid.SetRow(element, row);
			Grid.SetColumn(element, column);

			return element;
		}

		/// <summary>
		/// Debugger counterpart of the short design overload; it passes NaN for Auto size in the
		/// same way.
		/// </summary>
		private static FlowComponent CreateDebugFlowComponent(
			String type, String label,
			Boolean isCurrent, Boolean isComplete,
			Int32 row, Int32 column)
		{
			return
				CreateDebugFlowComponent(
					type, label,
					isCurrent, isComplete,
					row, column,
					Double.NaN, Double.NaN);
		}

		/// <summary>
		/// Builds a FlowDiagramComponent but returns it as FlowComponent, which compiles only
		/// because the first type derives from the second.
		/// </summary>
		private static FlowComponent CreateDebugFlowComponent(
			String type, String label,
			Boolean isCurrent, Boolean isComplete,
			Int32 row, Int32 column,
			Double width, Double height)
		{
			FlowDiagramComponent
				element =
					new FlowDiagramComponent(
						Guid.NewGuid().ToString(),
						new StepDisplayData() { StepName = label });

			// Debugger cells use the FlowDebugger_ prefix, so "End" becomes "FlowDebugger_End".
			// The design and debug views of one type therefore pick up different styles.
			ThemeManager.SetStyleKey(
				element,
				string.Format("FlowDebugger_{0}", type));

			element.VerticalAlignment =
				VerticalAlignment.Center;

			element.HorizontalAlignment =
				HorizontalAlignment.Center;

			element.Width = width;
			element.Height = height;

			// The two flags drive the current and done looks; CreateFlowElements passes at most
			// one of them as true.
			element.IsDebugCurrent =
				isCurrent;

			element.IsDebugDone =
				isComplete;

			element.Margin = new Thickness(5);

			Grid.SetRow(element, row);
			Grid.SetColumn(element, column);

			return element;
		}

		#endregion
		
		/// <summary>
		/// Shared backing list for both suggestion controls and silverCombo1; the constructor fills
		/// it once.
		/// </summary>
		private ObservableCollection<SuggestionEntity> items = new ObservableCollection<SuggestionEntity>();

		private void SilverSearchBox_Search(object sender, SilverSearchBox.SearchEventArgs e)
		{
			// Shows the raw search text in a message box.
			MessageBox.Show("Search text: " + e.SearchText);
		}

		#region stuff

		private void cmbFlavour_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		#endregion

		private void OnBtnSpinnerControlClicked(object sender, RoutedEventArgs e)
		{
			// Toggles the spinner and relabels the button, so the label always names the action
			// the next click will take.
			if(silverSpinner.IsSpinning)
			{
				silverSpinner.IsSpinning = false;
				btnSpinnerControl.Content = "Start spinner";
			}
			else
			{
				silverSpinner.IsSpinning = true;
				btnSpinnerControl.Content = "Stop spinner";
			}
		}
	    private void OnSelectFolderButtonClick(object sender, RoutedEventArgs e)
	    {
	        // A new dialog is built on each click, so no state carries over from earlier picks
	        // except through txtSelectedFolder.
	        var dialog =
	            new FolderBrowserDialog();

	        // Tag holds the id of the last chosen folder while Text shows its name. Only a string
	        // Tag seeds the dialog's starting folder; on the first click the Tag is unset and the
	        // default is not set.
	        var defaultFolder = txtSelectedFolder.Tag as String;

	        if (defaultFolder != null)
	            dialog.SetDefaultFolder(defaultFolder);

	        dialog.Closed +=
	            delegate
	            {
	                // The choice is applied only when DialogResult is true. Cancel, or a null
	                // result, leaves both Text and Tag unchanged.
	                if (dialog.DialogResult.GetValueOrDefault())
	                    SilverDispatcher.Send(
	                        () =>
	                        {
	                            // The UI update is handed to SilverDispatcher.Send rather than run
	                            // directly inside the Closed handler.
	                            this.txtSelectedFolder.Text =
	                                dialog.SelectedFolder.EntityName;

	                            this.txtSelectedFolder.Tag =
	                                dialog.SelectedFolder.FolderID;
	                        });
	            };

	        dialog.Show();
	    }

	    private void OnChkShowTabNewButtonChanged(object sender, RoutedEventArgs e)
	    {
	        // GetValueOrDefault maps an indeterminate (null) checkbox to false, which hides the
	        // new-tab button.
	        this.silverTabControl.ShowNewTabButton =
	            this.chkShowTabNewButton.IsChecked.GetValueOrDefault();
	    }

		void silverCombo1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		#region ISilverFormSurface Members

		/// <summary>
		/// The surface declines every child: it returns false whatever the component, location and
		/// offset.
		/// </summary>
		public Boolean AddChild(ISilverFormComponent child, Point location, Size offset)
		{
			return false;
		}

		public event SilverFormContainerEventHandler
			ComponentSelected,
			ComponentAdded,
			ComponentRemoved;

		/// <summary>
		/// This surface has no root container; the getter returns null and the setter discards its
		/// value.
		/// </summary>
		public ISilverFormContainer RootContainer
		{
			get { return null; }
			set { }
		}

		public event EventHandler
			RootContainerChanged;

		public SilverEnvironmentState EnvironmentState
		{
			get
			{
				// Always reports the Design state to the hosted part.
				return SilverEnvironmentState.Design;
			}
		}

		public string ElementRegistrationId { get; private set; }

		private void FakeEventFiringToGetRidOfCompilationWarnings()
		{
			if (this.RootContainer != null)
				this.RootContainerChanged(this, EventArgs.Empty);

			if (this.ComponentAdded != null)
				this.ComponentAdded(null, new SilverFormContainerEventArgs(null));

			if (this.ComponentRemoved != null)
				this.ComponentRemoved(null, new SilverFormContainerEventArgs(null));

			if (this.ComponentSelected != null)
				this.ComponentSelected(null, new SilverFormContainerEventArgs(null));
		}

		#endregion

private void InitializeMatrix()
{

}
		#region ISilverFormSurface Members

		/// <summary>
		/// Yields an empty sequence whatever predicate is passed, because the surface holds no
		/// children.
		/// </summary>
		public IEnumerable<ISilverFormComponent> FilterChildren(Predicate<ISilverFormComponent> verb)
		{
			yield break;
		}

		#endregion

		#region ISilverFormSurface Members


		public FormCustomRule[] CustomRules
		{
			// Each read builds a new empty array, so callers get zero rules and never share an
			// array.
			get { return new FormCustomRule[] { }; }
		}

		public FormDataFlow[] DataFlows
		{
			// Each read returns a new empty array of data flows, just as CustomRules does.
			get { return new FormDataFlow[]{}; }
		}

		#endregion
	}
}
