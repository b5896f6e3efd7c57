/*
 * Downloads a scores file and draws it as a ranked two-column board with immediate-mode GUI. Start
 * launches GetRaceStats, which keeps lines containing ';', sorts them by numeric score, and splits
 * them into boatNames and boatScores. DrawGUIElements shows a loading placeholder until boatNames
 * exists. A download error is logged and leaves boatNames null, so the placeholder stays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OnGUIDisplaySolvetro : OnGUIDisplayObject {

    public string scoresFile = "SolvetroScores.txt";
    public TextAsset raceStats;
    public string raceStatsString;
    public List<string> boatRecords;

    private string[] boatNames;
    private string[] boatScores;

    public float lineLength = 120f;
    public float lineHeight = 30f;
    public float lineMargin = 16f;
    public float backingBorder = 30f;


    public GUIStyle titles;
    public GUIStyle titlesBG;
    public GUIStyle scores;
    public GUIStyle scoresBG;

    public Vector2 listOffset;
    public Texture2D backingTexture;
    public Texture2D rowTexture;

    void Start()
    {
        if (scoresFile != null)
        {
            StartCoroutine(GetRaceStats());
        }
    }

    IEnumerator GetRaceStats()
    {
        // The URL comes from FileLoadManager; the coroutine resumes once the request finishes.
        WWW www = new WWW(FileLoadManager.Instance.FormDownLoadFileString(scoresFile, true));
        Debug.Log(www.url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            yield break;
        }
        Debug.Log("Loaded Race Scores File");
        raceStatsString = www.text;

        string[] lines = raceStatsString.Split('\n');

        if (boatRecords != null) { boatRecords.Clear(); }

        for (int i = 0; i < lines.Length; ++i)
        {
            // Requiring ';' guarantees the later split yields a name and a score field.
            if (lines[i].Contains(";"))
            {
                boatRecords.Add(lines[i]);
            }
        }

        boatRecords.Sort(SortByScore);

        boatNames = new string[boatRecords.Count];
        boatScores = new string[boatRecords.Count];

        for(int i = 0; i < boatRecords.Count; ++i)
        {
            string[] temp = boatRecords[i].Split(';');

            boatNames[i] = temp[0];
            boatScores[i] = temp[1];
        }
    }

    /// <summary>
    /// Compares the second field as a float, ascending. A value that fails to parse counts as 0, so
    /// 'c;x' ranks before 'a;5', which ranks before 'b;12'.
    /// </summary>
    static int SortByScore(string item1, string item2)
    {
        string[] item1parts = item1.Split(';');
        string[] item2parts = item2.Split(';');

        float testitem1;
        float testitem2;

        float.TryParse(item1parts[1], out testitem1);
        float.TryParse(item2parts[1], out testitem2);

        return testitem1.CompareTo(testitem2);
    }

    public override void DrawGUIElements()
    {
        if (boatNames == null)
        {

            GUI.DrawTexture(new Rect(listOffset[0] - backingBorder - (lineMargin / 2), Screen.height - listOffset[1] - lineHeight / 2f - backingBorder, backingBorder * 2 + lineLength * 2, backingBorder * 2 + lineHeight / 2f), backingTexture);

            GUI.DrawTexture(new Rect(listOffset[0], Screen.height - listOffset[1] - lineHeight, lineLength - lineMargin, lineHeight), rowTexture);
            GUI.Label(new Rect(listOffset[0], Screen.height - listOffset[1] - lineHeight, lineLength - lineMargin, lineHeight), "Loading...", titles);
        }
        else
        {
            // Height spans half the records as rows, matching two columns; width covers two
            // columns plus borders.
            GUI.DrawTexture(new Rect(listOffset[0] - backingBorder - (lineMargin / 2), Screen.height - listOffset[1] - (boatNames.Length * lineHeight / 2) - backingBorder, backingBorder * 2 + lineLength * 2, backingBorder * 2 + (boatNames.Length * lineHeight / 2)), backingTexture);

            for (int i = 0; i < boatRecords.Count; ++i)
            {
                // Splits rows into two columns of (Count+1)/2 rows; an odd last record ends the
                // second column.
                float offset = ((boatRecords.Count + 1) / 2) - (i % ((boatRecords.Count + 1) / 2));
                // With 5 records each column has 3 rows. i = 0..2 get offsets 3, 2, 1 in column 0,
                // and i = 3..4 get 3, 2 in column 1. A larger offset sits higher, so rank 1 is at
                // top left.
                GUI.DrawTexture(new Rect(listOffset[0] + Mathf.FloorToInt(i / ((boatRecords.Count + 1) / 2)) * lineLength, Screen.height - listOffset[1] - offset * lineHeight, lineLength - lineMargin, lineHeight), rowTexture);
                GUI.Label(new Rect(listOffset[0] + Mathf.FloorToInt(i / ((boatRecords.Count + 1) / 2)) * lineLength, Screen.height - listOffset[1] - offset * lineHeight, lineLength - lineMargin, lineHeight), "" + (i + 1) + ": " + boatNames[i], titles);
                // The score shares the name's rectangle and differs only by the scores style.
                GUI.Label(new Rect(listOffset[0] + Mathf.FloorToInt(i / ((boatRecords.Count + 1) / 2)) * lineLength, Screen.height - listOffset[1] - offset * lineHeight, lineLength - lineMargin, lineHeight), boatScores[i] + "  ", scores);
            }
        }
    }
}
