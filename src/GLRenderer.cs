/*
 * Declares one parameterless drawing method, DrawGL, for implementers to provide.
 */
using UnityEngine;

public interface GLRenderer {

	void DrawGL();

}
