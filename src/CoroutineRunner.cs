/*
 * Declares an empty MonoBehaviour; an attached instance can still run coroutines through the
 * inherited StartCoroutine.
 */
using UnityEngine;

public class CoroutineRunner : MonoBehaviour
{
}
