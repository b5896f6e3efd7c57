/*
 * Draws a ladder of parallel lines across the current race leg. Update rebuilds the set whenever
 * the leg changes, making one line per lineDistance of leg length. It removes the lines on the
 * first leg, the last leg, or when the ladder switch is off. PositionLines steps the lines back
 * along the leg from the current mark. LineIntersections then trims each half-line where it meets
 * an enabled layline or a boundary edge.
 */
using UnityEngine;

public class LadderLines : MonoBehaviour {
	public Color color = Color.white;
	public Material mat;
	
	YachtRace raceLink;
	Transform transformLink;

	int lineNum = 10;
	/// <summary>
	/// Spacing between lines measured along the wind, and also the divisor that turns leg length
	/// into a line count.
	/// </summary>
	float lineDistance = 100;
	float lineLength = 2000;
	public float maxAlpha = 0.9f;
	
	GameObject[] ladderObjects;
	LineRenderer[] ladderLines;
	Renderer[] ladderRenderers;
	Fader[] ladderFaders;
	
	int presentLeg = 0;
	
	void Start() {
		transformLink = transform;
		raceLink = gameObject.GetComponent<YachtRace>();
	}
	
	void CreateLadderLines(int numLines) {
		
		ladderObjects = new GameObject[numLines];
		ladderLines = new LineRenderer[numLines];
		ladderRenderers = new Renderer[numLines];
		ladderFaders = new Fader[numLines];
		
		for(int i = 0; i < numLines; i++) {
			ladderObjects[i] = new GameObject("ladderObject"+i);
			ladderObjects[i].transform.parent = transformLink;
			ladderObjects[i].layer = 11;
			ladderLines[i] = ladderObjects[i].AddComponent<LineRenderer>();
			ladderRenderers[i] = ladderLines[i].GetComponent<Renderer>();
			ladderRenderers[i].material = new Material(mat);
			ladderRenderers[i].sharedMaterial.color = color;
			ladderLines[i].SetVertexCount(2);
			ladderLines[i].SetColors(new Color(color[0], color[1], color[2], Mathf.Sqrt(1f/(i+1))), new Color(color[0], color[1], color[2], Mathf.Sqrt(1f/(i+1))));
			ladderLines[i].SetWidth(2,2);
			ladderFaders[i] = ladderObjects[i].AddComponent<Fader>();
			ladderFaders[i].Display(false);
			ladderFaders[i].setMaxFade(maxAlpha);
		}
	}
	
	/// <summary>
	/// Destroys the material copies as well as the components and objects. It then nulls
	/// ladderObjects, which Update and PositionLines use to tell whether lines exist.
	/// </summary>
	void RemoveLadderLines() {
		for(int i = 0; i < ladderObjects.Length; i++) {
			Destroy(ladderFaders[i]);
			Destroy(ladderRenderers[i].material);
			Destroy(ladderRenderers[i]);
			Destroy(ladderLines[i]);
			Destroy(ladderObjects[i]);
		}
		ladderObjects = null;
	}
	
	void PositionLines() {
		
		// getMarkPos returning Vector3.zero is treated as there being no mark for this leg.
		if(raceLink.getMarkPos(raceLink.currentLeg) == Vector3.zero) return;
		
		if(ladderObjects == null || ladderObjects.Length == 0)
		return;
		
		Vector3 axisVector = raceLink.getWindPerpVector().normalized;
		
		
		Vector3 spacing = raceLink.getWindDirVector().normalized;
		// The second vector reduces to -spacing, so the flip happens when spacing points the same
		// way as the leg. Afterwards spacing points back from the current mark towards the
		// previous one.
		if(Vector3.Dot(raceLink.getMarkPos(raceLink.currentLeg) - raceLink.getMarkPos(raceLink.currentLeg - 1), raceLink.getMarkPos(raceLink.currentLeg) - (raceLink.getMarkPos(raceLink.currentLeg) + spacing))< 0)
		spacing *= -1;
		
		Vector3 basePos = raceLink.getMarkPos(raceLink.currentLeg);
		// A mark stored at currentLeg + 100 is read as the partner of the current mark. When it
		// exists, the base moves along the cross-wind axis by half the distance between them:
		// marks 80 apart shift it 40.
		if(raceLink.getMarkPos(raceLink.currentLeg + 100) != Vector3.zero) {
			basePos = raceLink.getMarkPos(raceLink.currentLeg) + axisVector * (raceLink.getMarkPos(raceLink.currentLeg) - raceLink.getMarkPos(raceLink.currentLeg + 100)).magnitude/2;
		}
		Vector3 calcSpacing = raceLink.currentLegVec.normalized;
#region ugly code i half understand
		// Dividing by the cosine of the angle between the leg and -spacing keeps consecutive lines
		// lineDistance apart along the wind. At 60 degrees the cosine is 0.5, so each step is 200
		// units back along the leg.
		calcSpacing *= (-lineDistance / Mathf.Cos(Vector3.Angle(-spacing, calcSpacing) * Mathf.Deg2Rad));				//	APPARENTLY we want a negative drop down the line
#endregion
		
		for(int i = 0; i < ladderObjects.Length; i++) {
			if(ladderObjects[i]) {
				Vector3 pos = basePos + calcSpacing * i;
				ladderObjects[i].transform.position = pos;
				float length = lineLength;
				if(i == 0) {
					length = 0;
					ladderLines[i].SetPosition(0, pos + (axisVector * length/2));
					ladderLines[i].SetPosition(1, pos - (axisVector * length/2));
				}
				else {
					ladderLines[i].SetPosition(0, LineIntersections(pos, pos + (axisVector * length/2)));
					ladderLines[i].SetPosition(1, LineIntersections(pos, pos - (axisVector * length/2)));
				}
			}
		}
		
	}
	
