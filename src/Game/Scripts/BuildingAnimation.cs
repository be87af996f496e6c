/*
 * Fires Appear or Disappear triggers on an assigned Animator, and plays Appear on every enable
 * while playOnEnable is set.
 */
using UnityEngine;

public class BuildingAnimation : MonoBehaviour {
    public Animator animator;
    public bool playOnEnable = true;

    private void OnEnable() {
        if (playOnEnable) {
            Appear();
        }
    }

    public void Appear() {
        animator.SetTrigger("Appear");
    }

    public void Disappear() {
        animator.SetTrigger("Disappear");
    }
}
