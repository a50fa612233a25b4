/*
 * Image-shaped button that calls the inherited OpenUrl when it is left-clicked at run time. During
 * deserialization, Read stores raw image bytes in tempImageInfo, and ReadComplete then assigns
 * them to ImageInfo after reading has finished. Each assignment to ImageInfo pushes the image into
 * the displayed Image control through the change-notification override. Configure can instead set
 * the image by ID from an "imageId" entry. Validation reports a fatal issue when no image is set.
 */
using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework.ServiceLayer.Services.Image;
using NorbeTix.UI;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using DecisionsFramework;

namespace Welnotec.Components.OpenURLComponents
{
  public class SilverImageButtonOpenURL : BaseOpenURL<Image>, IReadComplete, IConfigurableComponent
  {
    public SilverImageButtonOpenURL()
      : base(new Size(120, 30))
    {
      ComponentName = "Open URL Image Button";
      TypedContent.Stretch = Stretch.Fill;
      TypedContent.Cursor = Cursors.Hand;
      Loaded += SilverImageButton_Loaded;
    }

    protected override void OnPropertyChanged (object sender, PropertyChangedEventArgs e)
    {
      base.OnPropertyChanged (sender, e);
      // Any notification named ImageInfo reloads the displayed image, so every assignment through
      // the setter refreshes the picture.
      if ( e.PropertyName == nameof (ImageInfo) )
        TypedContent.SetSource (ImageInfo);
    }

    /// <summary>
    /// Holds bytes read by Read until ReadComplete applies them, and is cleared once they are used.
    /// </summary>
    private ImageInfo tempImageInfo = null;

    [WritableValue]
    [PropertyClassification (1, nameof (Image), new string[] { "Common Properties" })]
    public ImageInfo ImageInfo
    {
      get => imageInfo;
      set
      {
        imageInfo = value;
        OnPropertyChanged (nameof (ImageInfo));
      }
    }

    private bool InvalidImage { get; set; }

    private void SilverImageButton_Loaded (object sender, RoutedEventArgs e)
    {
      // The handler is always removed first and re-added only outside design mode, so repeated
      // Loaded events leave at most one subscription.
      TypedContent.MouseLeftButtonDown -= OnButtonClick;
      if ( !IsInDesignMode )
        TypedContent.MouseLeftButtonDown += OnButtonClick;
    }

    private void OnButtonClick (object sender, RoutedEventArgs e)
    {
      if ( IsInDesignMode )
        return;

      OpenUrl();
    }

    public override DecisionsFramework.ValidationIssue[] GetValidationIssues ()
    {
      List<ValidationIssue> issues = new List<ValidationIssue> ();
      issues.AddRange (base.GetValidationIssues ());
      // A missing image is fatal. The invalid-image check applies only when an image exists.
      if ( ImageInfo is null )
      {
        issues.Add (new ValidationIssue (ImageInfo, "Image not selected", null, BreakLevel.Fatal, "Image"));
      }
      else
      {
        if ( InvalidImage )
          issues.Add (new ValidationIssue (ImageInfo, "Image is invalid", null, BreakLevel.Fatal, "Image"));
      }
      return issues.ToArray ();
    }

    [WritableValue]
    [PropertyClassification (-5, "Css Class", new string[] { "View" })]
    [SelectStringEditor ("CssClassList")]
    public string CssClass
    {
      get => cssClass;
      set
      {
        cssClass = value;
        OnPropertyChanged ("CssClass");
      }
    }
    private string cssClass;
    private ImageInfo imageInfo;

    public override void Read (ReadStream stream)
    {
      base.Read (stream);
      if ( stream.ContainsValue ("Image") )
      {
        byte[] imageData = stream.GetValue<byte[]> ("Image");
        // Null or empty data leaves tempImageInfo as it is, so ReadComplete falls back to
        // refreshing the current ImageInfo.
        if ( imageData is null || imageData.Length == 0 )
          return;
        tempImageInfo = new ImageInfo { ImageType = ImageInfoType.Raw, RawData = imageData };
      }
    }

    public void ReadComplete ()
    {
      // Routing the stored bytes through the setter both raises the change notification and
      // updates the displayed image.
      if ( tempImageInfo is not null )
      {
        ImageInfo = tempImageInfo;
        tempImageInfo = null;
      }
      else
        TypedContent.SetSource (ImageInfo);
    }

    public void Configure (ISilverContext context, Dictionary<string, object> data)
    {
      // A missing key or a non-string value leaves ImageInfo unchanged.
      if ( data.ContainsKey ("imageId") && data["imageId"] is string )
      {
        ImageInfo = new ImageInfo { ImageType = ImageInfoType.ImageID, ImageId = (string)data["imageId"] };
      }
    }
  }
}
