/*
 * Wraps a TableSlotInfo row or column slot for editing in a property grid. It passes each value
 * through to the wrapped object and raises PropertyChanged only when the stored value really
 * changes. Nullable sizes turn NaN into null. Switching the length type to Pixel clamps an
 * existing width. Attributes tie what is shown to IsRowSlot and LengthType.
 */
using System;
using System.ComponentModel;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report.Matrix.IntersectionTemplate;

namespace Welnotec.Designers.Reports.Templates
{
  public class TableSlotInfoModel : INotifyPropertyChanged
  {
    /// <summary>
    /// May be null. Every getter then returns a default (-1, SkipElement, null or Auto), and every
    /// setter drops the value.
    /// </summary>
    protected TableSlotInfo slotInfo;

    public int Index
    {
      get { return slotInfo != null ? slotInfo.Index : -1; }
      set
      {
        // Index writes through to slotInfo without raising PropertyChanged.
        if (slotInfo != null)
          slotInfo.Index = value;
      }
    }

    public TableSlotInfoModel(TableSlotInfo slotInfo, bool isRowSlot)
    {
      this.slotInfo = slotInfo;
      this.IsRowSlot = isRowSlot;
    }

    bool isRowSlot;
    public bool IsRowSlot
    {
      get { return isRowSlot; }
      private set { isRowSlot = value; }
    }

    [PropertyClassification("Null Value Behavior", 0)]
    public TableSlotBehavior NullValueBehavior
    {
      get { return slotInfo != null ? slotInfo.NullValueBehavior : TableSlotBehavior.SkipElement; }
      set
      {
        if (slotInfo != null)
        {
          if (slotInfo.NullValueBehavior != value)
          {
            slotInfo.NullValueBehavior = value;
            OnPropertyChanged("NullValueBehavior");
          }
        }
      }
    }

    /// <summary>
    /// Visibility in the property editor depends on IsRowSlot here. For the width members it also
    /// depends on LengthType.
    /// </summary>
    [PropertyHiddenByValue("IsRowSlot", true, false)]
    [NumericEditor(IsNullable = true)]
    public double? Height
    {
      get { return (slotInfo != null ? slotInfo.Height : null); }
      set 
      {
        if (slotInfo != null)
        {
          // Setting NaN gives NaN from GetValueOrDefault, so null is stored instead. Setting null
          // gives 0 and stays null. The lifted != treats null against null as equal, so no event
          // fires.
          if (Double.IsNaN(value.GetValueOrDefault())) value = null;
          if(slotInfo.Height != value)
          {
            slotInfo.Height = value;
            OnPropertyChanged("Height");
          }
        }
      }
    }
    
    [PropertyHiddenByValue("IsRowSlot", true, true)]
    [PropertyClassification("Width", 1)]
    public LengthType LengthType
    {
      get { return slotInfo != null ? slotInfo.LengthType : LengthType.Auto; }
      set 
      {
        if (slotInfo != null)
        {
          if (slotInfo.LengthType != value)
          {
            slotInfo.LengthType = value;
            // Switching to Pixel caps an existing width at 100 through the Width setter. A width
            // of 250 becomes 100 and raises Width before LengthType. A null Width is left
            // unchanged.
            if (value == LengthType.Pixel && Width.HasValue)
              Width = Math.Min(100, Width.GetValueOrDefault());
            OnPropertyChanged("LengthType");
            // Listeners are also told that the width field's visibility may have changed, since
            // Width's attributes are keyed on LengthType.
            OnPropertyChanged("IsWidthFieldVisible");
          }
        }
      }
    }

    [NumericEditor(IsNullable = true)]
    [PropertyClassification("Width Value", 2)]
    [PropertyHiddenByValue("IsRowSlot", true, true)]
    [PropertyHiddenByValue("LengthType", LengthType.Auto, true)]
    public double? Width
    {
            get { return slotInfo != null ? slotInfo.Width : null; }
      set
      {
        if (slotInfo != null)
        {
          // Same NaN-to-null rule as Height, so a NaN entry clears the width.
          if (Double.IsNaN(value.GetValueOrDefault())) value = null;
          if (slotInfo.Width != value)
          {
            slotInfo.Width = value;
            OnPropertyChanged("Width");
          }
        }
      }
    }

    [PropertyClassification("Min Width", 3)]
    [PropertyHiddenByValue("IsRowSlot", true, true)]
    [PropertyHiddenByValue("LengthType", LengthType.Pixel, false)]
    [NumericEditor(IsNullable = true)]
    public double? MinWidth
    {
              get { return slotInfo != null ? slotInfo.MinWidth : null; }
      set
      {
        if (slotInfo != null)
        {
          // Same NaN-to-null rule; MinWidth is stored independently of Width with no cross-check.
          if (Double.IsNaN(value.GetValueOrDefault())) value = null;
          if (slotInfo.MinWidth != value)
          {
            slotInfo.MinWidth = value;
            OnPropertyChanged("MinWidth");
          }
        }
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Each call comes after the wrapped TableSlotInfo has been updated, so handlers read the new
    /// value.
    /// </summary>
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
