/*
 * Selectable view of a flow annotation that reports its bounds, hit-tests points and arranges
 * itself within an area. It tracks unsaved changes through IsDirty, and GetUpdatedAnnotation can
 * clear that flag.
 */
using System.Windows;
using Welnotec.Designers.Flows;
using DecisionsFramework.Design.Flow.Annotations;

namespace Welnotec.Designers.Flows.AnnotationViews
{
    public interface IAnnotationView : ISelectableObject
    {
        Rect GetBounds();

        bool HitTest(Point point);

        void ArrangeSelf(Rect area);

        string Id { get; }

        FlowAnnotation Annotation { get; }
        
        void Update(FlowAnnotation annotation);

        bool IsDirty { get; }

        FlowAnnotation GetUpdatedAnnotation(bool clearDirtyFlag);

        void Delete();
    }
}
