using UnityEngine;

public class ItemMoney : MonoBehaviour
{
    public ItemsSpawner spawner;

    /// <summary>
    /// Pickup lifetime in seconds, after which the object destroys itself.
    /// </summary>
    private const    float time = 30f;

    private bool  startTimer   = false;
    private float timer;

    /// <summary>
    /// Money the pickup gives.
    /// </summary>
    public int amount = 100;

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
