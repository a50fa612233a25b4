/*
 * Describes one port of a flow component: an id, a name, a position whose X and Y each lie from 0
 * to 1, alignment values and flags for inbound and outbound use. The constructors chain down to
 * the parameterless one, so every port starts with both flags true. The four-argument and
 * six-argument forms check the position range, and only the six-argument form sets the alignment.
 */
using System;
using System.Windows;

namespace Welnotec.Designers.Flows
{
	public sealed class FlowComponentPort
	{
		#region Constructors

		public FlowComponentPort()
		{
			this.AllowInbound = true;
			this.AllowOutbound = true;
		}

		private FlowComponentPort(int id, string name)
			: this()
		{
			this.Id = id;
			this.Name = name;
		}
		public FlowComponentPort(int id, string name, double positionX, double positionY)
			: this(id, name)
		{
            // Both ends are allowed, so 0 and 1 pass while 1.2 throws naming positionX; the
            // property setters do no such check.
            if (positionX < 0 || positionX > 1)
                throw new ArgumentOutOfRangeException("positionX");
            if (positionY < 0 || positionY > 1)
                throw new ArgumentOutOfRangeException("positionY");

			this.PositionX = positionX;
			this.PositionY = positionY;
			// Center is the fallback when no alignment is given, while the parameterless
			// constructor leaves both alignments at their enum defaults.
			this.HorizontalAlignment = HorizontalAlignment.Center;
			this.VerticalAlignment = VerticalAlignment.Center;
		}
		public FlowComponentPort(int id, string name, double positionX, double positionY, HorizontalAlignment hAlign, VerticalAlignment vAlign)
			: this(id, name, positionX, positionY)
		{
			this.HorizontalAlignment = hAlign;
			this.VerticalAlignment = vAlign;
		}
		#endregion //Constructors

		#region Public Properties

		public int Id { get; set; }

		public string Name { get; set; }

		public double PositionX { get; set; }

		public double PositionY { get; set; }

		public HorizontalAlignment HorizontalAlignment { get; set; }

		public VerticalAlignment VerticalAlignment { get; set; }

		public bool AllowInbound { get; set; }

		public bool AllowOutbound { get; set; }
		
		#endregion //Public Properties
	}
}
