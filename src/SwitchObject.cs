/*
 * State machine behaviour that, on entering or leaving an animator state, switches a tool or
 * particle system on the FollowerAnimation beside the Animator. The timing field picks whether
 * OnStateEnter or OnStateExit acts, and both route into EnableObject with the configured enable
 * flag. Tools are chosen by index through EnableTool or by child name, particle systems by index
 * into the particles array.
 */
using System;
using UnityEngine;

/// <summary>
/// StateMachineBehaviour that enables/disables an object on <see cref="FollowerAnimation"/> during the animation event.
/// </summary>
public class SwitchObject : StateMachineBehaviour {
    public enum Timing { Enter, Exit }  // Animation Event for enable/disable
    public enum Target { Tool, Particles }
    
    public Timing timing;
    public Target target;
    public int index;
    public bool enable;
    public bool disableAllOtherTools;
    [Header("Note: objectName is added as an optional way to enable/disable a Tool, instead of using Index")]
    public string objectName;   // Optional GameObject name check instead of using index
    
    private static FollowerAnimation GetAnim(Animator animator) {
        FollowerAnimation animation = animator.GetComponent<FollowerAnimation>();
        return animation;
    }
    
    private static GameObject GetTool(FollowerAnimation animation, int index) {
        GameObject[] tools = animation.tools;
        if (index >= 0 && index < tools.Length)
            return tools[index];

        return null;
    }

    /// <summary>
    /// Returns null for an index outside the particles array, which EnableObject then ignores.
    /// </summary>
    private static ParticleSystem GetParticles(FollowerAnimation animation, int index) {
        ParticleSystem[] particles = animation.particles;
        if (index >= 0 && index < particles.Length)
            return particles[index];

        return null;
    }
    
    public void EnableObject(Animator animator, bool enable) {
        FollowerAnimation animation = GetAnim(animator);
        // No FollowerAnimation on the Animator's object means nothing is switched.
        if (!animation) return;

        // Runs before the target switch, so a tool enabled below stays on while the others are
        // off.
        if (disableAllOtherTools)
            animation.DisableAllTools();
        
        switch (target) {
            case Target.Tool:
                // An empty objectName selects by index; otherwise Transform.Find looks the name up
                // under the animation's transform and a missing child is skipped.
                if (objectName.Length == 0) {
                    animation.EnableTool(index, enable);
                } else {     // Look for GameObject by name
                    Transform tool = animation.transform.Find(objectName);
                    if (tool) tool.gameObject.SetActive(enable);
                }
                break;
            case Target.Particles:
                ParticleSystem particle = GetParticles(animation, index);
                if (particle) {
                    if (enable) {
                        // An inactive object is activated first, since a particle system under an
                        // inactive object does not play.
                        if (!particle.gameObject.activeInHierarchy)
                            particle.gameObject.SetActive(true);
                        particle.Play();
                    } else {
                        particle.Stop();
                    }
                }
                break;
        }        
    }
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (timing == Timing.Enter)
            EnableObject(animator, enable);
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (timing == Timing.Exit)
            EnableObject(animator, enable);
    }
}
