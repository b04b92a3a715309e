/*
 * Destroys a spawned armor pickup when a 30-second countdown, started in Start and driven by
 * scaled frame time, reaches zero; this class never reads spawner or restoreArmorProcent.
 */
using UnityEngine;

public class ItemArmor : MonoBehaviour
{
    public ItemsSpawner spawner;

    private const    float time = 30f;
    
    private bool  startTimer   = false;
    private float timer;
    
    public float restoreArmorProcent = 100f;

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
                timer = 30f;
              
                Destroy(gameObject);
            }
        }
    }
}
