/*
 * Bit flags that select which GUI parts are colored. The combined members are unions, so Full is
 * 0b111, or 7.
 */
using System;

namespace LoG
{
	[Flags]
	public enum EditorColorType
	{
		Background = 0b1,
		Label = 0b10,
		Content = 0b100,
		BackgroundLabel = Background | Label,
		BackgroundContent = Background | Content,
		LabelContent = Label | Content,
		Full = Background | Label | Content,
	}
}
