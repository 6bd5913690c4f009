/// <summary>
/// What ffprobe tells about an audio track. A class, so AudioInfo can fill the instance a caller
/// holds once the probe has finished; until then duration is 0.
/// </summary>
public class AudioInformation
{
    /// <summary>
    /// Length of the track in seconds.
    /// </summary>
    public float duration;
}
