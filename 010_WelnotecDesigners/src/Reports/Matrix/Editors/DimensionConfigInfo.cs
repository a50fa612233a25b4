/*
 * Wraps matrix report dimension configurations as property-grid objects, one subclass per
 * dimension kind. Each typed property reads and writes straight through to the wrapped
 * DimensionConfig, cast to its concrete type, and most setters then raise PropertyChanged so the
 * grid refreshes. Attributes on the properties attach the select-string editor fed by
 * AvailableFields, mark required strings and tie a property's visibility to another property's
 * value. Apart from the field list and the date dimension's advanced-options flag, no settings are
 * copied, so every edit lands in the config at once.
 */
using System;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.PropertyGrid;
using DecisionsFramework;
using DecisionsFramework.Design;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Matrix.Dimensions;
using DecisionsFramework.Design.Report.Matrix.Field;
using DecisionsFramework.Utilities.validation.Rules;

namespace Welnotec.Designers.Reports.Matrix.Editors
{
  /// <summary>
  /// Shared base: owns the wrapped config, the list of selectable field names and the change
  /// notification used by every subclass.
  /// </summary>
  public abstract class DimensionConfigInfo : INotifyPropertyChanged
  {
    #region fields
    /// <summary>
    /// Subclasses cast this to their own config type, so assigning a config of another type through
    /// Config makes their getters and setters throw InvalidCastException.
    /// </summary>
    protected DimensionConfig config;
    /// <summary>
    /// Names offered by the SelectStringEditor("AvailableFields") attributes; null for the All and
    /// Label kinds, which have no field choice.
    /// </summary>
    protected string[] availableFields;
    #endregion

    #region ctor
    /// <summary>
    /// Leaves both config and availableFields null until a subclass assigns them.
    /// </summary>
    protected DimensionConfigInfo() { }
    public DimensionConfigInfo(DimensionConfig config, string[] availableFields)
    {
      this.config = config;
      this.availableFields = availableFields;
    }
    #endregion

    #region dependencies
    [PropertyHidden]
    public DimensionConfig Config
    {
      get => config;
      // Replacing the config raises no PropertyChanged, so bound editors are not told to re-read
      // the properties.
      set => config = value;
    }

    [PropertyHidden]
    public string[] AvailableFields
    {
      get => availableFields;
      // Raises a change notification so an editor bound to the list can reload it;
      // CalcFieldConfigInfo assigns it when the calculation type changes.
      protected set
      {
        availableFields = value;
        OnPropertyChanged("AvailableFields");
      }
    }

    /// <summary>
    /// Builds a new builder on every read, reflecting over this instance so the properties below
    /// are what it exposes.
    /// </summary>
    public ContextBuilder ContextBuilder => new KnownContextBuilder(new ReflectionContextProvider(this));
    #endregion

    #region properties
    #endregion

    #region methods
    #endregion

    #region events
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Does nothing when no handler is attached.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
      if(PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
  }

  #region AgingDimPropMediator
  [ValidationRules]
  public class AgingDimensionConfigInfo : DimensionConfigInfo
  {
    public AgingDimensionConfigInfo(
      AgingDimensionConfig config,
      string[] availableFields) : base(config, availableFields)
    { }

    /// <summary>
    /// SelectedFieldName lives on the base DimensionConfig, so no cast is needed here.
    /// </summary>
    [EmptyStringRule("Field is required")]
    [SelectStringEditor("AvailableFields")]
    [PropertyClassification(0, "Field", "Edit")]
    public string SelectedFieldName
    {
      get => Config.SelectedFieldName;
      set
      {
        Config.SelectedFieldName = value;
        OnPropertyChanged("SelectedFieldName");
      }
    }

    [PropertyClassification(2, "Sort", "Edit")]
    public AgingSummarySortOrder SortOrder
    {
      get => ((AgingDimensionConfig)Config).AgingSortOrder;
      set
      {
        ((AgingDimensionConfig)Config).AgingSortOrder = value;
        OnPropertyChanged("SortOrder");
      }
    }

