using UnityEngine;

/// <summary>
/// Update also runs in the editor, so the ball is placed without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class BallBounce : MonoBehaviour
{
    public float	ground	= 0.0f;					// Ground y height
    public float	radius	= 1.0f;					// Radius of the ball, used for squash limit
    public float	spring	= 10.0f;				// Spring strength
	
   	public float	vel		= 0.0f;					// Ball velocity
	public float	py		= 1.0f;					// Ball current height						
	public float	mass	= 1.0f;					// Ball mass
	public float	timescale = 1.0f;

	MegaStretch mod;
	MegaModifyObject modobj;

	// Apply physics in fixed update
    void FixedUpdate()
    {
        // timescale speeds up or slows down the simulated time of each physics step.
        float dt = Time.fixedDeltaTime * timescale;

		// Apply gravity
        float acc = -9.81f;

		// If we are below ground apply spring strength
        if (py < ground)
            acc += spring * (ground - py) / mass;

		// Apply acceration
		vel += acc * dt;

		// Apply velocity
        py += vel * dt;
    }

	// Apply to the ball in update, note ball may not move exactly in sync with updates
    void Update()
    {
		// Components are looked up in Update and retried each frame while MegaStretch is missing.
		if ( !mod )		
		{
			mod = GetComponent<MegaStretch>();
			modobj = GetComponent<MegaModifyObject>();
		}

		if ( mod )
		{
        	Vector3 pos = transform.position;
		
			// len is the depth below ground, never positive, and 0 above ground.
			float len = py - ground;

			if ( len > 0 )
			{
				len = 0.0f;
			}

			float y = py;

			// The shown height stops at ground while py goes lower, so the squash shows the depth
			// instead.
			if ( y < ground )
				y = ground;

			// The modifier object turns off only once amount is already 0 and the ball is above
			// ground, so the mesh is reset first.
			if ( mod.amount == 0.0f && len == 0.0f )
			{
				modobj.enabled = false;
			}
			else
				modobj.enabled = true;

			// Adjust modifier to match ball
			mod.amount = len / radius;

			// Apply height
			pos.y = y;
			transform.position = pos;
		}
    }
}
