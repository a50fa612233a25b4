/*
 * Wraps a stack panel child for the shared container child record, adding no data beyond what the
 * base constructor stores.
 */
using Welnotec.Designers.Forms.Containers.Internals;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Windows;
using System.Windows.Controls;

using DecisionsFramework.Design.ConfigurationStorage;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using DecisionsFramework.Design.Properties;

namespace Welnotec.Designers.Forms.Containers
{
	public sealed class SilverStackChildInfo : SilverContainerChildInfo
	{
        
		public SilverStackChildInfo(object child)
			: base(child)
		{}
	}
} 
