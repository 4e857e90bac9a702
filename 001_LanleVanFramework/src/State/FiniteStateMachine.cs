namespace LanleVan.Framework.State
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LanleVan.Framework.Log;
    using LanleVan.Framework.Extensions;
    using UnityEngine;
    using Notify = LanleVan.Framework.Log.Notify;

    // Example: fsm = FiniteStateMachine<Pc, EnumState>.GenerateFSM(this, GetStateDictionary(), EnumState.Idle);
    public class FiniteStateMachine<TOwner, TEnum>
        where TOwner : MonoBehaviour
        where TEnum : struct, IConvertible
    {
        /// <summary>
        /// One logger shared by every machine of this owner/enum pairing, since static fields are
        /// per closed generic type.
        /// </summary>
        private static Notify Log = Notify.GetInstance(typeof(FiniteStateMachine<TOwner, TEnum>));

        /// <summary>
        /// Stays null until the first ChangeStateInternal, so the first transition skips Exit.
        /// </summary>
        private FSMState<TOwner, TEnum> _currentObj = null;
        private FSMState<TOwner, TEnum> _nextObj = null;        

        /// <summary>
        /// Pending requests in arrival order; the last entry is the state the machine will end in,
        /// which legality checks measure against.
        /// </summary>
        private List<TEnum> _requestedStateQueue;

        // Frequently accessed properties
        public bool IsInTransition { get { return _isInTransition; } }
        /// <summary>
        /// True only while queued requests remain; ChangeStateInternal drains the queue before
        /// returning, so this is normally false between calls.
        /// </summary>
        public bool HasTransitionRequest { get { return _requestedStateQueue.Count != 0; } }

        public TEnum CurrentState { get { return _currentState; } }
        public TEnum PreviousState { get { return _previousState; } }
        public TEnum NextState { get { return _nextState; } }

        public FSMState<TOwner, TEnum> CurrentStateObj { get { return _currentObj; } }

        // Helper Members
        public GameObject gameObject = null;        

        // Debugging Info
        private FSMDebugInfo debug;

        /// <summary>
        /// Set only inside ChangeStateInternal, so it is true only when Enter or Exit code calls
        /// back into Request.
        /// </summary>
        private bool _isInTransition = false;
        /// <summary>
        /// Until the first transition these hold default(TEnum), the enum value of zero, whether or
        /// not that is a declared state.
        /// </summary>
        private TEnum _previousState;
        private TEnum _currentState;

        private TEnum _nextState;

        /// <summary>
        /// Full from-by-to matrix built in Setup for every enum value, so lookups never miss even
        /// for states without an object.
        /// </summary>
        private Dictionary<TEnum, Dictionary<TEnum, bool>> _transitions;
        private Dictionary<TEnum, FSMState<TOwner, TEnum>> _state2Obj;        

        /// <summary>
        /// Static factory method. Actually generates the finite state machine and
        /// returns a reference to it.
        /// </summary>
        public static FiniteStateMachine<TOwner, TEnum> GenerateFSM(TOwner owner, IDictionary<TEnum, Type> statesToFSMTypes, TEnum initialState)
        {
            // The struct and IConvertible constraints cannot require an enum, so this runtime
            // check stands in.
            if (!typeof(TEnum).IsEnum)            
                throw new ArgumentException("TEnum must be an enumerated type");
            
            var res = new FiniteStateMachine<TOwner, TEnum>();
            // Initialize the state machine and all internal dictionaries.
            res.Setup(owner);

            // Initialize all the states and store them;
            // note, it assumes that the types provided
            // are indeed a FSMState<TOwn, TStates>
            // Since we do not provide any interface for it, the 
            // user can just not listen.
            foreach (KeyValuePair<TEnum, Type> kvpair in statesToFSMTypes)
            {
                // Throws on a duplicate key before a second component is added for the same state.
                res.IsStateAlreadyDefinedCheck(kvpair.Key);

                // Each state type must derive from FSMState of this owner and enum, or this cast
                // throws InvalidCastException after the component is already added.
                var fsmState = (FSMState<TOwner, TEnum>)res.gameObject.AddComponent(kvpair.Value);
                fsmState.Setup(res, owner);
                res._state2Obj[kvpair.Key] = fsmState;
            }

            // Insert the debug behaviour.
            res.debug = res.gameObject.AddComponent<FSMDebugInfo>();
            // Set before the first transition so the debug info names the enum while the initial
            // state is recorded.
            res.debug.typeName = typeof(TEnum).ToString();
            
            // Set us to the initial state
            res.ChangeStateInternal(initialState);
            return res;
        }        

        public T GetState<T>(TEnum type) where T : FSMState<TOwner, TEnum>
        {
            // Throws KeyNotFoundException for a state with no object, and InvalidCastException if
            // T is not that state's type.
            return (T)_state2Obj[type];
        }

        /// <summary>
        /// Instructs the state machine that it's legal to transition from
        /// state to toState.
        /// </summary>
        public void AddTransition(TEnum state, TEnum toState)
        {
            this.ChangeTransition(state, toState, true);
        }

        /// <summary>
        /// Instructs the state machine that it's illegal to transition from
        /// state to toState.
        /// </summary>
        public void RemoveTransition(TEnum state, TEnum toState)
        {
            this.ChangeTransition(state, toState, false);
        }

        /// <summary>
        /// Adds a new state change request to a queue of state change requests
        /// if the state machine is already in transition. Only requests state transition if
        /// 
        /// 1) The new destination state is a legal state.
        /// 2) The new destination state is a legal transition from the current state.
        /// </summary>
        public void Request(TEnum toState)
        {
            Request(toState, false, InTransitionHandler.ThrowError);
        }

        /// <summary>
        /// Similar to  Request(state), except that the isLegalTransitionOverride, if true, will
        /// instruct the state machine to ignore that the transition from current state to toState
        /// is an illegal transition and proceed with the state transition. If isLegalTransitionOverride
        /// is false then, it's the same as Request( state ).
        /// </summary>
        public void Request(TEnum toState, bool ignoreTransitionLegality)
        {
            Request(toState, ignoreTransitionLegality, InTransitionHandler.ThrowError);
        }        

        /// <summary>
        /// This calls Request( TEnum state, bool ignoreTransitionLegality ) with
        /// ignoreTransitionLegality = false. This method is similar to
        /// Request( state, bool ignoreTransitionLegality ) but accepts an InTransitioHandler
        /// parameter which tells the statechange what to do in the event the state machine is currently
        /// in a transition already.
        /// </summary>
        public void Request(TEnum toState, InTransitionHandler transHandler)
        {
            Request(toState, false, transHandler);
        }

        /// <summary>
        /// This is the master state change request method. It takes two parameters: the desired destination
        /// state and a boolean which let's the machine know if we want to override the transition validity
        /// checks as required by Request( state, bool skipTransitionChecks ).
        /// 
        /// This method is similar to Request( state, bool ignoreTransitionLegality ) method, but
        /// unlike that method, it allows you switch how the method behaves if the state machine
        /// is already in Transtition when a state change is requested. In all cases the method
        /// still checks for legal state transition and legal destination state validity -- Meaning
        /// that if ignoreTransitionLegality is false, it will still ensure there is a valid transition from
        /// the current state to requested state and that the requested destination state is a valid
        /// state in the FSM.
        ///
        /// THE MOST IMPORTANT NOTE
        /// IF THE FSM IS ALREADY IN A TRANSITION STILL, HOW THE
        /// STATE CHANGE REQUEST BEHAVES IS DEPENDENT ON ALL THE
        /// FUNCTION PARAMETERS. PAY CLOSE ATTENTION AND KNOW
        /// WHAT'S SUPPOSED TO HAPPEN
        /// 
        /// There are three behaviors to a state change request when the state machine
        /// is already in transition:
        /// 
        /// 1) Ignore request, only proceed with the request if already not in transition.
        /// 2) Queue Request: Queue the state change request until the current transition is over.
        /// 3) ThrowError: Prevents state change request and throws an invalid operation exception
        ///    stating the FSM is already in transition.
        /// </summary>
        /// <param name="toState">The destination state we want to transition into.</param>
        /// <param name="ignoreTransitionLegality">If we are to skip transition validation checks.</param>
        /// <param name="transHandler">An InTransitionHandler determining how to request should behave if FSM already in transition.</param>
        public void Request(TEnum toState, bool ignoreTransitionLegality, InTransitionHandler transHandler)
        {
            // Checks run in this order: state exists, transition is legal, then the in-transition
            // policy.
            IsLegalStateCheck(toState);

            // Legality is measured from the last queued state, so a chain A, B, C queued during a
            // transition must be legal step by step.
            if (!ignoreTransitionLegality)
                IsTransitionLegalCheck(toState);

            switch (transHandler)
            {
                // Ignore the transition if the FSM is already in transition
                case InTransitionHandler.IgnoreRequest:
                    // Only reached as true from Enter or Exit code, since a transition otherwise
                    // finishes before Request returns.
                    if (!IsInTransition)                                            
                        ChangeStateInternal(toState);
                    else                    
                        FiniteStateMachine<TOwner, TEnum>.Log.Warning("Ignoring state transition to {0}, already in transition.", toState);
                    
                    break;

                // Queue the request for a state change. It will be
                // processed once the current transition is finished.
                case InTransitionHandler.QueueRequest:
                    // A queued request is run by the ChangeStateInternal call that is currently in
                    // progress, after its Enter finishes.
                    if (!IsInTransition)                    
                        ChangeStateInternal(toState);
                    else                    
                        _requestedStateQueue.Add(toState);
                    
                    break;

                // Throw an exception if the Finite State Machine is in
                // already in transition.
                case InTransitionHandler.ThrowError:
                    // Throws before any state change, so nothing is left half-applied.
                    IsInTransitionCheck(toState);
                    ChangeStateInternal(toState);
                    break;
            }
        }

        /// <summary>
        /// Returns true if state change from state to toState is a legal path in the FSM.
        /// </summary>
        public bool IsTransitionLegal(TEnum state, TEnum toState)
        {
            // Both keys always exist for declared enum values because Setup fills the whole
            // matrix.
            return _transitions[state][toState];
        }
      
        /// <summary>
        /// Throws an exception if we are to transition into a state which
        /// is an invalid transition from the Current State when the transition
        /// request happens. Takes into account a queued transition sequence.
        /// </summary>
        private void IsTransitionLegalCheck(TEnum toState)
        {
            if (!IsTransitionLegal(GetQueuedCurrentState(), toState))            
                throw new InvalidOperationException(string.Format("{0}->{1} is an illegal transition.", GetQueuedCurrentState(), toState));
        }

        /// <summary>
        /// Throws an exception if the FSM is currently in transition when we request
        /// to transition into the new state.
        /// </summary>
        private void IsInTransitionCheck(TEnum toState)
        {
            if (IsInTransition)            
                throw new InvalidOperationException(string.Format(
                    "You can't request a transition to {0} the FSM is already in transition from {1} -> {2} -> {3}",
                    toState, PreviousState, CurrentState, NextState));            
        }

        /// <summary>
        /// Throws an exception if we request a transition to a state which doesn't exist in the FSM.
        /// </summary>
        private void IsLegalStateCheck(TEnum toState)
        {
            if (!_state2Obj.ContainsKey(toState))            
                throw new InvalidOperationException(string.Format("{0} isn't a legal state.", toState));            
        }

        /// <summary>
        /// Throws an exception if the state is already defined in the FSM.
        /// </summary>
        private void IsStateAlreadyDefinedCheck(TEnum state)
        {
            if (_state2Obj.ContainsKey(state))            
                throw new InvalidOperationException("You've already defined the following state:" + state.ToString());            
        }

        // Sets up the various dictionaries in this FSM and creates the new object.
        private void Setup(TOwner owner)
        {
            // The machine lives on its own child object named after the owner type, so state
            // components stay off the owner itself.
            gameObject = new GameObject(string.Format("{0}_FSM", owner.GetType().Name));
            gameObject.ReparentTo(owner.gameObject);

            _state2Obj = new Dictionary<TEnum, FSMState<TOwner, TEnum>>();
            _transitions = new Dictionary<TEnum, Dictionary<TEnum, bool>>();
            _requestedStateQueue = new List<TEnum>();
            
            // By default, transition from state -> state is always legal.
            foreach (TEnum state in Enum.GetValues(typeof(TEnum)))
            {
                // Every pair starts illegal except a state to itself; AddTransition must open each
                // other path.
                _transitions[state] = new Dictionary<TEnum, bool>();
                foreach (TEnum toState in Enum.GetValues(typeof(TEnum)))
                    ChangeTransition(state, toState, state.Equals(toState));
            }
        }

        private void ChangeTransition(TEnum state, TEnum toState, bool isLegal)
        {
            _transitions[state][toState] = isLegal;
        }

        /// <summary>
        /// Returns the current state of the FSM, takes into account the state the FSM will go into
        /// next when all current queued transitions are complete.
        /// </summary>
        private TEnum GetQueuedCurrentState()
        {
            // Example: current Idle, queue [Walk, Run], returns Run. During a transition with an
            // empty queue it is the state being entered, even while the old state's Exit runs.
            return _requestedStateQueue.Count == 0 ? (_isInTransition ? _nextState : _currentState) : _requestedStateQueue[_requestedStateQueue.Count - 1];
        }

        /// <summary>
        /// This internal method actually performs the state transitions.
        /// 
        /// Note this method assumes that the preliminary validity checks on
        /// state transitions (i.e state exists, is legal state transition, etc...) have 
        /// already been performed.
        /// </summary>
        /// <param name="newState"></param>
        private void ChangeStateInternal(TEnum newState)
        {
            // Debug records are written first, so the history holds attempted states even if Exit
            // or Enter throws.
            debug.lastState = _currentState.ToString();
            debug.state = newState.ToString();
            debug.history.Add(debug.state);

            // Marks the transition so re-entrant Request calls from Exit or Enter see it and apply
            // their policy.
            _isInTransition = true;
            _nextObj = _state2Obj[newState];
            _nextState = newState;

            // Exit runs and the component is disabled before the next state's Enter, so two states
            // are never enabled together.
            if (_currentObj != null)
            {
                _currentObj.Exit();
                _currentObj.enabled = false;
            }
            
            // Update the internal State Variables
            _previousState = _currentState;
            _currentObj = _nextObj;
            _currentState = _nextState;

            if (_currentObj != null)
            {
                _currentObj.Enter();
                _currentObj.enabled = true;
            }

            // Cleared before draining the queue so each queued state is applied by a fresh,
            // non-nested-transition call.
            _isInTransition = false;            

            // Handle Queued Transition
            if (_requestedStateQueue.Count > 0)
            {
                // Recursion applies queued states one at a time; each may queue more, deepening
                // the stack.
                TEnum nextState = _requestedStateQueue[0];
                _requestedStateQueue.RemoveAt(0);
                ChangeStateInternal(nextState);
            }
        }
    }
}
