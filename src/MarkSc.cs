/*
 * Keeps the object bouncing as a marker with a looping DOTween jump that ends one unit above its
 * start.
 */
using UnityEngine;
using DG.Tweening;

public class MarkSc : MonoBehaviour
{
	private Vector3 pos;

	private float time;
	private void Start()
	{
		pos = base .transform .position ;
		base .transform .DOLocalJump (base .transform .localPosition + Vector3 .up ,1f ,1 ,3f ,false )
			.SetLoops (-1);
	}
}
