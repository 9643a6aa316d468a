using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// A row of label buttons built from itemPrefab (a Button with an Image and a Text child) under this
/// transform. Clicking item i selects it and sends i to onMenuBtnClick.
/// </summary>
public class ButtonsGroup : MonoBehaviour {

    [SerializeField] private GameObject itemPrefab;

    public UnityEvent<int> onMenuBtnClick = new UnityEvent<int>();

    private List<GameObject> items = new List<GameObject>();

    private Color32 itemIdle = new Color32(255, 255, 255, 255);
    private Color32 itemSelected = new Color32(255, 112, 112, 255);

    public void RemoveItems() {
        foreach (GameObject item in items) {
            Destroy(item);
        }
        items.Clear();
    }

    public void AddItem(string label) {
        GameObject item = Instantiate(itemPrefab, transform, false);
        item.name = label;
        item.GetComponentInChildren<Text>().text = label;
        int index = items.Count;
        item.GetComponent<Button>().onClick.AddListener(() => {
            SelectByLabel(label);
            onMenuBtnClick.Invoke(index);
        });
        items.Add(item);
    }

    public void SelectByLabel(string label) {
        foreach (GameObject item in items) {
            item.GetComponent<Image>().color = item.name == label ? itemSelected : itemIdle;
        }
    }
}
