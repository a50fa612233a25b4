/*
 * Declares the callback signalled when gathering text inputs finishes, passing a success flag and
 * a context id.
 */
using DecisionsFramework.DesignerModel;
using System;
using DecisionsFramework.Utilities.Xml;
using DecisionsFramework.ServiceLayer.Services.Contract;
using DecisionsFramework.ServiceLayer;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.TextMerge
{
    public delegate void GatherTextInputsDone(Boolean succeed, String contextId);
}
