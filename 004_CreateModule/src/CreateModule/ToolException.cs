/*
 * Defines the tool's exception hierarchy: InvalidSyntaxException and WarningsException derive from
 * ToolException, so one catch of ToolException handles all three.
 */
using System;

namespace CreateModule
{
	class ToolException : Exception
	{
		public ToolException()
			: base()
		{
		}

		public ToolException(string message)
			: base(message)
		{
		}
	}

	class InvalidSyntaxException : ToolException
	{
		public InvalidSyntaxException()
			: base()
		{
		}

		public InvalidSyntaxException(string message)
			: base(message)
		{
		}
	}

	class WarningsException : ToolException
	{
		public WarningsException()
			: base()
		{
		}
	}
}
