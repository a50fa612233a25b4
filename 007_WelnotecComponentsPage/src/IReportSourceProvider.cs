/*
 * Lets a report source identify itself through a component Guid.
 */
using System;

namespace Welnotec.Components.Page
{
    public interface IReportSourceProvider
    {
        Guid ComponentId { get; } 
    }
}