    [PropertyClassification(15, "Date Summaries", "Edit")]
    public AgingSummary[] AgingSummaries
    {
      get => ((AgingDimensionConfig)Config).AgingSummaries;
      set
      {
        ((AgingDimensionConfig)Config).AgingSummaries = value;
        OnPropertyChanged("AgingSummaries");
      }
    }

    [PropertyClassification(20, "Before Summaries Action", "Edit")]
    public SummaryOverflowType BeforeSummariesAction
    {
      get => ((AgingDimensionConfig)Config).BeforeSummariesAction;
      set
      {
        ((AgingDimensionConfig)Config).BeforeSummariesAction = value;
        OnPropertyChanged("BeforeSummariesAction");
      }
    }

    /// <summary>
    /// Visibility of this label depends on whether BeforeSummariesAction is Expand; the value
    /// itself is kept in the config either way.
    /// </summary>
    [PropertyHiddenByValueAttribute("BeforeSummariesAction", SummaryOverflowType.Expand, true)]
    [PropertyClassification(25, "Before Summaries Label", "Edit")]
    public string BeforeSummariesLabel
    {
      get => ((AgingDimensionConfig)Config).BeforeSummariesLabel;
      set
      {
        ((AgingDimensionConfig)Config).BeforeSummariesLabel = value;
        OnPropertyChanged("BeforeSummariesLabel");
      }
    }

    [PropertyClassification(9, "After Summaries Action", "Edit")]
    public SummaryOverflowType AfterSummariesAction
    {
      get => ((AgingDimensionConfig)Config).AfterSummariesAction;
      set
      {
        ((AgingDimensionConfig)Config).AfterSummariesAction = value;
        OnPropertyChanged("AfterSummariesAction");
      }
    }

    /// <summary>
    /// Same visibility rule as the before label, keyed to AfterSummariesAction.
    /// </summary>
    [PropertyClassification(10, "After Summaries Label", "Edit")]
    [PropertyHiddenByValueAttribute("AfterSummariesAction", SummaryOverflowType.Expand, true)]
    public string AfterSummariesLabel
    {
      get => ((AgingDimensionConfig)Config).AfterSummariesLabel;
      set
      {
        ((AgingDimensionConfig)Config).AfterSummariesLabel = value;
        OnPropertyChanged("AfterSummariesLabel");
      }
    }

    [PropertyClassification(5, "Reference Point", "Edit")]
    public AgingDimensionReferencePointType ReferencePointType
    {
      get => ((AgingDimensionConfig)Config).ReferencePointType;
      set
      {
        ((AgingDimensionConfig)Config).ReferencePointType = value;
        OnPropertyChanged("ReferencePointType");
      }
    }
  }
  #endregion

  #region AllDimPropMediator
  /// <summary>
  /// Title-only dimension: passes a null field list because it has no field selector.
  /// </summary>
  public class AllDimensionConfigInfo : DimensionConfigInfo
  {
    public AllDimensionConfigInfo(AllDimensionConfig config)
      : base(config, null)
    { }

    [PropertyClassification(0, "Title", "Edit")]
    public string Title
    {
      get => ((AllDimensionConfig)Config).Title;
      set
      {
        ((AllDimensionConfig)Config).Title = value;
        OnPropertyChanged("Title");
      }
    }
  }
  #endregion

  #region CalcFieldPropMediator
  /// <summary>
  /// The field list of a calculated field depends on the calculation type, so changing the type
  /// rebuilds it.
  /// </summary>
  [ValidationRules]
  public class CalcFieldConfigInfo : DimensionConfigInfo
  {
    public CalcFieldConfigInfo(
      CalcFieldConfig config,
      string[] availableFields) : base(config, availableFields)
    { }

    // Selected Field
    [EmptyStringRule("Field is required")]
    [SelectStringEditor("AvailableFields")]
    [PropertyClassification(0, "Field", "Edit")]
    public string SelectedFieldName
    {
      get => Config.SelectedFieldName;
      set
      {
        Config.SelectedFieldName = value;
        OnPropertyChanged("SelectedFieldName");
      }
    }

