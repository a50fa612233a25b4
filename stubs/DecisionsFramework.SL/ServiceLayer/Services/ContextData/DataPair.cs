// Stand-in for the outside framework's client assembly (DecisionsFramework.SL): a named value passed to
// and from the server.
namespace DecisionsFramework.ServiceLayer.Services.ContextData
{
    public partial class DataPair
    {
        public string Name { get; set; }
        public object OutputValue { get; set; }

        /// <summary>The types a DataPair's value may have when it travels to and from the server.</summary>
        public static System.Type[] GetKnownTypes()
        {
            var types = new System.Collections.Generic.List<System.Type>();
            foreach (System.Type type in new[] { typeof(string), typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long),
                typeof(float), typeof(double), typeof(decimal), typeof(System.DateTime), typeof(System.TimeSpan), typeof(System.Guid) })
            {
                types.Add(type);
                types.Add(type.MakeArrayType());
            }
            return types.ToArray();
        }
    }
}
