/*
 * Supplies a merge designer with the trees of fields it can insert, fetching every level from
 * TextMergeEditService under one text merge session id, passed along with SilverServices.Context.
 * LoadDataDescriptions serves the plain input fields. The factory and dynamic category and data
 * lookups are explicit interface members that must run off the UI thread and throw if called on
 * it. Each lookup is keyed by a path: an empty path asks for the top level, and a non-empty one
 * asks for the children under it.
 */
using System;
using System.Linq;
using NorbeTix.UI.Controls.RichText;
using DecisionsFramework.Design.Flow.Mapping;
using DecisionsFramework.SL;
using DecisionsFramework.Utilities;
using NorbeTix.UI;
using static NorbeTix.UI.SilverServices;
namespace Welnotec.Designers.TextMerge
{
	public class BaseTextMergeDataLoader : AbstractDataDescriptionsLoader, IMergeFactoryDataLoader, IMergeDynamicDataLoader, IMergeDataLoader
	{
		protected string textMergeSessionId;

		public BaseTextMergeDataLoader(string textMergeSessionId)
		{
			// An empty id would leave every lookup without a session, so it is rejected here; the
			// later empty checks only return null if a subclass clears the protected field.
			if (string.IsNullOrEmpty(textMergeSessionId)) throw new ArgumentNullException("textMergeSessionId");
			this.textMergeSessionId = textMergeSessionId;
		}

		public override bool IsLoadingAsync
		{
			get
			{
				return true;
			}
		}

		public override DataDescription[] LoadDataDescriptions(string path)
		{
			if (string.IsNullOrEmpty(textMergeSessionId)) return null;

			// A whitespace-only path such as " " is treated as the top level here, whereas the
			// other lookups pass the path to the service unchanged.
			var descrs = string.IsNullOrWhiteSpace(path)
				? TextMergeEditService.GetInputDataDescriptions(SilverServices.Context, textMergeSessionId)
				: TextMergeEditService.GetInputSubDataDescriptions(SilverServices.Context, textMergeSessionId, path);
			return descrs;
		}

		string[] IMergeFactoryDataLoader.LoadFactoryCategories(string path)
		{
			//This is not allowed to run on the UI thread. 
			if (string.IsNullOrEmpty(textMergeSessionId)) return null;
			if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method can't be called on the UI thread.");
			return TextMergeEditService.GetFactoryCategories(SilverServices.Context, textMergeSessionId, path);
		}

		string[] IMergeFactoryDataLoader.LoadFactoryData(string path)
		{
			if (string.IsNullOrEmpty(textMergeSessionId)) return null;

			if(SilverDispatcher.IsOnUIThread)
				throw new InvalidOperationException("This method can't be called on the UI thread.");

			//Load the data descriptions
			var descrs = TextMergeEditService.GetFactoryDataDescriptions(SilverServices.Context, textMergeSessionId, path)
				?? new DataDescription[0];

			//Filter out descriptions we don't allow
			if (RestrictTypes && !descrs.IsEmpty())
				descrs = descrs.Where(def => IsTypeAllowed(def.Type.GetNativeType().FullName)).ToArray();
			// Only a null or empty path sorts alphabetically by DisplayName, falling back to Name
			// when DisplayName is null; any other path, including " ", keeps the SortIndex order
			// below. Hidden descriptions are dropped in both branches, and only names are
			// returned.
			if(string.IsNullOrEmpty(path))
				return descrs.Where(dd => !dd.IsHiddenForMerge).OrderBy(dd => dd.DisplayName ?? dd.Name).Select(dd => dd.Name).ToArray();

			//Order by sort index, filter out ones we specifically don't want to show
			return descrs.Where(dd => !dd.IsHiddenForMerge).OrderBy(dd => dd.SortIndex).Select(dd => dd.Name).ToArray();
		}

		string[] IMergeDynamicDataLoader.LoadDynamicCategories(string path)
		{
			//This is not allowed to run on the UI thread. 
			if (string.IsNullOrEmpty(textMergeSessionId)) return null; 
			if (SilverDispatcher.IsOnUIThread) throw new InvalidOperationException("This method can't be called on the UI thread.");
			return TextMergeEditService.GetDynamicTreeCategories(SilverServices.Context, textMergeSessionId, path);
		}

		string[] IMergeDynamicDataLoader.LoadDynamicData(string path)
		{
			if (string.IsNullOrEmpty(textMergeSessionId)) return null;

			if(SilverDispatcher.IsOnUIThread)
				throw new InvalidOperationException("This method can't be called on the UI thread.");
			return TextMergeEditService.GetDynamicTreeDataNodes(SilverServices.Context, textMergeSessionId, path);
		}
	}
}
