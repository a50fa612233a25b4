using Welnotec.Controls;
using Welnotec.Editors;
using System;
using NorbeTix.UI.Core;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Utilities;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;



namespace Welnotec.Components
{
	/// <summary>
	/// Component that will show a calendar control so the user can pick dates
	/// Note: requires the welnotec.editors.dll be included with the form (AdditionalAssemblies)
	/// </summary>
	[Writable]
	[SilverComponent("Calendar")]
	public sealed class SilverCalendar : DataContentBase<Calendar, DateTime>
	{
		/// <summary>
		/// Initial/ Default date
		/// </summary>
		[WritableValue]
		[PropertyClassification(0, "Date", new string[] { "Data" } )]
		[PropertyHiddenByValue("StaticInput", true, false)]
		public override DateTime DefaultValue 
		{ 
			get 
			{
				// DateTime.MinValue marks an unset date, so reading it yields the current date
				// instead; the stored value stays MinValue until something is assigned.
				return base.DefaultValue == DateTime.MinValue ? DateUtilities.Now() : base.DefaultValue;				
			}
			set	
			{ 
				// Assigning MinValue stores the current date at the time of the call, so the
				// stored value is never MinValue after a set.
				base.DefaultValue = value == DateTime.MinValue ? DateUtilities.Now() : value; 
			} 
		}

		private string cssClass;
		/// <summary>
		/// A list of optional CSS Class to assign to this component when running in Standards mode. Use a ; to seperate each CSS class name.
		/// </summary>
		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View"} )]
		[SelectStringEditor("CssClassList", SelectStringEditorType.RadioDropDown, true)]
		public string CssClass { get { return cssClass; } set { cssClass = value; OnPropertyChanged("CssClass"); } }
        
		public SilverCalendar()
			: base(new Size(180, 167))
		{
			this.TypedContent.SelectedDatesChanged += TypedContent_SelectedDatesChanged;
		}
		void TypedContent_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
		{
			Calendar calendar = (Calendar)sender;
			if (calendar.SelectedDate.HasValue)
			{
				// A cleared selection leaves SelectedDate null and is ignored, so the value keeps
				// the last picked date.
				DefaultValue = calendar.SelectedDate.Value;
			}
		}
		protected override DateTime GetValue()
		{
			return DefaultValue;
		}
		protected override void SetValue(DateTime value)
		{			
			// The time part is dropped so the calendar selects a whole day; MinValue falls back to
			// the default date.
			TypedContent.SelectedDate = value == DateTime.MinValue ? DefaultValue : value.Date;
		}
		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(sender, e);

			if (e.PropertyName == "DefaultValue")
			{
				// Uses base.DefaultValue so the calendar shows the stored date, not the today
				// fallback from the override.
				TypedContent.SelectedDate = base.DefaultValue;
				TypedContent.DisplayDate = base.DefaultValue;
			}
			if (e.PropertyName == "StaticInput")
			{
				if (!this.StaticInput)
				{
					// Turning StaticInput off resets the date to the current moment, including the
					// time of day.
					DefaultValue = System.DateTime.Now;
				}
			}
		}
	}
}
