using System;
using UnityEngine;

/// <summary>
/// StateMachineBehaviour that sets the parameter of an <see cref="Animator"/> to the specified value.
/// Parameter may be a bool, int, float or trigger.
/// </summary>
public class SetParameter : StateMachineBehaviour {
    public enum Type { Bool, Integer, Float, Trigger }
    
    public Type type;
    public string parameter;
    public bool boolValue;
    public int integerValue;
    public float floatValue;
    
    private int nameId;
    
    void OnEnable() {
        // Hashed once when enabled, so changing parameter later has no effect until the behaviour
        // is re-enabled.
        nameId = Animator.StringToHash(parameter);
    }
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        // Only the value field matching type is used; a Trigger takes no value.
        switch (type) {
            case Type.Bool:     animator.SetBool(nameId, boolValue);    break;
            case Type.Integer:  animator.SetInteger(nameId, integerValue);  break;
            case Type.Float:    animator.SetFloat(nameId, floatValue);  break;
            case Type.Trigger:  animator.SetTrigger(nameId);            break;
        }
    }
}
