/*
 * Space fires only while the Animation is idle: it plays the animation and spawns a projectile at
 * the nozzle's position and rotation. Awake expects an Animation on the same object.
 */
using UnityEngine;

public class TankWeaponController : MonoBehaviour
{
    public TankProjectile ProjectilePrefab;

    public Transform Nozzle;

    private Animation _animation;

	private void Awake()
    {
        _animation = GetComponent<Animation>();
	}

	private void Update ()
    {
        if(!_animation.isPlaying && Input.GetKeyDown(KeyCode.Space))
        {
            _animation.Play();

            Instantiate(ProjectilePrefab, Nozzle.position, Nozzle.rotation);
        }
	}
}
