/*
 * Applies a jump impulse and constant gravity to a CharacterController each frame. jump() only
 * arms the jump while grounded, and Update applies it on the next grounded frame.
 */
using UnityEngine;

public class Jump : MonoBehaviour {
	
	public int jumpspeed;
	private bool jump_pressed;

	public bool jumping = false;

	public float jumpSpeed = 14.0f;
	public float gravity = 20.0f;
	private Vector3 moveDirection = Vector3.zero;

	public void jump () {
		if (GetComponent<CharacterController>().isGrounded == true) 
		{
			jump_pressed = true;
			jumping = true;
		}
	}

	void Update () {
		if(GetComponent<CharacterController>().isGrounded == true && jump_pressed == true)
		{
			moveDirection.y = jumpSpeed;
			
			jump_pressed = false;
		}
		
		moveDirection.y -= gravity * Time.deltaTime;
		
		GetComponent<CharacterController>().Move(moveDirection * Time.deltaTime);
		
		// jumping clears on the first grounded frame after the impulse has been used.
		if(GetComponent<CharacterController>().isGrounded == true && jump_pressed == false)
		{
			jumping = false;
		}
	}

}
