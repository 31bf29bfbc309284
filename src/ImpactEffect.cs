/*
 * Reacts to hits on the Ground, Destructible and DestructibleSmall layers whose relative speed
 * exceeds impactMagnitude. It does this at most once per maxRate seconds. Each reaction spawns the
 * chosen particle effect at the first contact point, turned to the contact normal, and can push
 * the body's velocity into the particles. It also plays the chosen sound and makes the parent
 * Driver wince if there is one. Awake caches the layer indices and components that the collision
 * handler reads.
 */
using UnityEngine;

public class ImpactEffect : MonoBehaviour 
{	
	public FXManager.FXType	fxType;
	public AudioManager.SoundType	soundType;
	
	public float				impactMagnitude = 1f;
	public bool					inheritVelocity;
	public float				inheritVelocityScale = 1f;
	public bool					inverseNormal;
	public float 				maxRate = .25f;
	
	private float				nextEmitTime;
	private Rigidbody			rBody;
	private Driver				parentDriver;
	private int					groundLayer;
	private int					destructibleLayer;
	private int					destructibleSmallLayer;

	void Awake()
	{
		parentDriver = GetComponentInParent<Driver>();
		groundLayer = LayerMask.NameToLayer("Ground");
		destructibleLayer = LayerMask.NameToLayer("Destructible");
		destructibleSmallLayer = LayerMask.NameToLayer("DestructibleSmall");

		rBody = GetComponent<Rigidbody>();
	}
	
	void OnCollisionEnter(Collision collision)
	{
		int collisionLayer = collision.gameObject.layer;
		if(collisionLayer == groundLayer || collisionLayer == destructibleLayer || collisionLayer == destructibleSmallLayer)
		{
			// nextEmitTime is only advanced by a hit that passes every check. With maxRate 0.25, a
			// hard second hit 0.1 s after a reaction is ignored.
			if(Time.time > nextEmitTime )
			{
				if(collision.relativeVelocity.magnitude > impactMagnitude)
				{
					ContactPoint contact = collision.contacts[0];
					Quaternion rotation;
					// The rotation maps the effect's up axis onto the surface normal, or its down
					// axis when inverseNormal is set.
					if(inverseNormal)
						rotation = Quaternion.FromToRotation(Vector3.down, contact.normal);
					else
						rotation = Quaternion.FromToRotation(Vector3.up, contact.normal);
					
					if(fxType != FXManager.FXType.none)
					{
					 	ParticleSystem myPC = FXManager.instance.CreateFX(fxType, contact.point, rotation);
						
						if(inheritVelocity)
						{
							// Particle modules forward property assignments to their particle
							// system, so setting vel.x, vel.y and vel.z takes effect without
							// writing the module back.
							ParticleSystem.VelocityOverLifetimeModule vel = myPC.velocityOverLifetime;
							
							ParticleSystem.MinMaxCurve velCurve = new ParticleSystem.MinMaxCurve();
							
							velCurve.constantMax += rBody.velocity.x * inheritVelocityScale;
							vel.x = velCurve;
							
							// Each axis receives the matching component of the rigidbody velocity
							// times inheritVelocityScale as the curve's constant.
							velCurve.constantMax = rBody.velocity.y * inheritVelocityScale;
							vel.y = velCurve;
							
							velCurve.constantMax = rBody.velocity.z * inheritVelocityScale;
							vel.z = velCurve;
						}
					}
					
					if(soundType != AudioManager.SoundType.none)
					{
						AudioManager.instance.PlaySoundEffect( soundType, true, false, transform );
					}
					
					// This is set even when fxType and soundType are both none, so the wince is
					// rate-limited too.
					nextEmitTime = Time.time + maxRate;
					
					if (parentDriver != null)
					{
						parentDriver.ChangeExpression (Driver.FaceExpression.Wince);
					}
				}
			}
		}
	}
}
