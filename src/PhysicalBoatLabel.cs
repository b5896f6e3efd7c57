/*
 * Keeps one billboard label per yacht of the active race, each following its yacht's mast tip and
 * showing its team label and colour. It survives scene loads, strips all labels when the race id
 * drops below zero, and rebuilds them when the race id changes or the label count differs from the
 * yacht count.
 */
using UnityEngine;

public class PhysicalBoatLabel : NGUI_Base {

  int raceID = -1;

  public GameObject labelPrefab;

  void Awake()
  {
    DontDestroyOnLoad(this.gameObject);
  }

  void Update()
  {
    if (stateLink)
    {
      // Fires only on the change from a valid race to none, so the labels are stripped once rather
      // than every frame.
      if(stateLink.GetRaceID() < 0 && raceID >= 0)
      {
        raceID = stateLink.GetRaceID();
        StripLabels();
      }

      //Check to see if they're the same
      if (stateLink.HasActiveYachtRace())
      {
        // A changed race or a yacht count that differs from the number of child labels triggers a
        // full rebuild.
        if (stateLink.GetRaceID() != raceID || stateLink.getActiveYachtRace().Yachts.Count != transform.childCount)
        {
          if (stateLink.GetRaceID() >= 0)
          {
            PopulateLabels();
            raceID = stateLink.GetRaceID();
          }
        }
      }
    }
  }

  void StripLabels()
  {
    foreach (Transform child in transform)
      Destroy(child.gameObject);
  }

  void PopulateLabels()
  {
    StripLabels();

    foreach (YachtWrapper yacht in stateLink.getActiveYachtRace().Yachts)
    {
      GameObject basePre = Instantiate(labelPrefab);
      basePre.name = yacht.contr.teamName;
      basePre.transform.parent = transform;
      boatBillBoard billBoard = basePre.GetComponent<boatBillBoard>();
      billBoard.setTarget(yacht.contr.mastTip);
      billBoard.setupLabel(yacht.contr.teamLabel, yacht.contr.colour);
      billBoard.setController(yacht.contr);
    }
  }
}
