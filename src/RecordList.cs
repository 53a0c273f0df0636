/*
 * Binds records to rows cloned from an inactive template, making rows only when the list outgrows
 * them and hiding the surplus. Initialize places and wires each new row once, and every Bind
 * rewrites the row texts through Modify.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row (rank, name, score) per record, made from the template and reused; a row opens its
/// record in Detail.
/// </summary>
public class RecordList : MonoBehaviour, ItemLayoutControl<Record>
{
	public GameObject template;
	List<GameObject> items = new List<GameObject>();
	List<Record> shown = new List<Record>();

	public void Bind(List<Record> records)
	{
		template.SetActive(false);
		shown = records;
		for (int i = 0; i < records.Count; i++)
		{
			if (i == items.Count)
			{
				items.Add(GameObject.Instantiate(template, template.transform.parent));
				Initialize(records[i], items[i]);
			}
			items[i].SetActive(true);
			Modify(records[i], items[i]);
		}
		for (int i = records.Count; i < items.Count; i++)
			items[i].SetActive(false);
	}

	public void Initialize(Record source, GameObject item)
	{
		int index = items.IndexOf(item);
		// Row i sits i row heights below the template, so with 40 pixel rows the third row (index
		// 2) is 80 below.
		item.transform.localPosition = template.transform.localPosition - new Vector3(0, index * ((RectTransform)template.transform).sizeDelta.y, 0);
		// The handler reads shown when clicked, so after a later Bind the row opens whatever
		// record now sits at its index.
		item.GetComponent<Button>().onClick.AddListener(() =>
		{
			Game.instance.detail.Show(shown[index], HighScore.gameMode);
		});
	}

	public void Modify(Record source, GameObject item)
	{
		var texts = item.GetComponentsInChildren<Text>();
		texts[0].text = source.localRank.ToString();
		texts[1].text = source.name;
		texts[2].text = HighScore.gameMode && HighScore.gameMode.sortScoreByHps ? source.hps.ToString("F2") : source.hits.ToString();
	}
}
