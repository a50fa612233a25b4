/*
 * A hyperlink-style button that starts a flow when clicked at run time, with its label stored as
 * ComponentName and mirrored into the link content.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Utilities.validation.Rules;

namespace Welnotec.Components
{
	public class SilverStartFlowHyperLinkButton : BaseStartFlowButton<HyperlinkButton>
	{

		[WritableValue]
		[PropertyClassification(1, "Text", new[] { "Common Properties" })]
		[EmptyStringRule(DecisionsFramework.BreakLevel.Warning)]
		public string Text
		{
			get
			{
				return ComponentName;
			}

			set
			{
				ComponentName = value;
			}
		}

		public SilverStartFlowHyperLinkButton()
			: base(new Size(160, 20))
		{
			Text = "Start Flow HyperLink Button";
			TypedContent.HorizontalAlignment = HorizontalAlignment.Left;
			TypedContent.VerticalAlignment = VerticalAlignment.Center;
			Loaded += OnSilverButtonLoaded;
		}

		void OnSilverButtonLoaded(object sender, RoutedEventArgs e)
		{
			// Removing before adding leaves at most one click handler even if Loaded fires more
			// than once, and outside the runtime environment none is attached.
			TypedContent.Click -= OnButtonClick;
			if (EnvironmentState == SilverEnvironmentState.Runtime)
				TypedContent.Click += OnButtonClick;
		}

		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			// Checked again at click time, so a click outside the runtime environment never starts
			// the flow.
			if (EnvironmentState != SilverEnvironmentState.Runtime)
				return;
			StartFlow();
		}

		protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);

			if (e.PropertyName == "ComponentName")
			{
				// Keeps the visible label in step with the name set through Text.
				TypedContent.Content = ComponentName;
			}
		}

	}
}
