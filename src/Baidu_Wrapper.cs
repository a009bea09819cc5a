/*
 * Drives an enum-keyed state machine from a MonoBehaviour. Registered States live in a dictionary,
 * and Unity's Update, FixedUpdate and pause messages go to the current state. GoToState swaps
 * states by running the old state's OnExit, then the new state's OnEnter.
 */
using UnityEngine;
using System.Collections.Generic;

public class State
{
    public System.Enum name;

    /// <summary>
    /// Each callback defaults to an empty lambda, so the machine can invoke any of them without a
    /// null check.
    /// </summary>
    public System.Action OnEnter = () => { };
    public System.Action OnUpdate = () => { };
    public System.Action OnFixedUpdate = () => { };
    public System.Action OnPause = () => { };
    public System.Action OnResume = () => { };
    public System.Action OnExit = () => { };
}

public class StateMachine : MonoBehaviour
{
    private State _currentState;

    public State currentState
    {
        get
        {
            return _currentState;
        }
    }

    private Dictionary<System.Enum, State> _stateDict = new Dictionary<System.Enum, State>();

    protected void FixedUpdate()
    {
        if (_currentState != null) _currentState.OnFixedUpdate();
    }

    protected void Update()
    {
        if (_currentState != null) _currentState.OnUpdate();
    }

    protected void OnApplicationPause(bool isPause)
    {
        if (_currentState != null)
        {
            if (isPause) _currentState.OnPause();
            else _currentState.OnResume();
        }
    }

    public void AddState(State state)
    {
        // A duplicate name is ignored, so the first state registered under that name stays.
        if (!_stateDict.ContainsKey(state.name))
        {
            _stateDict.Add(state.name, state);
        }
    }

    public void AddStates(State[] states)
    {
        foreach (State state in states)
        {
            AddState(state);
        }
    }

    public void ClearStates()
    {
        _stateDict.Clear();
    }

    public void GoToState(System.Enum name)
    {
        State tempState = null;

        if (_currentState != null)
        {
            tempState = _currentState;
            // The field is cleared before OnExit runs, so a GoToState called from inside OnExit
            // finds no current state and does not exit the same state twice.
            _currentState = null;
            tempState.OnExit();
        }

        // TryGetValue sets tempState to null for an unregistered name, so the old state has
        // already exited and the machine is left with no current state.
        _stateDict.TryGetValue(name, out tempState);
        if (tempState != null)
        {
            _currentState = tempState;
            _currentState.OnEnter();
        }
    }
}
