/*
 * Joins the reasons of Fatal validation issues, each followed by a newline; issues at other levels
 * are skipped, and a null array gives an empty string.
 */
namespace Welnotec.Designers.Flows.Editors
{
	using System;

	using DecisionsFramework;

	public static class Extenders
	{
		public static string BuildValidationIssuesMessage(this ValidationIssue[] issues)
		{
			String message = "";
			foreach (var validationIssue in issues ?? new ValidationIssue[0])
			{
				if(validationIssue.Level != BreakLevel.Fatal)
					continue;
				message += validationIssue.Reason + Environment.NewLine;
			}
			return message;
		}
	}
}