    // Calculation Type
    [PropertyClassification(1, "Type", "Edit")]
    public CalculationType CalculationType
    {
      get
      {
        return ((CalcFieldConfig)config).CalculationType;
      }
      // This setter raises no CalculationType change itself; the notifications come from the
      // AvailableFields and SelectedFieldName assignments below.
      set
      {
        CalcFieldConfig config = this.config as CalcFieldConfig;
        config.CalculationType = value;
        // FieldsView is read only after the new type is stored; only ReportFieldInfo entries are
        // kept, as their display names, and the assignment raises AvailableFields.
        AvailableFields = config.FieldsView.OfType<DecisionsFramework.Design.Report.Service.Comunication.ReportFieldInfo>().Select(f => f.DisplayName).ToArray();
        // Keeps the selection only if the new list holds it exactly (ordinal match); for example
        // "Amount" against a new list of "Count" and "Sum" becomes null, which the EmptyStringRule
        // on the field then reports.
        SelectedFieldName = AvailableFields.FirstOrDefault(fieldName => fieldName.Equals(SelectedFieldName, System.StringComparison.Ordinal));
      }
    }   
    // Title
    [EmptyStringRule("Title is required")]
    [PropertyClassification(2, "Title", "Edit")]
    public string Title
    {
      get => ((CalcFieldConfig)Config).Title;
      set
      {
        ((CalcFieldConfig)Config).Title = value;
        OnPropertyChanged("Title");
      }
    }
  }
  #endregion

  #region DataDimPropMediator
  /// <summary>
  /// Plain data dimension: field, sort order and how rows with a null field value are handled.
  /// </summary>
  [ValidationRules]
  public class DataDimensionConfigInfo : DimensionConfigInfo
  {
    public DataDimensionConfigInfo(
      DataDimensionConfig config,
      string[] availableFields) : base(config, availableFields)
    { }

    [PropertyClassification(0, "Field", "Edit")]
    [SelectStringEditor("AvailableFields")]
    [EmptyStringRule("Field is required")]
    public string SelectedFieldName
    {
      get => Config.SelectedFieldName;
      set
      {
        Config.SelectedFieldName = value;
        OnPropertyChanged("SelectedFieldName");
      }
    }

    [PropertyClassification(1, "Sort", "Edit")]
    public SortOrder SortMethod
    {
      get => Config.SortMethod;
      set
      {
        Config.SortMethod = value;
        OnPropertyChanged("SortMethod");
      }
    }

    [PropertyClassification(2, "Null field behavior", "Edit")]
    public UnspecifiedValueBehavior NullFieldBehavior
    {
      get => ((DataDimensionConfig)Config).NullFieldBehavior;
      set
      {
        ((DataDimensionConfig)Config).NullFieldBehavior = value;
        OnPropertyChanged("NullFieldBehavior");
      }
    }

    /// <summary>
    /// Visibility depends on whether NullFieldBehavior is DoNotDraw.
    /// </summary>
    [PropertyClassification(3, "Null field value", "Edit")]
    [PropertyHiddenByValue("NullFieldBehavior", UnspecifiedValueBehavior.DoNotDraw, true)]
    public string NullFieldName
    {
      get => ((DataDimensionConfig)Config).NullFieldName;
      set
      {
        ((DataDimensionConfig)Config).NullFieldName = value;
        OnPropertyChanged("NullFieldName");
      }
    }
  }
  #endregion

  #region DateDimPropMediator
  [ValidationRules]
  public class DateDimensionConfigInfo : DimensionConfigInfo
  {
    /// <summary>
    /// Null until the user sets ShowAdvancedOptions; until then the option is derived from the
    /// stored average-count flag.
    /// </summary>
    private bool? showAdvanced;

    public DateDimensionConfigInfo(
      DateDimensionConfig config,
      string[] availableFields) : base(config, availableFields)
    { }

