/*
 * On Awake, adds one child UI Image per sprite in icons, named icon0, icon1 and so on, under this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconPreview : MonoBehaviour
{
    public Sprite[] icons;
    GameObject icon;
    void Awake()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            // icon is overwritten on each pass, so it ends up holding only the last child.
            icon = new GameObject("icon" + i);
            icon.transform.SetParent(this.gameObject.transform);
            icon.AddComponent<RectTransform>();
            icon.AddComponent<Image>();
            icon.GetComponent<Image>().sprite = icons[i];
        }
    }

    void Update()
    {
        
    }
}
