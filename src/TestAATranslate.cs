/*
 * A serializable translation table asset. AATranslate holds SheetName, WorksheetName and an array
 * of AATranslateData rows. Each row has an ID, a Dscrptn string and four text columns, RU, ENG,
 * GER and CHI, exposed through get/set properties over serialized private fields.
 */
using System;
using UnityEngine;


[Serializable]
public class AATranslate : ScriptableObject
{
	[HideInInspector]
	[SerializeField]
	public string SheetName = "";
	[HideInInspector]
	[SerializeField]
	public string WorksheetName = "";
	public AATranslateData[] dataArray;
	
	private void OnEnable()
	{
		// Makes sure code reading dataArray on a freshly created asset gets an empty array rather
		// than null.
		if(dataArray == null)
			dataArray = new AATranslateData[0];
	}
}

[Serializable]
public class AATranslateData
{
	[SerializeField]
	private string dscrptn;
	[SerializeField]
	private short id;
	
	[SerializeField]
	private string ru;
	[SerializeField]
	private string eng;
	[SerializeField]
	private string ger;
	[SerializeField]
	private string chi;

	public string Dscrptn
	{
		get => dscrptn;
		set => dscrptn = value;
	}

	public short ID
	{
		get => id;
		set => id = value;
	}

	public string RU
	{
		get => ru;
		set => ru = value;
	}

	public string ENG
	{
		get => eng;
		set => eng = value;
	}

	public string GER
	{
		get => ger;
		set => ger = value;
	}

	public string CHI
	{
		get => chi;
		set => chi = value;
	}
}
