using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OtherSetting : MonoBehaviour
{
    public GameObject[] menu;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
