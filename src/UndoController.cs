using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Undo history of the working region. currentAction counts the actions that can be undone;
/// adding an action drops the ones that were undone after it.
/// </summary>
public class UndoController : MonoBehaviour
{
    public static UndoController Instance { get; private set; }

    /// <summary>
    /// Counts the changes since the last save; undo and redo are changes too.
    /// </summary>
    private static int changesCounter;

    public bool waitFinishUndoRedo;

    public event Action OnPreUndo;
    public event Action OnPreRedo;
    public event Action<int, int> OnUndo;
    public event Action<int, int> OnRedo;

    private readonly List<UndoAction> actions = new List<UndoAction>();
    private int currentAction;

    public static bool HasChangesAfterSave
    {
        get
        {
            return changesCounter > 0;
        }
    }

    public static void ResetChangesCounter()
    {
        changesCounter = 0;
    }

    /// <summary>
    /// A new working region starts a new history: changes left unsaved in a project closed before
    /// do not count for the one now open.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        ResetChangesCounter();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Add(Action undoFunction, Action redoFunction)
    {
        actions.RemoveRange(currentAction, actions.Count - currentAction);

        UndoAction action = new UndoAction();
        action.Undo.AddListener(undoFunction.Invoke);
        action.Redo.AddListener(redoFunction.Invoke);
        actions.Add(action);
        currentAction = actions.Count;
        changesCounter++;

        InvokeUndoRedoActions();
    }

    public void Undo()
    {
        if (waitFinishUndoRedo || currentAction == 0)
        {
            return;
        }

        if (OnPreUndo != null)
        {
            OnPreUndo();
        }

        currentAction--;
        changesCounter++;
        actions[currentAction].Undo.Invoke();

        if (OnUndo != null)
        {
            OnUndo(actions.Count, currentAction);
        }
    }

    public void Redo()
    {
        if (waitFinishUndoRedo || currentAction == actions.Count)
        {
            return;
        }

        if (OnPreRedo != null)
        {
            OnPreRedo();
        }

        actions[currentAction].Redo.Invoke();
        currentAction++;
        changesCounter++;

        if (OnRedo != null)
        {
            OnRedo(actions.Count, currentAction);
        }
    }

    public void InvokeUndoRedoActions()
    {
        if (OnUndo != null)
        {
            OnUndo(actions.Count, currentAction);
        }

        if (OnRedo != null)
        {
            OnRedo(actions.Count, currentAction);
        }
    }

    public void DeselectSelectedElement()
    {
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
