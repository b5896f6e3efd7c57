/*
 * Handles the top bar's actions: choosing a race from a popup, returning to the main menu, and
 * toggling the terrain. Update rebuilds the popup from stateLink.postRaces whenever the active
 * race ID differs from the cached one. It shows the terrain button only while stateLink has a
 * terrainLink.
 */
using UnityEngine;

public class NGUI_TopBar : NGUI_Base
{
    public UIPopupList raceListPopup;

    private int currentRaceID = -1;

    private string[] labels;
    private string[] popUps;

    public GameObject terrainButton;

    private void RaceSelection(string thisName)
    {
        if (labels == null || labels.Length == 0)
        {
            return;
        }

        // setPostRace receives the index of a matching label, once per match, in list order.
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i] == thisName)
            {
                stateLink.setPostRace(i);
            }
        }
    }

    private void menuReturn()
    {
        if(UI_MainMenuHandler.Instance != null)
        {
            UI_MainMenuHandler.Instance.mainMenuState = true;
            UI_MainMenuHandler.Instance.setMenuButtons = true;
        }
    }

    private void toggleTerrain()
    {
        if (stateLink && stateLink.terrainLink)
        {
            stateLink.terrainLink.GetComponent<ActivateDeactivate>().ToggleActive();
        }
    }

    void Update()
    {
        if(stateLink && stateLink.getActiveYachtRace() && currentRaceID != stateLink.getActiveYachtRace().ID)
        {
            checkRaceLists();
        }

        if(stateLink && stateLink.terrainLink)
        {
            terrainButton.SetActive(true);
        }
        else
        {
            terrainButton.SetActive(false);
        }
    }

    private void checkRaceLists()
    {
        try
        {
            labels = stateLink.postRaces.getList();
        }
        catch(System.Exception)
        {
            // currentRaceID stays unchanged here, so Update retries on the next frame.
            return;
        }
        currentRaceID = stateLink.getActiveYachtRace().ID;

        if (raceListPopup)
        {           
            // Clearing first keeps entries from the previous race out.
            raceListPopup.items.Clear();

            for (int i = 0; i < labels.Length; i++)
            {
                string raceName = labels[i];
                raceListPopup.items.Add(raceName);
            }
        }
        else
        {
            Debug.LogError("You need to assign the race selection popup list on " + gameObject.name);
        }
    }
}
