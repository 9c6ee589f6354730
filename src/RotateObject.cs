/*
 * Spins its transform about the Z axis at a fixed rate in each physics step, clockwise for RIGHT
 * and the reverse otherwise. With rotateSpeed 100 and a 0.02 s fixed step, it turns 2 degrees per
 * step.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
	public float rotateSpeed = 100f;
	public GEnum.RotateType rotateType = GEnum.RotateType.RIGHT;
	
	void FixedUpdate ()
	{
		if (rotateType == GEnum.RotateType.RIGHT)
			transform.Rotate(Vector3.back * Time.fixedDeltaTime * rotateSpeed);
		else
			transform.Rotate(Vector3.forward * Time.fixedDeltaTime * rotateSpeed);
	}
}
