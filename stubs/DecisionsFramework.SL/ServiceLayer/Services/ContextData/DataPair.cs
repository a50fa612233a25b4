// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a named value passed to
// and from the server.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DecisionsFramework.ServiceLayer.Services.ContextData
{
    public partial class DataPair
    {
        public string Name { get; set; }
        public object OutputValue { get; set; }

        /// <summary>The types the client learnt at run time (its known-types files); the client sets this at start.</summary>
        public static Func<Type[]> LearntKnownTypes { get; set; }

        /// <summary>
        /// The types a DataPair's value may have when it travels to and from the server: the framework's and
        /// those the client learnt, each also as an array.
        /// </summary>
        public static Type[] GetKnownTypes()
        {
            var types = new List<Type>();
            foreach (Type type in new[] { typeof(string), typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long),
                typeof(float), typeof(double), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid) }
                .Concat(LearntKnownTypes == null ? new Type[0] : LearntKnownTypes()))
            {
                types.Add(type);
                types.Add(type.MakeArrayType());
            }
            return types.Distinct().ToArray();
        }
    }
}