    [SelectStringEditor("AvailableFields")]
    [PropertyClassification(0, "Field", "Edit")]
    [EmptyStringRule("Field is required")]
    public string SelectedFieldName
    {
      get => Config.SelectedFieldName;
      set
      {
        Config.SelectedFieldName = value;
        OnPropertyChanged("SelectedFieldName");
      }
    }

    [PropertyClassification(1, "Type", "Edit")]
    public DateCalculationType CalculationType
    {
      // A config with no calculation type shows as Normal; this setter, like AverageCountPerDay's,
      // raises no PropertyChanged.
      get => ((DateDimensionConfig)Config).CalculationType ?? DateCalculationType.Normal;
      set => ((DateDimensionConfig)Config).CalculationType = value;
    }

    [PropertyClassification(2, "Sort", "Edit")]
    public SortOrder SortMethod
    {
      get => Config.SortMethod;
      set
      {
        Config.SortMethod = value;
        OnPropertyChanged("SortMethod");
      }
    }

    [PropertyClassification(5, "Include Average Count Per Day", "Edit")]
    [PropertyHiddenByValue("ShowAdvancedOptions", true, false)]
    public bool IncludeAverageCountPerDay
    {
      get => ((DateDimensionConfig)Config).IncludeAverageCountPerDay;
      set
      {

        ((DateDimensionConfig)Config).IncludeAverageCountPerDay = value;
        OnPropertyChanged("IncludeAverageCountPerDay");
      }
    }

    /// <summary>
    /// Visibility depends on the value of IncludeAverageCountPerDay.
    /// </summary>
    [PropertyHiddenByValue("IncludeAverageCountPerDay", true, false)]
    [PropertyClassification(6, "Average Count Per Day", "Edit")]
    public string AverageCountPerDay
    {
      get => ((DateDimensionConfig)Config).AverageCountPerDay;
      set => ((DateDimensionConfig)Config).AverageCountPerDay = value;
    }

    [PropertyClassification(4, "Show Advanced Options", "Edit")]
    public bool ShowAdvancedOptions
    {
      // A freshly opened config whose average-count flag is already true reports true here, so its
      // advanced options start out visible.
      get => showAdvanced ?? IncludeAverageCountPerDay;
      set
      {
        showAdvanced = value;
        // Turning advanced options off also clears the average-count flag (raising its own change
        // first); turning them on leaves that flag as it was.
        if(!value)
        {
          IncludeAverageCountPerDay = false;
        }
        OnPropertyChanged("ShowAdvancedOptions");
      }
    }

    [PropertyClassification(10, "Null field behavior", "Edit")]
    public UnspecifiedValueBehavior NullFieldBehavior
    {
      get => ((DateDimensionConfig)Config).NullFieldBehavior;
      set
      {
        ((DateDimensionConfig)Config).NullFieldBehavior = value;
        OnPropertyChanged("NullFieldBehavior");
      }
    }

    [PropertyClassification(11, "Null field value", "Edit")]
    [PropertyHiddenByValue("NullFieldBehavior", UnspecifiedValueBehavior.DoNotDraw, true)]
    public string NullFieldName
    {
      get => ((DateDimensionConfig)Config).NullFieldName;
      set
      {
        ((DateDimensionConfig)Config).NullFieldName = value;
        OnPropertyChanged("NullFieldName");
      }
    }
  }
  #endregion

  #region LabelDimPropMediator
  /// <summary>
  /// Title-only dimension with no field list, the same shape as AllDimensionConfigInfo.
  /// </summary>
  public class LabelDimensionConfigInfo : DimensionConfigInfo
  {
    public LabelDimensionConfigInfo(LabelDimensionConfig config)
      : base(config, null)
    {
    }

    [PropertyClassification(0, "Title", "Edit")]
    public string Title
    {
      get => ((LabelDimensionConfig)Config).Title;
      set
      {
        ((LabelDimensionConfig)Config).Title = value;
        OnPropertyChanged("Title");
      }
    }
  }
  #endregion
}
