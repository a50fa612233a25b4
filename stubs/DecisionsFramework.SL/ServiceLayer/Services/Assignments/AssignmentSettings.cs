// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): settings of assignments (how long an action lease lasts).
using System;

namespace DecisionsFramework.ServiceLayer.Services.Assignments
{
    public partial class AssignmentSettings
    {
        public TimeSpan LeaseTimeLimit { get; set; }
    }
}
