/*
 * Holds one parsed switch name and its values. HasValue is false for a null or empty array, and
 * OptionsMapper checks it to skip switches given without values.
 */
namespace CreateModule
{
    class Option
    {
        private readonly string name;
        private readonly string[] values;

        public string Name
        {
            get { return name; }
        }

        public string[] Values
        {
            get
            {
                return values;
            }
        }

        public bool HasValue
        {
            get { return values != null && values.Length > 0; }
        }

        public Option(string name)
            : this(name, null)
        {
        }

        public Option(string name, string[] values)
        {
            this.name = name;
            this.values = values;
        }
    }
}
