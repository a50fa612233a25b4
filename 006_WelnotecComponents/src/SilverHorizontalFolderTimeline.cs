/*
 * A designer component, 500 by 100 by default, that configures a horizontal timeline of states
 * taken either from a folder or from an explicit list. Two switches decide which single input
 * property matters: StateSource picks folder or defined states, and StaticInput picks a fixed
 * value or the name of form data that supplies it. The four Show properties turn that pair into
 * flags for the property editor, and GetValidationIssues checks only the property the current pair
 * selects. Because the Show flags are computed, both switches raise changes for all four so the
 * editor re-reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Windows;
using DecisionsFramework.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using DecisionsFramework.Design.Properties;
using DecisionsFramework.Design.Properties.Attributes;
using DecisionsFramework;
using DecisionsFramework.Utilities;

namespace Welnotec.Components
{
	[Writable()]
	public class SilverHorizontalFolderTimeline : ContentBase<TextBlock>, INotifyPropertyChanged
	{
		private string folderId;
		private TimlineStateSource stateSource;
		private string folderDataName;
		private bool staticInput;

		private string[] states;
		private string statesDataName;

		private string currentstatesDataName;
		private string currentState;

		[WritableValue]
		[PropertyClassification(0, "Source", new string[] { "Input" })]
		public TimlineStateSource StateSource
		{
			get { return stateSource; }
			set
			{
				stateSource = value;
				// The four Show flags depend on this value, so they are announced as well; without
				// them the editor would keep showing the inputs for the previous source.
				OnPropertyChanged("StateSource");
				OnPropertyChanged("ShowFolderId");
				OnPropertyChanged("ShowFolderDataName");
				OnPropertyChanged("ShowDefine");
				OnPropertyChanged("ShowDefineDataName");

			}
		}

		[WritableValue]
		[PropertyClassification(1, "Is Static", new string[] { "Input" })]
		public bool StaticInput
		{
			get { return staticInput; }
			set
			{
				staticInput = value;
				OnPropertyChanged("StaticInput");
				OnPropertyChanged("ShowFolderId");
				OnPropertyChanged("ShowFolderDataName");
				OnPropertyChanged("ShowDefine");
				OnPropertyChanged("ShowDefineDataName");
			}
		}

		[WritableValue]
		[PropertyClassification(2, "Folder ID", new string[] { "Input" })]
		[FolderPickerEditorAttribute(null, PickerFolderVisibility.FoldersOnly)]
		[PropertyHiddenByValue("ShowFolderId", true, false)]
		public string FolderId
		{
			get { return folderId; }
			set
			{
				folderId = value;
				OnPropertyChanged("FolderId");
			}
		}

		[WritableValue]
		[PropertyClassification(2, "Folder ID Data Name", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowFolderDataName", true, false)]
		public string FolderIdDataName
		{
			get { return folderDataName; }
			set
			{
				folderDataName = value;
				OnPropertyChanged("FolderIdDataName");
			}
		}

		[WritableValue]
		[PropertyClassification(2, "States", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowDefine", true, false)]
		public string[] States
		{
			get { return states; }
			set
			{
				states = value;
				OnPropertyChanged("States");
			}
		}

		[WritableValue]
		[PropertyClassification(2, "States Data Name", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowDefineDataName", true, false)]
		public string StatesDataName
		{
			get { return statesDataName; }
			set
			{
				statesDataName = value;
				OnPropertyChanged("StatesDataName");
			}
		}


		/// <summary>
		/// Shares ShowDefine with States, so it is tied to the fixed, defined list of states.
		/// </summary>
		[WritableValue]
		[PropertyClassification(3, "Current State", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowDefine", true, false)]
		public string CurrentState
		{
			get { return currentState; }
			set
			{
				currentState = value;
				OnPropertyChanged("CurrentState");
			}
		}

		[WritableValue]
		[PropertyClassification(3, "Current State Data Name", new string[] { "Input" })]
		[PropertyHiddenByValue("ShowDefineDataName", true, false)]
		public string CurrentStatesDataName
		{
			get { return currentstatesDataName; }
			set
			{
				currentstatesDataName = value;
				OnPropertyChanged("CurrentStatesDataName");
			}
		}


		/// <summary>
		/// For a Folders or Define source exactly one of these four flags is true; for example
		/// Folders with StaticInput false makes only ShowFolderDataName true.
		/// </summary>
		public bool ShowFolderId
		{
			get { return StateSource == TimlineStateSource.Folders && StaticInput; }
		}

		public bool ShowFolderDataName
		{
			get { return StateSource == TimlineStateSource.Folders && !StaticInput; }
		}

		public bool ShowDefine
		{
			get { return StateSource == TimlineStateSource.Define && StaticInput; }

		}
		public bool ShowDefineDataName
		{
			get { return StateSource == TimlineStateSource.Define && !StaticInput; }
		}

		public SilverHorizontalFolderTimeline() : base(new Size(500, 100))
		{

		}
		public override DecisionsFramework.ValidationIssue[] GetValidationIssues()
		{
			// Starts from the base class issues and appends at most one fatal issue, naming the
			// one property that the current source and static setting require.
			var issues = new List<DecisionsFramework.ValidationIssue>(base.GetValidationIssues());
			if (StateSource == TimlineStateSource.Define)
			{
				if (StaticInput)
				{
					// With a defined, static list, States must hold entries as judged by
					// ArrayUtilities.IsEmpty.
					if (ArrayUtilities.IsEmpty(States))
					{
						issues.Add(new ValidationIssue(this, "States cannot be empty", "States cannot be empty", DecisionsFramework.BreakLevel.Fatal, "States"));
					}
				}
				else
				{
					if (String.IsNullOrWhiteSpace(StatesDataName))
					{
						issues.Add(new ValidationIssue(this, "States Data name cannot be empty", "States Data name cannot be empty", DecisionsFramework.BreakLevel.Fatal, "StatesDataName"));
					}
				}
			}
			else
			{
				// Any source other than Define is checked as a folder source, so FolderId or
				// FolderIdDataName must contain non-whitespace text.
				if (StaticInput)
				{
					if (String.IsNullOrWhiteSpace(FolderId))
					{
						issues.Add(new ValidationIssue(this, "Folder Id cannot be empty", "FolderId cannot be empty", DecisionsFramework.BreakLevel.Fatal, "FolderId"));
					}
				}
				else
				{
					if (String.IsNullOrWhiteSpace(FolderIdDataName))
					{
						issues.Add(new ValidationIssue(this, "Folder Id Data name cannot be empty", "FolderId Data name cannot be empty", DecisionsFramework.BreakLevel.Fatal, "FolderIdDataName"));
					}
				}
			}


			return issues.ToArray<ValidationIssue>();
		}



	}
}
