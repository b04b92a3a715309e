/*
 * After base setup, sets the text to the translation plus any extra text, in the configured letter
 * case.
 */
using UnityEngine;

public class LocLabel : LocBase
{
	public override void Awake()
	{
		base.Awake();
		// A case value not listed here leaves the text as it was.
		switch (this.textCase)
		{
		case Case.None:
			this.textComponent.text = this.translation + this.additionalText;
			break;
		case Case.Upper:
			this.textComponent.text = (this.translation + this.additionalText).ToUpper();
			break;
		case Case.Lower:
			this.textComponent.text = (this.translation + this.additionalText).ToLower();
			break;
		}
	}
}
