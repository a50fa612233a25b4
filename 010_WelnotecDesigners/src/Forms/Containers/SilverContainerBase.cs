using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Containers
{
    /// <summary>
    /// Base of the form layout containers (canvas, split panels, wizard): keeps the children's
    /// Container link, raises ComponentAdded/ComponentRemoved (its own and, passed up, its nested
    /// containers'), and saves and reads the children listed in ChildrenInfo under the keys
    /// "child_count" and "child_{i}_type/_body".
    /// </summary>
    public abstract class SilverContainerBase : SilverFormComponentBase, ISilverFormContainer
    {
        private double borderWidth;
        private double designerCornerRadius;

        public event SilverFormContainerEventHandler ComponentAdded;
        public event SilverFormContainerEventHandler ComponentRemoved;

        /// <summary>
        /// The children with their layout data, filled before writing (see IBeforeWrite).
        /// </summary>
        [PropertyHidden]
        public SilverContainerChildInfo[] ChildrenInfo { get; set; }

        [PropertyHidden]
        public abstract IEnumerable<ISilverFormComponent> Children { get; }

        public abstract bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset);

        public abstract void HideHoverFeedback();

        /// <summary>
        /// Derived containers place the child, then call this to link it and raise ComponentAdded.
        /// </summary>
        public virtual bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset)
        {
            if (child == null)
                return false;

            child.Container = this;
            ISilverFormContainer nested = child as ISilverFormContainer;
            if (nested != null)
            {
                // A nested container's additions and removals are passed up under its own sender,
                // so the surface, which listens to the root only, hears of them at any depth.
                nested.ComponentAdded -= OnNestedComponentAdded;
                nested.ComponentAdded += OnNestedComponentAdded;
                nested.ComponentRemoved -= OnNestedComponentRemoved;
                nested.ComponentRemoved += OnNestedComponentRemoved;
            }
            if (ComponentAdded != null)
                ComponentAdded(this, new SilverFormContainerEventArgs(child));
            return true;
        }

        private void OnNestedComponentAdded(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            if (ComponentAdded != null)
                ComponentAdded(sender, args);
        }

        private void OnNestedComponentRemoved(ISilverFormContainer sender, SilverFormContainerEventArgs args)
        {
            if (ComponentRemoved != null)
                ComponentRemoved(sender, args);
        }

        /// <summary>
        /// Adds a child at a position given in this container's coordinates.
        /// </summary>
        public bool AddChild(ISilverFormComponent child, UIElement element, double left, double top)
        {
            return AddChild(child, new GlobalPoint(this, new Point(left, top)), new Point(0, 0));
        }

        public virtual void RemoveChild(ISilverFormComponent child)
        {
            if (child == null)
                return;

            if (child.Container == this)
                child.Container = null;
            ISilverFormContainer nested = child as ISilverFormContainer;
            if (nested != null)
            {
                nested.ComponentAdded -= OnNestedComponentAdded;
                nested.ComponentRemoved -= OnNestedComponentRemoved;
            }
            if (ComponentRemoved != null)
                ComponentRemoved(this, new SilverFormContainerEventArgs(child));
        }

        public virtual string GetChildInformation(ISilverFormComponent child)
        {
            return child == null ? String.Empty : child.GetInformation();
        }

        [PropertyHidden]
        public virtual bool CanPaste
        {
            get { return true; }
        }

        public virtual void Paste(ISilverFormComponent component)
        {
            AddChild(component, new GlobalPoint(this, new Point(0, 0)), new Point(0, 0));
        }

        [WritableValue]
        [PropertyClassification(20, "Border Width", "Appearance")]
        public virtual double BorderWidth
        {
            get { return borderWidth; }
            set
            {
                borderWidth = value;
                BorderThickness = new Thickness(value);
                OnPropertyChanged("BorderWidth");
            }
        }

        [WritableValue]
        [PropertyClassification(21, "Corner Radius", "Appearance")]
        public virtual double DesignerCornerRadius
        {
            get { return designerCornerRadius; }
            set
            {
                designerCornerRadius = value;
                OnPropertyChanged("DesignerCornerRadius");
            }
        }

        [PropertyHidden]
        public Thickness DesignerBorderThickness
        {
            get { return BorderThickness; }
            set
            {
                BorderThickness = value;
                OnPropertyChanged("DesignerBorderThickness");
            }
        }

        #region Persistence

        public override void Save(WriteStream stream)
        {
            base.Save(stream);

            SilverContainerChildInfo[] infos = ChildrenInfo ?? new SilverContainerChildInfo[0];
            stream.Add("child_count", infos.Length);
            for (int i = 0; i < infos.Length; i++)
                SaveChildInfo(stream, infos[i], String.Format("child_{0}", i));
        }

        /// <summary>
        /// Writes the child's type and body under "{prefix}_type" and "{prefix}_body"; derived
        /// containers add their layout values under the same prefix.
        /// </summary>
        protected virtual void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
        {
            stream.Add(String.Format("{0}_type", prefix), child.ChildType == null ? String.Empty : child.ChildType.AssemblyQualifiedName);
            stream.Add(String.Format("{0}_body", prefix), child.Child);
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);

            if (!stream.ContainsValue("child_count"))
                return;

            int count = stream.GetValue<int>("child_count");
            for (int i = 0; i < count; i++)
            {
                string prefix = String.Format("child_{0}", i);
                object child = stream.ContainsValue(prefix + "_body") ? stream.GetValue<object>(prefix + "_body") : null;
                if (child != null)
                    ReadChildInfo(stream, child, prefix);
            }
        }

        /// <summary>
        /// Called for each saved child with its prefix, so derived containers read their layout
        /// values and place the child.
        /// </summary>
        protected virtual void ReadChildInfo(ReadStream stream, object child, string prefix)
        {
            ISilverFormComponent component = child as ISilverFormComponent;
            if (component != null)
                component.Container = this;
        }

        #endregion
    }
}
