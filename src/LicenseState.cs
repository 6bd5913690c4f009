using UnityEngine;

/// <summary>
/// NO_LICENCE is 0, so a default-initialized state means no licence.
/// </summary>
public enum LicenseState
{
    /// <summary>
    /// Happens in offline mode too.
    /// </summary>
    NO_LICENCE,
    INVALID,
    VALID
}
