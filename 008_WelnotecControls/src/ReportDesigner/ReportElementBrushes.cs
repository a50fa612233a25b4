using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Generic;

namespace Welnotec.Controls.ReportDesigner;

/// <summary>
/// Brushes holder with change notification for brush values.
/// </summary>
public sealed class ReportElementBrushes : INotifyPropertyChanged
{
	private Brush foreground;
	private Brush selectedForeground;
	private Brush background;
	private Brush selectedBackground;
	/// <summary>
	/// The stack is created on the first push. Each push adds a pair of brushes: foreground first,
	/// then background.
	/// </summary>
	private Stack<Brush> brushesStack;

	public Brush Foreground
	{
		get { return this.foreground; }
		set 
		{ 
			this.foreground = value;
			this.OnPropertyChanged("Foreground");
		}
	}

	public Brush SelectedForeground
	{
		get { return this.selectedForeground; }
		set 
		{ 
			this.selectedForeground = value;
			this.OnPropertyChanged("SelectedForeground");
		}
	}

	public Brush Background
	{
		get { return this.background; }
		set 
		{ 
			this.background = value;
			this.OnPropertyChanged("Background");
		}
	}

	public Brush SelectedBackground
	{
		get { return this.selectedBackground; }
		set 
		{ 
			this.selectedBackground = value;
			this.OnPropertyChanged("SelectedBackground");
		}
	}

	/// <summary>
	/// Push current brush values onto the stack, and assign new values.
	/// </summary>
	/// <param name="newForeground">new foreground value</param>
	/// <param name="newBackground">new background value</param>
	public void PushNormalBrushes(Brush newForeground, Brush newBackground)
	{
		if (this.brushesStack == null)
			this.brushesStack = new Stack<Brush>();
		this.brushesStack.Push(this.Foreground);
		this.brushesStack.Push(this.Background);

		this.Foreground = newForeground;
		this.Background = newBackground;
	}

	/// <summary>
	/// Assign the values of the brushes from the stack.
	/// </summary>
	public void PopNormalBrushes()
	{
		if (this.brushesStack == null)
			return;
		if (this.brushesStack.Count > 0)
			this.Background = this.brushesStack.Pop();
		if (this.brushesStack.Count > 0)
			this.Foreground = this.brushesStack.Pop();
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public void OnPropertyChanged(string propertyName)
	{
		if (this.PropertyChanged != null)
			this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	}
}
