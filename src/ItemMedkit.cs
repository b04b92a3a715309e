using UnityEngine;

public class ItemMedkit : MonoBehaviour
{
    public ItemsSpawner spawner;

    /// <summary>
    /// Pickup lifetime in seconds, after which the object destroys itself.
    /// </summary>
    private const    float time = 30f;

    private bool  startTimer   = false;
    private float timer;

    /// <summary>
    /// Health restored, as a percentage of the maximum.
    /// </summary>
    public float restoreHPProcent = 25f;

    void Start()
    {
        startTimer = true;
        timer = time;
    }

    void Update()
    {
        if (startTimer)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                timer = time;
                Destroy(gameObject);
            }
        }
    }
}
