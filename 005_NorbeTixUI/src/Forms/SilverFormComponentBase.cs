/*
 * Abstract base control for components placed on a form. It holds each component's identity, name,
 * tab order, requested size limits and help key, and turns changes to them into layout, tab and
 * rename side effects. Setters raise PropertyChanged through a lock-free event, and the
 * constructor subscribes the component's own OnPropertyChanged to it. As a result, a TabOrder
 * change updates TabIndex, a rename notifies the parent form, and a size change invalidates this
 * control and its visual parent. Design, preview or runtime mode is read from the container or
 * surface and cached until either is reassigned, so Initialize should run once the component is
 * placed. Read and Save persist only ComponentId here; the other settings are marked
 * WritableValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using DecisionsFramework;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.SL;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.ConfigurationStorage;

namespace NorbeTix.UI.Forms
{
    [DataMemberAccessorIgnoreParentAttribute]
    [ValidationRules]
    [CategoryClassification(-2, new string[] { COMMON_CATEGORY })]
    [ObjectEditor("Welnotec.Designers.Forms.Editors.ComponentEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ObjectEditorType.EditButton, "Edit")]
    public abstract partial class SilverFormComponentBase : ContentControl, ISilverFormComponent
    {
        // Category name shared by the class-level CategoryClassification and the Name property, so
        // both land in the same designer group.
        public const string COMMON_CATEGORY = "Common";

        // This cannot be a Writeable property since the container may have a reference to this which is wholesale saved
        private ISilverFormContainer container;

        // An explicitly assigned surface; when null, Surface falls back to the container's
        // surface.
        private ISilverFormSurface surface;
        // Cached mode; Unknown means it has not been resolved yet, and the Container and Surface
        // setters reset it so the next read asks the new parent.
        private SilverEnvironmentState environmentState;
        // Set at the end of Initialize and exposed through IsInitialized.
        private bool initialized = false;
        private bool isBusy = false;
        // Keeps the tooltip from being rebuilt: once a help message has been attached, later
        // mouse-enter events do nothing.
        private bool isToolTipSet;

        // Each new instance gets a fresh ComponentId, which Read later replaces with a stored one
        // when present. Subscribing to its own PropertyChanged is what links the property setters
        // to the tab, rename and layout reactions in OnPropertyChanged.
        protected SilverFormComponentBase()
        {
            ComponentId = Guid.NewGuid();

            container = null;
            surface = null;
            environmentState = SilverEnvironmentState.Unknown;

            PropertyChanged += OnPropertyChanged;
            MouseEnter += SilverFormComponentBase_MouseEnter;
        }

        // The tooltip is built lazily on the first hover, so components that are never hovered
        // never query the help system.
        void SilverFormComponentBase_MouseEnter(object sender, MouseEventArgs e)
        {
            SetToolTip();
        }

        // Does nothing when HelpMessageKey is empty or the help system returns no text. In those
        // cases isToolTipSet stays false, and the lookup is tried again on the next hover or
        // Initialize.
        private void SetToolTip()
        {
            if (!isToolTipSet && !String.IsNullOrEmpty(HelpMessageKey))
            {
                string helpMessage = HelpSystemHelper.GetHelpMessage(HelpMessageKey);
                if (!string.IsNullOrEmpty(helpMessage))
                {
                    // A wrapping TextBlock is used instead of a plain string so long help text
                    // breaks across lines inside the tooltip.
                    TextBlock tbTip = new TextBlock();
                    tbTip.TextWrapping = TextWrapping.Wrap;                    
                    tbTip.Text = StringUtils.ConvertCustomHtmlToAscii(helpMessage);
                    ToolTipService.SetToolTip(this, tbTip);
                    isToolTipSet = true;
                }
            }
        }
        // Previous ComponentName, held only while the ComponentName change notification is being
        // raised; the setter clears it right afterwards, so it is null at any other time.
        string oldName;
        // Central reaction to this component's own property notifications. TabOrder pushes the
        // value into TabIndex, ComponentName reports the old and new names to the parent form
        // found through the providers, and any requested size or limit triggers a relayout of this
        // control and its parent. Other property names are ignored here, but subclasses may
        // override and extend it.
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TabOrder))
            {
                OnTabIndexChanged();
            }
            else if (e.PropertyName == nameof(ComponentName))
            {
                // The parent form may be absent, for example before the component is attached, and
                // then the rename is not reported.
                ISilverForm parentForm = Providers.Extenders.GetProvidedStuff<ISilverForm>(this);
                if (parentForm != null)
                {
                    parentForm.OutcomeNameChanged(oldName, this.name);
                }                
            }
            else if (e.PropertyName == nameof(RequestedMinHeight) || e.PropertyName == nameof(RequestedMinWidth) || e.PropertyName == nameof(RequestedMaxHeight) || e.PropertyName == nameof(RequestedMaxWidth) || e.PropertyName == nameof(RequestedHeight) || e.PropertyName == nameof(RequestedWidth))
            {
                UpdateSiblingsLayout();
            }
        }

        #region ISilverFormComponentChild Implementation

        // Reassigning the container drops any explicit surface and the cached mode, so Surface and
        // EnvironmentState are derived from the new container on their next read.
        [PropertyHidden]
        public ISilverFormContainer Container
        {
            get { return container; }
            set
            {
                this.container = value;
                this.surface = null;
                this.environmentState = SilverEnvironmentState.Unknown;
            }
        }

        [PropertyHidden]
        public ISilverFormSurface Surface
        {
            // An explicit surface wins; otherwise the container's surface is used, and with
            // neither the result is null.
            get { return surface ?? (container != null ? container.Surface : null); }
            set
            {
                this.surface = value;
                this.environmentState = SilverEnvironmentState.Unknown;
            }
        }

        [PropertyHidden]
        public SilverEnvironmentState EnvironmentState
        {
            // Resolves lazily from the parent. If the parent is still Unknown, nothing useful is
            // cached, and the lookup repeats on every read until a parent reports a real state.
            get
            {
                if (environmentState == SilverEnvironmentState.Unknown)
                {
                    environmentState = ParentEnvironmentState;
                }

                return environmentState;
            }
        }

        private SilverEnvironmentState ParentEnvironmentState
        {
            get
            {
                // The container is asked before the component's own surface, so a component with
                // both follows its container.
                return (container != null ? container.EnvironmentState : ((surface != null) ? surface.EnvironmentState : SilverEnvironmentState.Unknown));
            }
        }

        #endregion

        // Applies the template first so template parts exist before the mode-specific setup. At
        // runtime or in preview, the component itself is not a tab stop, its TabIndex takes
        // TabOrder and the tooltip is prepared. In design mode it becomes a tab stop with local
        // tab navigation so the designer can move focus within it.
        public virtual void Initialize()
        {
            this.ApplyTemplate();
            if (!string.IsNullOrEmpty(HelpMessageKey))
                DecisionsFramework.SL.HelpSystemHelper.EnsureHelpMessageKeyExists(HelpMessageKey);
            if (!this.IsInDesignMode)
            {
                this.IsTabStop = false;
                this.OnTabIndexChanged();
                SetToolTip();
            }
            else
            {
                this.IsTabStop = true;
                this.TabNavigation = KeyboardNavigationMode.Local;
            }

            initialized = true;
        }

        // True only after Initialize has finished; the flag is never reset.
        protected bool IsInitialized
        {
            get { return initialized; }
        }

        [PropertyHidden]
        public virtual bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                // Repeated assignments of the same value raise no notification.
                if (isBusy == value)
                    return;

                this.isBusy = value;
                this.OnPropertyChanged("IsBusy");
            }
        }


        #region IFormInformationProvider Implementation

        // Default is an empty string; subclasses that expose form information override this.
        public virtual string GetInformation()
        {
            return String.Empty;
        }

        #endregion

        // Receives the outer slot size, removes this control's margins and stores the rest both as
        // the fallback used by MeasureOverride and as Width and Height. For example, width 200
        // with left and right margins of 10 gives 180, and a slot smaller than the margins gives
        // 0. Layout is invalidated only when one of the four values actually changed.
        public void SetSize(double width, double height)
        {
            bool changed = false;

            width = Math.Max(0, width - this.Margin.Left - this.Margin.Right);
            height = Math.Max(0, height - this.Margin.Top - this.Margin.Bottom);


            if (availableWidth != width)
            {
                availableWidth = width;
                changed = true;
            }

            if (availableHeight != height)
            {
                availableHeight = height;
                changed = true;
            }

            if (Width != width)
            {
                Width = width;
                changed = true;
            }

            if (Height != height)
            {
                Height = height;
                changed = true;
            }

            if (changed)
                UpdateSiblingsLayout();
        }

        // Invalidates measure and arrange on this control and on its visual parent, so the parent
        // recomputes the positions of its other children too. With no visual parent, only this
        // control is invalidated.
        protected void UpdateSiblingsLayout()
        {
            this.InvalidateMeasure();
            this.InvalidateArrange();

            UIElement parent = VisualTreeHelper.GetParent(this) as UIElement;
            if (parent != null)
            {
                parent.InvalidateMeasure();
                parent.InvalidateArrange();
            }
        }

        // NaN until SetSize has been called; MeasureOverride treats NaN as "no size given" and
        // falls back to 0.
        private double availableWidth = Double.NaN;
        private double availableHeight = Double.NaN;

        // Chooses each dimension in steps. First it takes RequestedWidth, or the offered width if
        // the requested one is NaN or infinite. An infinite offer falls back to the larger of
        // requested and minimum width, and a NaN then becomes the SetSize width or 0. The result
        // is capped at the offered width. Example: RequestedWidth 150 with 100 offered gives 100.
        // If the result is still 0, NaN or infinite, it grows to the widest child. For example,
        // RequestedWidth NaN, offered width infinite and no SetSize call give 0, so the children's
        // widths decide.
        protected override Size MeasureOverride (Size availableSize)
        {
            double w = RequestedWidth;
            double h = RequestedHeight;

            if (Double.IsNaN(w) || double.IsInfinity(w))
                w = availableSize.Width;

            if (Double.IsNaN(h) || double.IsInfinity(h))
                h = availableSize.Height;

            if (Double.IsInfinity(w))
                w = Math.Max(RequestedWidth, RequestedMinWidth);

            if (Double.IsNaN(w))
                w = (Double.IsNaN(availableWidth) ? 0 : availableWidth);

            if (Double.IsInfinity(h))
                h = Math.Max(RequestedHeight, RequestedMinHeight);

            if (Double.IsNaN(h))
                h = (Double.IsNaN(availableHeight) ? 0 : availableHeight);

            if (availableSize.Width < w)
                w = availableSize.Width;

            if (availableSize.Height < h)
                h = availableSize.Height;

            // A dimension counts as undefined when it is zero, NaN or infinite. Only undefined
            // dimensions are widened by the children; a defined one stays as computed.
            bool isWUndefined = (Double.IsNaN(w) || Double.IsInfinity(w) || w == 0);
            bool isHUndefined = (Double.IsNaN(h) || Double.IsInfinity(h) || h == 0);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(this); i++)
            {
                UIElement child = VisualTreeHelper.GetChild(this, i) as UIElement;
                if (child == null)
                    continue;

                // Every child is measured against the full offered size, even when this control's
                // own size is already fixed, so each child's DesiredSize is up to date.
                child.Measure(availableSize);
                if (isWUndefined)
                    w = Math.Max(w, child.DesiredSize.Width);

                if (isHUndefined)
                    h = Math.Max(h, child.DesiredSize.Height);
            }

            return new Size(w, h);
        }

        // In design mode TabIndex is left alone so designer focus order is not disturbed.
        // Otherwise TabIndex mirrors TabOrder.
        protected virtual void OnTabIndexChanged()
        {
            if (this.IsInDesignMode)
                return;

            this.TabIndex = tabOrder;
        }

        #region IWritable implementation

        /// <summary>
        /// Writeable property not wanted since this guid is stored by the base form
        /// </summary>
        [PropertyHidden]
        public Guid ComponentId { get; protected set; }

        #endregion

        protected bool IsInDesignMode
        {
            get
            {
                // Any state other than Preview or Runtime, including Unknown, counts as design
                // mode, so a component with no container or surface behaves as if in the designer.
                return !this.IsInPreviewMode && !this.IsInRuntimeMode;
            }
        }

        protected bool IsInPreviewMode
        {
            get
            {
                return EnvironmentState == SilverEnvironmentState.Preview;
            }
        }

        protected bool IsInRuntimeMode
        {
            get
            {
                return EnvironmentState == SilverEnvironmentState.Runtime;
            }
        }

        #region IWritable Implementation

        // A stored ComponentId replaces the one made by the constructor. If the stream has none,
        // the constructor's id stays, and a stored empty Guid is replaced by a new one, so
        // ComponentId is never left empty after reading.
        public virtual void Read(ReadStream stream)
        {
            if (stream.ContainsValue("ComponentId"))
                ComponentId = stream.GetValue<Guid>("ComponentId");

            if(ComponentId == Guid.Empty)
            {
                ComponentId = Guid.NewGuid();
            }
        }

        // Only the id is written here; subclasses that persist more should override and call this.
        public virtual void Save(WriteStream stream)
        {
            stream.Add("ComponentId", this.ComponentId);
        }

        #endregion

        #region Common Properties (TabIndex, Name)

        private int tabOrder;

        [PropertyClassification(0, "Tab Index", "Tab Navigation")]
        [WritableValue]
        public virtual int TabOrder
        {
            get
            {
                return tabOrder;
            }
            // Equal values raise nothing. A change raises TabOrder, which OnPropertyChanged turns
            // into a TabIndex update outside design mode.
            set
            {
                if (this.tabOrder == value)
                    return;

                this.tabOrder = value;                
                this.OnPropertyChanged("TabOrder");
            }
        }

        private string name;
        [PropertyClassification(0, "Name", new string[] { COMMON_CATEGORY })]
        [WritableValue]
        public virtual string ComponentName
        {
            get { return name; }
            set
            {
                // oldName is filled only for the duration of the notification so that
                // OnPropertyChanged can pass both names to the parent form, then reset to null.
                if(name != value)
                {
                    oldName = name;
                    name = value;
                    this.OnPropertyChanged(nameof(ComponentName));
                    oldName = null;                    
                }
            }
        }
        #endregion

        #region Size Properties

        private double requestedMinHeight = Double.NaN;
        private double requestedMaxHeight = Double.NaN;
        private double requestedHeight = Double.NaN;
        private double requestedMinWidth = Double.NaN;
        private double requestedMaxWidth = Double.NaN;
        private double requestedWidth = Double.NaN;

        // When enabled, the minimum limits are seeded from the current size. When disabled, they
        // are cleared to NaN, which also hides the minimum fields in the designer through
        // PropertyHiddenByValue.
        private bool setMinSize;
        [PropertyClassification(0, "Set Min Size", "Size", "Minimum")]
        [WritableValue]
        public bool SetMinSize
        {
            get
            {
                return setMinSize;
            }
            set
            {
                // No equality check: each assignment re-applies the seeding or clearing and raises
                // SetMinSize again.
                this.setMinSize = value;
                if (value)
                {
                    if (Double.IsNaN(RequestedMinHeight))
                        RequestedMinHeight = RequestedHeight;

                    if (Double.IsNaN(RequestedMinWidth))
                        RequestedMinWidth = RequestedWidth;
                }
                else
                {
                    RequestedMinHeight = Double.NaN;
                    RequestedMinWidth = Double.NaN;
                }
                this.OnPropertyChanged("SetMinSize");
            }
        }

        // Mirrors SetMinSize for the maximum limits: seeds unset maxima from the current size when
        // enabled and clears both to NaN when disabled.
        private bool setMaxSize;
        [PropertyClassification(0, "Set Max Size", "Size", "Maximum")]
        [WritableValue]
        public bool SetMaxSize
        {
            get
            {
                return setMaxSize;
            }
            set
            {
                this.setMaxSize = value;

                if (value)
                {
                    if (Double.IsNaN(RequestedMaxHeight))
                        RequestedMaxHeight = RequestedHeight;

                    if (Double.IsNaN(RequestedMaxWidth))
                        RequestedMaxWidth = RequestedWidth;
                }
                else
                {
                    RequestedMaxHeight = Double.NaN;
                    RequestedMaxWidth = Double.NaN;
                }

                this.OnPropertyChanged("SetMaxSize");
            }
        }

        [PropertyClassification(20, "Minimum Height", "Size", "Minimum")]
        [WritableValue]
        [PropertyHiddenByValue("SetMinSize", true)]
        public virtual double RequestedMinHeight
        {
            get { return requestedMinHeight; }
            set
            {
                // Each effective change raises the property name, which OnPropertyChanged turns
                // into a relayout; the other three limit setters follow the same pattern.
                if (requestedMinHeight == value)
                    return;

                requestedMinHeight = value;
                this.OnPropertyChanged("RequestedMinHeight");
            }
        }

        [PropertyClassification(10, "Minimum Width", "Size", "Minimum")]
        [WritableValue]
        [PropertyHiddenByValue("SetMinSize", true)]
        public virtual double RequestedMinWidth
        {
            get { return requestedMinWidth; }
            set
            {
                if (requestedMinWidth == value)
                    return;

                requestedMinWidth = value;
                this.OnPropertyChanged("RequestedMinWidth");
            }
        }

        [PropertyClassification(20, "Maximum Height", "Size", "Maximum")]
        [WritableValue]
        [PropertyHiddenByValue("SetMaxSize", true)]
        public virtual double RequestedMaxHeight
        {
            get { return requestedMaxHeight; }
            set
            {
                if (requestedMaxHeight == value)
                    return;

                requestedMaxHeight = value;
                this.OnPropertyChanged("RequestedMaxHeight");
            }
        }

        [PropertyClassification(10, "Maximum Width", "Size", "Maximum")]
        [WritableValue]
        [PropertyHiddenByValue("SetMaxSize", true)]
        public virtual double RequestedMaxWidth
        {
            get { return requestedMaxWidth; }
            set
            {
                if (requestedMaxWidth == value)
                    return;

                requestedMaxWidth = value;
                this.OnPropertyChanged("RequestedMaxWidth");
            }
        }

        [PropertyClassification(20, "Height", "Size")]
        [WritableValue]
        public virtual double RequestedHeight
        {
            get { return requestedHeight; }
            set
            {
                // Min Height is control size that renders properly. Controls rely on overall layout logic that will adjust the control to adjust width/height. 
                value = Math.Max(10, value);

                if (requestedHeight == value)
                    return;

                requestedHeight = value;
                // The minimum and maximum notifications are raised too so the designer re-reads
                // limits shown next to the height. Each of the three names triggers
                // UpdateSiblingsLayout in OnPropertyChanged.
                this.OnPropertyChanged("RequestedHeight");
                this.OnPropertyChanged("RequestedMinHeight");
                this.OnPropertyChanged("RequestedMaxHeight");
            }
        }

        [PropertyClassification(10, "Width", "Size")]
        [WritableValue]
        public virtual double RequestedWidth
        {
            get { return requestedWidth; }
            set
            {
                // Min Width is control size that renders properly. Controls rely on overall layout logic that will adjust the control to adjust width/height. 
                value = Math.Max(10, value);

                if (requestedWidth == value)
                    return;

                // Same clamping and notifications as RequestedHeight, applied to width: 4 becomes
                // 10, and the width limits are re-raised.
                requestedWidth = value;
                this.OnPropertyChanged("RequestedWidth");
                this.OnPropertyChanged("RequestedMinWidth");
                this.OnPropertyChanged("RequestedMaxWidth");
            }
        }

        #endregion

        #region Help

        private string helpMessageKey;

        [WritableValue]
        [PropertyClassification(0, "Help Message Key", "Help")]            
        [PropertyHiddenByValue(nameof(PickHelpMessageKey), true, true)]
        public string HelpMessageKey
        {
            get { return helpMessageKey; }
            set
            {
                helpMessageKey = value;
                this.OnPropertyChanged(nameof(HelpMessageKey));
            }
        }

        private bool pickHelpMessageKey;

        [WritableValue]
        [PropertyClassification(1, "Pick Help Message Key", "Help")]
        public bool PickHelpMessageKey
        {
            get { return pickHelpMessageKey; }
            set
            {
                // Raising AllHelpMessageKeys prompts the key picker to re-read its list, but the
                // getter returns the list cached on first use.
                pickHelpMessageKey = value;
                this.OnPropertyChanged(nameof(PickHelpMessageKey));
                this.OnPropertyChanged(nameof(AllHelpMessageKeys));
            }
        }


        private string selectedHelpMessageKey;
        [PropertyHiddenByValue(nameof(PickHelpMessageKey), true)]
        [WritableValue]
        [PropertyClassification(2, "Help Message Key", "Help")]
        [SelectStringEditor(nameof(AllHelpMessageKeys), SelectStringEditorType.Explicit_Refresh, true)]
        public string SelectedHelpMessageKey
        {
            get { return selectedHelpMessageKey; }
            set
            {
                selectedHelpMessageKey = value;
                // While picking is on, the chosen key is copied into the backing field directly,
                // so no HelpMessageKey notification is raised for that copy. With picking off,
                // only the selection is stored.
                if (this.PickHelpMessageKey)
                    this.helpMessageKey = value;
                this.OnPropertyChanged(nameof(SelectedHelpMessageKey));
            }
        }

        private string[] allHelpMessageKeys = null;
        // Fetched from the help system on first read and cached for this instance's lifetime; keys
        // added later are not seen.
        public string[] AllHelpMessageKeys
        {
            get
            {
                if (allHelpMessageKeys == null)
                    allHelpMessageKeys = DecisionsFramework.SL.HelpSystemHelper.GetAllHelpMessageKeys();
                return allHelpMessageKeys;
            }
        }

        #endregion

        // Shows the component name, or n/a when it is null or empty, followed by the default name
        // in angle brackets.
        public override string ToString()
        {
            string DefaultName = this.GetDefaultName();
            return String.Format("{0} <{1}>", String.IsNullOrEmpty(this.ComponentName) ? "n/a" : this.ComponentName, DefaultName);
        }

        #region CoreObject Members


        // Standard dispose pattern: explicit disposal runs the cleanup with disposing true and
        // suppresses the finalizer, while the finalizer runs it with disposing false.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~SilverFormComponentBase()
        {
            Dispose(false);
        }

        // Which hook runs depends on the calling thread as reported by SilverDispatcher: UIDispose
        // on the UI thread, BackgroundDispose elsewhere. Both are empty here and exist for
        // subclasses to override.
        private void Dispose(bool disposing)
        {
            if (SilverDispatcher.IsOnUIThread)
            { UIDispose(disposing); }
            else
            { BackgroundDispose(disposing); }
        }
        /// <summary>
        /// Run on background thread. All disposable collections will be disposed of
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void BackgroundDispose(bool disposing)
        {
        }



        /// <summary>
        /// Runs on UI Thread. Empty collections
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void UIDispose(bool disposing)
        { }

        #endregion

        #region IValidationSource Members

        // Checks limits only when the matching flag is on, with a 0.01 tolerance so small rounding
        // does not fail validation. For example, a minimum width of 100.005 against width 100
        // passes, while 100.02 fails. An unset limit with its flag on is also reported.
        // Comparisons with a NaN width or height are false, so those add no issue.
        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (SetMinSize)
            {
                if (Double.IsNaN(RequestedMinWidth) || RequestedMinWidth - 0.01 > RequestedWidth) issues.Add(new ValidationIssue(RequestedMinWidth, "Minimum Width should be less than Width", null, BreakLevel.Fatal, "RequestedMinWidth"));
                if (Double.IsNaN(RequestedMinHeight) || RequestedMinHeight - 0.01 > RequestedHeight) issues.Add(new ValidationIssue(RequestedMinHeight, "Minimum Height should be less than Height", null, BreakLevel.Fatal, "RequestedMinHeight"));
            }

            if(SetMaxSize)
            {                
                if (Double.IsNaN(RequestedMaxWidth) || RequestedMaxWidth + 0.01 < RequestedWidth) issues.Add(new ValidationIssue(RequestedMaxWidth, "Maximum Width should be greater than Width", null, BreakLevel.Fatal, "RequestedMaxWidth"));
                if (Double.IsNaN(RequestedMaxHeight) || RequestedMaxHeight + 0.01 < RequestedHeight) issues.Add(new ValidationIssue(RequestedMaxHeight, "Maximum Height should be greater than Height", null, BreakLevel.Fatal, "RequestedMaxHeight"));
            }

            return issues.ToArray();
        }

        #endregion

        /// <summary>
        /// Generates a new Guid for the component. This causes any runtime forms that use the 
        /// component to not find the previously set properties in the runtime form resource and then
        /// will use the designtime properties.
        /// </summary>
        public void ResetComponentId()
        {
            this.ComponentId = Guid.NewGuid();
        }
        // Backing delegate for PropertyChanged; it is only replaced as a whole through
        // CompareExchange in the accessors below.
        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free subscribe: combines the handler with the current snapshot and stores it
            // only if the field still holds that snapshot. Otherwise it retries with the value
            // another thread just wrote, so no subscription is lost.
            add
            {
                // Work around to silverlight's non-thread-safe event subscription
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler original;
                do
                {
                    original = handler;
                    var combined = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChangedHandler, combined, original);
                }
                while(handler != original);
            }
            remove
            {
                // Same compare-and-retry loop as add, removing the handler from the latest
                // snapshot.
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler original;
                do
                {
                    original = handler;
                    var remaining = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChangedHandler, remaining, original);
                }
                while (handler != original);
            }
        }

        // Raises PropertyChanged for the given name; with no subscribers nothing happens.
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChangedHandler != null)
            {
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Generic setter helper. Returns false and raises nothing when Object.Equals finds the
        // values equal. Otherwise it assigns, raises each listed name in order and returns true. A
        // null list is treated as empty, and the property's own name is raised only if the caller
        // lists it.
        protected bool ChangeProperty<T>(ref T property, T value, params string[] propertiesToUpdate)
        {
            if (Object.Equals(property, value))
                return false;

            property = value;

            foreach (var p in propertiesToUpdate ?? new string[0])
                this.OnPropertyChanged(p);
            return true;
        }
    }
}
