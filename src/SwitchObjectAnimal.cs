/*
 * Animal counterpart of the tool and particle switching behaviour: on entering or leaving an
 * animator state, chosen by timing, it turns a tool or particle system on the AnimalAnimation
 * beside the Animator on or off. Both tools and particles are picked only by index.
 */
using UnityEngine;

/// <summary>
/// StateMachineBehaviour that enables/disables a  object on <see cref="AnimalAnimation"/> during an animation event.
/// Based on <see cref="SwitchObject"/>, but since AnimalAnimation and FollowerAnimation components don't have a common
/// base class, additional code required.
/// </summary>
public class SwitchObjectAnimal : StateMachineBehaviour {
    public enum Timing { Enter, Exit }  // Animation Event that triggers the enable/disable
    public enum Target { Tool, Particles }
    
    public Timing timing;
    public Target target;
    public int index;
    public bool enable;
    
    private static AnimalAnimation GetAnim(Animator animator) {
        AnimalAnimation animation = animator.GetComponent<AnimalAnimation>();
        return animation;
    }
    
    /// <summary>
    /// Out-of-range indices, including negatives, give null, so a bad index leaves everything
    /// unchanged.
    /// </summary>
    private static GameObject GetTool(AnimalAnimation animation, int index) {
        GameObject[] tools = animation.tools;
        if (index >= 0 && index < tools.Length)
            return tools[index];
        
        return null;
    }
    
    private static ParticleSystem GetParticles(AnimalAnimation animation, int index) {
        ParticleSystem[] particles = animation.particles;
        if (index >= 0 && index < particles.Length)
            return particles[index];
        
        return null;
    }
    
    public void EnableObject(Animator animator, bool enable) {
        AnimalAnimation animation = GetAnim(animator);
        // Without an AnimalAnimation on the Animator's object the call does nothing.
        if (!animation) return;
        
        switch (target) {
            case Target.Tool:
                // Tools are switched with SetActive directly rather than through an
                // AnimalAnimation method.
                GameObject tool = GetTool(animation, index);
                if (tool != null)
                    tool.SetActive(enable);
                break;
            case Target.Particles:
                ParticleSystem particle = GetParticles(animation, index);
                if (particle != null) {
                    if (enable) {
                        particle.Play();
                    } else {
                        if (particle.isPlaying)
                            particle.Stop();
                    }
                }
                break;
        } 
        
    }

    /// <summary>
    /// Enter and Exit callbacks each act only when timing matches, so one instance switches once
    /// per state visit.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (timing == Timing.Enter)
            EnableObject(animator, enable);
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (timing == Timing.Exit)
            EnableObject(animator, enable);
    }
}
