/*
 * An interactive vending machine whose behaviour depends on its configured type. A health machine
 * charges cost and heals by a random amount within healthRegen, while weapon and money machines
 * register themselves as Engine.Status.currentVM and open their window. That window later calls
 * Disable on the current machine, which shows the disable label and schedules Enable after
 * disableTimeout seconds.
 */
using UnityEngine;
using GameEngine;

public class VendingMachine : MonoBehaviour, IInteractive {
    [SerializeField] private VendingMachineTypes type;
    public MinMax healthRegen;
    public AudioClip soundUse;
    public int cost = 50;
    [Header("Disable")]
    [SerializeField] private GameObject disableLabel;
    [SerializeField] private float disableTimeout = 90.0f;
    public GameObject effect;


    /// <summary>
    /// Only a money machine becomes unavailable while its disable label is shown; health and weapon
    /// machines always report themselves available.
    /// </summary>
    public bool Available() {
        switch (type) {
        case VendingMachineTypes.Money:
            return !disableLabel.activeSelf;
        }
        return true;
    }

    public void OnUse() {
        switch (type) {
        case VendingMachineTypes.Health:
            if (Engine.Status.money >= cost) {
                Audio2D.Play(Engine.Resources.sounds[6], 2.0f);
                Engine.Status.ChangeMoney(-cost);
                Audio2D.Play(soundUse, 4f);
                // max + 1 keeps the roll inclusive of max when MinMax holds ints, since
                // Random.Range excludes its upper bound for integers.
                Engine.player.HealthRegen(Random.Range(healthRegen.min, healthRegen.max + 1));
            } else {
                Audio2D.Play(Engine.Resources.sounds[7], 2.0f);
            }
            break;
        case VendingMachineTypes.Weapon:
            Engine.Status.currentVM = this;
            Engine.UI.ToggleVMW(true);
            break;
        case VendingMachineTypes.Money:
            Engine.Status.currentVM = this;
            Engine.UI.ToggleVMAD(true);
            break;
        }
    }

    private void Enable() {
        disableLabel.SetActive ( false );
    }

    /// <summary>
    /// With completed false the purchase sound is skipped. Setting timeScale to 1 lets the game run
    /// again when a window that paused it closes through here.
    /// </summary>
    public void Disable(bool completed = true) {
        if ( completed ) {
            Audio2D.Play ( Engine.Resources.sounds[6], 2.0f );
        }
        Engine.UI.ToggleInteractive(false);
        disableLabel.SetActive ( true );
        Invoke ( "Enable", disableTimeout );
        Engine.UI.HideGameWindow();
        Time.timeScale = 1;
    }
}
