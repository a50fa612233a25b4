using System;
using FileData = DecisionsFramework.Data.DataTypes.FileData;

namespace Welnotec.Controls.Actions.Interfaces
{
	/// <summary>Contract of the dialog that asks for a yes/no answer.</summary>
	public interface IGetBoolActionDialog : IBasicGetActionDialog<bool> { }

	/// <summary>Contract of the dialog that asks for a whole number.</summary>
	public interface IGetIntActionDialog : IBasicGetActionDialog<int> { }

	/// <summary>Contract of the dialog that asks for a decimal number.</summary>
	public interface IGetDecimalActionDialog : IBasicGetActionDialog<decimal> { }

	/// <summary>Contract of the dialog that asks for a decimal number that may be left empty.</summary>
	public interface IGetNullableDecimalActionDialog : IBasicGetActionDialog<decimal?> { }

	/// <summary>Contract of the dialog that asks for a date and time.</summary>
	public interface IGetDateTimeActionDialog : IBasicGetActionDialog<DateTime> { }

	/// <summary>Contract of the dialog that asks for a time span.</summary>
	public interface IGetTimeSpanActionDialog : IBasicGetActionDialog<TimeSpan> { }

	/// <summary>Contract of the dialog that asks for a file.</summary>
	public interface IGetFileActionDialog : IBasicGetActionDialog<FileData> { }
}
