using System;
using System.IO;
using System.Text;
using DecisionsFramework.ServiceLayer.Services.ContextData;
using Welnotec.Core.IsolatedCache;
using Xunit;

namespace Welnotec.Host.Tests
{
    /// <summary>
    /// The start (SilverApplication.Initialize) initializes the learnt known types; a known-types file the
    /// library cache then loads adds its types to the framework's known types, which the type picker lists.
    /// </summary>
    public class KnownTypesTests
    {
        [Fact]
        public void LearntTypesJoinTheFrameworksKnownTypes()
        {
            DynamicKnownTypesHelper.DoInitialize();
            Assert.DoesNotContain(typeof(DayOfWeek), DataPair.GetKnownTypes());

            DynamicKnownTypesHelper.UpdateKnownType("types.xml", new MemoryStream(Encoding.UTF8.GetBytes("<Types><Type Name=\"System.DayOfWeek\" /></Types>")));
            Type[] known = DataPair.GetKnownTypes();
            Assert.Contains(typeof(DayOfWeek), known);
            Assert.Contains(typeof(DayOfWeek[]), known);
            Assert.Contains(typeof(string), known);
        }
    }
}
