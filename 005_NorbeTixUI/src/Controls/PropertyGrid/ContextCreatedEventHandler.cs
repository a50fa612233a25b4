/*
 * Event signature that carries ContextCreatedEventArgs from any sender.
 */
using System;
using DecisionsFramework.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	public delegate void ContextCreatedEventHandler(Object sender, ContextCreatedEventArgs args);
}
