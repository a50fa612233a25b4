/*
 * Holds one report row together with its entity action info, a description and its action headers.
 * Values are fixed at construction through private setters. The row-item constructor converts the
 * item to a ReportRow and takes the item's preview text as the description.
 */
using System;
using DecisionsFramework.Design.Report;
using DecisionsFramework.Design.Report.Service.Comunication;
using DecisionsFramework.ServiceLayer.Actions;
using DecisionsFramework.Utilities;

namespace Welnotec.Controls.ReportDesigner
{
    internal sealed class ReportRowActions
    {
        internal ReportRow Row { get; private set; }
        internal EntityReportAction EntityInfo { get; private set; }
        internal string Description { get; private set; }
        internal ActionHeader[] ActionHeaders { get; private set; }

        public ReportRowActions(ReportRow row, EntityReportAction entity, string description, ActionHeader[] actionHeaders)
        {
            Row = row;
            EntityInfo = entity;
            Description = description;
            ActionHeaders = actionHeaders;
        }

        /// <summary>
        /// The description defaults to an empty string rather than null.
        /// </summary>
        public ReportRowActions(ReportRow row, EntityReportAction entity, ActionHeader[] actionHeaders)
            : this(row, entity, String.Empty, actionHeaders)
        {
        }

        public ReportRowActions(ReportRowItem rowItem)
        {
            Row = ReportRowUtils.ToReportRow(rowItem);

            // A row with no entity actions leaves EntityInfo null. When there are several, only
            // the first is kept.
            if (ArrayUtilities.IsNotEmpty(Row.EntityActions))
                EntityInfo = Row.EntityActions[0];

            Description = rowItem.PreviewText;
            ActionHeaders = rowItem.RowActionHeaders;
        }
    }
}
