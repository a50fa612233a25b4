/*
 * Holds two small data carriers for the host: one pairs a flow tracking id with a step tracking
 * id, and one names the designer to open for a registered element and the action to take there.
 * DesignerInfo can be built from a DesignerInformation by mapping its element type onto the
 * matching DesignerToShow value. Equals, GetHashCode and the == and != operators all compare the
 * same three fields, so two instances that describe the same element, designer and action count as
 * equal.
 */
using NorbeTix.UI.Contexts;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Host
{
    internal class FlowRuntimeInfo
    {
        public string FlowTrackingId { get; set; }
        public string StepTrackingId { get; set; }
    }



    internal class DesignerInfo
    {
        public string RegistrationId { get; set; }
        public DesignerToShow DesignerToShow { get; set; }
        public DesignerAction DesignerAction { get; set; }
        public DesignerInfo() { }
        /// <summary>
        /// Only the Flow, Rule, Form, Page and Report element types are mapped, and any other type
        /// leaves DesignerToShow at its default. DesignerAction is never set here, so it also stays
        /// at its default.
        /// </summary>
        public DesignerInfo(DesignerInformation info)
        {
            RegistrationId = info.ElementRegistrationId;

            if (info.ElementType == ElementType.Flow)
                DesignerToShow = DesignerToShow.Flow;
            else if (info.ElementType == ElementType.Rule)
                DesignerToShow = DesignerToShow.Rule;
            else if (info.ElementType == ElementType.Form)
                DesignerToShow = DesignerToShow.Form;
            else if (info.ElementType == ElementType.Page)
                DesignerToShow = DesignerToShow.Page;
            else if (info.ElementType == ElementType.Report)
                DesignerToShow = DesignerToShow.Report;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            DesignerInfo bi = obj as DesignerInfo;
            // The cast to object makes this a reference null check and keeps it from calling the
            // overloaded == operator below.
            if ((object)bi == null)
            {
                return false;
            }
            return (this.RegistrationId == bi.RegistrationId)
                && (this.DesignerToShow == bi.DesignerToShow)
                && (this.DesignerAction == bi.DesignerAction);
        }

        public override int GetHashCode()
        {
            // A null RegistrationId hashes as the empty string, so two equal instances that both
            // have null ids don't throw and still get the same hash.
            return (RegistrationId ?? string.Empty).GetHashCode()
                ^ DesignerToShow.GetHashCode()
                ^ DesignerAction.GetHashCode();
        }

        public static bool operator ==(DesignerInfo a, DesignerInfo b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b)
               )
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }


            // Return true if the fields match:
            return (a.RegistrationId == b.RegistrationId)
                && (a.DesignerToShow == b.DesignerToShow)
                && (a.DesignerAction == b.DesignerAction);
        }

        public static bool operator !=(DesignerInfo a, DesignerInfo b)
        {
            return !(a == b);
        }
    }
}
