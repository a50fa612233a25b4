// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): the data the flow designer
// exchanges with the server's flow edit service (steps, connections, toolbox entries, notifications),
// the annotations drawn on a flow, the flow debugger's events, and the hint data of the flow designer.
// Data classes only hold their values; annotations tell their listeners when a value changes.
using System;
using System.ComponentModel;
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace DecisionsFramework.Design.Flow
{
    public enum FlowServiceNotificationType { Add, Update, Delete, ClipboardStatus }

    public enum FlowStepToolboxItemType { Step, ToolboxBranch }

    public enum NewFlowEntityType { Step, Connection, Annotation }

    /// <summary>Where a step stands on the surface and what it shows.</summary>
    public partial class StepDisplayData
    {
        public string StepID { get; set; }
        public string StepName { get; set; }
        public string StepDescription { get; set; }
        public string ShapeType { get; set; }
        public bool IsAsync { get; set; }
        public string[] OutputPaths { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public string DefaultEditorClass { get; set; }
    }

    /// <summary>A connection from one step's path and port to another step's port.</summary>
    public partial class StepConnectionData
    {
        public string ConnectionId { get; set; }
        public string FromId { get; set; }
        public int FromPortNumber { get; set; }
        public string ToId { get; set; }
        public int ToPortNumber { get; set; }
        public string PathName { get; set; }
        public StepConnectionWaypointData[] Waypoints { get; set; }
        public bool ConnectClosestPorts { get; set; }
    }

    public partial class StepConnectionWaypointData
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public partial class StepConnectionCreationInfo
    {
        public bool ConnectClosestPorts { get; set; }
    }

    /// <summary>Extra data a step's factory takes when the step is created.</summary>
    public partial class StepCreationInfo
    {
    }

    public partial class PreviousStepInformation
    {
    }

    /// <summary>What the service created: the new entity's id and type, and a step's display data.</summary>
    public partial class NewFlowEntityInfo
    {
        public string EntityId { get; set; }
        public NewFlowEntityType EntityType { get; set; }
        public StepDisplayData StepDisplayData { get; set; }
    }

    /// <summary>An entry of the flow designer's toolbox: a step, or a branch holding more entries.</summary>
    public partial class FlowStepToolboxInformation
    {
        public string Label { get; set; }
        public string StepId { get; set; }
        public string[] StepNode { get; set; }
        public FlowStepToolboxItemType ItemType { get; set; }
        public bool CanBeFavorite { get; set; }
        public bool IsFavorite { get; set; }
        public StepCreationInfo AdditionalData { get; set; }
    }

    public partial class ActionsForFlowToolboxHeader
    {
    }

    /// <summary>What a step editor is opened on.</summary>
    public partial class FlowStepEditorInformation : DecisionsFramework.Design.Properties.EditorInformation
    {
        public string FlowId { get; set; }
        public string FlowStepId { get; set; }
        public string FlowSessionId { get; set; }
    }

    public partial class ElementRegistrationEditorInformation : FlowStepEditorInformation
    {
        public string RegistrationId { get; set; }
        public string RegistrationType { get; set; }
    }

    /// <summary>A flow opened for editing on the server.</summary>
    public partial class FlowEditSession
    {
        public string FlowSessionId { get; set; }
        public bool ShowInitialScreen { get; set; }
    }

    public abstract partial class FlowServiceNotification
    {
        public string FlowId { get; set; }
        public FlowServiceNotificationType NotificationType { get; set; }
    }

    public partial class FlowServiceStepNotification : FlowServiceNotification
    {
        public string FlowStepId { get; set; }
        public StepDisplayData DisplayData { get; set; }
        public ValidationIssue[] ValidationIssues { get; set; }
    }

    public partial class FlowServiceConnectionNotification : FlowServiceNotification
    {
        public string FlowStepConnectionId { get; set; }
        public StepConnectionData DisplayData { get; set; }
    }

    public partial class FlowServiceAnnotationNotification : FlowServiceNotification
    {
        public DecisionsFramework.Design.Flow.Annotations.FlowAnnotation[] Annotations { get; set; }
    }

    public partial class FlowServiceToolboxNotification : FlowServiceNotification
    {
    }

    public partial class FlowServiceCopyPasteDataNotification : FlowServiceNotification
    {
        public bool HasCopyPasteData { get; set; }
    }

    public partial class FlowServiceRunFlowValidationNotification : FlowServiceNotification
    {
    }
}

namespace DecisionsFramework.Design.Properties
{
    /// <summary>How an edit of a context ends: its values are kept or dropped.</summary>
}

namespace DecisionsFramework.Design.Flow.StepImplementations
{
    public partial class SendEmailStepCreationInfo : DecisionsFramework.Design.Flow.StepCreationInfo
    {
        public string To { get; set; }
        public string From { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    public partial class InvokeMethodStepCreationInfo : DecisionsFramework.Design.Flow.StepCreationInfo { }
}

namespace DecisionsFramework.Design.Flow.Service.Edit
{
    public partial class OpenUrlEditorInformation : DecisionsFramework.Design.Flow.FlowStepEditorInformation
    {
        public string URL { get; set; }
        public bool InNewWindow { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Annotations
{
    public enum ImageAnnotationType { Static, Url, Document }
    public enum AnnotationHorizontalAlignment { Left, Center, Right }
    public enum AnnotationVerticalAlignment { Top, Center, Bottom }

    /// <summary>Something drawn on a flow that is no step; tells listeners which value changed.</summary>
    public partial class FlowAnnotation : INotifyPropertyChanged
    {
        private string id;
        private string name;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get { return id; } set { Set(ref id, value, "Id"); } }
        public string Name { get { return name; } set { Set(ref name, value, "Name"); } }

        private double displayX, displayY, displayWidth, displayHeight, minDisplayWidth, minDisplayHeight;

        /// <summary>The box the annotation takes on the surface.</summary>
        public double DisplayX { get { return displayX; } set { Set(ref displayX, value, "DisplayX"); } }
        public double DisplayY { get { return displayY; } set { Set(ref displayY, value, "DisplayY"); } }
        public double DisplayWidth { get { return displayWidth; } set { Set(ref displayWidth, value, "DisplayWidth"); } }
        public double DisplayHeight { get { return displayHeight; } set { Set(ref displayHeight, value, "DisplayHeight"); } }
        public double MinDisplayWidth { get { return minDisplayWidth; } set { Set(ref minDisplayWidth, value, "MinDisplayWidth"); } }
        public double MinDisplayHeight { get { return minDisplayHeight; } set { Set(ref minDisplayHeight, value, "MinDisplayHeight"); } }

        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value)) return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A plain text note, in a box drawn like a rectangle annotation's.</summary>
    public partial class SimpleAnnotation : RectangleAnnotation
    {
        private string text;

        public string Text { get { return text; } set { Set(ref text, value, "Text"); } }
    }

    public partial class RectangleAnnotation : FlowAnnotation
    {
        private string backgroundBrush, borderBrush, shadowColor;
        private double cornerRadius, shadowDepth;
        private bool hasShadow;

        public string BackgroundBrush { get { return backgroundBrush; } set { Set(ref backgroundBrush, value, "BackgroundBrush"); } }
        public string BorderBrush { get { return borderBrush; } set { Set(ref borderBrush, value, "BorderBrush"); } }
        public double CornerRadius { get { return cornerRadius; } set { Set(ref cornerRadius, value, "CornerRadius"); } }
        public bool HasShadow { get { return hasShadow; } set { Set(ref hasShadow, value, "HasShadow"); } }
        public string ShadowColor { get { return shadowColor; } set { Set(ref shadowColor, value, "ShadowColor"); } }
        public double ShadowDepth { get { return shadowDepth; } set { Set(ref shadowDepth, value, "ShadowDepth"); } }
    }

    public partial class RichTextAnnotation : RectangleAnnotation
    {
        private string richText;
        private AnnotationHorizontalAlignment horizontalTextAlignment;
        private AnnotationVerticalAlignment verticalTextAlignment;

        public string RichText { get { return richText; } set { Set(ref richText, value, "RichText"); } }
        public AnnotationHorizontalAlignment HorizontalTextAlignment { get { return horizontalTextAlignment; } set { Set(ref horizontalTextAlignment, value, "HorizontalTextAlignment"); } }
        public AnnotationVerticalAlignment VerticalTextAlignment { get { return verticalTextAlignment; } set { Set(ref verticalTextAlignment, value, "VerticalTextAlignment"); } }
    }

    public partial class ImageAnnotation : FlowAnnotation
    {
        private ImageAnnotationType imageType;
        private string imageUrl, documentId;
        private byte[] staticImage;
        private bool keepAspectRatio;

        public ImageAnnotationType ImageType { get { return imageType; } set { Set(ref imageType, value, "ImageType"); } }
        public string ImageUrl { get { return imageUrl; } set { Set(ref imageUrl, value, "ImageUrl"); } }
        public string DocumentId { get { return documentId; } set { Set(ref documentId, value, "DocumentId"); } }
        public byte[] StaticImage { get { return staticImage; } set { Set(ref staticImage, value, "StaticImage"); } }
        public bool KeepAspectRatio { get { return keepAspectRatio; } set { Set(ref keepAspectRatio, value, "KeepAspectRatio"); } }
    }

    public partial class ArrowAnnotation : FlowAnnotation
    {
        private double startX, startY, endX, endY;
        private string arrowColor;

        public double StartX { get { return startX; } set { Set(ref startX, value, "StartX"); } }
        public double StartY { get { return startY; } set { Set(ref startY, value, "StartY"); } }
        public double EndX { get { return endX; } set { Set(ref endX, value, "EndX"); } }
        public double EndY { get { return endY; } set { Set(ref endY, value, "EndY"); } }
        public string ArrowColor { get { return arrowColor; } set { Set(ref arrowColor, value, "ArrowColor"); } }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Debugging
{
    /// <summary>Something a debugged flow reports to the debugger.</summary>
    public partial class FlowDebugEvent
    {
        public string FlowID { get; set; }
        public string FlowTrackingID { get; set; }
        public string FullFlowTrackingID { get; set; }
        public DateTime EventTime { get; set; }
    }

    public partial class StepRunEvent : FlowDebugEvent
    {
        public string StepId { get; set; }
        public string StepName { get; set; }
        public string InputData { get; set; }
    }

    public partial class OutcomeFollowedEvent : FlowDebugEvent
    {
        public string FlowStepId { get; set; }
        public DecisionsFramework.Design.Flow.Service.Debugging.Events.Outcome[] Outcomes { get; set; }
    }

    public partial class FlowPausedEvent : FlowDebugEvent { }
    public partial class FlowStoppedWithInstructionsEvent : FlowDebugEvent { }

    public partial class ExceptionEvent : FlowDebugEvent
    {
        public string StepId { get; set; }
        public string ExceptionName { get; set; }
        public string ExceptionStackTrace { get; set; }
    }

    public partial class FlowMessageEvent : FlowDebugEvent { }

    /// <summary>A step where a debugged flow stops.</summary>
    public partial class FlowBreakpoint
    {
        public string FlowId { get; set; }
        public string FlowStepId { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.Service.Debugging.Events
{
    public partial class FlowDataUpdateEvent : DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugEvent
    {
        public string State { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int PercentComplete { get; set; }
        public string FolderId { get; set; }
        public string UrlToFolder { get; set; }
        public string BaseUrlToPortal { get; set; }
        public string CurrentUserId { get; set; }
        public string CurrentUserEmail { get; set; }
        public string CurrentUserHomeFolder { get; set; }
        public string InitiatingUserId { get; set; }
        public string InitiatingUserEmail { get; set; }
        public string InitiatingUserHomeFolder { get; set; }
    }

    public partial class FlowPersistenceFolderEvent : DecisionsFramework.Design.Flow.Service.Debugging.FlowDebugEvent
    {
        public string FolderId { get; set; }
    }

    public partial class Outcome
    {
        public string OutcomeName { get; set; }
    }
}

namespace DecisionsFramework.Design.Flow.CoreActivities.Run { internal static class FlowDesignerNamespaceMarker { } }

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial class FlowCompletedInstruction : FlowExecutionStateInstruction { }

    public partial class ExceptionResultInstruction : FlowExecutionStateInstruction
    {
        public string ExceptionMessage { get; set; }
        public string ExceptionText { get; set; }
    }
}

namespace DecisionsFramework.Design.Hints
{
    /// <summary>One hint the server offers for a designer's context.</summary>
    public partial class AbstractHintData { }

    /// <summary>The hints found for a context.</summary>
    public partial class HintsSearchResult
    {
        public AbstractHintData[] Hints { get; set; }
    }
}

namespace DecisionsFramework.Design.Hints.Flow
{
    public partial class FlowHintContext { }
    public partial class DebugHintData : DecisionsFramework.Design.Hints.AbstractHintData { }
    public partial class FlowStepActionButtonHintData : DecisionsFramework.Design.Hints.AbstractHintData { }
    public partial class FlowStepCenterHintData : DecisionsFramework.Design.Hints.AbstractHintData { }
    public partial class FlowStepPathsHintData : DecisionsFramework.Design.Hints.AbstractHintData { }
    public partial class FlowStepValidationHintData : DecisionsFramework.Design.Hints.AbstractHintData { }
}

namespace DecisionsFramework.ServiceLayer.Services
{
    public enum FavoriteReferenceType { Element, FlowStep, ReusableStep, Folder }
}

namespace DecisionsFramework.ServiceLayer.Services.Folder
{
    public partial class FavoriteEntityAdded { }
    public partial class FavoriteEntityRemoved { }
}

namespace DecisionsFramework.Design.Form
{
    public partial class PreloadFormInformation
    {
        public string FormId { get; set; }
        public long? TimeStamp { get; set; }
    }

    public partial class FormDataDictionary { }
}

namespace DecisionsFramework.Design.Flow.Service.Execution
{
    public partial class BaseFormInSessionInstruction
    {
        public string StepTrackingId { get; set; }
        public long? TimeStamp { get; set; }
        public long? BackgroundFormTimeStamp { get; set; }
        public DecisionsFramework.Design.Form.PreloadFormInformation[] PreloadFormList { get; set; }
        /// <summary>The form to show and the data it opens with.</summary>
        public string FormId { get; set; }
        public DataPair[] FormData { get; set; }
        public bool ShowTitle { get; set; }
        public FormPositionType DialogPositionType { get; set; }
        public SizeType SizeTypeInOwnWindow { get; set; }
        public bool OwnWindowSetSizeOnlyIfNotSpecified { get; set; }
    }

    /// <summary>How a form's own window is placed and sized.</summary>
    public enum FormPositionType { FitContent, Center, Maximized }

    public enum SizeType { Content, Fixed }
}
