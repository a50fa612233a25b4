/*
 * Contract for buttons exposing an action type and an outcome path name, both read-write.
 */
using System.Windows;
using System.Windows.Controls;


namespace Welnotec.Components
{
	public interface IContentButton
	{
        ButtonActionType ButtonActionType 
        { 
            get; 
            set; 
        }

        string OutcomePathName 
        { 
            get; 
            set; 
        }
	}
}
