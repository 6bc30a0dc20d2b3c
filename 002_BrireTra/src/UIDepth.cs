/*
 * Sets one sorting order at Start, either on this object's Canvas (adding one if missing) or on
 * every child Renderer.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour
{
	public int order;
	public bool isUI = true;
	// Use this for initialization
	void Start () {
		if(isUI) {
			Canvas c = GetComponent<Canvas>();
			if(c == null)
				c = gameObject.AddComponent<Canvas>();
			c.overrideSorting = true;
			c.sortingOrder = order;
		} 
		else {
			Renderer[] rs = GetComponentsInChildren<Renderer>();
			foreach(Renderer item in rs) {
				item.sortingOrder = order;
			}
		}
	}
}
