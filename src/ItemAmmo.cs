/*
 * Destroys a spawned ammo pickup 30 seconds after Start, counting the timer down each frame with
 * scaled frame time.
 */
using UnityEngine;

public class ItemAmmo:MonoBehaviour
{
    public ItemsSpawner spawner;
    
    private const    float time = 30f;
    
    private bool  startTimer   = false;
    private float timer;
    
    public float restoreAmmo = 100f;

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
               Destroy (gameObject);
            }

        }
    }
}
