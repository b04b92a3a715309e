/*
 * Keeps a vehicle's health and runs its destruction. Damage lowers health, turns on smoke at half
 * health and calls Death at zero or below. Death starts the Detonate coroutine, which burns health
 * down, explodes, disables the driving components, notifies the occupant, damages nearby colliders
 * with distance falloff and chars the materials. Five seconds later it freezes the wreck and
 * destroys it. Collisions feed speed-based damage into Damage. Start must run first, because it
 * caches the rigidbody, the effect objects and the collider lists that the rest uses.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine;
using UnityEngine;

public class VehicleBase : MonoBehaviour, IDamagable{

    public enum VehicleType
    {
       
        Car = 0,
        Bike = 1,
    }

    public enum WhoInVehicle
    {
        None = 0,
        NPC = 1,
        Player = 2
    }
    
    
    /// <summary>
    /// Maximum health; Start copies it into currentHealth, and half of it is the smoke threshold.
    /// </summary>
    [Range(1,5000)]public float health = 100;
    [HideInInspector] public float currentHealth;
    [HideInInspector] public bool dead = false;
    public Material charredMaterial;

    public VehicleType type;
    public SCPoolVehicleManager.Class vehicleClass;

    [HideInInspector]
    public NPCBase NPCDriver;
    [HideInInspector]
    public PlayerBase PlayerDriver;

    private float HP50;
    private bool isExploded = false;

    private GameObject DestroySmoke;
    private GameObject DestroyFire;
    private GameObject DestroyExplosion;
    /// <summary>
    /// Local offsets for the explosion point; Start picks one at random, so the array needs at
    /// least one entry.
    /// </summary>
    public Vector3[] destroyPlaces;
    /// <summary>
    /// Holds the chosen local offset until Detonate turns it into the world point the blast uses.
    /// </summary>
    private Vector3 explosionPosition;

    [HideInInspector]public float fuel = 100;
    
    /// <summary>
    /// Set as soon as Detonate begins; from then on Damage only lowers health, which speeds up the
    /// burn-down.
    /// </summary>
    private bool detonateProcess = false; 

    /// <summary>
    /// Blast damage is highest at the explosion point and falls linearly to zero at explosionRadius
    /// (see ExplosiveDamageCalculation).
    /// </summary>
    private float explosionDamage = 250;
    private float explosionRadius=9;

    [HideInInspector]public bool destroyed;

    private Rigidbody rb;
    List<WheelCollider> wheelColliders;
    List<BoxCollider> boxColliders;
    
    public GameObject Effect;
    public GameObject Marker;
    
    public bool isTutorialCar;
    SpawnEnemyByPoints spawnEnemyByPoints;
    /// <summary>
    /// Draws each destroy place at the vehicle position plus the offset, without applying the
    /// vehicle's rotation.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        for (int i = 0; i < destroyPlaces.Length; i++)
        {
            Gizmos.color = new Color32(255, 0, 0, 255);
            Gizmos.DrawCube(transform.position + destroyPlaces[i], new Vector3(0.25f, 0.25f, 0.25f));
        }
        
    }

    void Start()
    {
        // Read only for tutorial cars at the end of Detonate.
        spawnEnemyByPoints = FindObjectOfType<SpawnEnemyByPoints>();
        
        
        
        currentHealth = health;
        rb = GetComponent<Rigidbody>();
        // The int overload of Range returns a whole number from 15 to 19.
        fuel = Random.Range(15, 20);
        
        
        // A child named VehicleDestroy must hold DestroySmoke, DestroyFire and DestroyExplosion,
        // or these lookups fail; the child is moved to the chosen explosion offset.
        var vehicleDestroy = transform.Find("VehicleDestroy");
        explosionPosition = destroyPlaces[Random.Range(0, destroyPlaces.Length)];
        vehicleDestroy.localPosition = explosionPosition;
        DestroySmoke = vehicleDestroy.Find("DestroySmoke").gameObject;
        DestroyFire = vehicleDestroy.Find("DestroyFire").gameObject;
        DestroyExplosion = vehicleDestroy.Find("DestroyExplosion").gameObject;

        // Collected while every child is still active, so Detonate can reach them even after
        // PreDestroy has deactivated some of them.
        wheelColliders = new List<WheelCollider>(GetComponentsInChildren<WheelCollider>());
        boxColliders = new List<BoxCollider>(GetComponentsInChildren<BoxCollider>());
    }


    /// <summary>
    /// Deactivates every object in the hierarchy, the root included, whose layer is 8, then moves
    /// the root onto Engine.LAYER_MAP.
    /// </summary>
    void PreDestroy()
    {
        //setting layer
        var colliders = GetComponentsInChildren<Transform>();
        foreach (var i in colliders)
        {
            if (i.gameObject.layer == 8)
            {
                i.gameObject.SetActive(false);
            }
        }
        gameObject.layer = Engine.LAYER_MAP;
    }

    /// <summary>
    /// Returns whether the vehicle is dead after the hit. For example, with health 100, a hit of 60
    /// leaves 40, turns on smoke and returns false; a further 50 leaves -10, calls Death and
    /// returns true.
    /// </summary>
    public bool Damage(float value, Transform source, DamageTypes type,Vector3 hitPosition,float force)
    {
        if (detonateProcess)
        {
            currentHealth -= value;
            return true;
        }

        if (dead)
        {
            return true;
        }

        currentHealth -= value;


        if (type == DamageTypes.Explosion)
        {
            // The upwards modifier of 2 tilts the impulse upward from the hit point.
            rb.AddExplosionForce(force,hitPosition,0,2,ForceMode.Impulse);
        }
        
        if (currentHealth <= 0)
        {
            Death(false, source, force);
        } else if (currentHealth <= health / 2.0f && !DestroySmoke.activeSelf)
        {
            DestroySmoke.SetActive(true);
        }

        return dead;
    }

    /// <summary>
    /// Marks the vehicle dead at zero health and lights the fire. Detonate sets detonateProcess
    /// before its first yield, so Damage switches to the burn-down path at once.
    /// </summary>
    public void Death(bool headshot, Transform source, float force)
    {
        currentHealth = 0;
        dead = true;
        DestroyFire.SetActive(true);

        StartCoroutine(Detonate());

        return;
    }
    
    private float ExplosiveDamageCalculation(Collider hit)
    {
        // Measures from the nearest point on the collider's bounds, so a large object is hit from
        // its closest edge. For example, a distance of 4.5 gives 1 - 0.5 = 0.5 × 250 = 125, and 9
        // or more gives 0.
        Vector3 mesh = hit.ClosestPointOnBounds(explosionPosition);

        float distance = Vector3.Distance(mesh, explosionPosition);

        float value = 1 - Mathf.Clamp01(distance / explosionRadius);

        value *= explosionDamage;
        
        return value;
    }

    IEnumerator Detonate()
    {
        detonateProcess = true;

        // Burns health down at 150 per second until it passes -400, which takes about 2.7 s from
        // zero; more damage during this time makes it shorter.
        while (currentHealth > -400)
        {
            currentHealth -= (150f * Time.deltaTime);
            yield return null;
        }


        DestroySmoke.SetActive(false);
        DestroyFire.SetActive(false);
        
        // Detached so the blast stays where it went off and is removed on its own 3.5 s timer,
        // apart from the vehicle.
        DestroyExplosion.transform.SetParent(null);

        DestroyExplosion.SetActive(true);
        
        GameObject.Destroy(DestroyExplosion,3.5f);

        // Disabling this component does not stop the coroutine, so the rest of Detonate still
        // runs.
        GetComponent<VehicleBase>().enabled = false;
        if (type == VehicleType.Car)
        {
            GetComponent<CarComponents>().enabled = false;
            GetComponent<VehicleControl>().enabled = false;
        }
        else if (type == VehicleType.Bike)
        {
            GetComponent<BikeComponents>().enabled = false;
        }

        // explosionPosition was a local offset until now; from this point it is a world position,
        // turned with the vehicle and lowered by 2 units.
        explosionPosition = transform.position + transform.rotation * explosionPosition;
        explosionPosition.y -= 2;

        if (Effect)
        {
            Effect.SetActive(false);
        }
        

        if (type == VehicleType.Car)
        {
            // The control component receives the world-space blast point and the radius.
            GetComponent<VehicleControl>().Exploded(explosionPosition, explosionRadius);
        }
        else if (type == VehicleType.Bike)
        {
            GetComponent<BikeControl>().Exploded(explosionPosition, explosionRadius);
        }

        if (Marker)
        {
            Marker.SetActive(false);
        }

        // A PlayerBase anywhere under the vehicle takes priority; an NPC occupant is notified only
        // when no player is found.
        var isPlayer = GetComponentInChildren<PlayerBase>();

        if (isPlayer)
        {
            if (isPlayer)
            {
                if (type == VehicleType.Car)
                {
                    StartCoroutine(isPlayer.Event(PlayerBase.Events.DieInCar));
                }
                else if (type == VehicleType.Bike)
                {
                    StartCoroutine(isPlayer.Event(PlayerBase.Events.DieInBike));
                }
            }
        }
        else
        {
            var wasNpc = GetComponentInChildren<NPCBase>();
            if (wasNpc)
            {
                if (type == VehicleType.Car)
                {
                    StartCoroutine(wasNpc.Event(NPCBase.Events.DieInCar));
                }
                else if (type == VehicleType.Bike)
                {
                    StartCoroutine(wasNpc.Event(NPCBase.Events.DieInBike));
                }
            }
        }

        // The sphere uses the world-space point; every collider found needs an IDamagable on
        // itself or a parent, and an object with several colliders is damaged once per collider.
        Collider[] hitedColliders = Physics.OverlapSphere(explosionPosition, explosionRadius,2048);

        foreach (Collider i in hitedColliders)
        {
            i.GetComponentInParent<IDamagable>().Damage(ExplosiveDamageCalculation(i), transform,
                DamageTypes.Explosion, Vector3.zero, 10);
        }

        // Replaces every material slot on each renderer with charredMaterial and keeps the slot
        // count.
        MeshRenderer[] meshs = GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < meshs.Length; i++)
        {
            Material[] material = new Material[meshs[i].materials.Length];
            for (int j = 0; j < material.Length; j++)
            {
                material[j] = charredMaterial;
            }

            meshs[i].materials = material;
        }

        // Runs after the blast query, so the layer changes do not affect which colliders were hit.
        PreDestroy();
        
        yield return new WaitForSeconds(5);

        // Heavy drag, a very large added mass and zero velocity stop the wreck from moving.
        rb.drag = 10;
        gameObject.GetComponent<Rigidbody>().mass += 2000000;
        gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;

        if (gameObject.GetComponent<Rigidbody>().velocity == Vector3.zero)
        {
            // Wheel collider objects are destroyed and box colliders disabled; the null check
            // skips entries whose objects are already gone. The whole vehicle goes 4 s later,
            // about 9 s after the blast.
            foreach (var wColliders in wheelColliders)
            {
                Destroy(wColliders.gameObject);
            }

            foreach (var boxCollider in boxColliders)
            {
                if (boxCollider != null)
                {
                    boxCollider.enabled = false;
                }
            }
            Destroy(gameObject, 4f);
        }

        if (isTutorialCar)
        {
            // Needs the SpawnEnemyByPoints found in Start to exist in the scene.
            spawnEnemyByPoints.EnemyCounter();
        }


    }

    /// <summary>
    /// Own speed comes from VehicleControl or BikeControl according to type.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (dead)
            return;

        float myVehicleSpeed = 0;
        float hisVehicleSpeed = 0;
        float damage = 0;
        
        if (type == VehicleType.Car)
        {
            myVehicleSpeed = GetComponent<VehicleControl>().speed;
        }
        else if (type == VehicleType.Bike)
        {
            myVehicleSpeed = GetComponent<BikeControl>().speed;
        }

        // Against a Vehicle-tagged object this only takes the higher of the two speeds; damage is
        // applied only in the other branch.
        if (collision.gameObject.CompareTag("Vehicle"))
        {
            VehicleControl HisVecile = collision.transform.GetComponent<VehicleControl>();
            if (HisVecile)
            {
                hisVehicleSpeed = HisVecile.speed;
            }
            else
            {
                // A Vehicle-tagged object without VehicleControl must have BikeControl.
                BikeControl HisBike = collision.transform.GetComponent<BikeControl>();
                hisVehicleSpeed = HisBike.speed;
            }


            if (hisVehicleSpeed > myVehicleSpeed)
            {
                myVehicleSpeed = hisVehicleSpeed;
                
            }
        }
        else
        {
            // Impacts below speed 5 do nothing. For example, at speed 20 the vehicle takes 14 and
            // the object hit takes 40 with force 20.
            if (myVehicleSpeed >= 5)
            {
                damage = myVehicleSpeed * 0.7f;
                Damage(damage, transform, DamageTypes.Direct, Vector3.zero, 0f);

                var otherDamagable = collision.gameObject.GetComponentInParent<IDamagable>();
                if (otherDamagable != null)
                {
                    otherDamagable.Damage(myVehicleSpeed * 2, transform, DamageTypes.Weapon, Vector3.zero, myVehicleSpeed);
                }
            }
        }
        
        
        
    
    }

}
