/*
 * Chooses whether text trimming cuts at a character or at a word.
 */
using System;

namespace NorbeTix.UI.Controls
{
	public enum TrimmingType
	{
		Char,
		Word
	}
}
