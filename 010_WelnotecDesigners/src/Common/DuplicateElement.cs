using System;


namespace Welnotec.Designers.Common
{
	/// <summary>
	/// Specifies an element (e.g. a Data Structure) that duplicates a local definition.
	/// </summary>
	public class DuplicateElement
	{
		#region Properties

		#region ComponentRegistrationId

		/// <summary>
		/// Holds whatever identifier the caller assigns; the class does no validation, so null is
		/// accepted for both properties.
		/// </summary>
		private String componentRegistrationId;


		/// <summary>
		/// Gets or sets the ComponentRegistrationId of the duplicate element.
		/// </summary>
		public String ComponentRegistrationId
		{
			get { return this.componentRegistrationId; }
			set { this.componentRegistrationId = value; }
		}

		#endregion


		#region DisplayName

		private String displayName;


		/// <summary>
		/// Gets or sets the display name of the duplicate element.
		/// </summary>
		public String DisplayName
		{
			get { return this.displayName; }
			set { this.displayName = value; }
		}

		#endregion

		#endregion
	}
}
