 /*
  * Hosts a CaptureImage control in a Grid and turns a frozen capture into a PNG file that the form
  * outputs. Camera setup runs only in the runtime environment. When the control signals a freeze,
  * the image is encoded and stored, and the single "Image Captured" outcome is selected on the
  * form surface. ProduceData then wraps the stored bytes as CapturedImage.png under DataName.
  * Every outcome and required-output list is built from that one constant path.
  */
 using System.Windows.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Collections.Generic;
using NorbeTix.UI.Providers;
using DecisionsFramework;
using DecisionsFramework.Data.DataTypes;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using ImageTools;
using ImageTools.IO.Png;
using System.IO;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Components
{
	[SilverComponent("Capture Image Panel")]
	public class SilverCaptureImagePanel : ContentBase<Grid>, ISilverFormOutcomePathProvider, ISilverFormDataProducer, IReadComplete, IRuntimeValidationProvider
	{

		/// <summary>
		/// Unlike CssClass, setting DataName raises no change notification.
		/// </summary>
		string dataName;

		[WritableValue]
		[PropertyClassification(0, "DataName", new string[] { "Data" })]
		public override string DataName
		{
			get { return dataName; }
			set { dataName = value; }
		}

		private string[] paths;
		[PropertyHidden]
		public string[] Paths
		{
			// The getter always returns the single constant path, whatever was assigned.
			get { return new string[] { Path_ImageCaptured }; }
			set { paths = value; }
		}
		
		[PropertyClassification(3, "Required Outcome Scenarios", new[] { "Data" })]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] RequiredOnOutputs
		{
			// The setter discards values, so the designer always shows the constant path as
			// required.
			get { return Paths; }
			set { }
		}

		[PropertyClassification(4, "Optional Outcome Scenarios", new[] { "Data" })]
		[StringList("OutcomePaths", "no outcome paths")]
		public string[] OptionalOnOutputs
		{
			get { return new string[0]; }
			set { }
		}

		[PropertyHidden]
		public string[] OutcomePaths
		{
			get { return new string[] { Path_ImageCaptured }; }
			set { }
		}

		private string cssClass;
		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
		[SelectStringEditor("CssClassList")]
		public string CssClass
		{
			get
			{
				return cssClass;
			}
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		/// <summary>
		/// Builds one scenario per required path, each declaring a FileData output named by
		/// DataName. With one path, this yields exactly one scenario.
		/// </summary>
		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> result = new List<OutcomeScenarioData>();

				foreach (string path in RequiredOnOutputs ?? new string[0])
				{
					result.Add(new OutcomeScenarioData(path, new[]{
						new DataDescription(new DecisionsNativeType(typeof(FileData)), DataName, false, false, false)}));
				}
				return result.ToArray();
			}
		}


		string[] ISilverFormDataProducer.RequiredOnOutputs
		{
			get { return Paths; }
		}

		string[] ISilverFormDataProducer.OptionalOnOutputs
		{
			get { return new string[0]; }
		}

		public string[] PossibleOutcomeNames
		{
			get { return Paths; }
		}


		private const string Path_ImageCaptured = "Image Captured";

		/// <summary>
		/// Created during field initialisation, so it exists before the constructor body adds it to
		/// the grid.
		/// </summary>
		CaptureImage captureImageControl = new CaptureImage();

		public SilverCaptureImagePanel()
			: base(new System.Windows.Size(320, 320))
		{
			this.TypedContent.Children.Add(this.captureImageControl);
			
			captureImageControl.HideSave();
			// The freeze event is the only trigger that produces output data and selects the
			// outcome.
			captureImageControl.DoOnFreeze += new CaptureImage.OnFreeze(DoThisOnFreeze);
		}
			 
		private void DoThisOnFreeze()
		{
			var formPanel = this.GetProvidedStuff<ISilverRuntimeFormSurface>();
			// Without a runtime form surface there is no outcome to select, so the capture is
			// ignored and the stored bytes stay unchanged.
			if (formPanel == null) return;

			if (captureImageControl.CapturedImage == null)
				
				this.internalCapturedImageData = null;
			else
			{
				
				var filteredImage = captureImageControl.CapturedImage.ToImage();
				// Encodes to PNG through ImageTools, so the bytes match the .png name given in
				// ProduceData.
				var encoder = new PngEncoder();
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				encoder.Encode(filteredImage, stream);
				this.internalCapturedImageData = stream.ToArray();
			}


			// Selecting the path lets the form collect data, which ends up in ProduceData reading
			// internalCapturedImageData. The bytes therefore have to be stored first.
			formPanel.SelectPath(Path_ImageCaptured, true);

		}

		
		private byte[] internalCapturedImageData;

		public override void Initialize()
		{
			base.Initialize();

			// In design mode the panel is only drawn, and no capture device is set up.
			if (this.EnvironmentState != SilverEnvironmentState.Runtime)
				return ;

			this.captureImageControl.SupportImageCapture();
			this.captureImageControl.SetupCapture();

			
		}

		public void ReadComplete()
		{
			
			
		}


		protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			
			base.OnPropertyChanged(sender, e);
		}

		public ValidationIssue[] GetRuntimeValidationIssues()
		{
			List<ValidationIssue> result = new List<ValidationIssue>();


			return result.ToArray();

			
		}

		

		Dictionary<string, object> ISilverFormDataProducer.ProduceData(string outcomePath)
		{
			// The outcomePath argument is ignored, because only one path exists. The bytes may be
			// null if the last freeze had no image.
			var imageFile = new FileData("CapturedImage.png", this.internalCapturedImageData);
			var dict = new Dictionary<string, object>();
			// Dictionary.Add throws ArgumentNullException if DataName is null.
			dict.Add(this.DataName, imageFile);
			return dict;

			
		}
	}
}
