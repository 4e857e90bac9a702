namespace LanleVan.Framework.State
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Must be added with AddComponent, hence the MonoBehaviour base and two type parameters.
    /// </summary>
    [Serializable]
    // I know it's ugly but hey, it has to be; We need to know type of object that State Machine is responsible for,
    // and the object being controlled has to inhert from MonoBehaviour for our FSMState to work (we have to be able to
    // use AddComponent to add it to a GameObject
    public abstract class FSMState<TOwner, TEnum> : MonoBehaviour
        where TOwner : MonoBehaviour
        where TEnum : struct, IConvertible
    {
        public FiniteStateMachine<TOwner, TEnum> FSM { get; private set; }
        public TOwner Owner { get; private set; }

        public virtual void Setup(FiniteStateMachine<TOwner, TEnum> fsm, TOwner owner)
        {
            // States start disabled; the machine enables only the current one after its Enter.
            enabled = false;

            this.FSM = fsm;
            this.Owner = owner;
        }        

        /// <summary>
        /// Enter runs before the component is enabled and Exit before it is disabled.
        /// </summary>
        public abstract void Enter();
        public abstract void Exit();        
    }
}
