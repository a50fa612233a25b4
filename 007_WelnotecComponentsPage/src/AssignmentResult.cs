/*
 * A plain holder that pairs a name with an array of assignment strings. Neither value is checked,
 * so either may be null.
 */
namespace Welnotec.Components.Page
{
    public class AssignmentResult
    {
        private string name;
        private string[] assignments; 

	    public string Name
	    {
		    get { return name;}
		    set { name = value;}
	    }
        
	    public string[] Assignments
	    {
		    get { return assignments;}
		    set { assignments = value;}
	    }
    }
}
