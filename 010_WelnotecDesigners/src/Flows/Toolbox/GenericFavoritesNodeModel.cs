/*
 * "Favorites" root node whose children come from a GenericFavoritesTreeModel for the given element
 * types; it always reports itself expanded, and disposing it releases that model's bus listeners.
 */
using System;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Designers.Flows.Toolbox
{
    public sealed class GenericFavoritesNodeModel : SilverNodeModelBase<GenericFavoritesTreeModel>, IDisposable, ISilverNodeExpandedModel
    {
		public GenericFavoritesNodeModel(params ElementType[] favTypes) : base(new GenericFavoritesTreeModel(favTypes))
		{
			this.Label = "Favorites";
		}

		public void Dispose()
		{
			base.Model.Dispose();
		}

        public bool IsExpanded
        {
            get
            {
                return true;
            }
        }
    }
}
