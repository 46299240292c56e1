// Stand-in for Unity's Animator: it keeps parameters and a current state. The controller assets are
// not here, so whoever plays the scene moves the state (EnterState, UpdateState), and the attached
// StateMachineBehaviours get their callbacks as Unity would deliver them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => stateName == name;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
    public class ScriptableObject : Object { }

    public class Animator : Behaviour, ICloneHook
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        List<(StateMachineBehaviour behaviour, string state)> behaviours = new List<(StateMachineBehaviour, string)>();
        AnimatorStateInfo state = new AnimatorStateInfo { stateName = "New State" };
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        void ICloneHook.AfterClone()
        {
            parameters = new Dictionary<string, object>(parameters);
            behaviours = behaviours.Select(b => ((StateMachineBehaviour)b.behaviour.ShallowCopy(), b.state)).ToList();
        }

        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void Rebind() { parameters.Clear(); state = new AnimatorStateInfo { stateName = "New State" }; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => state;

        /// <summary>Attaches a behaviour to a state, or with no state to every state, as the controller asset would.</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour, string state = null) => behaviours.Add((behaviour, state));
        public T GetBehaviour<T>() where T : StateMachineBehaviour => behaviours.Select(b => b.behaviour).OfType<T>().FirstOrDefault();
        IEnumerable<StateMachineBehaviour> In(string stateName) => behaviours.Where(b => b.state == null || b.state == stateName).Select(b => b.behaviour).ToList();

        /// <summary>Leaves the current state (OnStateExit) and enters the named one (OnStateEnter).</summary>
        public void EnterState(string stateName)
        {
            foreach (var b in In(state.stateName)) b.OnStateExit(this, state, 0);
            state = new AnimatorStateInfo { stateName = stateName };
            foreach (var b in In(stateName)) b.OnStateEnter(this, state, 0);
        }
        /// <summary>Advances the current state to the given normalized time (OnStateUpdate).</summary>
        public void UpdateState(float normalizedTime)
        {
            state.normalizedTime = normalizedTime;
            foreach (var b in In(state.stateName)) b.OnStateUpdate(this, state, 0);
        }
    }
}
