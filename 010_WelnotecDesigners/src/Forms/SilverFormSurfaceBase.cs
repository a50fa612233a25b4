using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DecisionsFramework;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms
{
    /// <summary>
    /// Base of the form surfaces (designer, preview and run surfaces). The surface is a grid whose
    /// first child is its Content (the root container, or a scroll viewer holding it) and whose
    /// other children are adorner layers laid over the content. It holds the form-level data
    /// that is saved with the form: the root container, the form's input data, custom rules,
    /// data flows and background.
    /// </summary>
    public abstract class SilverFormSurfaceBase : Grid, ISilverFormSurface, INotifyPropertyChanged, IWritable, IReadComplete, IValidationSource
    {
        private UIElement content;
        private string formBackgroundId;

        public event SilverFormContainerEventHandler ComponentSelected;
        public event SilverFormContainerEventHandler ComponentAdded;
        public event SilverFormContainerEventHandler ComponentRemoved;
        public event EventHandler RootContainerChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The element shown under the adorner layers.
        /// </summary>
        [PropertyHidden]
        public UIElement Content
        {
            get { return content; }
            set
            {
                if (content == value)
                    return;
                if (content != null)
                    Children.Remove(content);
                content = value;
                if (content != null)
                    Children.Insert(0, content);
            }
        }

        [PropertyHidden]
        public abstract ISilverFormContainer RootContainer { get; set; }

        [PropertyHidden]
        public abstract SilverEnvironmentState EnvironmentState { get; }

        public abstract RootContainerType RootContainerType { get; set; }

        /// <summary>
        /// The registration id of the element shown on this surface.
        /// </summary>
        [PropertyHidden]
        public string FormId { get; set; }

        [PropertyHidden]
        public string ElementRegistrationId
        {
            get { return FormId; }
        }

        [PropertyHidden]
        public FormInputDataDescription[] InputData { get; set; }

        // The rules run on a running form only, so a page's surface doesn't show them.
        [PropertyClassification(0, "Validation Rules", "Rules")]
        [BooleanPropertyHidden("IsPage")]
        public FormCustomRule[] CustomRules { get; set; }

        [PropertyClassification(3, "Data Flows", "Rules")]
        [BooleanPropertyHidden("IsPage")]
        public FormDataFlow[] DataFlows { get; set; }

        /// <summary>Rules that show/hide or enable/disable controls of the running form.</summary>
        [PropertyClassification(1, "Visibility Rules", "Rules")]
        [BooleanPropertyHidden("IsPage")]
        public FormVisibilityRule[] VisibilityRules { get; set; }

        /// <summary>Rule groups that pick an outcome of the running form when all their rules pass.</summary>
        [PropertyClassification(2, "Outcome Rules", "Rules")]
        [BooleanPropertyHidden("IsPage")]
        public FormOutcomeRuleGroup[] OutcomeRuleGroups { get; set; }

        /// <summary>The outcomes whose validation runs as soon as the form shows.</summary>
        [PropertyHidden]
        public string[] RunOutcomeRulesAtStartup { get; set; }

        private string formTitle;

        /// <summary>
        /// The title a window showing the form carries.
        /// </summary>
        [PropertyClassification(0, "Form Title", "Form")]
        public string FormTitle
        {
            get { return formTitle; }
            set
            {
                formTitle = value;
                OnPropertyChanged("FormTitle");
            }
        }

        /// <summary>
        /// Pages cannot take a form background; forms, end forms and backgrounds can.
        /// </summary>
        [PropertyHidden]
        public bool CanHaveFormBackground { get; set; }

        [PropertyHidden]
        public virtual bool IsPage
        {
            get { return !CanHaveFormBackground; }
        }

        [PropertyHidden]
        public virtual bool IsForm
        {
            get { return CanHaveFormBackground; }
        }

        /// <summary>
        /// The registration id of the form background drawn behind this form.
        /// </summary>
        [PropertyHidden]
        public string FormBackgroundId
        {
            get { return formBackgroundId; }
            set
            {
                if (formBackgroundId == value)
                    return;
                formBackgroundId = value;
                OnPropertyChanged("FormBackgroundId");
                RefreshFormBackground();
            }
        }

        /// <summary>
        /// The form background drawn behind this form's components, while one is set.
        /// </summary>
        [PropertyHidden]
        public PreviewSurface BackgroundSurface { get; private set; }

        /// <summary>
        /// Prepares the background surface before it loads; by default it takes no input, so
        /// clicks reach this form.
        /// </summary>
        protected virtual void SetupBackgroundSurface(PreviewSurface background)
        {
            background.IsHitTestVisible = false;
        }

        /// <summary>
        /// Replaces the background shown behind the form with the one FormBackgroundId names; it
        /// is loaded on a background worker.
        /// </summary>
        protected void RefreshFormBackground()
        {
            if (BackgroundSurface != null)
            {
                Children.Remove(BackgroundSurface);
                BackgroundSurface = null;
            }
            if (!CanHaveFormBackground || string.IsNullOrWhiteSpace(FormBackgroundId))
                return;

            PreviewSurface background = new PreviewSurface("formBackground", new Dictionary<string, string> { { "registrationId", FormBackgroundId } });
            SetupBackgroundSurface(background);
            BackgroundSurface = background;
            Panel.SetZIndex(background, -1);
            Children.Add(background);
            new NorbeTix.UI.Controls.Workers.BackgroundWorker(false).Start(w =>
            {
                try { background.Initialize(w); }
                finally { OnBackgroundSurfaceInitialized(background); }
            });
        }

        /// <summary>
        /// Called on the worker once the background surface has loaded (or failed to).
        /// </summary>
        protected virtual void OnBackgroundSurfaceInitialized(PreviewSurface background)
        {
        }

        public bool AddChild(ISilverFormComponent child, Point location, Size offset)
        {
            ISilverFormContainer root = RootContainer;
            if (root == null)
                return false;
            return root.AddChild(child, new GlobalPoint(this, location), new Point(offset.Width, offset.Height));
        }

        /// <summary>
        /// All components on the surface: the root container and everything nested in it.
        /// </summary>
        public IEnumerable<ISilverFormComponent> GetComponents()
        {
            return RootContainer.EnumerateChildrenAndSelf();
        }

        public IEnumerable<ISilverFormComponent> FilterChildren(Predicate<ISilverFormComponent> verb)
        {
            return GetComponents().Where(c => verb(c));
        }

        [PropertyHidden]
        public bool IsBusy
        {
            get { return GetComponents().OfType<SilverFormComponentBase>().Any(c => c.IsBusy); }
        }

        protected virtual void OnComponentAdded(ISilverFormContainer source, SilverFormContainerEventArgs args)
        {
            // A new data component, or one with a default name of its own, is named by its kind
            // (GetDefaultName). Others (an image button, whose name is its outcome) stay unnamed.
            foreach (ISilverFormComponent item in args.Target.EnumerateChildrenAndSelf())
                if ((item is ISilverFormDataProducer || item is ISilverFormCustomDefaultName) && string.IsNullOrEmpty(item.ComponentName))
                    item.ComponentName = item.GetDefaultName();
            if (ComponentAdded != null)
                ComponentAdded(source, args);
        }

        protected virtual void OnComponentRemoved(ISilverFormComponent target)
        {
            if (ComponentRemoved != null)
                ComponentRemoved(RootContainer, new SilverFormContainerEventArgs(target));
        }

        protected void OnComponentAdorned(ISilverFormContainer source, SilverFormContainerEventArgs args)
        {
            if (ComponentSelected != null)
                ComponentSelected(source, args);
        }

        protected void OnRootContainerChanged()
        {
            if (RootContainerChanged != null)
                RootContainerChanged(this, EventArgs.Empty);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Applies a changed design size; the surfaces that have one override this.
        /// </summary>
        protected virtual void UpdateSize()
        {
            InvalidateMeasure();
        }

        public virtual IAdornerLayer GetAdornerLayer()
        {
            return GetAdornerLayer("default");
        }

        /// <summary>
        /// Layers are found by id (kept in Tag, as ids like "selection layer" are no valid WPF
        /// name) among the surface's children and created on first request.
        /// </summary>
        public IAdornerLayer GetAdornerLayer(string id)
        {
            var layer = Children.OfType<FrameworkElement>().FirstOrDefault(ui => ui is IAdornerLayer && Equals(ui.Tag, id)) as IAdornerLayer;
            if (layer == null)
            {
                var ui = new AdornerLayer
                {
                    Tag = id,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Width = double.NaN,
                    Height = double.NaN
                };
                Children.Add(ui);
                layer = ui;
            }
            return layer;
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            foreach (IValidationSource source in (CustomRules ?? new FormCustomRule[0]).Cast<IValidationSource>().Concat(DataFlows ?? new FormDataFlow[0]))
                if (source != null)
                    issues.AddRange(source.GetValidationIssues() ?? new ValidationIssue[0]);
            return issues.ToArray();
        }

        /// <summary>
        /// The elements this surface itself links to: its form background.
        /// </summary>
        public DecisionsFramework.Design.ElementUsageData[] GetElementUsages()
        {
            if (string.IsNullOrWhiteSpace(FormBackgroundId))
                return new DecisionsFramework.Design.ElementUsageData[0];
            return new[] { new DecisionsFramework.Design.ElementUsageData { ToEntityId = FormBackgroundId, Role = "FormBackground" } };
        }

        /// <summary>
        /// Releases the components when the surface is closed: each is disposed and the root is
        /// detached.
        /// </summary>
        public void Cleanup()
        {
            ISilverFormContainer root = RootContainer;
            if (root == null)
                return;
            foreach (SilverFormComponentBase component in GetComponents().OfType<SilverFormComponentBase>().ToArray())
                component.Dispose();
            root.Surface = null;
            Content = null;
        }

        #region Persistence

        public virtual void Read(ReadStream stream)
        {
            InputData = stream.GetValue<FormInputDataDescription[]>("InputData", null);
            CustomRules = stream.GetValue<FormCustomRule[]>("CustomRules", null);
            DataFlows = stream.GetValue<FormDataFlow[]>("DataFlows", null);
            VisibilityRules = stream.GetValue<FormVisibilityRule[]>("VisibilityRules", null);
            OutcomeRuleGroups = stream.GetValue<FormOutcomeRuleGroup[]>("OutcomeRuleGroups", null);
            RunOutcomeRulesAtStartup = stream.GetValue<string[]>("RunOutcomeRulesAtStartup", null);
            FormBackgroundId = stream.GetValue<string>("FormBackgroundId", null);
            formTitle = stream.GetValue<string>("FormTitle", null);
            ISilverFormContainer root = stream.GetValue<ISilverFormContainer>("RootContainer", null);
            if (root != null)
                RootContainer = root;
        }

        public virtual void Save(WriteStream stream)
        {
            stream.Add("InputData", InputData);
            stream.Add("CustomRules", CustomRules);
            stream.Add("DataFlows", DataFlows);
            stream.Add("VisibilityRules", VisibilityRules);
            stream.Add("OutcomeRuleGroups", OutcomeRuleGroups);
            stream.Add("RunOutcomeRulesAtStartup", RunOutcomeRulesAtStartup);
            stream.Add("FormBackgroundId", formBackgroundId);
            stream.Add("FormTitle", formTitle);
            stream.Add("RootContainer", RootContainer);
        }

        public virtual void ReadComplete()
        {
            OnPropertyChanged("RootContainer");
        }

        #endregion
    }
}
