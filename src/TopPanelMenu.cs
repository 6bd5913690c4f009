/*
 * Enables the undo and redo buttons from UndoController's action count and position. Start
 * subscribes to both events, then fires them once so the buttons start in the right state.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopPanelMenu : MonoBehaviour
{
    [Header("Undo Button")]
    [SerializeField] private Button undoButton;
    [Header("Redo Button")]
    [SerializeField] private Button redoButton;

    public void Start()
    {
        UndoController.Instance.OnUndo += CheckUndoRedoButtons;
        UndoController.Instance.OnRedo += CheckUndoRedoButtons;
        UndoController.Instance.InvokeUndoRedoActions();
    }

    /// <summary>
    /// With 5 actions at position 5, undo is on and redo is off; at position 0, undo is off.
    /// </summary>
    private void CheckUndoRedoButtons(int actionsCount, int currentAction)
    {
        undoButton.interactable = !(actionsCount == 0 || 0 == currentAction);
        redoButton.interactable = !(actionsCount == 0 || actionsCount == currentAction);
    }

    public void Undo()
    {
        UndoController.Instance.Undo();
    }

    public void Redo()
    {
        UndoController.Instance.Redo();
    }
}
