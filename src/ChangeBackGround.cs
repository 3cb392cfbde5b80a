/*
 * Switches backgrounds by turning every non-null GBList entry off and then enabling one.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class ChangeBackGround : MonoBehaviour {
	public GameObject[] GBList;


	void Awake () 
	{
		foreach(GameObject g in GBList)
		{
			if (g != null)
				g.SetActive (false);
		}
		// Awake starts on index 5, so GBList needs at least six entries.
		GBList [5].SetActive (true);
	}
	

	void Update () 
	{

	}


	// 有効にするGameObjectを指定し、他を無効にする
	public void ActivateBG(GameObject go){
		foreach(GameObject g in GBList){
			if (g != null)
				g.SetActive (false);
		}
		if(go != null)
			go.SetActive (true);
	}


}
