// Stand-in for TankProjectile of PigeonCoopToolkit's tank demo: the projectile prefab's component, which the
// demo's weapon only instantiates.
using UnityEngine;

public partial class TankProjectile : MonoBehaviour
{
}
