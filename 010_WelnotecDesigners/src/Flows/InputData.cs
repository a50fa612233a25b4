/*
 * Plain holder for a name, an array of data pairs and a state value, with no validation or logic
 * in its properties.
 */
using DecisionsFramework.ServiceLayer.Services.ContextData;

namespace Welnotec.Designers.Flows
{
    internal class InputData
    {
        private string name;
        private DataPair[] values;
        private InputDataState state;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public DataPair[] Values
        {
            get { return this.values; }
            set { this.values = value; }
        }

        public InputDataState State
        {
            get { return this.state; }
            set { this.state = value; }
        }
    }
}
