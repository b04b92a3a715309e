using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the localized labels: on Awake it finds the Text on its object and reads the
/// translation of key. Subclasses write translation + additionalText into the Text, in the case
/// textCase asks for.
/// </summary>
public class LocBase : MonoBehaviour
{
	public enum Case
	{
		None,
		Upper,
		Lower
	}

	public string key;
	public string additionalText = string.Empty;
	public Case textCase;

	[HideInInspector]
	public Text textComponent;

	[HideInInspector]
	public string translation;

	public virtual void Awake()
	{
		this.textComponent = base.GetComponent<Text>();
		this.translation = Localization.value(this.key);
	}
}
