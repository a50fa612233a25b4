/*
 * A labelled source of validation issues that raises ValidationIssuesChanged, passing itself, when
 * its issue list changes.
 */
using System;
using DecisionsFramework;

#pragma warning disable 67
namespace Welnotec.Designers.Common.Validation
{
    public interface IValidationWatcherSource
    {
        string Label { get; }
        event Action<IValidationWatcherSource> ValidationIssuesChanged;
        ValidationIssue[] ValidationIssues { get; }
    }
}
#pragma warning restore 67
