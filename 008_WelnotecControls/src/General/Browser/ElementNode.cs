using System;
using NorbeTix.UI.Tree;
using DecisionsFramework.ServiceLayer.Services.ConfigurationStorage;
using DecisionsFramework.ServiceLayer;

namespace Welnotec.Controls.General.Browser
{
	/// <summary>
	/// This class represents one RegistrationMap and is child of the FolderNode class. This class is used in browser.
	/// </summary>
    public class ElementNode : SilverNodeModelBase<DummyTreeModel>
	{
		/// <summary>
		/// Set only by the constructor, so a node keeps the registration id it was built with for
		/// its whole life.
		/// </summary>
		private readonly string registrationID;
		/// <summary>
		/// Stored as given: the array is not copied, so later changes by the caller show through
		/// ElementTypes.
		/// </summary>
		private ElementType[] elementTypes;

        public string RegistrationID
		{
			get { return registrationID; }
		}

		/// <summary>
		/// This constructor is to create new ElementNode.
		/// </summary>
		/// <param name="name">Is name which will be assigned to tree node.</param>
		/// <param name="id">Is ID of the ElementNode, that same is as RegistrationID</param>
		/// <param name="elementTypes">Is array of all possible types.</param>
		public ElementNode(string name, string id, ElementType[] elementTypes)
			: base(new DummyTreeModel())
		{
			// The label is set here because the DummyTreeModel passed to the base carries no name.
			Label = name;
			registrationID = id;
			ElementTypes = elementTypes;
		}

		/// <summary>
		/// Array of all possible types.
		/// </summary>
		public ElementType[] ElementTypes { get => elementTypes; private set => elementTypes = value; }
	}
}
