/*
 * Maps the parent car's steering and brake inputs to Animator flags each frame, selecting a steer,
 * brake or driving pose.
 */
using UnityEngine;

public class DriverControl : MonoBehaviour {

    // Player's Animator component
    protected Animator animator;

    public Animation brakeAnimation;

    private CarController car;

    void Start() {
        animator = GetComponent<Animator>();
        // Found on this object or an ancestor.
        car = GetComponentInParent<CarController>();
    }

    void Update() {
        if (animator) {
            AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

            float h = car.steerInput;
            float v = car.brakeInput;

            // Inputs within 0.1 of zero count as neutral; steering outranks braking, so steer -0.5
            // with brake -1 shows only Left.
            if (h < -0.1) {
                animator.SetBool("Left", true);
                animator.SetBool("Right", false);
                animator.SetBool("Driving", false);
            }
            else if (h > 0.1) {
                animator.SetBool("Left", false);
                animator.SetBool("Right", true);
                animator.SetBool("Driving", false);
            }
            else if (v < -0.1) {
                animator.SetBool("Brake", true);
                // Receives the raw negative input, e.g. -0.6.
                animator.SetFloat("Brake1", v);
            }
            else {
                animator.SetBool("Left", false);
                animator.SetBool("Right", false);
                animator.SetBool("Driving", true);
                animator.SetBool("Brake", false);
            }
        }
    }
}
