/*
 * Models one matrix cell for the report designer. It wraps a CellTemplate, exposes the template's
 * geometry, span, null-value and border settings to the property editor, and keeps an ordered list
 * of child models, one per data template in the cell. The constructor builds that list from the
 * template's Items. Every add, remove or reorder edits the list, renumbers Index, IsFirst and
 * IsLast, then writes the list back into template.Items. Edits made to template.Items directly do
 * not reach the list and are replaced by the next write-back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls.Matrix;
using NorbeTix.UI.Utilities;

namespace Welnotec.Designers.Reports.Templates
{
    public class CellTemplateModel : CellTemplateBaseModel
    {

        #region Constructors

        /// <summary>
        /// The template must not be null, because its Style is read right away.
        /// </summary>
        public CellTemplateModel(TableTemplateModel tableModel, CellTemplate template)
        {
            this.TableModel = tableModel;
            this.template = template;

            // A template without a style gets the default one here, so the border properties below
            // have a style to read unless Style is later set to null.
            if (this.template.Style == null)
                this.template.Style = CellTemplateStyleUtils.GetDefaultTemplateStyle();

            this.SyncWithTemplate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Hidden from the property editor; the border properties below expose its parts instead.
        /// </summary>
        [PropertyHidden]
        public override CellTemplateStyle Style
        {
            get 
            { 
                return template.Style;
            }
            set {
                if (CellTemplateStyleUtils.NotEquals(template.Style, value))
                {
                    template.Style = value;
                    this.OnPropertyChanged("Style");
                }
            }
        }
        #region Geometry

        [PropertyHidden]
        public int Row
        {
            // -1 marks a model without a template.
            get { return template != null ? template.Row : -1; }
            set
            {
                if (template != null && !template.Row.Equals(value))
                {
                    template.Row = value;
                    this.OnPropertyChanged("Row");
                }
            }
        }

        [PropertyHidden]
        public int Column
        {
            get { return template != null ? template.Column : -1; }
            set
            {
                if (template != null && !template.Column.Equals(value))
                {
                    template.Column = value;
                    this.OnPropertyChanged("Column");
                }
            }
        }
        #endregion

        #region Null Value Behavior Behavior

        [PropertyClassification("Null Value Behavior", 0)]
        public CellBehavior NullValueBehavior
        {
            // Fallbacks apply only when no template is present: ShowEmptySpacer here, and
            // Horizontal, Never and 1 for the span members.
            get { return template != null ? template.NullValueBehavior : CellBehavior.ShowEmptySpacer; }
            set
            {
                if (template != null)
                {
                    template.NullValueBehavior = value;
                    this.OnPropertyChanged("NullValueBehavior");
                }
            }
        }

        #endregion

        #region Span's Behavior

        [PropertyClassification("Span Direction", 1)]
        public SpanDirection SpanDirection
        {
            get { return template != null ? template.SpanDirection : SpanDirection.Horizontal; }
            set
            {
                if (template != null)
                {
                    template.SpanDirection = value;
                    this.OnPropertyChanged("SpanDirection");
                    // IsHorizontal has no setter, so its change is raised here; anything bound to
                    // it, such as the hiding rules on the span members, then sees the new
                    // direction.
                    this.OnPropertyChanged("IsHorizontal");
                }
            }
        }
        
        /// <summary>
        /// Derived from SpanDirection; true also without a template, since the fallback direction
        /// is Horizontal.
        /// </summary>
        public bool IsHorizontal
        {
            get { return this.SpanDirection == SpanDirection.Horizontal; }
        }

        [PropertyHiddenByValue("IsHorizontal", true, true)]
        [PropertyClassification("Span Behavior", 2)]
        public SpanBehavior RowSpanBehavior
        {
            get { return template != null ? template.RowSpanBehavior : SpanBehavior.Never; }
            set
            {
                if (template != null && !template.RowSpanBehavior.Equals(value))
                {
                    template.RowSpanBehavior = value;
                    this.OnPropertyChanged("RowSpanBehavior");
                }
            }
        }

        /// <summary>
        /// Visibility depends both on RowSpanBehavior being Always and on IsHorizontal; the column
        /// pair uses the same rules with the last flag on IsHorizontal reversed.
        /// </summary>
        [PropertyHiddenByValue("RowSpanBehavior", SpanBehavior.Always, false)]
        [PropertyHiddenByValue("IsHorizontal", true, true)]
        [PropertyClassification("Row Span", 3)]
        public int RowSpan
        {
            get { return template != null ? template.RowSpan : 1; }
            set
            {
                // No range check: any int, including 0 or a negative, is stored as given.
                if (template != null && !template.RowSpan.Equals(value))
                {
                    template.RowSpan = value;
                    this.OnPropertyChanged("RowSpan");
                }
            }
        }

        [PropertyHiddenByValue("IsHorizontal", true, false)]
        [PropertyClassification("Span Behavior", 4)]
        public SpanBehavior ColumnSpanBehavior
        {
            get { return template != null ? template.ColumnSpanBehavior : SpanBehavior.Never; }
            set
            {
                if (template != null && !template.ColumnSpanBehavior.Equals(value))
                {
                    template.ColumnSpanBehavior = value;
                    this.OnPropertyChanged("ColumnSpanBehavior");
                }
            }
        }
        
        [PropertyHiddenByValue("ColumnSpanBehavior", SpanBehavior.Always, false)]
        [PropertyHiddenByValue("IsHorizontal", true, false)]
        [PropertyClassification("Column Span", 5)]
        public int ColumnSpan
        {
            get { return template != null ? template.ColumnSpan : 1; }
            set
            {
                if (template != null && !template.ColumnSpan.Equals(value))
                {
                    template.ColumnSpan = value;
                    this.OnPropertyChanged("ColumnSpan");
                }
            } 
        }

        #endregion

        #region Border

        [PropertyClassification("Has Border", 6)]
        public bool HasBorder
        {
            // Border settings live on Style rather than on the template itself, and are read and
            // written through it.
            get { return Style != null ? Style.HasBorder : false; }
            set
            {
                if (Style != null && !Style.HasBorder.Equals(value))
                {
                    Style.HasBorder = value;
                    this.OnPropertyChanged("HasBorder");
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Border Color", 7)]
        [PropertyEditor(typeof(Welnotec.Editors.ColorEditor))]
        public DesignerColor Border
        {
            // Without a style, the border color reads as black converted to a DesignerColor.
            get { return Style != null ? Style.Border : DesignerColorUtilities.ConvertToDesignerColor(Colors.Black); }
            set
            {
                if (Style != null && Style.Border != value)
                {
                    Style.Border = value;
                    this.OnPropertyChanged("Border");
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Border Thickness", 8)]
        public int BorderThickness
        {
            // Thickness reads as 1 when there is no style.
            get { return Style != null ? Style.BorderThickness : 1; }
            set
            {
                if (Style != null && !Style.BorderThickness.Equals(value))
                {
                    Style.BorderThickness = value;
                    this.OnPropertyChanged("BorderThickness");
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Has Left Border", 9)]
        public bool HasLeftBorder
        {
            get { return Style != null ? Style.HasLeftBorder : false; }
            set
            {
                // The four side flags store the value and notify on every assignment, even an
                // equal one.
                if (Style != null)
                {
                    Style.HasLeftBorder = value;
                    this.OnPropertyChanged("HasLeftBorder");
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Has Top Border", 10)]
        public bool HasTopBorder
        {
            get { return Style != null ? Style.HasTopBorder : false; }
            set
            {
                if (Style != null)
                {
                    Style.HasTopBorder = value;
                    this.OnPropertyChanged("HasTopBorder");
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Has Right Border", 11)]
        public bool HasRightBorder
        {
            get { return Style != null ? Style.HasRightBorder : false; }
            set
            {
                if (Style != null)
                {
                    Style.HasRightBorder = value;
                    this.OnPropertyChanged("HasRightBorder");
                }
            }
        }

        [PropertyHiddenByValue("HasBorder", false, true)]
        [PropertyClassification("Has Bottom Border", 12)]
        public bool HasBottomBorder
        {
            get { return Style != null ? Style.HasBottomBorder : false; }
            set
            {
                if (Style != null)
                {
                    Style.HasBottomBorder = value;
                    this.OnPropertyChanged("HasBottomBorder");
                }
            }
        }

        #endregion

        [PropertyHidden]
        public TableTemplateModel TableModel { get; protected set; }

        [PropertyHidden]
        public ObservableCollection<CellTemplateBaseModel> Items { get { return this.items; } }

        /// <summary>
        /// A cell holds data templates but is not one itself, so it returns none.
        /// </summary>
        [PropertyHidden]
        public override CellDataTemplate DataTemplate { get { return null; } }

        [PropertyHidden]
        public override bool HasChildren { get { return this.items.Count > 0; } }

        #endregion
        
        #region Public Methods

        [PropertyHidden]
        public CellOrientation Orientation
        {
            // Horizontal is the fallback when no template is present.
            get { return template != null ? template.Orientation : CellOrientation.Horizontal; }
            set
            {
                if (template != null)
                {
                    template.Orientation = value;
                    this.OnPropertyChanged("Orientation");
                }
            }
        }
        
        [PropertyHidden]
        public bool IsFirstRow
        {
            // The four position flags are kept only on this model, never written to the template,
            // and notify only when they actually flip.
            get { return this.isFirstRow; }
            set
            {
                if (this.isFirstRow != value)
                {
                    this.isFirstRow = value;
                    this.OnPropertyChanged("IsFirstRow");
                }
            }
        }
        
        [PropertyHidden]
        public bool IsFirstColumn
        {
            get { return this.isFirstColumn; }
            set
            {
                if (this.isFirstColumn != value)
                {
                    this.isFirstColumn = value;
                    this.OnPropertyChanged("IsFirstColumn");
                }
            }
        }
        
        [PropertyHidden]
        public bool IsLastRow
        {
            get { return this.isLastRow; }
            set
            {
                if (this.isLastRow != value)
                {
                    this.isLastRow = value;
                    this.OnPropertyChanged("IsLastRow");
                }
            }
        }
        
        [PropertyHidden]
        public bool IsLastColumn
        {
            get { return this.isLastColumn; }
            set
            {
                if (this.isLastColumn != value)
                {
                    this.isLastColumn = value;
                    this.OnPropertyChanged("IsLastColumn");
                }
            }
        }

        public CellTemplateBaseModel AddCellDataTemplate(CellDataTemplate template)
        {
            // Wraps the template in the matching model type; the result becomes the new last
            // child.
            CellTemplateBaseModel model = this.BuildCellTemplateBaseModel(template);
            if(model != null)
            {
                if (this.items.Count > 0)
                {
                    // The previous tail stops being last before the new model is appended.
                    this.items[this.items.Count - 1].IsLast = false;
                }

                this.items.Add(model);
                // With two items already present, the new model gets Index 2, IsFirst false and
                // IsLast true; with none, it gets Index 0 and both flags true.
                model.Index = this.items.Count - 1;
                model.IsFirst = model.Index == 0;
                model.IsLast = true;
                // Writes the list back so that template.Items includes the new template.
                this.SyncTemplate();
            }
            // Null when the template's type has no model; in that case nothing is added.
            return model;
        }

        public void RemoveCellDataTemplate(CellDataTemplate template)
        {
            // Found by == against each child's DataTemplate; a template not in the list makes the
            // call do nothing.
            CellTemplateBaseModel model = this.items.FirstOrDefault(item => item.DataTemplate == template);
            if (model != null)
            {
                this.items.Remove(model);
                // Reset after removal so that a data model drops its Owner.
                model.ResetModel();
                // Renumbering must come before the write-back, which orders by Index.
                this.SyncIndexAndPosition();
                this.SyncTemplate();
            }
        }

        public void ChangeIndex(CellTemplateBaseModel model, int newIndex)
        {
            if(model != null && this.items.Contains(model))
            {
                // newIndex is checked against the count before removal, so any position from 0 to
                // Count-1 is accepted, including the last.
                if(newIndex > -1 && newIndex < this.items.Count)
                {
                    // Removal uses the stored Index, which matches the position because every edit
                    // renumbers the list. Example: for [A, B, C], moving A to 2 removes at 0
                    // giving [B, C], inserts at 2 giving [B, C, A], then renumbers to 0, 1, 2.
                    this.items.RemoveAt(model.Index);
                    this.items.Insert(newIndex, model);
                    this.SyncIndexAndPosition();
                    this.SyncTemplate();
                }
            }
        }

        public void ChangeCellDataTemplateIndex(CellDataTemplate template, int newIndex)
        {
            // Same lookup as removal; an unknown template is ignored.
            CellTemplateBaseModel model = this.items.FirstOrDefault(item => item.DataTemplate == template);
            if(model != null)
            {
                this.ChangeIndex(model, newIndex);
            }
        }
        #endregion

        #region Private Methods

        private void SyncWithTemplate()
        {
            // Discards any existing child models before rebuilding.
            this.items.Clear();
            if(this.template != null)
            {
                // A null Items array is treated as empty.
                CellDataTemplate[] templates = this.template.Items ?? new CellDataTemplate[0];
                foreach (CellDataTemplate template in templates)
                {
                    CellTemplateBaseModel model = this.BuildCellTemplateBaseModel(template);
                    // Templates whose type has no model are skipped, and a later write-back leaves
                    // them out of template.Items.
                    if (model != null) this.items.Add(model);
                }
            }
            // The loop above only adds models, so this assigns each model's Index and position
            // flags.
            this.SyncIndexAndPosition();
        }

        private void SyncTemplate()
        {
            if (this.template != null)
            {
                // Only items whose IsDataTemplate is true are written, ordered by Index; an empty
                // list stores null instead of an empty array.
                if (this.items.Count > 0)
                    this.template.Items = this.items.Where(item => item.IsDataTemplate).OrderBy(item => item.Index).Select(item => item.DataTemplate).ToArray();
                else
                    this.template.Items = null;
            }
        }

        private void SyncIndexAndPosition()
        {
            if(this.items.Count > 0)
            {
                this.items[0].IsFirst = true;
                this.items[this.items.Count - 1].IsLast = true;
            }

            for (int i = 0; i < this.items.Count; i++)
            {
                // Index follows list position; only the first entry gets IsFirst and only the last
                // gets IsLast, and a single item gets both.
                this.items[i].Index = i;
                this.items[i].IsFirst = i == 0;
                this.items[i].IsLast = i == this.items.Count - 1;
            }
        }


        private CellTemplateBaseModel BuildCellTemplateBaseModel(CellDataTemplate template)
        {
            CellTemplateBaseModel model = null;
            // The first matching type test picks the model; null or any other type gives null.
            // Each model receives this cell as its owner.
            if (template is CellSpacerTemplate) {
                model = new CellSpacerTemplateModel(this, (CellSpacerTemplate)template);
            } else if (template is CellTextTemplate) {
                model = new CellTextTemplateModel(this, (CellTextTemplate)template);
            } else if (template is CellFieldTemplate) {
                model = new CellFieldTemplateModel(this, (CellFieldTemplate)template);
            } else if (template is CellImageTemplate) {
                model = new CellImageTemplateModel(this, (CellImageTemplate)template);
            }
            return model;
        }
        #endregion

        #region Internal members

        /// <summary>
        /// The wrapped template; the geometry, span, behavior and orientation members read and
        /// write it directly.
        /// </summary>
        private CellTemplate template;
        
		/// <summary>
		/// Child models; the template's Items array is rebuilt from this list after each change.
		/// </summary>
		private ObservableCollection<CellTemplateBaseModel> items = new ObservableCollection<CellTemplateBaseModel>();
        private bool isFirstRow;
        private bool isLastRow;
        private bool isFirstColumn;
        private bool isLastColumn;

        #endregion
    }
}
