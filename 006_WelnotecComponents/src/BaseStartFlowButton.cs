using Welnotec.Editors.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer;
using DecisionsFramework.ServiceLayer.Services;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Providers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using NorbeTix.UI.Themes;
using DecisionsFramework.Data.ORMapper;
using DecisionsFramework.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using DecisionsFramework.Data.DataTypes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;
using NorbeTix.UI.LocalServices;
using DecisionsFramework;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Components
{
	/// <summary>
	/// Base for buttons that start a flow, either a fixed flow picked at design time or one whose
	/// ID arrives as form data.
	/// </summary>
	public abstract class BaseStartFlowButton<T> : ContentBase<T>, ISilverFormDataConsumer, IElementLinkProvider where T : FrameworkElement, new()
	{
		private StartFlowType flowType = StartFlowType.StaticInput;
		private string dataName;
		private bool runInSameWindow;
		
		/// <summary>
		/// Flow to be generated when the selected start button is pressed.
		/// </summary>
		[WritableValue]
		[PropertyClassification(101, "Select Flow", new string[] { "Common Properties" })]
		[ElementRegistrationPickerEditor(ElementType.Flow)]
		[PropertyHiddenByValue("FlowType", StartFlowType.SelectFlow, false)]
		public string FlowID { get; set; }

		/// <summary>
		/// Choose Static Input if the FlowID doesn't change, or Flow Input if you want to dynamically generate FlowIDs and use properties of this button to start the new flow. 
		/// </summary>
		[WritableValue]
		[PropertyClassification(100, "Flow Type", new string[] { "Common Properties" })]
		public StartFlowType FlowType
		{
			get { return flowType; }
			set
			{
				flowType = value;
				OnPropertyChanged("FlowType");
			}
		}

		/// <summary>
		/// Name of the input that contains the flowID ex. CurrentFlowID, if input selected above is "Flow Input".
		/// </summary>
		[PropertyClassification(102, "Flow ID Data Name", new string[] { "Common Properties" })]
		[WritableValue]
		[PropertyHiddenByValue("FlowType", StartFlowType.FlowInput, false)]
		public override string DataName
		{
			get { return dataName; }
			 set
			{
				dataName = value;
				OnPropertyChanged("DataName");
			}
		}

		/// <summary>
		/// Runs the flow on the same screen as the current window.
		/// </summary>
		[WritableValue]
		[PropertyClassification(1, "Reuse Window", new string[] { "View" })]
		public bool RunInSameWindow
		{
			get { return runInSameWindow; }
			set
			{
				runInSameWindow = value;
				OnPropertyChanged("RunInSameWindow");
			}
		}

		[WritableValue]
		[PropertyClassification(2, "Close Current Window", new string[] { "View" })]
		[PropertyHiddenByValue("RunInSameWindow", true, true)] //it shouldn't matter if this is on if run in same window is the purpose. 
		public bool CloseExistingWindow { get; set; }

		/// <summary>
		/// Reports the linked flow as a dependency of the form; null when no flow is chosen.
		/// </summary>
		public ElementUsageData[] GetElementUsages()
		{
			if (!string.IsNullOrWhiteSpace(FlowID))
				return new[] { new ElementUsageData { ToEntityId = FlowID, Role = "Linked Flow" } };
			else
				return null;
		}

		public BaseStartFlowButton(Size size)
			: base(size)
		{

		}

		/// <summary>
		/// Takes the flow ID from incoming form data. A missing key or a null value leaves the
		/// current FlowID unchanged; a non-string value throws on the cast.
		/// </summary>
		public void ConsumeData(IDictionary<string, object> data)
		{

			if (FlowType == StartFlowType.FlowInput)
			{
				// DataName must be non-null here, as ContainsKey throws on a null key; validation
				// flags an empty DataName only at design time.
				if (data.ContainsKey(this.DataName))
				{
					var flowIDObj = data[this.DataName];
					if (flowIDObj != null)
					{
						this.FlowID = (string)flowIDObj;
					}
				}
			}

			// since we are in the web environment, there could be a built in way of determining this info. 
			if (FlowType == StartFlowType.StaticInput)
			{
				// In StaticInput mode a "CurrentFlowID" supplied by the host overrides the flow
				// picked at design time.
				if (data.ContainsKey("CurrentFlowID"))
				{
					var flowIDObj = data["CurrentFlowID"];
					if (flowIDObj != null)
					{
						this.FlowID = (string)flowIDObj;
					}
				}
			}

		}

		public DataDescription[] InputData
		{
			get
			{
				// Declares the string input only in FlowInput mode with a name set, so the
				// designer offers a mapping only when it is used.
				if (!string.IsNullOrEmpty(this.DataName) && FlowType == StartFlowType.FlowInput)
					return new[] { new DataDescription(new DecisionsNativeType(typeof(string)), dataName, false, false, true) };
				else
					return null;
			}

		}



		public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> result = new List<ValidationIssue>();

			result.AddRange(base.GetValidationIssues());//get all the base's validation issues and put them into this class's issue list.

			// Fatal because in FlowInput mode there would be no input to read the flow ID from.
			if (FlowType == StartFlowType.FlowInput && string.IsNullOrEmpty(this.DataName))
			{
				result.Add(new ValidationIssue(this, "Property DataName must be supplied", null, BreakLevel.Fatal, "DataName"));
			}

			return result.ToArray();

		}

		/// <summary>
		/// The start button executes the method associating FlowID to a physical flow.
		/// </summary>
		public void StartFlow()
		{
			// With no flow ID the button does nothing.
			if (!string.IsNullOrEmpty(this.FlowID))
			{
				var navService = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
				if (navService != null)
				{
					if (RunInSameWindow)
					{
						// Runs in the current form surface; no new window is opened in this case.
						navService.Run(this.FlowID);
					}
					else if (CloseExistingWindow)
					{
						// Closing only applies when a new window will be opened; with
						// RunInSameWindow set this branch is skipped.
						navService.Close(true); //close if this is an extent in the superform
					}

				}

				// Runs even when no form surface was found, so a new-window start does not depend
				// on the surface.
				if (!RunInSameWindow)
				{
					// Open a new window
					LocalServicesHelper.DesignerService.RunFlow(this.FlowID, null);
				}
			}
		}



	}
}
