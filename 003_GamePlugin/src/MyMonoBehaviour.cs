/*
 * Empty MonoBehaviour subclass that adds no members to the Unity base class.
 */
using UnityEngine;

namespace GamePlugin
{
    public class MyMonoBehaviour : MonoBehaviour
    {

    }
}
