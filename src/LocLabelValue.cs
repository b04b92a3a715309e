/*
 * Shows the translation, then extra text, then a runtime value.
 */
using UnityEngine;

public class LocLabelValue : LocBase
{
	public void Value(string text)
	{
		this.textComponent.text = string.Concat(new string[3]
		{
			base.translation,
			base.additionalText,
			text
		});
	}
}
