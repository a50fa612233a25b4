/*
 * Keeps a validation marker on a form component in step with that component's validation results.
 * Each property change on the component reruns the validation rules, notifies
 * ValidationIssuesChanged subscribers and refreshes a ValidationAdorner. The adorner goes into the
 * layer passed in or, failing that, the "VALIDATION" layer from a provider found on the component.
 * Two watchers compare equal when they watch the same component.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DecisionsFramework;
using NorbeTix.UI;
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Providers;
using Welnotec.Designers.Common.Validation;

namespace Welnotec.Designers.Forms
{
    public class ComponentValidationWatcher : IValidationWatcherSource, IDisposable
    {
        private Action<IValidationWatcherSource> validationIssuesChanged;
        private ValidationAdorner adorner = null;
        private IAdornerLayer layer = null;
        private bool disposed = false;

        public ISilverFormComponent Component { get; private set; }

        /// <summary>
        /// component is required and layer is optional. The adorner is refreshed now and again when
        /// a FrameworkElement component raises Loaded.
        /// </summary>
        public ComponentValidationWatcher(ISilverFormComponent component, IAdornerLayer layer)
        {
            if (component == null)
                throw new ArgumentNullException("component");

            Component = component;

            this.layer = layer; // may be null

            if (Component != null)
                Component.PropertyChanged += OnComponentPropertyChanged;
            if (Component is FrameworkElement)
                (Component as FrameworkElement).Loaded += OnComponentLoaded;

            OnValidationIssuesChanged();
            RefreshAdorner();
        }

        private void OnComponentLoaded(object sender, RoutedEventArgs e)
        {
            RefreshAdorner();
        }

        private void OnComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnValidationIssuesChanged();
            RefreshAdorner();
        }

        internal void RefreshAdorner()
        {
            // ValidationIssues reruns the rules on every read, so the result is read only once
            // here. With no issues, any existing adorner is removed; with no issues and no
            // adorner, nothing happens.
            ValidationIssue[] issues = ValidationIssues;
            bool hasIssues = issues != null && issues.Length > 0;
            if (!hasIssues && adorner != null)
            {
                IAdornerLayer refreshLayer = GetAdornerLayer();
                if (refreshLayer != null)
                    refreshLayer.RemoveAdorner(adorner);
                adorner = null;
            }
            else if (hasIssues)
            {
                // The adorner is created once and reused, and later refreshes only update its
                // flags and placement.
                if(adorner == null)
                {
                    adorner = new ValidationAdorner() {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Center,
                    };
                }

                // Immediate-level issues set the error flag and Low-level issues set the warning
                // flag. Both flags can be true at once.
                adorner.HasErrors = null != issues.FirstOrDefault(vi => vi.Level == BreakLevel.Immediate);
                adorner.HasWarnings = null != issues.FirstOrDefault(vi => vi.Level == BreakLevel.Low);

                // If no layer is found, the adorner keeps its flags but is not attached. Otherwise
                // it is ensured on the component and given offsets 8 and -3, with NaN for the
                // other two.
                IAdornerLayer adornerLayer = GetAdornerLayer();
                if (adornerLayer != null)
                {
                    adornerLayer.EnsureAdorner((UIElement)Component, adorner);
                    adornerLayer.SetAdornerOffsets(adorner, 8, -3, double.NaN, double.NaN);
                }
            }
        }

        /// <summary>
        /// An explicit layer takes precedence. Otherwise the component's IAdornerLayerProvider is
        /// asked for the layer named VALIDATION, and null is returned when there is no provider.
        /// </summary>
        private IAdornerLayer GetAdornerLayer()
        {
            if (layer != null)
                return layer;

            IAdornerLayerProvider layerProvider = (Component as DependencyObject).GetProvidedStuff<IAdornerLayerProvider>();
            if (layerProvider == null)
                return null;
            return layerProvider.GetAdornerLayer("VALIDATION");
        }

        public event Action<IValidationWatcherSource> ValidationIssuesChanged
        {
            add { validationIssuesChanged += value; }
            remove { validationIssuesChanged -= value; }
        }

        public ValidationIssue[] ValidationIssues
        {
            get
            {
                return (Component != null) ? ValidationEngine.RunRulesOnObject(Component) : new ValidationIssue[0];
            }
        }

        private void OnValidationIssuesChanged()
        {
            if (validationIssuesChanged != null)
                validationIssuesChanged(this);
        }

        public string Label
        {
            get
            {
                return Component.ComponentName;
            }
        }

        /// <summary>
        /// Equality follows the watched component, and GetHashCode uses the same component, so a
        /// set or dictionary keeps at most one watcher per component. Objects of other types fall
        /// back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ComponentValidationWatcher)
                return object.Equals(this.Component, ((ComponentValidationWatcher)obj).Component);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return (Component == null) ? 0 : Component.GetHashCode();
        }

        /// <summary>
        /// Explicit disposal unhooks both component handlers and removes the adorner, falling back
        /// to a layer provided from the adorner itself. The finalizer path does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (Component != null && Component != null)
                    Component.PropertyChanged -= OnComponentPropertyChanged;
                if (Component != null && Component is FrameworkElement)
                    (Component as FrameworkElement).Loaded -= OnComponentLoaded;
                if (adorner != null)
                {
                    IAdornerLayer adornerLayer = GetAdornerLayer() ?? adorner.GetProvidedStuff<IAdornerLayer>();
                    if (adornerLayer != null)
                        adornerLayer.RemoveAdorner(adorner);
                    adorner = null;
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        ~ComponentValidationWatcher()
        {
            Dispose(false);
        }
    }
}
