/*
 * Child window for a paused flow, holding an editor bound to a remote editing context and a Resume
 * button that closes the window with a positive result.
 */
namespace Welnotec.Designers.Flows;

using System.Windows;
using System.Windows.Controls;

using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Core;

public partial class PauseFlowDialog : SilverChildWindow, IPersistPopupSize
{
	/// <summary>
	/// Flow session that this dialog is attached to
	/// </summary>
	private string flowId;
	/// <summary>
	/// Editing context session
	/// </summary>
	protected string editingContext;

	public PauseFlowDialog()
	{
		InitializeComponent();
		DataContext = this;
		this.DefaultWindowSize = new Size(800, 1000);
	}

	#region Public Interface

	public PauseFlowDialog(string flowId)
		: this()
	{
		// Only this constructor wires the Resume button; a dialog made with the parameterless one
		// does not react to it.
		this.flowId = flowId;

		this.ResumeButton.Click += OnResumeButtonClicked;
	}

	public void SetEditingContext(string contextId)
	{
		if (contextId == null) throw new System.ArgumentNullException("contextId");

		editingContext = contextId;
		// The editor builds its context from the remote session named by contextId.
		editor.SetContextBuilder(new RemoteContextBuilder(contextId, false));
	}
	#endregion

	private void OnResumeButtonClicked(object sender, RoutedEventArgs e)
	{
		// DialogResult is set before closing, so the caller sees true once the window shuts.
		this.DialogResult = true;
		((SilverWindowBase)window).Close(true);
	}
	
	public string WindowId
	{
		// Fixed id, the same for every instance of this dialog.
		get { return "PauseFlowDialog"; }
	}
}
