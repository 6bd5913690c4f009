using UnityEngine;

/// <summary>
/// This enum is added after release 1.00
/// It represents the algorithim with which the new animations released after releae 1.00 moves
/// </summary>
public enum Animator
{
    /// <summary>
    /// Unqualified Animator in global-namespace code resolves to this enum, not
    /// UnityEngine.Animator.
    /// </summary>
    Mesh, Quick
}
