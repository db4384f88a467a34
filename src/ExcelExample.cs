/*
 * Stores rows of id, name, strength and difficulty as a ScriptableObject asset, alongside the
 * names of the workbook and sheet they belong to.
 */
using UnityEngine;
using System;

[Serializable]
public class ExcelExample : ScriptableObject
{
    [HideInInspector][SerializeField]
    public string SheetName = "";		// The name of the Excel file without extention.

    [HideInInspector][SerializeField]
    public string WorksheetName = "";	// The name of the desired Worksheet to import in the Excel file.

    public ExcelExampleData[] dataArray;

    private void OnEnable()
    {
        // Keeps dataArray non-null, so readers can loop over it without a null check when no rows
        // exist.
        if (dataArray == null)
        {
            dataArray = new ExcelExampleData[0];
        }
    }
}

[Serializable]
public class ExcelExampleData
{
    [SerializeField]
    private int id;
    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    [SerializeField]
    private string name;
    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    [SerializeField]
    private float strength;
    public float Strength
    {
        get { return strength; }
        set { strength = value; }
    }

    [SerializeField]
    private Difficulty difficulty;
    public Difficulty DIFFICULTY
    {
        get { return difficulty; }
        set { difficulty = value; }
    }
}
