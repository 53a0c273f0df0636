using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A row of choices, one button per pair made from the template; the selected one shows its title in
/// brackets.
/// </summary>
public class SelectParam : MonoBehaviour
{
	public List<SelectParamPair> pairs = new List<SelectParamPair>();
	public Button template;
	public UnityAction<int> Action;
	List<Button> choices = new List<Button>();
	int selected = -1;

	void Start()
	{
		// Pairs set in the scene are shown when nothing has bound the row yet.
		if (choices.Count == 0)
			Bind(pairs);
	}

	public void Bind(List<int> list)
	{
		Bind(list.ConvertAll(i => new SelectParamPair { title = i.ToString(), data = i }));
	}

	public void Bind(List<SelectParamPair> list)
	{
		pairs = list;
		template.gameObject.SetActive(false);
		for (int i = 0; i < pairs.Count; i++)
		{
			if (i == choices.Count)
			{
				var go = GameObject.Instantiate(template.gameObject, template.transform.parent);
				go.transform.localPosition = template.transform.localPosition + new Vector3(i * ((RectTransform)template.transform).sizeDelta.x, 0, 0);
				choices.Add(go.GetComponent<Button>());
			}
			var pair = pairs[i];
			choices[i].name = pair.title;
			choices[i].onClick.RemoveAllListeners();
			choices[i].onClick.AddListener(() => Select(pair.data, true));
			choices[i].gameObject.SetActive(true);
		}
		for (int i = pairs.Count; i < choices.Count; i++)
			choices[i].gameObject.SetActive(false);
		Mark();
	}

	public void Select(int data, bool callAction)
	{
		selected = data;
		Mark();
		if (callAction && Action != null)
			Action(data);
	}

	void Mark()
	{
		for (int i = 0; i < pairs.Count && i < choices.Count; i++)
			choices[i].GetComponentInChildren<Text>().text = pairs[i].data == selected ? "[" + pairs[i].title + "]" : pairs[i].title;
	}
}
