/// <summary>
/// Two ways a texture animation can run: LOOP and FORWARDREVERSE.
/// </summary>
public enum AnimatedTextureType
{
	LOOP,
	FORWARDREVERSE
}
