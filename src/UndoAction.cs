/*
 * Holds two parameterless UnityEvents, one for undoing an action and one for redoing it.
 */
using UnityEngine;

public class UndoAction
{
    public BaseUndoEvent Undo = new BaseUndoEvent();
    public BaseUndoEvent Redo = new BaseUndoEvent();
    
    [System.Serializable]
    public class BaseUndoEvent : UnityEngine.Events.UnityEvent {}
}
