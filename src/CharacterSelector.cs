/*
 * Shows one character slot as unlocked or locked by comparing its id with the highest unlocked id
 * stored in PlayerPrefs under "openplayerId". An unlocked slot gets full colour, its localized
 * name and a click listener that stores the choice as "playerId" and reports analytics. A locked
 * slot is dimmed and disabled. The listener is added on enable and removed on disable, so
 * re-enabling does not stack handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelector : MonoBehaviour {

    public int id;
    public string pname;

    public Image image;
    public Button button;
    public Text text;

    private void OnEnable()
    {
        CheckPlayerHero();
    }

    public void CheckPlayerHero()
    {
        // Ids up to and including the stored value count as unlocked; for example, a stored 1
        // unlocks ids 1 and below.
        if (PlayerPrefs.GetInt("openplayerId") >= id )
        {
            image.color = new Color(1, 1, 1);
            button.interactable = true;
            text.text = Localization.value(pname);
            button.onClick.AddListener(()=> {
                PlayerPrefs.SetInt("playerId", id);
                // Reads back the id just stored; an event is sent only when the unlocked value is
                // 1 and the chosen id is 0 or 1.
                if (PlayerPrefs.GetInt("playerId") == 0 && PlayerPrefs.GetInt("openplayerId") == 1)
                {
                    AppMetrica.Instance.ReportEvent("Начал игру за Свита при открытом Треворе");
                    Debug.Log("Начал игру за Свита при открытом Треворе");
                }
                else if (PlayerPrefs.GetInt("playerId") == 1 && PlayerPrefs.GetInt("openplayerId") == 1)
                {
                    AppMetrica.Instance.ReportEvent("Начал игру за Тревора из меню");
                    Debug.Log("Начал игру за Тревора из меню");
                }
            });
        }
        else
        {
            image.color = new Color(0.2f, 0.2f, 0.2f);
            button.interactable = false;
            text.text = Localization.value("Locked");
        }
    }

    private void OnDisable()
    {
        button.onClick.RemoveAllListeners();
    }
}
