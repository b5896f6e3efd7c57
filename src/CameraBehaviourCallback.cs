/// <summary>
/// Receives the CameraBehaviour instance that the callback concerns.
/// </summary>
public delegate void CameraBehaviourCallback(CameraBehaviour cb);
