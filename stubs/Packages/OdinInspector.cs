// Stand-in for the inspector/serialization library (Sirenix.OdinInspector, Sirenix.Serialization):
// SerializedMonoBehaviour is a plain MonoBehaviour base class and OdinSerialize a marker attribute;
// here fields are set by whoever builds the scene, so no extra serialization is needed.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute
    {
    }
}
