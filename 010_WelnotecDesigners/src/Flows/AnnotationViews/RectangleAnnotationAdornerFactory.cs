/*
 * Maps adorner ids to managers: only the "Resize" id is known, and it is also the default. Any
 * other id throws InvalidOperationException.
 */
using System;
using Welnotec.Designers.Flows.Adorners;

namespace Welnotec.Designers.Flows.AnnotationViews
{
    public class RectangleAnnotationAdornerFactory : IAdornerManagerFactory
    {
        private const string RESIZE_ADORNER_ID = "Resize";

        public IAdornerManager GetDefault()
        {
            return GetById(RESIZE_ADORNER_ID);
        }

        public IAdornerManager GetById(string adornerid)
        {
            if (RESIZE_ADORNER_ID == adornerid)
                return new RectangleAnnotationAdornerManager();

            throw new InvalidOperationException("Unknown adorner manager id.");
        }
    }
}
