/*
 * A MonoBehaviour with no fields or methods.
 */
using GameEngine;
using UnityEngine;

public class TriggerHandler : MonoBehaviour
{
    
    
}
