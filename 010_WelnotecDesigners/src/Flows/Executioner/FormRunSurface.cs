/*
 * Runs a designed form as one step of a flow at run time. RunForm stores the instruction, incoming
 * data, form id and timestamps, then starts Initialize, which works off the UI thread: it runs the
 * base initialization, waits for any background surface, pushes the incoming data into the form's
 * components, then runs startup validation and rules. SelectPath sends the chosen outcome and data
 * to the form service on a worker thread, clears the surface and raises FormExecutionEnded with
 * the service's reply. A grey overlay with a spinner covers the surface during loading and
 * processing; the isLoading flag keeps HideSpinner from removing it while Initialize is still
 * running.
 */
using System;
using NorbeTix.UI.Controls;
using DecisionsFramework.Design.ConfigurationStorage;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using NorbeTix.UI;
using NorbeTix.UI.Workers;
using NorbeTix.UI.LocalServices;
using DecisionsFramework.Design.Form;
using DecisionsFramework.Design.Flow.Service.Execution;
using DecisionsFramework.SL;
using NorbeTix.UI.Providers;
using Welnotec.Designers.Forms;
using Welnotec.Designers.Forms.Runtime;
using NorbeTix.UI.Core;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Welnotec.Designers.Flows.Executioner
{
    public sealed class FormRunSurface : BaseFormRunSurface
    {
        public FormRunSurface()
            : base()
        {
            // Created idle; ShowSpinner starts it and HideSpinner stops it.
            spinner = new SilverSpinner()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                IsSpinning = false,
                IsTabStop = false
            };
 
            // Opaque grey overlay that starts collapsed and stretches to fill the surface;
            // ShowSpinner makes it visible and may swap its brush for a translucent one.
            var newSpinnerPanel = new Grid()
            {
                Background = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192)),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Children = { spinner },
                Visibility = Visibility.Collapsed
            };

            spinnerPanel = newSpinnerPanel;

            Children.Add(spinnerPanel);
        }

        /// <summary>
        /// Must run before Initialize, because Initialize and GetData read the instruction, data,
        /// form id and timestamp stored here. Called on the UI thread, Initialize hands itself to a
        /// background thread, so this call returns without waiting for the form to load.
        /// </summary>
        internal void RunForm(BaseFormInSessionInstruction instruction, Dictionary<string, object> data, string formId)
        {
            this.currentInstruction = instruction;
            this.flowTrackingId = instruction.FlowTrackingId;
            this.stepTrackingId = instruction.StepTrackingId;

            this.currentFormId = formId;
            this.currentData = data;

            this.formTimeStamp = instruction.TimeStamp;
            this.backgroundFormTimeStamp = instruction.BackgroundFormTimeStamp;

            Initialize(new BackgroundWorkerSafeWrapper(Worker));

            // Preloading runs on its own thread, and only when the instruction lists at least one
            // form.
            if (instruction.PreloadFormList != null && instruction.PreloadFormList.Length > 0)
            {
                SilverDispatcher.StartSafeThread<PreloadFormInformation[]>(PreloadForms, instruction.PreloadFormList);
            }
        }

        /// <summary>
        /// The cache service's return values are discarded, so the loop runs only for the effects
        /// of those calls; the worker wraps null.
        /// </summary>
        private void PreloadForms(PreloadFormInformation[] formInfos)
        {
            if (formInfos == null || formInfos.Length == 0) return;

            IBackgroundWorker worker = new BackgroundWorkerSafeWrapper(null);
            foreach (PreloadFormInformation formInfo in formInfos)
            {
                LocalServicesHelper.FormsCacheService.LoadFormDataFromCache(formInfo.FormId, formInfo.TimeStamp, worker);
            }
        }

        public override SilverEnvironmentState EnvironmentState
        {
            get
            {
                return SilverEnvironmentState.RunTime;
            }
        }

        /// <summary>
        /// When called on the UI thread, it restarts itself on a new thread and returns, so the
        /// body below always runs off the UI thread and reaches the UI only through
        /// SilverDispatcher.
        /// </summary>
        public override void Initialize(IBackgroundWorker worker)
        {
            if (SilverDispatcher.IsOnUIThread) 
            {
                SilverDispatcher.StartThread<IBackgroundWorker>(Initialize, worker);
                return;
            }

            try
            {
                isLoading = true;
                ShowSpinner();
                // The instruction and data are set on the UI thread before base.Initialize runs,
                // so the base class can use them.
                SilverDispatcher.Send(
                    new Action<BaseFormInSessionInstruction, Dictionary<string, object>>((x, y) =>
                        {
                            CurrentInstruction = x;
                            CurrentFormData = y;
                        }), this.currentInstruction,
                        this.currentData);

                base.Initialize(worker);

                // Blocks until OnBackgroundSurfaceInitialized signals; the event is null when no
                // background surface was set up, and then there is no wait.
                backgroundInitializeEvent?.WaitOne();
                worker.ShowMessage("consuming form data...");
                // Data is pushed only after the background surface is ready, so its components can
                // receive the data as well.
                SilverDispatcher.SafeSend<Dictionary<string, object>>(SetIncomeData, this.currentData);

                worker.ShowMessage("running startup validation...");
                SilverDispatcher.SafeSend(RunStartupValidation);

                worker.ShowMessage("running startup rules...");
                RunStartupRules();

                // isLoading must be cleared before HideSpinner is called, otherwise HideSpinner
                // returns without hiding anything.
                isLoading = false;
                SilverDispatcher.Send(HideSpinner);

                this.selectedPath = null;
                worker.ShowMessage("waiting for outcome path selection");
            }
            catch (Exception ex)
            {
                // Same ordering on failure, so the overlay is not left covering the surface after
                // the error popup.
                isLoading = false;
                SilverDispatcher.Send(HideSpinner);
                SilverErrorPopup.ShowErrorPopup(ex);
            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// The portal setting decides whether the overlay appears; a null PortalSettings counts as
        /// off. Example: setting off and overrideSettings true gives displaySpinner true and
        /// isOverridden true, so a translucent (alpha 175) panel appears with the spinner
        /// collapsed. Setting on with an override gives the translucent panel with a running
        /// spinner.
        /// </summary>
        protected override void ShowSpinner(bool overrideSettings = false) 
        {
            if(!SilverDispatcher.IsOnUIThread) 
            {
                SilverDispatcher.Send<bool>(ShowSpinner, overrideSettings);
                return;
            }

            bool displaySpinner = LocalServicesHelper.PortalSettingsService.PortalSettings != null && LocalServicesHelper.PortalSettingsService.PortalSettings.ShowSpinnerForFlowRuntime;
            bool isOverridden = false;

            if (overrideSettings && !displaySpinner)
            {
                displaySpinner = true;
                isOverridden = true;
            }
            
            if (displaySpinner)
            {
                this.spinnerPanel.Visibility = Visibility.Visible;

                if (overrideSettings) spinnerPanel.Background = new SolidColorBrush(Color.FromArgb(175, 192, 192, 192));
                else spinnerPanel.Background = new SolidColorBrush(Color.FromArgb(255, 192, 192, 192));

                if(!isOverridden)
                {
                    spinner.Visibility = Visibility.Visible;
                    spinner.IsSpinning = true;
                }
                else
                {
                    spinner.Visibility = Visibility.Collapsed;
                }

                InvalidateArrange();
            }
        }
        
        /// <summary>
        /// While isLoading is set this does nothing; the flag is checked on the calling thread
        /// before the call is moved to the UI thread.
        /// </summary>
        protected override void HideSpinner() 
        {
            if (this.isLoading) return;

            if(!SilverDispatcher.IsOnUIThread) 
            {
                SilverDispatcher.Send(HideSpinner);
                return;
            }
            
            this.spinnerPanel.Visibility = Visibility.Collapsed;
            spinner.IsSpinning = false;
        }

        /// <summary>
        /// Reads the form by the id and timestamp that RunForm stored.
        /// </summary>
        protected override byte[] GetData(IBackgroundWorker worker)
        {
            return LocalServicesHelper.FormsCacheService.LoadFormDataFromCache(this.currentFormId, this.formTimeStamp, worker);
        }

        /// <summary>
        /// Closes the window provided to this surface; if there is none, nothing happens.
        /// </summary>
        public override void Close(bool? dialogResult)
        {
            var window = this.GetProvidedStuff<ISilverWindow>();
            window?.Close(dialogResult);
        }

        /// <summary>
        /// Clears the designed size and every child, spinner overlay included, then gives the
        /// controller the flow id so it can restart. Without a controller, the surface is only
        /// cleared.
        /// </summary>
        public override void Run(string flowId)
        {
            DesignedSize = Size.Empty;
            Children.Clear();

            FormRunSurfaceController controller = this.GetProvidedStuff<FormRunSurfaceController>();
            if (controller != null)
            {
                controller.WindowSize = Size.Empty;
                controller.Initialize(new Dictionary<string, string>() { { "flowId", flowId } }, null);
            }
        }

        /// <summary>
        /// Runs on a background thread the same way Initialize does. The tracking ids come from
        /// RunForm. On success the surface is cleared on the UI thread before FormExecutionEnded is
        /// raised; if the service call throws, an error popup appears and the event is not raised.
        /// </summary>
        protected override void SelectPath(string outcomePath, Dictionary<string, object> data)
        {
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread<string, Dictionary<string, object>>(SelectPath, outcomePath, data);
                return;
            }

            try
            {
                ShowSpinner();

                FormServiceClient client = new DecisionsFramework.Design.Form.FormServiceClient();
                var result = client.ProcessForm(SilverServices.Context, this.flowTrackingId, this.stepTrackingId, outcomePath, data.ToDataPairArray());
                SilverDispatcher.Send(ClearSurface);
                if (this.FormExecutionEnded != null)
                {
                    FormExecutionEnded(result);
                }
                ClientEventsHandler.GetNow();
            }
            catch (Exception ex)
            {
                SilverErrorPopup.ShowException("Form Processing Error", "Error processing the Form", ex);
            }
            finally
            {
                // isLoading is false here, so this hides the overlay on success and on failure.
                SilverDispatcher.Send(HideSpinner);
            }
        }

        public event Action<FlowExecutionStateInstruction> FormExecutionEnded;

        public event Action<string, Size> ReadCompleted;

        /// <summary>
        /// Detaches the root container from the surface, disposes it when it is IDisposable, then
        /// resets the background id, title and designed size, and raises a change notice for
        /// DesignedSize.
        /// </summary>
        private void ClearSurface()
        {
            if (this.RootContainer != null)
            {
                this.RootContainer.Surface = null;
                if (this.RootContainer is IDisposable) ((IDisposable)(this.RootContainer)).Dispose();
                this.RootContainer = null;
            }

            if (this.CanHaveFormBackground) this.FormBackgroundId = string.Empty;

            this.FormTitle = string.Empty;

            this.DesignedSize = Size.Empty;
            OnPropertyChanged(nameof(DesignedSize));
        }

        /// <summary>
        /// Requires RootContainer to be set. One FormDataDictionary is built and passed to each
        /// component that consumes data; other components are skipped.
        /// </summary>
        internal void SetIncomeData(Dictionary<string, object> data)
        {
            FormDataDictionary formData = new FormDataDictionary(data);
            foreach(ISilverFormComponent component in this.RootContainer.EnumerateChildren())
            {
                ISilverFormDataConsumer consumer = component as ISilverFormDataConsumer;
                if(consumer == null)
                {
                    continue;
                }

                consumer.ConsumeData(formData);
            }

            // Components on the background surface get the same data, but only once its root
            // container exists.
            if(this.BackgroundSurface != null && this.BackgroundSurface.RootContainer != null)
            {
                foreach (ISilverFormComponent component in this.BackgroundSurface.RootContainer.EnumerateChildren())
                {
                    ISilverFormDataConsumer consumer = component as ISilverFormDataConsumer;
                    if (consumer == null)
                    {
                        continue;
                    }

                    consumer.ConsumeData(formData);
                }
            }
        }

        /// <summary>
        /// Merges the data from each producer in enumeration order, so a later producer overwrites
        /// an earlier one for the same key: A giving {x:1} and B giving {x:2} yields x=2. Null or
        /// empty results add nothing.
        /// </summary>
        internal Dictionary<string, object> GetOutcomeData(string path)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (ISilverFormComponent component in this.RootContainer.EnumerateChildren())
            {
                ISilverFormDataProducer producer = component as ISilverFormDataProducer;
                if(producer == null)
                {
                    continue;
                }

                Dictionary<string, object> data = producer.ProduceData(path);
                if(data != null && data.Count > 0)
                {
                    foreach (string key in data.Keys) result[key] = data[key];
                }
            }

            return result;
        }

        /// <summary>
        /// An unsignaled event is created whenever a background surface is set up, so Initialize
        /// waits for it.
        /// </summary>
        protected override void SetupBackgroundSurface(PreviewSurface background)
        {
            base.SetupBackgroundSurface(background);
            this.backgroundInitializeEvent = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Releases the wait in Initialize.
        /// </summary>
        protected override void OnBackgroundSurfaceInitialized(PreviewSurface background)
        {
            if (this.backgroundInitializeEvent != null)
                this.backgroundInitializeEvent.Set();
        }

        private string currentFormId;
        private string flowTrackingId;
        private string stepTrackingId;

        private BaseFormInSessionInstruction currentInstruction;
        private Dictionary<string, object> currentData;

        /// <summary>
        /// Passed to the forms cache with the form id.
        /// </summary>
        private long? formTimeStamp;
        private long? backgroundFormTimeStamp;
        /// <summary>Set once the form background (if the form has one) has finished loading.</summary>
        private System.Threading.ManualResetEvent backgroundInitializeEvent;
        private Panel spinnerPanel = null;
        private SilverSpinner spinner = null;

        /// <summary>
        /// RunForm wraps this worker and passes it to Initialize.
        /// </summary>
        internal IBackgroundWorker Worker { get; set; }

        internal Size DesignedSize { get; private set; }

        /// <summary>
        /// Set for the whole run of Initialize; stops HideSpinner from hiding the overlay during
        /// that time.
        /// </summary>
        private bool isLoading = false;
        private string selectedPath = null;

        /// <summary>
        /// Width and height default to NaN when absent and then become 0, so a form with no saved
        /// size gets (0, 0). The size is set before base.Read runs.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            double width = stream.GetValue<double>("designerWidth", double.NaN);
            double height = stream.GetValue<double>("designerHeight", double.NaN);

            this.DesignedSize = new Size(double.IsNaN(width) ? 0.0 : width, double.IsNaN(height) ? 0.0 : height);
            OnPropertyChanged(nameof(DesignedSize));

            base.Read(stream);
        }

        /// <summary>
        /// ReadCompleted is raised after the base read finishes, with the title and the designed
        /// size read earlier.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();
            if (this.ReadCompleted != null) this.ReadCompleted(FormTitle, DesignedSize);
        }
    }
}
