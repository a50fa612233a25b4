/*
 * Base view model for one cell template, raising PropertyChanged when Index, IsFirst, IsLast or
 * IsSelected actually changes. Derived classes supply Style, DataTemplate and HasChildren. Style
 * edits go through GetEditStyle and SetEditStyle. ResetModel clears position state without
 * notifying listeners.
 */
using System;
using System.ComponentModel;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;
using NorbeTix.UI.Controls.Matrix;

namespace Welnotec.Designers.Reports.Templates
{
  public abstract class CellTemplateBaseModel : INotifyPropertyChanged
  {
    /// <summary>
    /// Backing fields are protected, so derived models and ResetModel can write them directly
    /// without raising PropertyChanged.
    /// </summary>
    protected int index;
    protected bool isFirst;
    protected bool isLast;
    protected bool isSelected;

    public abstract CellTemplateStyle Style { get; set; }

    public abstract CellDataTemplate DataTemplate { get; }

    [PropertyHidden]
    public abstract bool HasChildren { get; }

    [PropertyHidden]
    public int Index
    {
      get { return index; }
      set 
      {
        // The equality check stops a repeated assignment of the same value from raising a
        // notification; IsFirst, IsLast and IsSelected follow the same pattern.
        if (index != value)
        {
          index = value;
          OnPropertyChanged("Index");
        }
      }
    }
    [PropertyHidden]
    public bool IsFirst 
    { 
      get { return isFirst; }
      set
      {
        if (isFirst != value)
        {
          isFirst = value;
          OnPropertyChanged("IsFirst");
        }
      }
    }
    [PropertyHidden]
    public bool IsLast 
    {
      get { return isLast; }
      set
      {
        if (isLast != value)
        {
          isLast = value;
          OnPropertyChanged("IsLast");
        }
      }
    }

    [PropertyHidden]
    public bool IsSelected
    {
      get { return isSelected; }
      set
      {
        if (isSelected != value)
        {
          isSelected = value;
          OnPropertyChanged("IsSelected");
        }
      }
    }

    [PropertyHidden]
    public bool IsDataTemplate
    {
      // Computed from DataTemplate, so it raises no notification of its own.
      get { return DataTemplate != null; }
    }

    private bool isNew;
    [PropertyHidden]
    public bool IsNew
    {
      get { return isNew; }
      // Unlike the other flags, IsNew stores its value without notifying.
      set { isNew = value; }
    }

    public virtual void ResetModel()
    {
      // Writes the fields directly, so listeners get no change events; -1 stands for no position.
      index = -1;
      isFirst = isLast = false;
    }

    public virtual CellTemplateStyle GetEditStyle()
    {
      return Style;
    }

    public virtual void SetEditStyle(CellTemplateStyle style)
    {
      CellTemplateStyle baseStyle = Style;

      // Style is replaced when none is set yet or when CellTemplateStyleUtils.NotEquals reports a
      // difference; otherwise the Style setter is not called at all.
      bool changeStyle = (baseStyle == null || ((baseStyle != null)  && CellTemplateStyleUtils.NotEquals(baseStyle, style)));

      if (changeStyle)
      {
        Style = style;
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion
  }  
}
