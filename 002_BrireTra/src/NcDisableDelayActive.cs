/*
 * Declares no members, so adding it changes no behaviour by itself.
 */
using UnityEngine;

public class NcDisableDelayActive : MonoBehaviour
{
}
