/*
 * Rule collection backed by rule step display data; it can update that data, add items built from
 * display data, and remove items by rule step id.
 */
using System;
using DecisionsFramework.Design.Flow.Service;

namespace Welnotec.Designers.Rules.Models
{
    public interface IRuleGroup : IRuleCollection
    {
        RuleStepDisplayData DisplayData { get; }

        void Update(RuleStepDisplayData displayData);

        IRuleItem AddItem(RuleStepDisplayData displayData, Boolean isLoading);

        void InvokeRemoveItem(string ruleStepId);

        void RemoveItem(string ruleStepId);

    }
}