	/// <summary>
	/// Uses cross products of the two directions to find a point on line A. For lines lying in one
	/// plane, this point is where they cross. It returns Vector3.zero when the point falls outside
	/// either segment, and callers read that as no hit.
	/// </summary>
	Vector3 FindIntersection(Vector3 lineAStart, Vector3 lineAEnd, Vector3 lineBEnd, Vector3 lineBStart) {
		Vector3 u = lineAEnd - lineAStart;
		Vector3 v = lineBEnd - lineBStart;
		Vector3 n = Vector3.Cross(u, v);
		Vector3 t = Vector3.Cross(n, lineAStart - lineBStart) / Vector3.Dot(n, n);
		Vector3 L = lineAStart - u * Vector3.Dot(v, t);
		
		if(!WithinLine(lineAStart, lineAEnd, L)) return Vector3.zero;
		if(!WithinLine(lineBStart, lineBEnd, L)) return Vector3.zero;
		
		return L;
	}
	
	/// <summary>
	/// Assumes point lies on the line. It is accepted only if it lies on the end's side of start
	/// and no farther from start than end is. For a segment from 0 to 10, the point 5 passes, while
	/// 12 and -1 fail.
	/// </summary>
	bool WithinLine(Vector3 lineStart, Vector3 lineEnd, Vector3 point) {
		if(Vector3.Dot(lineStart - lineEnd, lineStart - point) < 0) return false;
		if((lineStart - lineEnd).sqrMagnitude < (lineStart - point).sqrMagnitude) 
			return false;
		else
		return true;
	}
	
	/// <summary>
	/// Checks the laylines of the current buoy and of its partner at index + 100. Every layline hit
	/// replaces the result, so the last enabled hit wins. A boundary hit replaces the result only
	/// when it is nearer to pointStart. With no hits, the untrimmed pointExtend is returned.
	/// </summary>
	Vector3 LineIntersections(Vector3 pointStart, Vector3 pointExtend) {
		Vector3 closestPoint = pointExtend;
		Vector3 trialPoint = pointExtend;
		for(int i = 0; i < 2; i++) {
			BuoyWrapper buoyLink = raceLink.getBuoy(raceLink.currentLeg + (100 * i));
			if(buoyLink != null) {
				if(buoyLink.contr.layLinesLink.portLineUWRend.enabled) {
					trialPoint = FindIntersection(pointStart, pointExtend, buoyLink.contr.transform.position, buoyLink.contr.layLinesLink.portLineUWpos);
					if(trialPoint != Vector3.zero) 
						closestPoint = trialPoint;
				}
				if(buoyLink.contr.layLinesLink.portLineDWRend.enabled) {
					trialPoint = FindIntersection(pointStart, pointExtend, buoyLink.contr.layLinesLink.portLineDWpos, buoyLink.contr.transform.position);
					if(trialPoint != Vector3.zero) 
						closestPoint = trialPoint;
				}
				if(buoyLink.contr.layLinesLink.starbLineUWRend.enabled) {
					trialPoint = FindIntersection(pointStart, pointExtend, buoyLink.contr.transform.position, buoyLink.contr.layLinesLink.starbLineUWpos);
					if(trialPoint != Vector3.zero) 
						closestPoint = trialPoint;
				}
				if(buoyLink.contr.layLinesLink.starbLineDWRend.enabled) {
					trialPoint = FindIntersection(pointStart, pointExtend, buoyLink.contr.transform.position, buoyLink.contr.layLinesLink.starbLineDWpos);
					if(trialPoint != Vector3.zero) 
						closestPoint = trialPoint;
				}
			}
		}
		if(raceLink.Boundary != null && raceLink.Boundary.currentBoundary != null) {
			for(int n = 0; n < raceLink.Boundary.currentBoundary.Length; n++) {
				// The modulo joins the last boundary vertex back to the first, so the boundary is
				// treated as a closed polygon.
				trialPoint = FindIntersection(pointStart, pointExtend, raceLink.Boundary.currentBoundary[n], raceLink.Boundary.currentBoundary[(n+1) % raceLink.Boundary.currentBoundary.Length]);
				if(trialPoint != Vector3.zero) {
					if((pointStart-trialPoint).sqrMagnitude < (pointStart-closestPoint).sqrMagnitude) {
						closestPoint = trialPoint;
					}
				}
			}
		}
		return closestPoint;
	}
	
	void Update() {
		if(!raceLink) {
			Debug.Log("No Yacht Race");
			return;
		}
		if(StateController.Instance.bLadderOn) {
			// Lines exist only from leg 2 up to the leg before numLegs.
			if(raceLink.currentLeg < 2 || raceLink.currentLeg == raceLink.numLegs()) {
				if(ladderObjects != null)
					RemoveLadderLines();
			}
			else {
				if(ladderObjects != null) {
					// Faders are told to show every frame while the switch is on, including
					// straight after a rebuild, when they start hidden.
					for(int i = 0; i < ladderFaders.Length; i++)
					ladderFaders[i].DisplayQuick(StateController.Instance.bLadderOn);
				}
				if(presentLeg != raceLink.currentLeg) {
					if(ladderObjects != null)
						RemoveLadderLines();
					// Rebuilt once per leg change; a 1000-unit leg gives 10 lines.
					CreateLadderLines(Mathf.RoundToInt(raceLink.currentLegFullVec.magnitude/lineDistance));
					presentLeg = raceLink.currentLeg;
				}
				PositionLines();
			}
		}
		else {
			if(ladderObjects != null) 
				RemoveLadderLines();
			// Setting presentLeg to -1 forces a rebuild when the ladder is switched back on.
			presentLeg = -1;
		}
	}
}
