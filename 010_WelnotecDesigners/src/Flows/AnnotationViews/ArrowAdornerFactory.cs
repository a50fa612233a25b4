/*
 * Creates the arrow annotation adorner manager. "Arrow" is the only id it recognizes and also the
 * default, so GetDefault returns a fresh ArrowAdornerManager on every call. Any other id,
 * including null, throws InvalidOperationException.
 */
namespace Welnotec.Designers.Flows.AnnotationViews
{
	using System;
	
	using DecisionsFramework.Design.Flow; 
	using DecisionsFramework.Design.Properties; 
	using Welnotec.Designers.Flows; 
	using Welnotec.Designers.Flows.Adorners; 
    using NorbeTix.UI.Adorners;
    using NorbeTix.UI.Controls;
    using NorbeTix.UI.Providers;
    using NorbeTix.UI.LocalServices;
    using System.Windows.Controls;
    using NorbeTix.UI;
    using System.Windows;
	
	public sealed class ArrowAdornerFactory : IAdornerManagerFactory
	{
		private const string ARROW_ADORNER_ID = "Arrow";
		
		public IAdornerManager GetDefault()
		{
			return GetById(ARROW_ADORNER_ID);
		}

		public IAdornerManager GetById(string adornerid)
		{
			if (ARROW_ADORNER_ID == adornerid)
				return new ArrowAdornerManager();
			else
				throw new InvalidOperationException("Unknown adorner manager id.");
		}
		
		
	}
}
