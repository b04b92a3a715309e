/*
 * Loops a colour tween on a Text towards endColor while enabled, and hides mainObj five seconds
 * after each enable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TwenColor : MonoBehaviour
{
    public GameObject mainObj;
    private const float liveTime = 5f;
    private float timer;
    public Text img;
    public Color endColor;
    public float duration;
    void OnEnable()
    {
        timer = liveTime;
        // SetLoops(-1) repeats forever, and the true argument makes the tween ignore
        // Time.timeScale. The Update countdown uses scaled time and stops while timeScale is 0.
        img.DOColor(endColor, duration).SetLoops(-1).SetUpdate(UpdateType.Late, true);
    }

    void OnDisable()
    {
        // Killing the tween on disable stops another one from stacking on the next enable.
        img.DOKill();
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if(timer<=0f){
            mainObj.SetActive(false);
        }
    }
}
